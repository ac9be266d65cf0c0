/*
 * Runs a two-character dialogue panel. InitializeInfo reads one JSON text asset per InfoType into
 * lists of dialogue beats; the MinigameEnter asset is instead split by prize type. Enable either
 * plays the entry animations through PrepInfo or, if the panel is already showing, restarts
 * ShowInfo at once. ShowInfo loops while infoActive: it picks a random beat, shows each
 * character's line with its animations and delay, shows an idle caption, and turns an Enter type
 * into its Idle type. InitializeInfo must run before Enable, because GrabInfo reads both
 * dictionaries.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using SmoothMoves;

using MiniJSON;

public class PanelInfo : MonoBehaviour {
	/// <summary>
	/// JSON attitude strings are parsed by name, so they must match these spellings exactly. NULL
	/// matches no case in DialogueAttitude, so no clip is queued for it.
	/// </summary>
	public enum InfoAttitude	{NULL, HAPPY, NEUTRAL, SCARED, SURPRISED};
	/// <summary>
	/// Each name is also a resource file name under Tutorial/. InitializeInfo casts 0 to count-1 to
	/// this enum, which relies on the default sequential values.
	/// </summary>
	public enum InfoType		{MenuEnter, MenuIdle, MinigameEnter, MinigameIdle, EndgameEnter, EndgameIdle, PauseEnter, PauseIdle, StoreEnter, StoreIdle, ResultsEnter, ResultsIdle};

	/// <summary>
	/// One beat of dialogue. Fields ending in 01 drive the first character (animBase[0]) and fields
	/// ending in 02 drive the second. Delay01 and Delay02 are the seconds each line stays up.
	/// </summary>
	public struct InfoGroup{
		public InfoAttitude Entry01, Entry02;
		public InfoAttitude Talking01, Talking02;
		public InfoAttitude Reaction01, Reaction02;
		public InfoAttitude Listening01, Listening02;

		public string Dialogue01, Dialogue02;

		public float Delay01, Delay02;
	}

	/// <summary>
	/// The arrow's x for the first speaker. ShowInfo negates it for the second speaker, so the
	/// arrow sits at 180.
	/// </summary>
	private const float ARROW_POS = -180f;

	/// <summary>
	/// These captions fill the gap between beats. ShowInfo never shows the same one twice in a row.
	/// </summary>
	private string[] idleText = new string[]{" . . . . . ", "( awkward silence )", "( crickets )", "( loud breathing )", "( uncomfortable silence )"};

	/// <summary>
	/// Set true in PrepInfo and false at the end of DelayedDisable. It keeps the ShowInfo loop
	/// running, and Enable and Disable use it to pick their branch.
	/// </summary>
	bool infoActive		= false;
	/// <summary>
	/// When false, the attitude methods play LookUp_Exit before queuing clips. When true, they stop
	/// the current clip instead.
	/// </summary>
	bool idleActive		= false;


	PanelEndgame.PrizeType infoPrize = PanelEndgame.PrizeType.BUST;
	InfoType infoType;
	Dictionary<InfoType, List<InfoGroup>> infoData;
	Dictionary <PanelEndgame.PrizeType, List<InfoGroup>> prizeData;

	/// <summary>
	/// Holds the last picked index; -1 means nothing has been picked yet, so the first draw is
	/// unrestricted.
	/// </summary>
	int indexIdle = -1;
	/// <summary>
	/// This index is shared by every list. After a type switch, the previous list's index can still
	/// exclude one entry of the new list.
	/// </summary>
	int indexInfo = -1;

	public SmoothMoves.BoneAnimation[] animBase; // 1 is left, 2 is right
	public UILabel labelInfo, labelInfoIdle;
	public UISprite dialogueArrow;

	///////////////
	///  PUBLIC INTERFACE

	//TURN ON
	//current version works IF the panel is active
	public void Enable(InfoType type, PanelEndgame.PrizeType prize = PanelEndgame.PrizeType.BUST)
	{
		// The panel is not showing yet, so the characters go through their entry animation first.
		if(!infoActive){
			gameObject.SetActive(true);
			animBase[0].gameObject.SetActive(true);
			animBase[1].gameObject.SetActive(true);

			infoType = type;
			infoPrize = prize;

			//some of theses have entry animations and buffer times before calling other stuff
			StopAllCoroutines();
			// StopAllCoroutines ends a pending DelayedDisable or an old ShowInfo loop, so only the
			// new sequence drives the labels.
			StartCoroutine("PrepInfo");
		}else{
			// The characters are already on screen, so the entry animation is skipped. The new
			// type and prize start a fresh beat right away.
			infoType = type;
			infoPrize = prize;
			animBase[0].Stop();
			animBase[1].Stop();

			//some of theses have entry animations and buffer times before calling other stuff
			StopAllCoroutines();
			StartCoroutine("ShowInfo");
		}
	}

	//TURN OFF
	public void Disable(){
		// An inactive panel is left as it is.
		if(gameObject.activeSelf){
			StopAllCoroutines();

			// If the panel was never shown, or an exit has already finished, it is hidden at once.
			// Otherwise the exit animations play first.
			if(!infoActive){
				animBase[0].gameObject.SetActive(false);
				animBase[1].gameObject.SetActive(false);
				gameObject.SetActive(false);
			}else{
				StartCoroutine("DelayedDisable");
			}
		}
	}

	/// <summary>
	/// WaitForSeconds uses scaled time, so this 0.25 s exit stalls while Time.timeScale is 0.
	/// </summary>
	IEnumerator DelayedDisable(){
		labelInfo.text = string.Empty;
		animBase[0].Play("1_Minion_Exit");
		animBase[1].Play("2_Minion_Exit");
		yield return new WaitForSeconds(0.25f);

		animBase[0].gameObject.SetActive(false);
		animBase[1].gameObject.SetActive(false);
		infoActive = false;
		gameObject.SetActive(false);
	}

	//Load the information from a resource file
	public void InitializeInfo(){
		// The InfoType values must run from 0 to count-1.
		int count = System.Enum.GetValues(typeof(InfoType)).Length;
		TextAsset loadText = null;
		Dictionary<string,object> data = null;

		infoData = new Dictionary<InfoType, List<InfoGroup>>();
		prizeData = new Dictionary<PanelEndgame.PrizeType, List<InfoGroup>>();

		for(int i=0; i<count; ++i){
			InfoType type = (InfoType)i;
			// Loads a file such as Tutorial/MenuEnter.
			loadText = Resources.Load("Tutorial/" + type.ToString(), typeof(TextAsset)) as TextAsset;
			data = Json.Deserialize(loadText.text) as Dictionary<string,object>;

			// If the JSON top level is not an object, data is null and the type is skipped with no
			// log.
			if(data != null){
				switch(type){
				// This file has no "dialogue" key. It holds one list per prize name, and those
				// lists go into prizeData.
				case InfoType.MinigameEnter:
					LoadPrizeInfo(data);
					break;
				default:
					if(data.ContainsKey("dialogue")){
						infoData.Add(type, LoadInfo(data["dialogue"] as List<object>));
					}else{ Debug.LogError("No info data found for: " + type.ToString()); }
					break;
				}
			}
		}
	}

	// loading a list of information update groups
	// each group is a single 'beat' the minions will take in an information update
	List<InfoGroup> LoadInfo(List<object> data){
		// Every element must be an object with all twelve keys. Each lookup indexes info directly,
		// so a missing key throws.
		List<InfoGroup> listInfo = new List<InfoGroup>();
		Dictionary<string,object> info = null;
		for(int i=0; i<data.Count; ++i){
			info = data[i] as Dictionary<string, object>;
			// one group is a single transaction of dialogue
			//  there are two bubbles, two sets of attitudes, a delay for each bubble's display
			//    and a set of dialogue to come up per update
			InfoGroup group = new InfoGroup();
			group.Entry01 = (InfoAttitude)System.Enum.Parse(typeof(InfoAttitude), Convert.ToString(info["entry01"]));
			group.Entry02 = (InfoAttitude)System.Enum.Parse(typeof(InfoAttitude), Convert.ToString(info["entry02"]));
			group.Talking01 = (InfoAttitude)System.Enum.Parse(typeof(InfoAttitude), Convert.ToString(info["talking01"]));
			group.Talking02 = (InfoAttitude)System.Enum.Parse(typeof(InfoAttitude), Convert.ToString(info["talking02"]));
			group.Reaction01 = (InfoAttitude)System.Enum.Parse(typeof(InfoAttitude), Convert.ToString(info["reaction01"]));
			group.Reaction02 = (InfoAttitude)System.Enum.Parse(typeof(InfoAttitude), Convert.ToString(info["reaction02"]));
			group.Listening01 = (InfoAttitude)System.Enum.Parse(typeof(InfoAttitude), Convert.ToString(info["listening01"]));
			group.Listening02 = (InfoAttitude)System.Enum.Parse(typeof(InfoAttitude), Convert.ToString(info["listening02"]));
			group.Dialogue01 = Convert.ToString(info["dialogue01"]);
			group.Dialogue02 = Convert.ToString(info["dialogue02"]);
			// The cast unboxes a double, so JSON delays should be written with a decimal point,
			// e.g. 2.0.
			group.Delay01 = (float)(double)info["delay01"];
			group.Delay02 = (float)(double)info["delay02"];

			listInfo.Add(group);
		}

		return listInfo;
	}

	/// <summary>
	/// Each prize is looked up by its enum name, e.g. BUST. A missing name is logged and skipped.
	/// </summary>
	void LoadPrizeInfo(Dictionary<string,object> data){
		int count = System.Enum.GetValues(typeof(PanelEndgame.PrizeType)).Length;
		PanelEndgame.PrizeType type = PanelEndgame.PrizeType.BUST;
		string key = string.Empty;

		for(int i=0; i<count; ++i){
			type = (PanelEndgame.PrizeType)i;
			key = type.ToString();
			if(data.ContainsKey(key)){
				prizeData.Add(type, LoadInfo(data[key] as List<object>));
			}else{ Debug.LogError("No prize data found for: " + key); }
		}
	}

	///////////////
	/// PRIVATE INTERFACE

	IEnumerator PrepInfo(){
		//info begins to turn on
		infoActive = true;

		labelInfoIdle.text = string.Empty;

		animBase[0].Play ("1_Minion_Entry");
		animBase[1].Play ("2_Minion_Entry");
		// This is the entry buffer before the first line appears.
		yield return new WaitForSeconds(0.5f);
		StartCoroutine("ShowInfo");
	}

	IEnumerator ShowInfo(){
		InfoGroup info = new InfoGroup();
		Vector3 pos = dialogueArrow.transform.localPosition;

		// MenuEnter, StoreEnter, ResultsEnter and EndgameEnter start with idleActive true. In the
		// first beat, both characters then stop their current clip instead of playing LookUp_Exit.
		switch(infoType){
		case InfoType.StoreEnter:
		case InfoType.ResultsEnter:
		case InfoType.MenuEnter:
		case InfoType.EndgameEnter: idleActive = true; break;
		default: idleActive = false; break;
		}

		while(infoActive){
			// After the first pass an Enter type has become its Idle type, so Enter dialogue is
			// shown once per Enable.
			info = GrabInfo(infoType);

			labelInfoIdle.text = string.Empty;
			labelInfo.text = info.Dialogue01;
			// The arrow is reset every beat because the second line flips its sign.
			pos.x = ARROW_POS;
			dialogueArrow.transform.localPosition = pos;
			dialogueArrow.alpha = 1f;

			// The first character talks with its entry and talking attitudes while the second
			// reacts and listens.
			DialogueAttitude(1, info.Entry01, info.Talking01);
			ReactionAttitude(2, info.Reaction02, info.Listening02);
			// From here to the end of the beat, the attitude calls stop the current clip rather
			// than playing LookUp_Exit.
			if(!idleActive){idleActive = true;}
			AudioManager.Instance.PlayUIGuy1Audio();
			// A default InfoGroup, returned when no data is found, has zero delays, so both lines
			// pass almost at once.
			yield return new WaitForSeconds(info.Delay01);

			labelInfo.text = info.Dialogue02;
			// This mirrors the arrow: -180 becomes 180.
			pos.x = -pos.x;
			dialogueArrow.transform.localPosition = pos;


			DialogueAttitude(2, info.Entry02, info.Talking02);
			ReactionAttitude(1, info.Reaction01, info.Listening01);
			AudioManager.Instance.PlayUIGuy2Audio();
			yield return new WaitForSeconds(info.Delay02);

			dialogueArrow.alpha = 0f;
			labelInfo.text = string.Empty;

			int rand = 0;
			// The draw repeats until it differs from the last caption. With five captions it
			// always ends.
			do{
				rand = UnityEngine.Random.Range(0, idleText.Length);
			}while(rand == indexIdle);
			indexIdle = rand;
			labelInfoIdle.text = idleText[rand];
			// Clearing idleActive makes the next beat play LookUp_Exit, leaving the look-up pose
			// that ResetAttitude queues.
			idleActive = false;
			// Each character is reset from the pose it ended in: the first was listening and the
			// second was talking.
			ResetAttitude(1, info.Listening01);
			ResetAttitude(2, info.Talking02);

			//switch types
			switch(infoType){
			// Each Enter type moves to its Idle type, e.g. MenuEnter becomes MenuIdle. Idle types
			// match no case and keep repeating.
			case InfoType.MenuEnter: infoType = InfoType.MenuIdle;
				break;
			case InfoType.EndgameEnter:
				infoType = PanelInfo.InfoType.EndgameIdle;
				break;
			case InfoType.MinigameEnter: infoType = InfoType.MinigameIdle;
				break;
			case InfoType.StoreEnter:
				infoType = PanelInfo.InfoType.StoreIdle;
				break;
			case InfoType.PauseEnter:
				infoType = PanelInfo.InfoType.PauseIdle;
				break;
			case InfoType.ResultsEnter:
				infoType = PanelInfo.InfoType.ResultsIdle;
				break;
			}

			// Five seconds pass before the next beat.
			yield return new WaitForSeconds(5f);
		}
	}

	InfoGroup GrabInfo(InfoType type){
		List<InfoGroup> container = null;
		switch(type){
		case InfoType.MinigameEnter:
			// MinigameEnter beats are chosen by the prize passed to Enable, not by the type.
			container = (prizeData.ContainsKey(infoPrize))?prizeData[infoPrize]:null;
			break;
		default:
			container = (infoData.ContainsKey(type))?infoData[type]:null;
			break;
		}

		if(container != null){
			int rand = -1;
			// The draw repeats while it matches the last pick, but only when there is more than
			// one choice. A single-beat list returns the same beat every time.
			do{ rand = UnityEngine.Random.Range(0, container.Count);
			}while(indexInfo == rand && container.Count > 1);
			indexInfo = rand;
			return container[rand];
		}
		Debug.LogError("No info gound for: " + type.ToString());
		// The empty beat has null dialogue, NULL attitudes and zero delays.
		return new InfoGroup();
	}


	/// <summary>
	/// These things are seriously stupid O O
	/// Be glad the information is centralized AT LEAST
	/// </summary>
	void DialogueAttitude(int i, InfoAttitude reaction, InfoAttitude att){
		// i is 1-based and prefixes each clip name. For example, i=2 with HAPPY and HAPPY queues
		// 2_Reaction_Excited, then 2_Talking_Excited_Cycle. SURPRISED or NULL as the talking
		// attitude queues no talking cycle.
		if(!idleActive)	{ animBase[i-1].Play(i.ToString()+"_LookUp_Exit"); }
		else			{ animBase[i-1].Stop(); }

		switch(reaction){
		case InfoAttitude.HAPPY:
			animBase[i-1].PlayQueued(i.ToString()+"_Reaction_Excited");
			break;
		case InfoAttitude.NEUTRAL:
			animBase[i-1].PlayQueued(i.ToString()+"_Bored_Entry");
			break;
		case InfoAttitude.SCARED:
			animBase[i-1].PlayQueued(i.ToString()+"_Scared_Entry");
			break;
		case InfoAttitude.SURPRISED:
			animBase[i-1].PlayQueued(i.ToString()+"_Reaction_Woah");
			break;
		}

		switch(att){
		case InfoAttitude.HAPPY:
			animBase[i-1].PlayQueued(i.ToString()+"_Talking_Excited_Cycle");
			break;
		case InfoAttitude.NEUTRAL:
			animBase[i-1].PlayQueued(i.ToString()+"_Talking_Bored_Cycle");
			break;
		case InfoAttitude.SCARED:
			animBase[i-1].PlayQueued(i.ToString()+"_Talking_Scared_Cycle");
			break;
		}
	}

	void ReactionAttitude(int i, InfoAttitude reaction, InfoAttitude att){
		if(!idleActive)	{ animBase[i-1].Play(i.ToString()+"_LookUp_Exit"); }
		else			{ animBase[i-1].Stop(); }

		// Unlike DialogueAttitude, NEUTRAL plays Reaction_Unhappy here.
		switch(reaction){
		case InfoAttitude.HAPPY:
			animBase[i-1].PlayQueued(i.ToString()+"_Reaction_Excited");
			break;
		case InfoAttitude.NEUTRAL:
			animBase[i-1].PlayQueued(i.ToString()+"_Reaction_Unhappy");
			break;
		case InfoAttitude.SCARED:
			animBase[i-1].PlayQueued(i.ToString()+"_Scared_Entry");
			break;
		case InfoAttitude.SURPRISED:
			animBase[i-1].PlayQueued(i.ToString()+"_Reaction_Woah");
			break;
		}

		// A listening cycle is always queued. HAPPY, SURPRISED and NULL fall back to the content
		// cycle.
		switch(att){
		case InfoAttitude.NEUTRAL:
			animBase[i-1].PlayQueued(i.ToString()+"_Listening_Bored_Cycle");
			break;
		case InfoAttitude.SCARED:
			animBase[i-1].PlayQueued(i.ToString()+"_Listening_Scared_Cycle");
			break;
		default:
			animBase[i-1].PlayQueued(i.ToString()+"_Listening_Content_Cycle");
			break;
		}
	}

	void ResetAttitude(int i, InfoAttitude att){
		// NEUTRAL and SCARED play their exit clip, and any other attitude just stops. Either way,
		// LookUp_Entry and LookUp_Idle are queued afterwards.
		switch(att){
		case InfoAttitude.NEUTRAL:
			animBase[i-1].Play(i.ToString()+"_Bored_Exit");
			break;
		case InfoAttitude.SCARED:
			animBase[i-1].Play(i.ToString()+"_Scared_Exit");
			break;
		default:	animBase[i-1].Stop();		break;
		}
		animBase[i-1].PlayQueued(i.ToString()+"_LookUp_Entry");
		animBase[i-1].PlayQueued(i.ToString()+"_LookUp_Idle");
	}
}
