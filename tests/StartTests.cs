/*
 * Drives whole game sessions through startup, the load screen, sign-in, the first-run tutorial,
 * menu dialogue and quitting, then checks the on-screen result through the session's Look text
 * dump and the UIManager panel fields. WaitForLabel polls Look while advancing engine time, Lines
 * reads the tutorial dialogue JSON, and Page reads the current tutorial sprite. Other tests cover
 * the state machine's enter and exit order, MessageRouter dispatch, and AnalyticsManager's bucket
 * edges. GameManager.State, UIManager.Instance and PlayerPrefs are shared globals, so each
 * assertion depends on the Run and WaitFor calls before it.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using Welderix.Util;
using Xunit;
using State = GameManager.GameState;

/// <summary>Start, load screen, sign-in, first-run tutorial, menu dialogue, quit.</summary>
public class StartTests
{
	static UIManager UI { get { return UIManager.Instance; } }

	/// <summary>Steps until look shows a label holding one of the texts; fails after the bound.</summary>
	static string WaitForLabel(GameSession s, float seconds, params string[] texts)
	{
		// Checks once at t=0, then after each 0.1 s of engine time, so seconds=0 still gets one
		// check; a larger bound gives about ten checks per second.
		for (float t = 0; t <= seconds; t += 0.1f)
		{
			foreach (string line in s.Look().Split('\n'))
				foreach (string text in texts)
					if (line.StartsWith("label ") && line.EndsWith(": " + text))
						return text;
			Engine.Run(0.1f);
		}
		Assert.Fail("no label among: " + string.Join(" | ", texts));
		// Never reached, because Assert.Fail throws; it is there only because the method must
		// return a string.
		return null;
	}

	/// <summary>Both characters' lines of every beat of a Tutorial/&lt;type&gt;.json.</summary>
	static List<string> Lines(string type)
	{
		TextAsset asset = (TextAsset)Resources.Load("Tutorial/" + type, typeof(TextAsset));
		List<string> lines = new List<string>();
		// Expects a top-level "dialogue" array of objects. Each beat adds dialogue01 and then
		// dialogue02, so index 0 and index 1 are the two lines of the first beat.
		foreach (object beat in (List<object>)((Dictionary<string, object>)Json.Deserialize(asset.text))["dialogue"])
		{
			lines.Add((string)((Dictionary<string, object>)beat)["dialogue01"]);
			lines.Add((string)((Dictionary<string, object>)beat)["dialogue02"]);
		}
		return lines;
	}

	static string Page()
	{
		// Reads the sprite name straight from the panel, so it is independent of the Look text.
		return UI._pnlTutorial.spriteTutorial.spriteName;
	}

	[Fact]
	public void LoadScreenSignInTutorialThenMenuAndSecondRunSkipsTutorial()
	{
		GameSession s = new GameSession();
		s.WaitFor(State.INTRO, 2);
		s.Run("wait 0.3");
		string[] hints = { Localization.Localize("LoadText1"), Localization.Localize("LoadText2"), Localization.Localize("LoadText3"), Localization.Localize("LoadText4") };
		// With a bound of 0 this checks right away, so one of the four hints must already be
		// showing 0.3 s into INTRO.
		WaitForLabel(s, 0, hints);
		float progress = UI._pnlLoad.progressBar.value;
		// Loading must be under way but not finished at this point.
		Assert.InRange(progress, 0.01f, 0.99f);

		s.WaitFor(State.MENU_INITIAL, 5);
		// Unity's overloaded == reports a destroyed object as null, which is how this tells
		// destruction apart from hiding.
		Assert.True(UI._pnlLoad == null);	// destroyed, not hidden
		string connecting = null;
		// Watches up to 60 frames while still in MENU_INITIAL and keeps the last text seen while
		// the connect panel was active. That panel may already be hidden again when the state
		// changes.
		for (int i = 0; i < 60 && GameManager.State == State.MENU_INITIAL; i++)
		{
			Engine.Step();
			if (UI._pnlConnect.gameObject.activeSelf)
				connecting = UI._pnlConnect.label.text;
		}
		Assert.Equal(Localization.Localize("ConnectGooglePlay"), connecting);
		s.WaitFor(State.MENU_TUTORIAL, 2);
		Assert.False(UI._pnlConnect.gameObject.activeSelf);
		Assert.False(UI._pnlPopup.gameObject.activeSelf);	// the startup sign-in failure shows no error

		s.Run("wait 0.5");
		Assert.Contains("label UIManager/PanelTutorial/", s.Look());
		Assert.Equal("Tutorial_01", Page());
		Assert.Contains("sprite UIManager/PanelTutorial/SpriteTutorial: Tutorial_01", s.Look());
		// Three Next presses move through pages 2 to 4; the Tutorial pref is still unset
		// afterwards.
		for (int page = 2; page <= 4; page++)
		{
			s.Run("press PanelTutorial.OnButton_Next");
			Assert.Contains("sprite UIManager/PanelTutorial/SpriteTutorial: Tutorial_0" + page, s.Look());
			Assert.Equal("Tutorial_0" + page, Page());
		}
		Assert.False(PlayerPrefs.HasKey("Tutorial"));
		// A fourth Next on page 4 ends the tutorial, stores Tutorial=1 and returns to MENU.
		s.Run("press PanelTutorial.OnButton_Next", "wait 1");
		Assert.Equal(State.MENU, GameManager.State);
		Assert.Equal(1, PlayerPrefs.GetInt("Tutorial"));
		Assert.DoesNotContain("PanelTutorial", s.Look());

		// Shares DataDir, so the new session sees Tutorial=1 and the test expects it to reach MENU
		// without the tutorial panel.
		GameSession again = new GameSession(s.DataDir);
		again.WaitFor(State.MENU, 5);
		again.Run("wait 0.5");
		Assert.False(UI._pnlTutorial.gameObject.activeSelf);
	}

	[Fact]
	public void MenuCharactersSpeakEnterLinesThenIdleLines()
	{
		GameSession s = new GameSession();
		s.ToMenu();
		List<string> enter = Lines("MenuEnter");
		// Within 3 s the first beat's first line appears, then its second line within 5 s, then
		// within 10 s any line from MenuIdle.
		WaitForLabel(s, 3, enter[0]);
		WaitForLabel(s, 5, enter[1]);
		WaitForLabel(s, 10, Lines("MenuIdle").ToArray());
	}

	[Fact]
	public void BackOnMenuAsksToQuitThenQuits()
	{
		GameSession s = new GameSession();
		s.ToMenu();
		// The first Escape on the menu only opens the quit popup; the second one requests the
		// quit.
		s.Run("wait 1", "key escape");
		Assert.Contains(": " + Localization.Localize("PopupQuit"), s.Look());
		Assert.False(Engine.QuitRequested);
		s.Run("key escape");
		Assert.True(Engine.QuitRequested);
	}

	/// <summary>
	/// Writes each callback into Owner, the list passed to the machine's constructor, so the log
	/// records the call order.
	/// </summary>
	class LoggedState : FSMState<List<string>, int>
	{
		readonly string name;
		public LoggedState(string name) { this.name = name; }
		public override void Enter() { Owner.Add(name + ".enter"); }
		public override void Execute() { Owner.Add(name + ".execute"); }
		public override void Exit() { Owner.Add(name + ".exit"); }
	}

	[Fact]
	public void StateMachine_EntersFirstState_ExitsOldBeforeEnteringNew()
	{
		List<string> log = new List<string>();
		FiniteStateMachine<List<string>, int> fsm = new FiniteStateMachine<List<string>, int>(log);
		fsm.AddState(0, new LoggedState("A"));
		fsm.AddState(1, new LoggedState("B"));
		fsm.Configure(1, 0);
		fsm.Enter();
		fsm.Execute();
		fsm.ChangeState(0);
		fsm.Execute();
		// The log shows that Configure's first argument (1, B) is entered first, and that B exits
		// before A enters on ChangeState.
		Assert.Equal(new[] { "B.enter", "B.execute", "B.exit", "A.enter", "A.execute" }, log);
	}

	[Fact]
	public void Router_DeliversToExactTypeInOrder_AndOldSceneHandlersAreGone()
	{
		new GameSession().ToMenu();	// its managers registered, then Reset destroys them
		GameSession s = new GameSession();
		s.ToGame();
		// Gives the game up to 10 s until the pellets line no longer reads 0.
		for (int i = 0; i < 100 && s.Look().Contains("\npellets 0\n"); i++)
			Engine.Run(0.1f);

		List<string> log = new List<string>();
		MessageRouter.Handler first = new MessageRouter.Handler();
		MessageRouter.Handler second = new MessageRouter.Handler();
		try
		{
			first.AddHandler<ScoreManager.ScoreIncreaseMessage>(m => log.Add("first " + m.ScoreAdd));
			second.AddHandler<ScoreManager.ScoreIncreaseMessage>(m => log.Add("second " + m.ScoreAdd));
			first.AddHandler<Message>(m => log.Add("base"));
			int score = ScoreManager.Score;
			// Only this scene's ScoreManager answers the pellet, once.
			MessageRouter.Instance.SendMessage(new ObjectManager.PelletCollectedMessage(Vector3.zero));
			// One pellet turns into a single ScoreIncreaseMessage of 25, given to handlers in the
			// order they were added. The handler for the base Message type never runs, because
			// dispatch goes only to the exact type.
			Assert.Equal(new[] { "first 25", "second 25" }, log);
			Assert.Equal(score + 25, ScoreManager.Score);

			first.RemoveAll();
			MessageRouter.Instance.SendMessage(new ScoreManager.ScoreIncreaseMessage(0, 7, Vector3.zero));
			Assert.Equal("second 7", log[log.Count - 1]);
			// Two entries come from the pellet and one from this message, so after RemoveAll the
			// first handler got nothing.
			Assert.Equal(3, log.Count);
		}
		finally
		{
			// Runs even when an assertion fails, so these handlers do not stay registered into
			// later tests.
			first.RemoveAll();
			second.RemoveAll();
		}
	}

	[Theory]
	[InlineData("score", new[] { 5000, 10000, 50000, 100000, 200000, 500000, 1000000, 2000000, 5000000, 10000000 }, new[] { "0 - 5,000", "5,000 - 10,000", "10,000 - 50,000", "50,000 - 100,000", "100,000 - 200,000", "200,000 - 500,000", "500,000 - 1,000,000", "1,000,000 - 2,000,000", "2,000,000 - 5,000,000", "5,000,000 - 10,000,000", "10,000,000+" })]
	[InlineData("multiplier", new[] { 5, 10, 15, 25, 50, 75, 100 }, new[] { "0 - 5", "5 - 10", "10 - 15", "15 - 25", "25 - 50", "50 - 75", "75 - 100", "100+" })]
	[InlineData("pellets", new[] { 50, 100, 200, 350, 500, 750, 1000 }, new[] { "0 - 50", "50 - 100", "100 - 200", "200 - 350", "350 - 500", "500 - 750", "750 - 1000", "1000+" })]
	[InlineData("enemies", new[] { 1, 5, 10, 15, 20, 30, 50 }, new[] { "0", "1 - 5", "5 - 10", "10 - 15", "15 - 20", "20 - 30", "30 - 50", "50+" })]
	[InlineData("time", new[] { 15, 30, 60, 90, 120, 180, 240, 300, 360, 420, 480 }, new[] { "0 - 15 Seconds", "15 - 30 Seconds", "30 - 60 Seconds", "60 - 90 Seconds", "90 - 120 Seconds", "120 - 180 Seconds", "180 - 240 Seconds", "240 - 300 Seconds", "300 - 360 Seconds", "360 - 420 Seconds", "420 - 480 Seconds", "480+ Seconds" })]
	public void Analytics_EachBucketHoldsItsLowerBoundButNotItsUpper(string kind, int[] bounds, string[] buckets)
	{
		// The integer getters floor their input, so bound - 0.01 becomes bound - 1. The time
		// getter takes the value as a float.
		Func<double, string> get = kind == "score" ? v => AnalyticsManager.GetScoreThreshold((int)Math.Floor(v))
			: kind == "multiplier" ? v => AnalyticsManager.GetMultiplierThreshold((int)Math.Floor(v))
			: kind == "pellets" ? v => AnalyticsManager.GetPelletThreshold((int)Math.Floor(v))
			: kind == "enemies" ? v => AnalyticsManager.GetEnemyThreshold((int)Math.Floor(v))
			: (Func<double, string>)(v => AnalyticsManager.GetTimeThreshold((float)v));
		Assert.Equal(buckets[0], get(-1));
		for (int i = 0; i < bounds.Length; i++)
		{
			// For score bound 5000: get(4999.99) floors to 4999 and gives "0 - 5,000", while
			// get(5000) gives "5,000 - 10,000". For enemies, 0.99 floors to 0 and gives "0", while
			// 1 gives "1 - 5".
			Assert.Equal(buckets[i], get(bounds[i] - 0.01));
			Assert.Equal(buckets[i + 1], get(bounds[i]));
		}
	}

	[Fact]
	public void Tutorial_IntroStopsAtFirstPage_OptionsTutorialWrapsBothWays()
	{
		GameSession s = new GameSession();
		s.WaitFor(State.MENU_TUTORIAL);
		// In the first-run tutorial, Previous on page 1 stays on page 1 instead of wrapping.
		s.Run("wait 0.5", "press PanelTutorial.OnButton_Previous");
		Assert.Equal("Tutorial_01", Page());
		s.Run("press PanelTutorial.OnButton_Next", "press PanelTutorial.OnButton_Previous");
		Assert.Equal("Tutorial_01", Page());
		s.ToMenu();

		// Opened from Options, the same panel wraps: Previous on page 1 goes to page 4, and Next
		// on page 4 goes back to page 1. The game stays in MENU_OPTIONS with the panel still
		// shown.
		s.Run("wait 1", "press UIManager.OnButton_Options", "wait 1", "press UIManager.OnButton_Tutorial", "wait 0.5");
		Assert.Equal(State.MENU_OPTIONS, GameManager.State);
		s.Run("press PanelTutorial.OnButton_Previous");
		Assert.Equal("Tutorial_04", Page());
		s.Run("press PanelTutorial.OnButton_Next");
		Assert.Equal("Tutorial_01", Page());
		Assert.Equal(State.MENU_OPTIONS, GameManager.State);
		Assert.True(UI._pnlTutorial.gameObject.activeSelf);
	}
}
