/*
 * Groups several audio clips under one shared volume, serializable for Inspector editing.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioGroup
{
	public AudioClip[] 	clipsAG;
	public float 		volumeAG = 1.0f;
}
