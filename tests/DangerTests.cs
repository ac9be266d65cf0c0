using System;
using System.Linq;
using UnityEngine;
using Xunit;
using State = GameManager.GameState;
using Swarm = SwarmManager.SwarmState;

/// <summary>Enemies and the chaser, the power-up, death and retry.</summary>
public class DangerTests
{
	/// <summary>Steps frame by frame until the condition holds, or fails after the given seconds.</summary>
	static void Until(Func<bool> done, float seconds, string what)
	{
		for (int i = 0; i < seconds * 30 && !done(); i++)
			Engine.Step();
		Assert.True(done(), what);
	}

	/// <summary>Stands the globber just below the spawner, where the first enemy spots and catches it.</summary>
	static GameSession Caught()
	{
		GameSession s = new GameSession();
		s.ToGame();
		s.Run("tap 3 -8");
		s.WaitFor(State.DEATH, 10);
		return s;
	}

	static PowerPellet Power()
	{
		return UnityEngine.Object.FindObjectsOfType<PowerPellet>()[0];
	}

	[Fact]
	public void EnemyChasesAndCatchesTheGlobber()
	{
		GameSession s = new GameSession();
		s.ToGame();
		s.Run("tap 3 -8");
		Until(() => s.Look().Contains("enemy Enemy_0 Chase"), 6, "the enemy from the spawner gives chase");
		// Out of its reach it gives up and walks again; back in reach it chases and attacks.
		s.Run("tap 27 -20", "wait 2", "tap 27 35");
		Until(() => s.Look().Contains("enemy Enemy_0 Walk"), 6, "the enemy gives up the chase");
		string[] at = s.Look().Split('\n').First(l => l.StartsWith("enemy Enemy_0")).Split(' ');
		s.Run("tap " + at[4] + " " + at[5]);
		s.WaitFor(State.DEATH, 8);
		Assert.Equal(Swarm.DEATH, SwarmManager.Instance.State);
		Assert.Contains("enemy Enemy_0 Attack", s.Look());
		Assert.False(ScoreManager.Instance.ChaserDeath);
	}

	[Fact]
	public void PowerPelletEatenStartsTheSwarm()
	{
		GameSession s = new GameSession();
		s.ToGame();
		s.Run("tap 0 -39", "wait 6");
		Assert.False(Power().Alive);
		s.Run("wait 2.6");
		Assert.True(Power().Alive);
		s.Run("tap 0 -28", "wait 1.2");
		Assert.Equal(Swarm.SWARM, SwarmManager.Instance.State);
		Assert.False(Power().Alive);
		Assert.True(RoomManager.Instance.wallPower.enabled);

		// Onto the spawner: the helpers follow, and the next enemy is eaten as it comes out.
		s.Run("tap 0 0", "wait 3.2");
		Assert.Contains("helpers 7", s.Look());
		float p, e, c, r;
		ScoreManager.Instance.GetScoreStats(out p, out e, out c, out r);
		Assert.Equal(1000, e);

		Until(() => SwarmManager.Instance.State == Swarm.SINGLE, 10, "the swarm time runs out");
		s.Run("wait 3");
		Assert.DoesNotContain("helpers", s.Look());
		Assert.False(RoomManager.Instance.wallPower.enabled);
	}

	[Fact]
	public void RetrySpendsHammersAndThreeTapsBreakTheIce()
	{
		GameSession s = Caught();
		s.Run("wait 1");
		Assert.Contains("LabelCost: x 1", s.Look());
		s.Run("press UIManager.OnButton_Retry");
		Assert.Equal(State.RESPAWN, GameManager.State);
		Assert.Equal(2, GameManager.Instance.SaveData.Retries);
		s.Run("tap 0 -20", "tap 0 -20", "wait 1");
		Assert.Equal(State.RESPAWN, GameManager.State);
		s.Run("tap 0 -20");
		s.WaitFor(State.GAME, 2);
		Assert.Equal(Swarm.SINGLE, SwarmManager.Instance.State);

		// Caught again within the next respawn's second: its pending change to SINGLE leaves the dead swarm frozen.
		s.WaitFor(State.DEATH, 15);
		s.Run("wait 1", "press UIManager.OnButton_Retry", "tap 0 -20", "tap 0 -20");
		ObjectManager.Instance.SpawnEnemy(SwarmManager.Instance.SwarmCenter);
		s.Run("wait 0.5", "tap 0 -20", "wait 2");
		Assert.Equal(Swarm.DEATH, SwarmManager.Instance.State);
		Assert.Equal(State.DEATH, GameManager.State);
	}

	/// <summary>
	/// Each retry doubles the cost (1, 2, 4); with too few hammers the popup offers the store, and
	/// while it is up the countdown stands still.
	/// </summary>
	[Fact]
	public void RetryCostDoublesUntilThePopupOffersTheStore()
	{
		GameSession s = Caught();
		int[] costs = { 1, 2 };
		int[] left = { 2, 0 };
		for (int i = 0; i < costs.Length; i++)
		{
			Assert.Equal(costs[i], ScoreManager.RetryCost);
			s.Run("wait 1", "press UIManager.OnButton_Retry", "tap 0 -20", "tap 0 -20", "tap 0 -20");
			Assert.Equal(left[i], GameManager.Instance.SaveData.Retries);
			Assert.Equal(costs[i] * 2, ScoreManager.RetryCost);
			s.WaitFor(State.GAME, 2);
			s.WaitFor(State.DEATH, 15);
		}
		s.Run("wait 1");
		Assert.Contains("LabelCost: x 4", s.Look());
		s.Run("press UIManager.OnButton_Retry", "wait 5");
		Assert.Equal(State.DEATH, GameManager.State);
		Assert.Contains("Not enough hammers", s.Look());
		Assert.Equal(0, GameManager.Instance.SaveData.Retries);
		s.Run("press PanelPopup.OnButton_Decline", "wait 1");
		Assert.Equal(State.ENDGAME, GameManager.State);
		Assert.Equal(4, ScoreManager.RetryCost);
	}

	/// <summary>An enemy eaten gives 1000 x multiplier; the chaser 2500 x multiplier and drops a retry bonus.</summary>
	[Theory]
	[InlineData(false, 1000)]
	[InlineData(true, 2500)]
	public void EatenEnemiesScoreByMultiplierAndTheChaserDropsARetry(bool chaser, int points)
	{
		GameSession s = new GameSession();
		s.ToGame();
		ScoreManager.Instance.AddMultiplier(2);
		s.Run("key a");
		Vector3 at = SwarmManager.Instance.SwarmCenter;
		ObjectManager.Instance.SpawnEnemy(at, chaser);
		s.Run("wait 1.5");
		float p, e, c, r;
		ScoreManager.Instance.GetScoreStats(out p, out e, out c, out r);
		Assert.Equal(points * 3, chaser ? c : e);
		Assert.Equal(0, chaser ? e : c);
		Bonus bonus = UnityEngine.Object.FindObjectsOfType<Bonus>()[0];
		// The retry bonus lands by the globber; walked off and back onto, it is picked up: one hammer more.
		Assert.Equal(chaser, bonus.type == Bonus.BonusType.RETRY);
		s.Run("tap " + at.x + " " + (at.z + 8), "wait 1", "tap " + at.x + " " + at.z, "wait 1");
		Assert.Equal(chaser ? 4 : 3, GameManager.Instance.SaveData.Retries);
	}

	/// <summary>
	/// The globber's wide detection area sweeping the power pellet does not eat it; only the body
	/// does, or the debug key.
	/// </summary>
	[Fact]
	public void OnlyThePowerPelletOrTheDebugKeyStartsTheSwarm()
	{
		GameSession s = new GameSession();
		s.ToGame();
		s.Run("tap 28 0", "wait 16.5");
		Assert.True(Power().Alive);
		Vector3 pellet = Power().transform.position;
		Assert.True(pellet.x > 19 && pellet.z > 0, "the pellet has passed the globber");
		Assert.Equal(Swarm.SINGLE, SwarmManager.Instance.State);
		Assert.False(RoomManager.Instance.wallPower.enabled);
		s.Run("key a");
		Assert.Equal(Swarm.SWARM, SwarmManager.Instance.State);
	}
}
