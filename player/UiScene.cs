// Start program (Unity's part): builds the UI of the main scene as the editor's scene file would:
// the UIManager object (UIRoot, child "UICamera") and the 15 panels it references, created
// inactive, with every widget their code touches, plus the button objects whose activity or
// collider the code toggles (recorded in Buttons for the `press` command).
using System.Collections.Generic;
using UnityEngine;
using SmoothMoves;

/// <summary>
/// Build is the only public entry; it fills the static Buttons table while it creates the objects,
/// so the table describes the objects of the latest build, and Commands reads it through
/// ButtonRefusal.
/// </summary>
public static class UiScene
{
	/// <summary>UI layer of every object built here (outside the tap mask 14/15).</summary>
	const int LAYER_UI = 5;

	/// <summary>
	/// Button objects keyed "TypeName.MethodName" (or "ObjectName.MethodName" for the store items),
	/// every button that calls the method: a press is refused unless one of them is active in the
	/// hierarchy with its collider enabled.
	/// </summary>
	public static readonly Dictionary<string, List<GameObject>> Buttons = new Dictionary<string, List<GameObject>>();

	public static void Build()
	{
		// Buttons is static, so without this clear a second Build would keep the earlier build's
		// buttons in every list beside the new ones, and each list would grow with every build.
		Buttons.Clear();

		// Root: far below the rooms, so UI colliders never overlap game objects
		GameObject root = new GameObject("UIManager");
		root.layer = LAYER_UI;
		root.transform.position = new Vector3(0f, -1000f, 0f);
		root.AddComponent<UIRoot>().manualHeight = 1195;
		UIManager ui = root.AddComponent<UIManager>();
		// Every panel builder below parents under this transform, so all panels are siblings under
		// the UIManager object.
		Transform r = root.transform;

		// Add makes a new child named UICamera at the root's local origin, so the camera shares
		// the root's place far below the rooms.
		Camera cam = Add<Camera>("UICamera", r);
		cam.orthographicSize = 1f;

		// Each builder returns its panel component, created inactive, and the builders record
		// their buttons as they go. Keys repeat across panels: ButtonBack in options and
		// ButtonMenu in results and store all land in the one list under
		// "UIManager.OnButton_Menu", so pressing that method is allowed while any one of them is
		// shown.
		ui._pnlLoad = BuildLoad(r);
		ui._pnlMenu = BuildMenu(r);
		ui._pnlOptions = BuildOptions(r);
		ui._pnlPause = BuildPause(r);
		ui._pnlGame = BuildGame(r);
		ui._pnlScore = BuildScore(r);
		ui._pnlDeath = BuildDeath(r);
		ui._pnlEndgame = BuildEndgame(r);
		ui._pnlResults = BuildResults(r);
		ui._pnlStore = BuildStore(r);
		ui._pnlStats = BuildStats(r);
		ui._pnlTutorial = BuildTutorial(r);
		ui._pnlInfo = BuildInfo(r);
		ui._pnlPopup = BuildPopup(r);
		ui._pnlConnect = BuildConnect(r);
	}

	#region Panels

	static PanelLoad BuildLoad(Transform r)
	{
		// Panel names the object after the type, here "PanelLoad", and gives it a UIPanel.
		PanelLoad p = Panel<PanelLoad>(r);
		Transform t = p.transform;
		p.labelLoad = Label("LabelLoad", t, Localization.Localize("LoadText1"));	// the scene's first hint
		p.progressBar = Add<UISlider>("ProgressBar", t);
		p.spriteGlobber = Sprite("SpriteGlobber", t, "Globber", -0.5f);
		Transform pellets = Obj("Pellets", t).transform;
		p.spritePellets = new UISprite[5];
		// The pellet sprites sit at x = -0.3 + 0.2 * i, that is -0.3, -0.1, 0.1, 0.3 and 0.5 for i
		// from 0 to 4, with the globber at -0.5 just left of the first.
		for (int i = 0; i < p.spritePellets.Length; i++)
			p.spritePellets[i] = Sprite("SpritePellet" + (i + 1), pellets, "Pellet", -0.3f + 0.2f * i);
		return p;
	}

	static PanelMenu BuildMenu(Transform r)
	{
		PanelMenu p = Panel<PanelMenu>(r);
		Transform t = p.transform;
		p.label = Label("LabelStart", t, "Tap to start");
		// The stored collider is the one ButtonRefusal checks, so turning colliderGame off makes a
		// press of PanelMenu.OnButton_Start come back as "is disabled".
		p.colliderGame = Button("ButtonStart", t, "PanelMenu.Start").GetComponent<Collider>();
		// One button, three keys: the UIManager handler and PanelMenu's press and release handlers
		// each get this button in their list.
		Transform options = Button("ButtonOptions", t, "UIManager.Options", "PanelMenu.Options_Press", "PanelMenu.Options_Release").transform;
		p.spriteOptions = Sprite("SpriteOptions", options, "Options");
		Transform store = Button("ButtonStore", t, "UIManager.Store", "PanelMenu.Store_Press", "PanelMenu.Store_Release").transform;
		p.spriteStore = Sprite("SpriteStore", store, "Store");
		p.spriteStoreIcon = Sprite("SpriteStoreIcon", store, "PickAxe");
		Transform offer = Button("ButtonOffer", t, "PanelMenu.Offer_Press", "PanelMenu.Offer_Release", "PanelMenu.Offer_Click").transform;
		p.objOffer = Sprite("Offer", offer, "VideoOffer").gameObject;
		return p;
	}

	static PanelOptions BuildOptions(Transform r)
	{
		PanelOptions p = Panel<PanelOptions>(r);
		Transform t = p.transform;
		// Button returns the button's GameObject, so the label is made a child of the button
		// rather than of the panel.
		p.labelStats = Label("LabelStats", Button("ButtonStats", t, "UIManager.Stats", "PanelOptions.Stats_Press", "PanelOptions.Stats_Release").transform, "Stats");
		p.labelTutorial = Label("LabelTutorial", Button("ButtonTutorial", t, "UIManager.Tutorial", "PanelOptions.Tutorial_Press", "PanelOptions.Tutorial_Release").transform, "Tutorial");
		p.spriteBack = Sprite("SpriteBack", Button("ButtonBack", t, "UIManager.Menu", "PanelOptions.Back_Press", "PanelOptions.Back_Release").transform, "Back");
		p.spriteSFX = Sprite("SpriteSFX", Button("ButtonSFX", t, "PanelOptions.ToggleSFX", "PanelOptions.ToggleSFX_Press", "PanelOptions.ToggleSFX_Release").transform, "SoundIcon");
		p.spriteMusic = Sprite("SpriteMusic", Button("ButtonMusic", t, "PanelOptions.ToggleMusic", "PanelOptions.ToggleMusic_Press", "PanelOptions.ToggleMusic_Release").transform, "MusicIcon");
		p.spriteLeaderboard = Sprite("SpriteLeaderboard", Button("ButtonLeaderboard", t, "PanelOptions.Rank", "PanelOptions.Rank_Press", "PanelOptions.Rank_Release").transform, "GooglePlay_02");
		p.spriteAchievements = Sprite("SpriteAchievements", Button("ButtonAchievements", t, "PanelOptions.Achievements", "PanelOptions.Achievements_Press", "PanelOptions.Achievements_Release").transform, "GooglePlay_03");
		return p;
	}

	static PanelPause BuildPause(Transform r)
	{
		PanelPause p = Panel<PanelPause>(r);
		Transform t = p.transform;
		p.labelTutorial = Label("LabelTutorial", Button("ButtonTutorial", t, "UIManager.Tutorial_Pause", "PanelPause.Tutorial_Press", "PanelPause.Tutorial_Release").transform, "Tutorial");
		p.labelMenu = Label("LabelMenu", Button("ButtonMenu", t, "UIManager.Menu_Pause", "PanelPause.Menu_Press", "PanelPause.Menu_Release").transform, "Menu");
		p.labelRetry = Label("LabelRetry", Button("ButtonRetry", t, "UIManager.Restart", "PanelPause.Retry_Press", "PanelPause.Retry_Release").transform, "Retry");
		p.spriteResume = Sprite("SpriteResume", Button("ButtonResume", t, "UIManager.Resume", "PanelPause.Resume_Press", "PanelPause.Resume_Release").transform, "Play");
		p.spriteSFX = Sprite("SpriteSFX", Button("ButtonSFX", t, "PanelPause.ToggleSFX", "PanelPause.ToggleSFX_Press", "PanelPause.ToggleSFX_Release").transform, "SoundIcon");
		p.spriteMusic = Sprite("SpriteMusic", Button("ButtonMusic", t, "PanelPause.ToggleMusic", "PanelPause.ToggleMusic_Press", "PanelPause.ToggleMusic_Release").transform, "MusicIcon");
		return p;
	}

	static PanelGame BuildGame(Transform r)
	{
		PanelGame p = Panel<PanelGame>(r);
		// The game panel holds only the pause button and its sprite.
		p.spritePause = Sprite("SpritePause", Button("ButtonPause", p.transform, "UIManager.Pause", "PanelGame.Pause_Press", "PanelGame.Pause_Release").transform, "Pause");
		return p;
	}

	static PanelScore BuildScore(Transform r)
	{
		PanelScore p = Panel<PanelScore>(r);
		Transform t = p.transform;
		p.labelScore = Label("LabelScore", t, "0");
		p.labelMultiplier = Label("LabelMultiplier", t, "x 1");
		p.labelRetries = Label("LabelRetries", t, "");
		p.labelScoreWorld = Label("LabelScoreWorld", t, "");
		// At alpha 0 the Shown test in Look skips this label, even once it has text, until the
		// code raises its alpha.
		p.labelScoreWorld.alpha = 0f;
		p.labelMultiplierWorld = Label("LabelMultiplierWorld", t, "");
		p.labelMultiplierWorld.alpha = 0f;
		return p;
	}

	static PanelDeath BuildDeath(Transform r)
	{
		PanelDeath p = Panel<PanelDeath>(r);
		// The animation is parented on the UI root, not on the panel, so it stays active while the
		// panel is inactive; Bones gives it the root's UI layer.
		p.animBase = Anim("AnimDeath", r);
		// Everything under Objects is inactive in the hierarchy until the code activates it, so
		// the retry button's presses are refused as "not shown" until then.
		p.panelObjects = Obj("Objects", p.transform, false);
		Transform o = p.panelObjects.transform;
		p.spriteTimer = Sprite("SpriteTimer", o, "Timer");
		// The timer sprite starts fully filled.
		p.spriteTimer.fillAmount = 1f;
		p.labelInfo = Label("LabelInfo", o, "Retry?");
		p.labelCost = Label("LabelCost", Button("ButtonRetry", o, "UIManager.Retry", "PanelDeath.Press", "PanelDeath.Release").transform, "");
		return p;
	}

	static PanelEndgame BuildEndgame(Transform r)
	{
		PanelEndgame p = Panel<PanelEndgame>(r);
		Transform t = p.transform;
		p.animBase = Anim("AnimEndgame", r);
		p.labelInfo = Label("LabelInfo", t, "");
		p.prizeVFX = Add<ParticleSystem>("PrizeVFX", t);

		// Prize minigame: the big button (armed by DelayedEnable) and the three prize slots
		p.minigameObjects = Obj("MinigameObjects", t, false);
		p.buttonPrize = Button("ButtonPrize", p.minigameObjects.transform, "PanelEndgame.SelectPrize", "PanelEndgame.SelectPrizePress", "PanelEndgame.SelectPrizeRelease");
		// The button sits under the inactive MinigameObjects and has its collider off, so it is
		// refused as "not shown" first and as "is disabled" once shown, until the collider is
		// turned on.
		p.buttonPrize.GetComponent<Collider>().enabled = false;
		p.spritePrizes = new UISprite[3];
		for (int i = 0; i < p.spritePrizes.Length; i++)
		{
			p.spritePrizes[i] = Sprite("SpritePrize" + (i + 1), p.minigameObjects.transform, "Evil");
			// Alpha 0 keeps the prize slots out of Look's sprite lines until they are faded in.
			p.spritePrizes[i].alpha = 0f;
		}

		// Stats toggle and the score chart it shows
		p.buttonStats = Button("ButtonStats", t, "PanelEndgame.Stats", "PanelEndgame.Stats_Press", "PanelEndgame.Stats_Release");
		p.labelButton = Label("LabelButton", p.buttonStats.transform, "Stats");
		p.statsObjects = Obj("StatsObjects", t, false);
		Transform s = p.statsObjects.transform;
		p.labelPellets = Label("LabelPellets", s, "");
		p.labelEnemies = Label("LabelEnemies", s, "");
		p.labelChasers = Label("LabelChasers", s, "");
		p.labelRooms = Label("LabelRooms", s, "");
		p.circlePellets = Sprite("CirclePellets", s, "Circle");
		p.circleEnemies = Sprite("CircleEnemies", s, "Circle");
		p.circleChasers = Sprite("CircleChasers", s, "Circle");
		p.circleRooms = Sprite("CircleRooms", s, "Circle");
		// ButtonRank calls only PanelEndgame.Rank; its key differs from the options panel's Rank
		// because the type name is part of the key.
		p.spriteRanks = Sprite("SpriteRanks", Button("ButtonRank", s, "PanelEndgame.Rank").transform, "GooglePlay");

		// Shown once the prize is collected
		p.endgameObjects = Obj("EndgameObjects", t, false);
		// The returned object is dropped; the button is reached only through its entries in
		// Buttons and its place under EndgameObjects.
		Button("ButtonEnd", p.endgameObjects.transform, "UIManager.End", "PanelEndgame.End_Press", "PanelEndgame.End_Release");
		return p;
	}

	static PanelResults BuildResults(Transform r)
	{
		PanelResults p = Panel<PanelResults>(r);
		Transform t = p.transform;
		p.animBase = Anim("AnimResults", r);
		p.minionVFX = Add<ParticleSystem>("MinionVFX", t);
		p.colorVFX = Add<ParticleSystem>("ColorVFX", t);
		// Sparks is made before any other child of ColorVFX, so it is child index 0 there.
		Add<ParticleSystem>("Sparks", p.colorVFX.transform);	// GetChild(0).particleSystem
		p.levelVFX = Add<ParticleSystem>("LevelVFX", t);

		p.experienceObjects = Obj("ExperienceObjects", t, false);
		Transform e = p.experienceObjects.transform;
		p.sliderExperience = Add<UISlider>("SliderExperience", e);
		p.labelLevel = Label("LabelLevel", e, "");
		p.labelReward = Label("LabelReward", e, "");
		p.spriteReward = Sprite("SpriteReward", e, "PickAxe");

		p.endgameObjects = Obj("EndgameObjects", t, false);
		Transform g = p.endgameObjects.transform;
		p.labelPellets = Label("LabelPellets", g, "");
		p.labelEnemies = Label("LabelEnemies", g, "");
		p.labelChasers = Label("LabelChasers", g, "");
		p.labelRooms = Label("LabelRooms", g, "");
		p.spriteRanks = Sprite("SpriteRanks", g, "GooglePlay");
		// Both buttons are kept only in Buttons, under UIManager keys that other panels share.
		Button("ButtonReset", g, "UIManager.Reset", "PanelResults.Reset_Press", "PanelResults.Reset_Release");
		Button("ButtonMenu", g, "UIManager.Menu", "PanelResults.Menu_Press", "PanelResults.Menu_Release");
		return p;
	}

	static PanelStore BuildStore(Transform r)
	{
		PanelStore p = Panel<PanelStore>(r);
		Transform t = p.transform;
		p.animBase = Anim("AnimStore", r);

		p.staticObjects = Obj("StaticObjects", t, false);
		p.labelLevel = Label("LabelLevel", p.staticObjects.transform, "");
		p.staticMenuObjects = Obj("StaticMenuObjects", t, false);
		p.labelRetries = Label("LabelRetries", p.staticMenuObjects.transform, "");
		// Back, options and this store button all add to the one UIManager.OnButton_Menu list.
		p.spriteMenu = Sprite("SpriteMenu", Button("ButtonMenu", p.staticMenuObjects.transform, "UIManager.Menu", "PanelStore.Menu_Press", "PanelStore.Menu_Release").transform, "Back");

		// The three hammer packs, given IAP data in SKU order by PanelStore.InitializeIAP
		p.storeObjects = Obj("StoreObjects", t, false);
		// The array order, small, medium then large, is the order the items are matched with.
		p.storeItems = new StoreItem[]
		{
			Item("StoreItemHammer1", p.storeObjects.transform, PanelStore.ItemType.RETRIES_SMALL, "", ""),
			Item("StoreItemHammer2", p.storeObjects.transform, PanelStore.ItemType.RETRIES_MEDIUM, "", ""),
			Item("StoreItemHammer3", p.storeObjects.transform, PanelStore.ItemType.RETRIES_LARGE, "", ""),
		};

		// The video offer, shown with a tween while ads are on
		p.adObjects = Obj("AdObjects", t, false);
		Fade(p.adObjects);
		// The key uses the object name, here "StoreItemVideo.OnButton_Purchase", because all four
		// items share the StoreItem type and a type-named key could not tell them apart.
		Item("StoreItemVideo", p.adObjects.transform, PanelStore.ItemType.RETRIES_AD, "Free Hammer", "Watch Video");
		return p;
	}

	static PanelStats BuildStats(Transform r)
	{
		PanelStats p = Panel<PanelStats>(r);
		p.tween = Fade(p.gameObject);	// on the panel: its callback is the panel's OnTween_Disable
		p.statGrid = Add<UIGrid>("StatGrid", p.transform).transform;
		// The template row is made under the grid, so its clones can share its parent.
		ItemStat row = Add<ItemStat>("00_Stat", p.statGrid);	// template row; Initialize clones it per stat
		row.labelName = Label("LabelName", row.transform, "");
		row.labelValue = Label("LabelValue", row.transform, "");
		row.spriteBackground = Sprite("SpriteBackground", row.transform, "StatRow");
		return p;
	}

	static PanelTutorial BuildTutorial(Transform r)
	{
		PanelTutorial p = Panel<PanelTutorial>(r);
		Transform t = p.transform;
		p.tween = Fade(p.gameObject);	// on the panel: its callback is the panel's OnTween_Disable
		p.spriteTutorial = Sprite("SpriteTutorial", t, "Tutorial_01");
		Label("LabelTitle", t, "How to play");
		p.circleColor = new Color(1f, 0.8f, 0f, 1f);
		Transform circles = Obj("Circles", t).transform;
		p.spriteCircles = new UISprite[4];	// one circle per tutorial page
		for (int i = 0; i < p.spriteCircles.Length; i++)
			p.spriteCircles[i] = Sprite("Circle" + (i + 1), circles, "Circle", -0.15f + 0.1f * i);
		// Next and Previous each record a single key, with no press or release handlers.
		Button("ButtonNext", t, "PanelTutorial.Next");
		Button("ButtonPrevious", t, "PanelTutorial.Previous");
		return p;
	}

	static PanelInfo BuildInfo(Transform r)
	{
		PanelInfo p = Panel<PanelInfo>(r);
		Transform t = p.transform;
		p.labelInfo = Label("LabelInfo", t, "");
		p.labelInfoIdle = Label("LabelInfoIdle", t, "");
		p.dialogueArrow = Sprite("DialogueArrow", t, "Arrow");
		p.dialogueArrow.alpha = 0f;
		p.animBase = new BoneAnimation[] { Anim("AnimInfoLeft", t), Anim("AnimInfoRight", t) };
		// Both speaker animations start inactive, and since they sit under the panel they stay
		// hidden after it is shown until the code turns one on.
		p.animBase[0].gameObject.SetActive(false);
		p.animBase[1].gameObject.SetActive(false);
		return p;
	}

	static PanelPopup BuildPopup(Transform r)
	{
		PanelPopup p = Panel<PanelPopup>(r);
		Transform t = p.transform;
		p.labelInfo = Label("LabelInfo", t, "");
		p.labelButton = Label("LabelButton", Button("ButtonClose", t, "PanelPopup.Close").transform, "OK");
		p.buttonDecline = Button("ButtonDecline", t, "PanelPopup.Decline");
		Label("LabelDecline", p.buttonDecline.transform, "NO");
		// The label is added before the button is deactivated, so both are hidden; a press of
		// PanelPopup.OnButton_Decline is refused as "not shown" until the code activates the
		// button.
		p.buttonDecline.SetActive(false);
		return p;
	}

	static PanelConnect BuildConnect(Transform r)
	{
		PanelConnect p = Panel<PanelConnect>(r);
		p.label = Label("LabelConnect", p.transform, "");
		return p;
	}

	#endregion

	#region Helpers

	/// <summary>A UI-layer object under parent, active or not.</summary>
	static GameObject Obj(string name, Transform parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.layer = LAYER_UI;
		// The local position is reset right after parenting, so each object lands at its parent's
		// origin whatever the parent's place, -1000 below for the root's children.
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		// Deactivating only this object leaves its later children active in themselves but
		// inactive in the hierarchy, which is what Look and ButtonRefusal test.
		if (!active) go.SetActive(false);
		return go;
	}

	static T Add<T>(string name, Transform parent) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	/// <summary>A panel object named like its type, with a UIPanel, created inactive.</summary>
	static T Panel<T>(Transform root) where T : Component
	{
		// The type name as object name lets GameObject.Find locate an active panel by that name.
		GameObject go = Obj(typeof(T).Name, root, false);
		go.AddComponent<UIPanel>();
		return go.AddComponent<T>();
	}

	static UILabel Label(string name, Transform parent, string text)
	{
		UILabel l = Add<UILabel>(name, parent);
		l.text = text;
		return l;
	}

	static UISprite Sprite(string name, Transform parent, string sprite, float x = 0f)
	{
		UISprite s = Add<UISprite>(name, parent);
		s.spriteName = sprite;
		// Only x is set; y and z stay 0, so sprites given no x stay at their parent's origin.
		s.transform.localPosition = new Vector3(x, 0f, 0f);
		return s;
	}

	/// <summary>
	/// An NGUI button object (BoxCollider) recorded in Buttons under each method it calls, written
	/// "Type.Method" without the "OnButton_" prefix.
	/// </summary>
	static GameObject Button(string name, Transform parent, params string[] keys)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<BoxCollider>();
		foreach (string key in keys)
		{
			List<GameObject> list;
			// The prefix goes in after the first dot, so "PanelMenu.Start" becomes
			// "PanelMenu.OnButton_Start"; a key with no dot would get it at the front.
			string k = key.Insert(key.IndexOf('.') + 1, "OnButton_");
			// One list per key, created on first use; a button with several keys appears in
			// several lists.
			if (!Buttons.TryGetValue(k, out list))
				Buttons[k] = list = new List<GameObject>();
			list.Add(go);
		}
		return go;
	}

	static StoreItem Item(string name, Transform parent, PanelStore.ItemType type, string title, string cost)
	{
		// The StoreItem goes on the button object itself, so the item and the collider that
		// ButtonRefusal checks share one object.
		StoreItem item = Button(name, parent, name + ".Purchase").AddComponent<StoreItem>();
		item.item = type;
		item.labelTitle = Label("LabelTitle", item.transform, title);
		item.labelCost = Label("LabelCost", item.transform, cost);
		return item;
	}

	/// <summary>A SmoothMoves animation with its mesh renderer (blank art).</summary>
	static BoneAnimation Anim(string name, Transform parent)
	{
		return MainScene.Bones(name, parent, Vector3.zero);
	}

	/// <summary>A fade-in on go (its UIPanel or widget) that waits for Play(true/false).</summary>
	static TweenAlpha Fade(GameObject go)
	{
		TweenAlpha tw = go.AddComponent<TweenAlpha>();
		tw.from = 0f;
		tw.to = 1f;
		tw.duration = 0.25f;
		// Disabled so the fade does not start on its own; UITweener runs only while enabled, here
		// from alpha 0 to 1 over a quarter second.
		tw.enabled = false;
		return tw;
	}

	#endregion
}
