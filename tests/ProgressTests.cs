/*
 * Plays sessions through the endgame and results screens and checks the prize draw, level-ups and
 * hammer rewards, lifetime stats, achievement reports and the save file. DieToEndgame forces the
 * swarm into DEATH and waits for ENDGAME; BustToResults builds on it by seeding Random, taking the
 * prize, pressing End and waiting for the results buttons. Random is reseeded just before each
 * prize press so the draw repeats from run to run. Saved progress is checked by opening a second
 * session on the same data folder.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Endgame prize, results and levels, lifetime stats, the save.
/// </summary>
public class ProgressTests
{
	// Seeds set just before the prize press (score above 20,000, so only the weighted table draws).
	const int PointsSeed = 3;
	/// <summary>
	/// Used by BustToResults so that the level and experience totals the tests expect come only
	/// from the score they added.
	/// </summary>
	const int BustSeed = 1;

	/// <summary>The globber freezes as an enemy's attack does; the retry offer runs out.</summary>
	static void DieToEndgame(GameSession s)
	{
		// Sets DEATH directly, and the 8 s wait lets the retry offer run out without a press.
		SwarmManager.Instance.ChangeState(SwarmManager.SwarmState.DEATH);
		s.WaitFor(GameManager.GameState.ENDGAME, 8);
	}

	/// <summary>A bust prize, End, and the results feed until its end buttons show.</summary>
	static void BustToResults(GameSession s)
	{
		DieToEndgame(s);
		// The prize button is refused until about 0.6 s into ENDGAME, as the first prize test
		// shows.
		s.Run("wait 0.6");
		UnityEngine.Random.seed = BustSeed;
		s.Run("press PanelEndgame.OnButton_SelectPrize", "wait 3", "press UIManager.OnButton_End");
		s.WaitFor(GameManager.GameState.RESULTS, 2);
		GameObject buttons = UIManager.Instance._pnlResults.endgameObjects;
		// Allows up to 20 s for the results feed to finish and show its end buttons.
		for (int i = 0; i < 200 && !buttons.activeSelf; i++)
		{
			s.Run("wait 0.1");
		}
		Assert.True(buttons.activeSelf);
	}

	[Fact]
	public void PrizeIsDrawnStatsSavedAndEndShown()
	{
		GameSession s = new GameSession();
		s.ToGame();
		ScoreManager.Instance.AddScore(25000);
		DieToEndgame(s);
		// Pressed at once, before the prize screen is ready, the prize button reports itself
		// disabled.
		Assert.Contains("disabled", s.Run("press PanelEndgame.OnButton_SelectPrize"));
		Assert.Contains("PanelEndgame/LabelInfo: " + Localization.Localize("EndgamePrizeTitle"), s.Run("wait 0.6", "look"));

		// This seed draws a points prize, so the score rises above 25,000 and the info label shows
		// the gain.
		UnityEngine.Random.seed = PointsSeed;
		s.Run("press PanelEndgame.OnButton_SelectPrize", "wait 3");
		PanelEndgame panel = UIManager.Instance._pnlEndgame;
		Assert.All(panel.spritePrizes, p => Assert.Equal(1f, p.alpha));
		Assert.True(ScoreManager.Score > 25000);
		// "n0" formats with group separators and no decimals, e.g. a gain of 3500 shows as "3,500"
		// in an English culture.
		Assert.Equal(string.Format("{0:n0}", ScoreManager.Score - 25000) + " " + Localization.Localize("PrizePoints"), panel.labelInfo.text);
		PlayerSaveData save = GameManager.Instance.SaveData;
		// The finished game is counted once, its total becomes the best score, and save.txt is
		// written to the session's folder.
		Assert.Equal(1, save.GetStat((int)PlayerSaveData.StatType.GamesPlayed));
		Assert.Equal(ScoreManager.Score, save.GetStat((int)PlayerSaveData.StatType.BestScore));
		Assert.True(File.Exists(Path.Combine(s.DataDir, "save.txt")));

		// The stats button toggles: the first press shows the stats rows and the second hides
		// them.
		Assert.Contains("StatsObjects/LabelPellets", s.Run("press PanelEndgame.OnButton_Stats", "wait 1", "look"));
		Assert.DoesNotContain("StatsObjects", s.Run("press PanelEndgame.OnButton_Stats", "wait 1", "look"));
		s.Run("press UIManager.OnButton_End");
		s.WaitFor(GameManager.GameState.RESULTS, 2);
	}

	[Fact]
	public void ResultsLevelUpAndStatsThenMenu()
	{
		GameSession s = new GameSession();
		s.ToGame();
		int hammers = GameManager.Instance.SaveData.Retries;
		// 22,000 points give 22 experience, one per thousand, which the level arithmetic below
		// relies on.
		ScoreManager.Instance.AddScore(22000);
		BustToResults(s);

		int pellets, enemies, chasers, rooms;
		ScoreManager.Instance.GetStats(out pellets, out enemies, out chasers, out rooms);
		string look = s.Look();
		// Leaving level 1 reaches level 2, and the reward of one hammer appears in both the label
		// and the hammer count.
		Assert.Contains("LabelLevel: Level 2", look);
		Assert.Contains("LabelReward: + 1", look);
		Assert.Contains("hammers " + (hammers + 1), look);
		Assert.Contains("EndgameObjects/LabelPellets: " + pellets, look);
		Assert.Contains("EndgameObjects/LabelRooms: " + rooms, look);
		// The results slider prints two decimals between 0.00 and 1.00.
		Assert.Matches(@"(?m)^slider UIManager/PanelResults/\S+: (0\.\d\d|1\.00)$", look);
		// 22 experience: 10 leave level 1, the rest is kept (less the last frame's overshoot).
		Assert.InRange(GameManager.Instance.SaveData.Experience, 11, 12);

		s.Run("press UIManager.OnButton_Menu");
		s.WaitFor(GameManager.GameState.MENU, 3);
	}

	[Fact]
	public void OptionsStatsShowLifetimeRowsFromTheSave()
	{
		GameSession s = new GameSession();
		s.ToMenu();
		// The best score 12345 shows as "12,345", and 75 s of play time shows as "1:15" in row 08.
		GameManager.Instance.SaveData.AddStats(12345, 40, 3, 1, 2, 1, 2, 4, 75f);
		string look = s.Run("press UIManager.OnButton_Options", "wait 1.5", "press UIManager.OnButton_Stats", "wait 1", "look");
		Assert.Contains("00_Stat/LabelName: " + Localization.Localize("StatBestScore"), look);
		Assert.Contains("00_Stat/LabelValue: 12,345\n", look);
		Assert.Contains("08_Stat/LabelValue: 1:15\n", look);
		Assert.Contains("15_Stat/LabelName: " + Localization.Localize("StatGamesPlayed"), look);
		Assert.Contains("15_Stat/LabelValue: 1\n", look);

		// Pressing Stats again starts closing the panel: the rows are still there at once and gone
		// after 1.5 s.
		Assert.Contains("00_Stat", s.Run("press UIManager.OnButton_Stats", "look"));
		Assert.DoesNotContain("_Stat/", s.Run("wait 1.5", "look"));
	}

	[Fact]
	public void SaveKeepsProgressAcrossRunsAndAchievementsAreOnlyTried()
	{
		GameSession first = new GameSession();
		first.ToGame();
		ScoreManager.Instance.AddScore(22000);
		// Log captures console output; reports must be logged while the platform service calls
		// stay absent.
		string log = GameSession.Log(() => BustToResults(first));
		Assert.Contains("Report Achievement: ACHIEVEMENT_ID_singleScore1", log);
		Assert.Contains("Report Leaderboard: singleScore", log);
		Assert.DoesNotContain("[PlayGameServices] unlockAchievement", log);
		Assert.DoesNotContain("[PlayGameServices] submitScore", log);
		PlayerSaveData kept = GameManager.Instance.SaveData;

		// A second session on the same folder loads the save from disk: a new object with the same
		// level, experience and hammers.
		GameSession second = new GameSession(first.DataDir);
		second.WaitFor(GameManager.GameState.MENU);
		PlayerSaveData loaded = GameManager.Instance.SaveData;
		Assert.NotSame(kept, loaded);
		Assert.Equal(2, loaded.Level);
		Assert.Equal(kept.Experience, loaded.Experience);
		Assert.Equal(kept.Retries, loaded.Retries);
		Assert.Contains("hammers " + kept.Retries, second.Look());
		// The best score of 22,000 still shows in the first stats row after reloading.
		Assert.Contains("00_Stat/LabelValue: 22,000\n", second.Run("wait 1", "press UIManager.OnButton_Options", "wait 1.5", "press UIManager.OnButton_Stats", "wait 1", "look"));
	}

	[Fact]
	public void LevelUpsGiveHammersByLevelKeepTheRemainderAndChangeColour()
	{
		GameSession s = new GameSession();
		s.ToGame();
		PlayerSaveData save = GameManager.Instance.SaveData;
		save.Level = 3;
		save.Experience = 10;
		int hammers = save.Retries;
		Color before = save.LevelColor;
		// 10 + 80 experience: 20 leave level 3, 25 level 4, 30 level 5; 15 of level 6's 35 remain
		// (less each level-up frame's overshoot).
		ScoreManager.Instance.AddScore(80000);
		BustToResults(s);

		Assert.Equal(6, save.Level);
		// Reaching levels 4, 5 and 6 rewards 1, 2 and 2 hammers, which the reward label sums as +
		// 5.
		Assert.Equal(hammers + 1 + 2 + 2, save.Retries);
		Assert.InRange(save.Experience, 12, 15);
		Assert.NotEqual(before, save.LevelColor);
		// The new level colour is applied to both the results effect and the swarm's base colour.
		Assert.Equal(save.LevelColor, UIManager.Instance._pnlResults.colorVFX.startColor);
		Assert.Equal(save.LevelColor, SwarmManager.Instance._colorBase);
		Assert.Contains("LabelReward: + 5", s.Look());

		s.Run("press UIManager.OnButton_Reset");
		s.WaitFor(GameManager.GameState.GAME, 3);
		Assert.Contains("LabelRetries: x " + save.Retries, s.Look());
	}

	[Fact]
	public void AchievementsAreTriedOnlyPastTheirThresholds()
	{
		GameSession s = new GameSession();
		s.ToMenu();
		PlayerSaveData save = GameManager.Instance.SaveData;
		// Each value sits one below its first threshold (e.g. 9999 score, 49 pellets, level 4), so
		// no achievement reports, though the leaderboard still does.
		save.AddStats(9999, 49, 4, 0, 3, 9, 3, 1, 10f);
		save.Level = 4;
		string below = GameSession.Log(save.UpdateAllAchievements);
		Assert.DoesNotContain("Report Achievement", below);
		Assert.Contains("Report Leaderboard: singleScore", below);

		// These values reach the first tier of each achievement in the first list below and none
		// of the second tiers in the second list.
		save.AddStats(10000, 50, 5, 1, 4, 1, 4, 1, 10f);
		save.Level = 5;
		string past = GameSession.Log(save.UpdateAllAchievements);
		foreach (string key in new[] { "singleScore1", "singlePellet1", "singleEnemy1", "singleRooms1", "singleChaser1", "singleRoomEnemy1", "totalSwarm1", "totalLevel1" })
		{
			// The trailing newline keeps "singleScore1" from matching a longer id that starts the
			// same way.
			Assert.Contains("Report Achievement: ACHIEVEMENT_ID_" + key + "\n", past);
		}
		foreach (string key in new[] { "singleScore2", "singlePellet2", "singleEnemy2", "singleRooms2", "totalScore1", "totalChaser1", "totalSwarm2", "totalLevel2" })
		{
			Assert.DoesNotContain("ACHIEVEMENT_ID_" + key + "\n", past);
		}
	}

	[Theory]
	[InlineData(20000, true)]
	[InlineData(20001, false)]
	public void PrizeDrawRevivesByScoreAndNeverPicksWeightZero(int score, bool low)
	{
		GameSession s = new GameSession();
		s.ToGame();
		ScoreManager.Instance.AddScore(score);
		DieToEndgame(s);
		PanelEndgame panel = UIManager.Instance._pnlEndgame;
		FieldInfo prize = typeof(PanelEndgame).GetField("currentPrize", BindingFlags.NonPublic | BindingFlags.Instance);
		// Counts are indexed by the PrizeType value read after each draw; 2000 draws keep the
		// revive share within the ranges below.
		int draws = 2000;
		int[] counts = new int[6];
		for (int i = 0; i < draws; i++)
		{
			// Each press draws a prize, and currentPrize is read by reflection right after it.
			panel.OnButton_SelectPrize();
			counts[(int)prize.GetValue(panel)]++;
		}
		Assert.Equal(0, counts[(int)PanelEndgame.PrizeType.MULTIPLIER]);
		// All five other indices must come up at least once.
		Assert.All(new[] { counts[0], counts[1], counts[3], counts[4], counts[5] }, c => Assert.True(c > 0));
		// REVIVE: 50% plus the table's 5% of the rest at or below 20,000; else the table's 5%.
		double revive = counts[(int)PanelEndgame.PrizeType.REVIVE] / (double)draws;
		// At 20,000 the expected revive share is 0.5 + 0.5 x 0.05 = 0.525, inside 0.47 to 0.58;
		// above 20,000 it is 0.05, inside 0.03 to 0.075.
		if (low)
		{
			Assert.InRange(revive, 0.47, 0.58);
		}
		else
		{
			Assert.InRange(revive, 0.03, 0.075);
		}
	}
}
