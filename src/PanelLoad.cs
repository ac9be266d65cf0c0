/*
 * Shows load progress from ObjectManager.LoadProgress on a slider and hides each pellet sprite
 * once the globber sprite passes it in world x. Every three seconds it shows a random unused
 * localized tip. The Load coroutine ends when progress reaches 1; Disable destroys the panel
 * object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PanelLoad : MonoBehaviour {
	List<string> loadText = new List<string>(){"LoadText1", "LoadText2", "LoadText3", "LoadText4"};

	public UILabel labelLoad;
	public UISlider progressBar;

	// Use this for initialization
	public void Enable(){
		if(!gameObject.activeSelf){
			gameObject.SetActive(true);
		}

		StartCoroutine("Load");
	}
	public void Disable(){
		StopAllCoroutines();
		Destroy(gameObject);
	}

	void NextText(){
		if(loadText.Count > 0){
			int rand = Random.Range(0, loadText.Count);
			labelLoad.text = Localization.Localize(loadText[rand]);
			// Removing the key shows each tip once. After all four have been used, the caption
			// stops changing.
			loadText.RemoveAt(rand);
		}
	}

	public UISprite spriteGlobber;
	public UISprite[] spritePellets;

	IEnumerator Load(){
		int count = 0;
		float t = Time.timeSinceLevelLoad;
		ObjectManager objManager = ObjectManager.Instance;
		while(objManager.LoadProgress < 1f){
			progressBar.value = objManager.LoadProgress;

			// Pellets are checked in array order, and at most one is hidden per frame.
			if(count < spritePellets.Length){
				if(spriteGlobber.transform.position.x > spritePellets[count].cachedTransform.position.x){
					spritePellets[count].alpha = 0f;
					count++;
				}
			}

			yield return 0;
			if(Time.timeSinceLevelLoad - t > 3f){
				t = Time.timeSinceLevelLoad;
				NextText();
			}
		}
		progressBar.value = 1f;
		objManager = null;
	}
}
