/*
 * Pairs one audio clip with a playback volume, serializable for Inspector editing.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioFile
{
	public AudioClip 	clip;
	public float 		volume = 1.0f;
}
