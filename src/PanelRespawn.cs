using UnityEngine;
using System.Collections;

public class PanelRespawn : MonoBehaviour {
	public UILabel label;

	// Use this for initialization
	public void Enable(){
		NGUITools.SetActive(gameObject, true);

		Vector3 pos = SwarmManager.Instance.SwarmCenter;
		// Maps the swarm's world position into the UI camera's space through shared viewport
		// coordinates.
		Vector3 newPos = UIManager.UICamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(pos));
		newPos.z = 0f;

		Debug.Log("RESPAWN TEXT");
		//if minions are up above, place this text over the two towers
		//if minions are below, place this text float underneath
		if(pos.z >= 0f){ newPos.y -= 0.075f; }
		else{ newPos.y += 0.075f; }

		label.transform.position = newPos;
		label.alpha = 1f;

		StopAllCoroutines();
		StartCoroutine("FlashText");
	}


	IEnumerator FlashText(){
		float flashRate = 1.5f;
		while(true){
			// Uses unscaled real time so the flash still runs if timeScale is 0.
			label.alpha += flashRate*RealTime.deltaTime;
			// Reverses direction at either end, bouncing alpha between 0 and 1 until Disable stops
			// it.
			if(label.alpha <= 0f || label.alpha >= 1f){
				flashRate *= -1f;
			}
			yield return 0;
		}
	}

	public void Disable(){
		StopAllCoroutines();
		NGUITools.SetActive(gameObject, false);
	}
}
