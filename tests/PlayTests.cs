/*
 * Drives play through GameSession's text commands and checks the results in live game objects, the
 * manager singletons and the `look` text. Most tests start from Play, which enters a game and
 * stops enemy spawning so that only the mechanics under test act. EatUntil, Collect and
 * CompleteRoom advance the game until a condition holds and then assert that it did. Body,
 * TheBonus, Flat and Seen read positions on the floor plane so they can be compared with tap
 * targets, and non-public fields are read by reflection where the tests need them.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Welderix.Util;
using Xunit;
using State = GameManager.GameState;

/// <summary>Start, steering, pellets, bonuses, patterns and rooms.</summary>
public class PlayTests
{
	/// <summary>
	/// Takes the first SwarmBase found, so it assumes a single globber body; the position includes
	/// height, which Flat drops.
	/// </summary>
	static Vector3 Body { get { return UnityEngine.Object.FindObjectsOfType<SwarmBase>()[0].transform.position; } }
	/// <summary>
	/// The first Bonus found; it exists even when no bonus is in play, so tests check its Alive
	/// flag rather than whether it can be found.
	/// </summary>
	static Bonus TheBonus { get { return UnityEngine.Object.FindObjectsOfType<Bonus>()[0]; } }

	/// <summary>The clip the stand-in animation plays now.</summary>
	static string Clip(SmoothMoves.BoneAnimation a)
	{
		// Reads the non-public mCurrent field by reflection; if the field is renamed, GetField
		// returns null and this line throws.
		return (string)typeof(SmoothMoves.BoneAnimation).GetField("mCurrent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(a);
	}

	/// <summary>
	/// Returns only the first count from GetStats, which the score checks treat as pellets eaten at
	/// 25 points each.
	/// </summary>
	static int Eaten()
	{
		int p, e, c, r;
		ScoreManager.Instance.GetStats(out p, out e, out c, out r);
		return p;
	}

	/// <summary>
	/// Invariant culture and one decimal give the command parser a dot separator whatever the
	/// locale, e.g. (3.14, 0, -7.96) gives "tap 3.1 -8.0".
	/// </summary>
	static string Tap(Vector3 v)
	{
		return string.Format(CultureInfo.InvariantCulture, "tap {0:0.0} {1:0.0}", v.x, v.z);
	}

	/// <summary>The globber's place as `look` prints it ("swarm SINGLE at x z").</summary>
	static Vector3 Seen(string look)
	{
		// Splits "swarm SINGLE at 10.0 0.0" into [swarm, SINGLE, at, 10.0, 0.0] and takes words 3
		// and 4 as x and z; First throws if the globber is not in single mode.
		string[] words = look.Split('\n').First(l => l.StartsWith("swarm SINGLE at ")).Split(' ');
		return new Vector3(float.Parse(words[3], CultureInfo.InvariantCulture), 0, float.Parse(words[4], CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Height is zeroed, so a body floating above its target still counts as there, e.g. (3, 1, 4)
	/// to (0, 0, 0) gives 5.
	/// </summary>
	static float Flat(Vector3 a, Vector3 b)
	{
		return new Vector3(a.x - b.x, 0, a.z - b.z).magnitude;
	}

	/// <summary>Into play with the enemy spawner stopped (the game's own call), so nothing kills the globber.</summary>
	static GameSession Play()
	{
		GameSession s = new GameSession();
		s.ToGame();
		// Called only after ToGame, with the game already in play.
		ObjectManager.Instance.StopEnemySpawningRoutines();
		return s;
	}

	/// <summary>Taps the nearest living pellet every 0.3 s until done, failing after the given seconds.</summary>
	static void EatUntil(GameSession s, Func<bool> done, float seconds)
	{
		// Time advances in 0.3 s steps that match the wait below, so the limit is in game time: 15
		// s allows 50 passes.
		for (float t = 0; t < seconds && !done(); t += 0.3f)
		{
			// Re-picks the living pellet nearest the globber on every pass, because pellets walk
			// and flee and the last target may have moved or been eaten.
			Pellet next = UnityEngine.Object.FindObjectsOfType<Pellet>().Where(p => p.isAlive)
				.OrderBy(p => Flat(p.transform.position, Body)).FirstOrDefault();
			// With no living pellet the pass only waits, giving new pellets time to spawn.
			if (next != null)
			{
				s.Run(Tap(next.transform.position));
			}
			s.Run("wait 0.3");
		}
		// Checked again after the loop, so a timeout fails the test instead of returning quietly.
		Assert.True(done());
	}

	/// <summary>Waits for the bonus to settle, then taps it.</summary>
	static void Collect(GameSession s)
	{
		// Waits up to 3 s (30 x 0.1) for Decay, because before that the bonus is still moving, as
		// the flight check in the bonus test measures.
		for (int i = 0; i < 30 && TheBonus._state != Bonus.States.Decay; i++)
			s.Run("wait 0.1");
		// Taps the bonus where it has settled, then gives the globber 2 s to walk there and pick
		// it up.
		s.Run(Tap(TheBonus.transform.position), "wait 2");
	}

	/// <summary>Sends the message ObjectManager sends when a pattern's pellets are all eaten, until the room completes.</summary>
	static void CompleteRoom()
	{
		// Each message completes one pattern, and the loop stops as soon as the room reports
		// complete, so it sends at most three.
		for (int i = 0; i < 3 && !RoomManager.Complete; i++)
			MessageRouter.Instance.SendMessage(new ObjectManager.PatternCompleteMessage());
		Assert.True(RoomManager.Complete);
	}

	[Fact]
	public void StartGoesThroughPregameIntoTheFirstRoom()
	{
		GameSession s = new GameSession();
		s.ToMenu();
		Assert.Equal(1f, ObjectManager.Instance.LoadProgress);
		s.Run("press PanelMenu.OnButton_Start");
		Assert.Equal(State.PREGAME, GameManager.State);
		// Together with the next wait, this bounds PREGAME to between 0.6 s and 0.9 s: the game is
		// still in PREGAME after 0.6 s and in GAME after 0.3 s more.
		s.Run("wait 0.6");
		Assert.Equal(State.PREGAME, GameManager.State);
		string look = s.Run("wait 0.3", "look");
		Assert.Equal(State.GAME, GameManager.State);
		Assert.Contains("room 1 NORMAL", look);
		Assert.Contains("label UIManager/PanelScore/LabelScore: 0", look);
		Assert.Contains("label UIManager/PanelScore/LabelMultiplier: x 1", look);
		Assert.Contains("label UIManager/PanelScore/LabelRetries: x " + GameManager.Instance.SaveData.Retries, look);

		// A second GameManager destroys itself and leaves the running game and the store alone.
		new GameObject("GameManager").AddComponent<GameManager>();
		Assert.Equal(State.GAME, GameManager.State);
		Assert.True(IAP.IAPAvailable);

		// A restart clears the chaser and a live bonus along with the pellets and enemies.
		ObjectManager.Instance.SpawnEnemy(new Vector3(0, ObjectManager.HEIGHT_ENEMY, 0), true);
		ObjectManager.Instance.SpawnMultiplier(new Vector3(5, 0.4f, 5));
		// Restart is pressed from the pause screen; the 0.5 s wait first lets the spawned chaser
		// and bonus appear.
		s.Run("wait 0.5", "press UIManager.OnButton_Pause", "wait 1", "press UIManager.OnButton_Restart");
		Assert.DoesNotContain("enemy chaser", s.Look());
		// The bonus object remains after the restart, and only its Alive flag shows that it was
		// cleared.
		Assert.False(TheBonus.Alive);
	}

	[Fact]
	public void TapOnTheFloorWalksTheGlobberThere()
	{
		GameSession s = Play();
		Vector3 start = Body;
		s.Run("tap 10 0", "wait 0.5");
		Vector3 on = Body;
		// After 0.5 s the body must have moved more than 3 units and come more than 3 units nearer
		// (10, 0, 0), so it walks toward the tap.
		Assert.True(Flat(on, start) > 3 && Flat(on, new Vector3(10, 0, 0)) < Flat(start, new Vector3(10, 0, 0)) - 3);
		s.Run("wait 2.5");
		// Seen reads the position from `look`, so this also checks that the text agrees with the
		// body; within 1 unit counts as arrived.
		Assert.True(Flat(Seen(s.Look()), new Vector3(10, 0, 0)) < 1);
		// A second, distant tap checks that a new target replaces the old one.
		s.Run("tap -15 20", "wait 3");
		Assert.True(Flat(Seen(s.Look()), new Vector3(-15, 0, 20)) < 1);
	}

	[Fact]
	public void PelletsSpawnFromTilesWalkFleeAndAreEaten()
	{
		GameSession s = Play();
		s.Run("wait 1.5");
		Room room = RoomManager.Instance.CurrentRoom;
		// Tile positions of the first spawn pattern; every living pellet must start within 6 units
		// of one of them.
		Vector3[] tiles = room.patternManager.spawnPatterns[0].spawnTiles.Select(t => t.transform.position).ToArray();
		Pellet[] alive = UnityEngine.Object.FindObjectsOfType<Pellet>().Where(p => p.isAlive).ToArray();
		Assert.NotEmpty(alive);
		Assert.All(alive, p => Assert.True(tiles.Min(t => Flat(t, p.transform.position)) < 6));
		// Waits up to 6 s for the first pellet to reach Walk, so the time spent spawning is not
		// measured.
		for (int i = 0; i < 60 && alive[0]._state != Pellet.States.Walk; i++)
			s.Run("wait 0.1");
		Vector3 was = alive[0].transform.position;
		s.Run("wait 1");
		Assert.True(Flat(was, alive[0].transform.position) > 1);
		// A second of game time walks the pellet its own speed, whatever the frame rate.
		float walk = (float)typeof(Pellet).GetField("_speedWalk", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(alive[0]);
		// The 0.9 factor allows for frame steps: with a walk speed of 4, the pellet must cover
		// more than 3.6 units in the second.
		Assert.True(Flat(was, alive[0].transform.position) > 0.9f * walk);

		bool fled = false;
		// fled is OR-ed on every pass, so a pellet seen fleeing at any point counts even if it is
		// eaten later; the same lambda also ends the loop at one pellet eaten.
		EatUntil(s, () => { fled |= UnityEngine.Object.FindObjectsOfType<Pellet>().Any(p => p._state == Pellet.States.Run); return Eaten() >= 1; }, 15);
		Assert.True(fled);
		// At multiplier 1 each pellet is worth 25 points, so the score equals 25 times the count.
		Assert.Equal(25 * Eaten(), ScoreManager.Score);
		// The trailing newline makes the match exact, so a longer number that starts with the same
		// digits fails.
		Assert.Contains("LabelScore: " + ScoreManager.Score + "\n", s.Look());
	}

	[Fact]
	public void BonusesRaiseTheMultiplierAndAddAHammer()
	{
		GameSession s = Play();
		// The tenth pellet eaten spawns the multiplier bonus, as the score test checks.
		EatUntil(s, () => Eaten() >= 10, 40);
		Collect(s);
		Assert.Equal(2, ScoreManager.Multiplier);
		Assert.Contains("LabelMultiplier: x 2", s.Look());
		// At x 2 the swarm speed is the base plus two increments, compared to three decimals.
		Assert.Equal(SwarmBase.SPEED_BASE + 2 * SwarmBase.SPEED_INCREMENT, SwarmManager.Instance.Speed, 3);

		int hammers = GameManager.Instance.SaveData.Retries;
		// At x 50 the bonus speed is 35 + 0.6 x 50 = 65: each 0.02 s step moves 1.3, then 0.3; 8 in 0.1 s.
		ScoreManager.Instance.AddMultiplier(48);
		// Spawned 5 units from the body; the two 0.1 s waits that follow measure one slice of its
		// flight.
		ObjectManager.Instance.SpawnRetry(Body + new Vector3(0, 0, 5));
		s.Run("wait 0.1");
		Vector3 flying = TheBonus.transform.position;
		s.Run("wait 0.1");
		Assert.True(Flat(flying, TheBonus.transform.position) > 6);
		Collect(s);
		// A retry bonus adds exactly one hammer, shown in both the save and the retries label.
		Assert.Equal(hammers + 1, GameManager.Instance.SaveData.Retries);
		Assert.Contains("LabelRetries: x " + (hammers + 1), s.Look());
	}

	[Fact]
	public void ClearedPatternsOpenTheDoorsToTheNextRoom()
	{
		GameSession s = Play();
		// Allows 90 s of game time to clear every pattern; the room holds 20 pellets in all.
		EatUntil(s, () => RoomManager.Complete, 90);
		Assert.Equal(20, Eaten());
		float p, e, c, r;
		ScoreManager.Instance.GetScoreStats(out p, out e, out c, out r);
		// Each pattern scores 750 times the current multiplier, so the room score is a positive
		// whole multiple of 750.
		Assert.True(r >= 750 && r % 750 == 0);
		// A complete room enables every door collider, which is what lets a door tap exit.
		Assert.All(RoomManager.Instance.doors, d => Assert.True(d.collider.enabled));

		// A chaser still in the room left behind is cleared when the next room is entered.
		s.Run("door right", "wait 0.5");
		ObjectManager.Instance.SpawnEnemy(new Vector3(0, ObjectManager.HEIGHT_ENEMY, 0), true);
		// Waits up to 10 s until the current room is no longer the one at x = 0, that is, until
		// the next room has become current.
		for (int k = 0; k < 100 && RoomManager.Instance.CurrentRoom.transform.position.x == 0; k++)
			s.Run("wait 0.1");
		Assert.DoesNotContain("enemy chaser", s.Look());

		string look = s.Run("wait 6", "look");
		Assert.Contains("room 2 FAST", look);
		// A right-hand exit enters 30 units left of the new room's centre, as the room-cycle test
		// checks, which here is (70, 0, 0).
		Assert.True(Flat(Seen(look), new Vector3(70, 0, 0)) < 1);
		Assert.All(RoomManager.Instance.doors, d => Assert.False(d.collider.enabled));

		// A room's first pattern is any but the last, which the final pick keeps.
		PatternManager patterns = RoomManager.Instance.CurrentRoom.patternManager;
		FieldInfo current = typeof(PatternManager).GetField("_currentPattern", BindingFlags.NonPublic | BindingFlags.Instance);
		// Starts a pattern 20 times, reads _currentPattern by reflection each time, and keeps the
		// distinct sorted indices.
		int[] firsts = Enumerable.Range(0, 20).Select(i => { patterns.StartPattern(); return patterns.spawnPatterns.IndexOf((SpawnPattern)current.GetValue(patterns)); }).Distinct().OrderBy(i => i).ToArray();
		Assert.Equal(new[] { 0, 1 }, firsts);

		// Back in the menu the open doors of a complete room show closed again.
		CompleteRoom();
		s.Run("press UIManager.OnButton_Pause", "wait 1", "press UIManager.OnButton_Menu_Pause");
		s.WaitFor(State.MENU);
		Assert.All(RoomManager.Instance.doors, d => Assert.False(d.collider.enabled));
		// Clip reads the non-public clip name; each door must be playing Closing.
		Assert.All(RoomManager.Instance.doors, d => Assert.Equal("Closing", Clip(d.animBase)));
	}

	[Fact]
	public void Score_PelletIs25TimesMultiplier_TenthSpawnsBonus_PatternIs750TimesMultiplier()
	{
		GameSession s = Play();
		Vector3 at = new Vector3(5, 0.4f, 5);
		// Nine pellets at multiplier 1 give 9 x 25 = 225 points and no bonus yet.
		for (int i = 1; i <= 9; i++)
			MessageRouter.Instance.SendMessage(new ObjectManager.PelletCollectedMessage(at));
		Assert.Equal(9 * 25, ScoreManager.Score);
		Assert.False(TheBonus.Alive);
		// The tenth pellet spawns the bonus exactly where that pellet was.
		MessageRouter.Instance.SendMessage(new ObjectManager.PelletCollectedMessage(at));
		Assert.True(TheBonus.Alive);
		Assert.Equal(at, TheBonus.transform.position);

		// Takes the multiplier from 1 to 3, so the next pellet is worth 3 x 25 = 75 and a
		// completed pattern 3 x 750 = 2250.
		ScoreManager.Instance.AddMultiplier(2);
		MessageRouter.Instance.SendMessage(new ObjectManager.PelletCollectedMessage(at));
		Assert.Equal(10 * 25 + 3 * 25, ScoreManager.Score);
		MessageRouter.Instance.SendMessage(new ObjectManager.PatternCompleteMessage());
		Assert.Equal(10 * 25 + 3 * 25 + 3 * 750, ScoreManager.Score);
	}

	[Fact]
	public void Rooms_CycleInOrder_WithExitAndEnterTargetsPerDoor()
	{
		GameSession s = Play();
		string[] doors = { "up", "left", "down", "right" };
		Vector3[] exits = { new Vector3(0, 0, 50), new Vector3(-40, 0, 0), new Vector3(0, 0, -50), new Vector3(40, 0, 0) };
		Vector3[] enters = { new Vector3(0, 0, -40), new Vector3(30, 0, 0), new Vector3(0, 0, 40), new Vector3(-30, 0, 0) };
		string[] next = { "room 2 FAST", "room 3 CHASER", "room 4 ALL", "room 1 NORMAL" };
		for (int i = 0; i < 4; i++)
		{
			Vector3 from = RoomManager.Instance.CurrentRoom.transform.position;
			CompleteRoom();
			s.Run("door " + doors[i]);
			// The door index cast to ObjectManager.Direction must give the exit direction, so the
			// order up, left, down, right follows that enum.
			Assert.Equal((ObjectManager.Direction)i, RoomManager.Instance.ExitDirection);
			Assert.Equal(from + exits[i], RoomManager.Instance.ExitTarget);
			// Waits up to 10 s while the swarm is still exiting or in transition.
			for (int k = 0; k < 100 && (SwarmManager.Instance.Exiting || SwarmManager.Instance.Transition); k++)
				s.Run("wait 0.1");
			ObjectManager.Instance.StopEnemySpawningRoutines();
			Assert.Contains(next[i], s.Look());
			Assert.True(Flat(Body, RoomManager.Instance.CurrentRoom.transform.position + enters[i]) < 1);
		}
	}

	[Fact]
	public void Input_FloorTapSetsTarget_DoorTapExitsOnlyInACompleteRoom()
	{
		GameSession s = Play();
		s.Run("door right", "wait 3");
		Assert.False(SwarmManager.Instance.Exiting);
		// Before the room is complete, tapping the right-hand door (index 3) only walks the
		// globber up to it; no exit starts and the room stays the same.
		Assert.True(Flat(Body, RoomManager.Instance.doors[3].transform.position) < 2);
		Assert.Contains("room 1 NORMAL", s.Look());

		CompleteRoom();
		s.Run("door right");
		Assert.True(SwarmManager.Instance.Exiting);
		// A floor tap during an exit cancels it and resets ExitDirection to NONE.
		s.Run("tap 0 0");
		Assert.False(SwarmManager.Instance.Exiting);
		Assert.Equal(ObjectManager.Direction.NONE, RoomManager.Instance.ExitDirection);
		s.Run("wait 3");
		Assert.True(Flat(Body, Vector3.zero) < 1);
		Assert.Contains("room 1 NORMAL", s.Look());
	}
}
