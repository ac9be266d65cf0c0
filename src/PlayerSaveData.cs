/*
 * Holds the player's progress in memory and moves it to and from the save file. LoadFromFile
 * overwrites only the fields whose keys it finds, so the defaults below stand for anything absent;
 * SaveToFile writes every field back. AddStats and the properties change the in-memory values;
 * IAP's purchase handler adds hammers to Retries, sets DisableAds and then saves. Every stat lives
 * in one double array indexed by casting StatType to int, which ties the enum, the file keys and
 * the achievement table together. UpdateAllAchievements reads the level and that array and reports
 * to AchievementManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

/// <summary>
/// The player's save: level, experience, hammers, ads flag and lifetime stats, kept as
/// "key = value" lines in a file under Application.persistentDataPath. A missing file is a new
/// player.
/// </summary>
public class PlayerSaveData
{
	// =============================================
	// Constants
	// =============================================
	#region Constants
	private const string SAVE_FILE = "save.txt";

	/// <summary>
	/// A missing file or missing keys leave these values in place; START_LEVEL is also the zero
	/// point for the threshold and colour formulas.
	/// </summary>
	private const int START_LEVEL = 1;
	private const int START_RETRIES = 3;

	// Experience needed to leave a level: 10 at level 1, then 5 more per level (15, 20, ...).
	private const int EXPERIENCE_BASE = 10;
	private const int EXPERIENCE_PER_LEVEL = 5;

	// The colour moves one step along the palette every 5 levels, wrapping round.
	private const int LEVELS_PER_COLOR = 5;
	private static readonly Color[] LEVEL_COLORS = new Color[]
	{
		new Color(0.35f, 0.85f, 0.30f, 1f),	// green
		new Color(0.25f, 0.55f, 1.00f, 1f),	// blue
		new Color(0.70f, 0.35f, 0.95f, 1f),	// purple
		new Color(1.00f, 0.30f, 0.35f, 1f),	// red
		new Color(0.20f, 0.90f, 0.90f, 1f)	// cyan
	};

	// Achievement key -> (stat index, or LEVEL for the player's level; threshold).
	private const int LEVEL = -1;
	/// <summary>
	/// The stat index is stored as a double beside its threshold and cast back to int when read, so
	/// LEVEL (-1) can share the array.
	/// </summary>
	private static readonly Dictionary<string, double[]> ACHIEVEMENT_THRESHOLDS = new Dictionary<string, double[]>()
	{
		{"singleScore1",		new double[] {(int)StatType.BestScore, 10000}},
		{"singleScore2",		new double[] {(int)StatType.BestScore, 50000}},
		{"singleScore3",		new double[] {(int)StatType.BestScore, 100000}},
		{"singlePellet1",		new double[] {(int)StatType.BestPellets, 50}},
		{"singlePellet2",		new double[] {(int)StatType.BestPellets, 150}},
		{"singlePellet3",		new double[] {(int)StatType.BestPellets, 300}},
		{"singleEnemy1",		new double[] {(int)StatType.BestEnemies, 5}},
		{"singleEnemy2",		new double[] {(int)StatType.BestEnemies, 15}},
		{"singleEnemy3",		new double[] {(int)StatType.BestEnemies, 30}},
		{"singleRooms1",		new double[] {(int)StatType.BestRooms, 4}},
		{"singleRooms2",		new double[] {(int)StatType.BestRooms, 8}},
		{"singleRooms3",		new double[] {(int)StatType.BestRooms, 16}},
		{"singleChaser1",		new double[] {(int)StatType.BestChasers, 1}},
		{"singleRoomEnemy1",	new double[] {(int)StatType.BestRoomEnemies, 4}},
		{"totalChaser1",		new double[] {(int)StatType.TotalChasers, 10}},
		{"totalScore1",			new double[] {(int)StatType.TotalScore, 100000}},
		{"totalScore2",			new double[] {(int)StatType.TotalScore, 1000000}},
		{"totalScore3",			new double[] {(int)StatType.TotalScore, 5000000}},
		{"totalPellet1",		new double[] {(int)StatType.TotalPellets, 1000}},
		{"totalPellet2",		new double[] {(int)StatType.TotalPellets, 5000}},
		{"totalPellet3",		new double[] {(int)StatType.TotalPellets, 20000}},
		{"totalEnemy1",			new double[] {(int)StatType.TotalEnemies, 100}},
		{"totalEnemy2",			new double[] {(int)StatType.TotalEnemies, 500}},
		{"totalEnemy3",			new double[] {(int)StatType.TotalEnemies, 2000}},
		{"totalRooms1",			new double[] {(int)StatType.TotalRooms, 50}},
		{"totalRooms2",			new double[] {(int)StatType.TotalRooms, 250}},
		{"totalRooms3",			new double[] {(int)StatType.TotalRooms, 1000}},
		{"totalSwarm1",			new double[] {(int)StatType.TotalPowerups, 10}},
		{"totalSwarm2",			new double[] {(int)StatType.TotalPowerups, 50}},
		{"totalSwarm3",			new double[] {(int)StatType.TotalPowerups, 200}},
		{"totalLevel1",			new double[] {LEVEL, 5}},
		{"totalLevel2",			new double[] {LEVEL, 10}},
		{"totalLevel3",			new double[] {LEVEL, 20}},
		{"totalLevel4",			new double[] {LEVEL, 35}},
		{"totalLevel5",			new double[] {LEVEL, 50}}
	};

	// Leaderboard key -> the best it reports.
	private static readonly Dictionary<string, StatType> LEADERBOARD_STATS = new Dictionary<string, StatType>()
	{
		{"singleScore",		StatType.BestScore},
		{"singlePellet",	StatType.BestPellets},
		{"singleEnemy",		StatType.BestEnemies},
		{"singleChaser",	StatType.BestChasers},
		{"singleRooms",		StatType.BestRooms}
	};
	#endregion

	// =============================================
	// Enums
	// =============================================
	#region Enums
	/// <summary>
	/// Values run 0..N-1 (PanelStats casts row indexes back). The localized name of each is
	/// "Stat" + its name.
	/// </summary>
	public enum StatType
	{
		/// <summary>
		/// Values must stay contiguous from 0: _stats is sized by the count of values, and
		/// SaveToFile turns each array index back into a name.
		/// </summary>
		BestScore = 0,
		BestPellets,
		BestEnemies,
		BestChasers,
		BestRooms,
		BestPowerups,
		BestRoomEnemies,
		BestMultiplier,
		BestTime,
		TotalScore,
		TotalPellets,
		TotalEnemies,
		TotalChasers,
		TotalRooms,
		TotalPowerups,
		/// <summary>
		/// 15 is exactly what would follow TotalPowerups (14), so the run stays unbroken, 0 to 16.
		/// </summary>
		GamesPlayed = 15,
		TotalTime
	}
	#endregion

	// =============================================
	// Events
	// =============================================
	#region Events
	public static event Action OnAdsDisabled;
	#endregion

	// =============================================
	// Private Variables
	// =============================================
	#region Private Variables
	private int _level = START_LEVEL;
	private int _experience;
	private int _retries = START_RETRIES;
	private bool _disableAds;
	private bool _newColor;
	/// <summary>
	/// 17 slots, one per StatType; a new player has every stat at 0.
	/// </summary>
	private double[] _stats = new double[Enum.GetValues(typeof(StatType)).Length];
	#endregion

	// =============================================
	// Properties
	// =============================================
	#region Properties
	/// <summary>
	/// Setting the level also records in NewColor whether the level colour changed with it.
	/// </summary>
	public int Level
	{
		get { return _level; }
		set
		{
			// Example: going from level 5 to 6 moves ColorIndex from (4/5)%5 = 0 to (5/5)%5 = 1,
			// so NewColor becomes true; going from 6 to 7 leaves it at 1.
			int oldIndex = ColorIndex(_level);
			_level = value;
			_newColor = ColorIndex(_level) != oldIndex;
		}
	}

	public int Experience
	{
		get { return _experience; }
		set { _experience = value; }
	}

	public int ExperienceThreshold
	{
		// Level 1 needs 10, level 3 needs 10 + 5*2 = 20.
		get { return EXPERIENCE_BASE + EXPERIENCE_PER_LEVEL * (_level - START_LEVEL); }
	}

	public Color LevelColor
	{
		get { return LEVEL_COLORS[ColorIndex(_level)]; }
	}

	/// <summary>
	/// True when the last change of Level moved to another colour.
	/// </summary>
	public bool NewColor
	{
		get { return _newColor; }
	}

	public int Retries
	{
		get { return _retries; }
		set { _retries = value; }
	}

	/// <summary>
	/// Setting it true raises OnAdsDisabled.
	/// </summary>
	public bool DisableAds
	{
		get { return _disableAds; }
		set
		{
			_disableAds = value;
			// The event fires on every set to true, even when ads were already disabled; setting
			// false raises nothing. Being static, it reports changes from any instance.
			if (value && OnAdsDisabled != null)
			{
				OnAdsDisabled();
			}
		}
	}
	#endregion

	// =============================================
	// Public Functions
	// =============================================
	#region Public Functions
	public double GetStat(int index)
	{
		return _stats[index];
	}

	public void GetStat(StatType type, out string name, out string value)
	{
		// The localization key is "Stat" plus the enum name, such as "StatBestScore".
		name = Localization.Localize("Stat" + type.ToString());
		double stat = GetStat((int)type);

		switch (type)
		{
		case StatType.BestTime:
		case StatType.TotalTime:
			value = FormatTime(stat);
			break;
		case StatType.BestMultiplier:
			// The cast to long drops any fraction: a best multiplier of 3 shows as "x3".
			value = "x" + ((long)stat).ToString(CultureInfo.InvariantCulture);
			break;
		default:
			// "n0" with the invariant culture groups thousands with commas: 12345 shows as
			// "12,345".
			value = ((long)stat).ToString("n0", CultureInfo.InvariantCulture);
			break;
		}
	}

	/// <summary>
	/// Folds one finished game into the bests and totals, and counts it as played.
	/// </summary>
	public void AddStats(int score, int pellets, int enemies, int chasers, int rooms, int powerups, int maxEnemies, int multiplier, float time)
	{
		// Bests only rise, and stats start at 0, so a zero or negative result never replaces a
		// best.
		Best(StatType.BestScore, score);
		Best(StatType.BestPellets, pellets);
		Best(StatType.BestEnemies, enemies);
		Best(StatType.BestChasers, chasers);
		Best(StatType.BestRooms, rooms);
		Best(StatType.BestPowerups, powerups);
		Best(StatType.BestRoomEnemies, maxEnemies);
		Best(StatType.BestMultiplier, multiplier);
		Best(StatType.BestTime, time);

		// Totals are summed without a check, so every call adds its values even when they are
		// zero.
		_stats[(int)StatType.TotalScore] += score;
		_stats[(int)StatType.TotalPellets] += pellets;
		_stats[(int)StatType.TotalEnemies] += enemies;
		_stats[(int)StatType.TotalChasers] += chasers;
		_stats[(int)StatType.TotalRooms] += rooms;
		_stats[(int)StatType.TotalPowerups] += powerups;
		_stats[(int)StatType.TotalTime] += time;
		_stats[(int)StatType.GamesPlayed] += 1;
	}

	/// <summary>
	/// Unlocks every achievement whose threshold is reached and reports the bests to the
	/// leaderboards (AchievementManager drops both while the player is signed out).
	/// </summary>
	public void UpdateAllAchievements()
	{
		foreach (KeyValuePair<string, double[]> rule in ACHIEVEMENT_THRESHOLDS)
		{
			// A rule whose index is LEVEL compares the player's level; at level 12, totalLevel1
			// (5) and totalLevel2 (10) pass, and totalLevel3 (20) does not.
			double value = ((int)rule.Value[0] == LEVEL) ? _level : GetStat((int)rule.Value[0]);
			if (value >= rule.Value[1])
			{
				AchievementManager.UpdateAchievementProgress(rule.Key, 100f, false);
			}
		}

		foreach (KeyValuePair<string, StatType> board in LEADERBOARD_STATS)
		{
			// The double is cast to int for the report, which truncates any fraction.
			AchievementManager.ReportLeaderboardScore(board.Key, (int)GetStat((int)board.Value));
		}
	}

	public void LoadFromFile()
	{
		string path = SavePath();
		// A new player keeps every default, and nothing is written until SaveToFile runs.
		if (!File.Exists(path))
		{
			return;
		}

		foreach (string line in File.ReadAllLines(path))
		{
			// Each line must hold '=': with none, split is -1 and Substring throws; a key that is
			// neither a field name nor a StatType name makes Enum.Parse throw.
			int split = line.IndexOf('=');
			string key = line.Substring(0, split).Trim();
			// NumberStyles.Float accepts the space that SaveToFile writes after '='.
			double value = double.Parse(line.Substring(split + 1), NumberStyles.Float, CultureInfo.InvariantCulture);

			switch (key)
			{
			// Fields are set directly, so loading neither changes NewColor nor raises
			// OnAdsDisabled.
			case "Level":		_level = (int)value; break;
			case "Experience":	_experience = (int)value; break;
			case "Retries":		_retries = (int)value; break;
			case "DisableAds":	_disableAds = value != 0; break;
			default:
				// A stat absent from the file stays 0, so a save written before a StatType was
				// added still loads.
				_stats[(int)Enum.Parse(typeof(StatType), key)] = value;
				break;
			}
		}
	}

	public void SaveToFile()
	{
		List<string> lines = new List<string>();
		lines.Add("Level = " + _level.ToString(CultureInfo.InvariantCulture));
		lines.Add("Experience = " + _experience.ToString(CultureInfo.InvariantCulture));
		lines.Add("Retries = " + _retries.ToString(CultureInfo.InvariantCulture));
		lines.Add("DisableAds = " + (_disableAds ? "1" : "0"));
		for (int i = 0; i < _stats.Length; ++i)
		{
			// The "R" format writes each double so that it parses back to the same value, and the
			// key is the enum name that Enum.Parse reads back.
			lines.Add(((StatType)i).ToString() + " = " + _stats[i].ToString("R", CultureInfo.InvariantCulture));
		}

		File.WriteAllLines(SavePath(), lines.ToArray());
	}
	#endregion

	// =============================================
	// Private Functions
	// =============================================
	#region Private Functions
	private static string SavePath()
	{
		return Path.Combine(Application.persistentDataPath, SAVE_FILE);
	}

	private static int ColorIndex(int level)
	{
		// Levels 1 to 5 give 0 (green) and 6 to 10 give 1 (blue); level 26 gives (25/5)%5 = 0,
		// back to green.
		return ((level - START_LEVEL) / LEVELS_PER_COLOR) % LEVEL_COLORS.Length;
	}

	private void Best(StatType type, double value)
	{
		// The comparison is strict, so equalling a best leaves it unchanged.
		if (value > _stats[(int)type])
		{
			_stats[(int)type] = value;
		}
	}

	private static string FormatTime(double seconds)
	{
		// The cast drops fractions of a second: 3725.9 becomes 3725, which shows as "1:02:05", and
		// 125 shows as "2:05" with no hours part.
		long total = (long)seconds;
		long hours = total / 3600;
		long minutes = (total / 60) % 60;
		long secs = total % 60;
		if (hours > 0)
		{
			return hours.ToString(CultureInfo.InvariantCulture) + ":" + minutes.ToString("00", CultureInfo.InvariantCulture) + ":" + secs.ToString("00", CultureInfo.InvariantCulture);
		}
		return minutes.ToString(CultureInfo.InvariantCulture) + ":" + secs.ToString("00", CultureInfo.InvariantCulture);
	}
	#endregion
}
