/*
 * Loads one particle-system prefab per EffectsGroup from Resources/Prefabs/VFX and parents it
 * under the manager in Start. Each instance is indexed by groupID, then moved and replayed on each
 * PlayEffect call.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EffectsGroup{
	public string groupID;
	public string location;

	private ParticleSystem _vfx;

	public void Initialize(Transform t){
		GameObject prefab = (GameObject)Resources.Load("Prefabs/VFX/" + location, typeof(GameObject));
		GameObject g = (GameObject)Object.Instantiate(prefab, Vector3.zero, prefab.transform.rotation);
		_vfx = g.GetComponent<ParticleSystem>();
		_vfx.transform.parent = t;
	}
	
	public void Play(Vector3 pos, Vector3 rot){
		_vfx.transform.position = pos;
		// Passing Vector3.one keeps the current rotation.
		if (rot != Vector3.one){
			_vfx.transform.rotation = Quaternion.Euler(rot);
		}
		_vfx.Play();
	}	

	public void Stop(){
		_vfx.Stop();
	}
}

public class EffectsManager : MonoBehaviour {
	public EffectsGroup[] levelVFX;
	private Dictionary<string, EffectsGroup> LevelVFX;

	private static EffectsManager _instance;
	public static EffectsManager Instance {
		get {return _instance;}
	}

	void Awake(){
		_instance = this;
	}

	void Start(){
		LevelVFX = new Dictionary<string, EffectsGroup>();
		Transform t = transform;
		foreach(EffectsGroup e in levelVFX){
			e.Initialize(t);
			// A duplicate groupID makes Dictionary.Add throw; an unknown id in PlayEffect or
			// StopEffect throws KeyNotFoundException.
			LevelVFX.Add(e.groupID, e);
		}
	}

	public void PlayEffect(string id, Vector3 pos, Vector3 rot){
		if (!_instance) return;

		LevelVFX[id].Play(pos, rot);
	}

	public void StopEffect(string id){
		if (!_instance) return;
		LevelVFX[id].Stop();
	}
}
