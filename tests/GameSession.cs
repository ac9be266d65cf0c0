using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One game at a time: resets the stand-in engine, points the save folder at a fresh (or given)
/// folder, seeds Random, and builds the player's own scene; commands go through the player's Commands.
/// </summary>
public sealed class GameSession
{
	public readonly string DataDir;
	public readonly Commands Commands;

	public GameSession(string dataDir = null, int seed = 7)
	{
		DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataDir);
		Environment.SetEnvironmentVariable("PLAYER_DATA_DIR", DataDir);
		Engine.Reset();
		UnityEngine.Random.seed = seed;
		MainScene.Build();
		Commands = new Commands();
	}

	/// <summary>Runs the lines in order and returns their joined output.</summary>
	public string Run(params string[] lines)
	{
		var output = new System.Text.StringBuilder();
		foreach (string line in lines)
			output.AppendLine(Commands.Execute(line));
		return output.ToString();
	}

	/// <summary>Runs the action and returns what the game logged meanwhile.</summary>
	public static string Log(Action action)
	{
		TextWriter old = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(old);
		}
		return log.ToString();
	}

	public string Look()
	{
		return Commands.Execute("look");
	}

	/// <summary>Steps until the game reports the state, or fails after the given seconds.</summary>
	public void WaitFor(GameManager.GameState state, float seconds = 10)
	{
		for (float t = 0; t < seconds && GameManager.State != state; t += 0.1f)
			Engine.Run(0.1f);
		Assert.Equal(state, GameManager.State);
	}

	/// <summary>Past the first run's tutorial pages to the menu.</summary>
	public void ToMenu()
	{
		WaitFor(GameManager.GameState.MENU_TUTORIAL);
		for (int i = 0; i < 10 && GameManager.State != GameManager.GameState.MENU; i++)
			Run("press PanelTutorial.OnButton_Next", "wait 0.5");
		WaitFor(GameManager.GameState.MENU);
	}

	/// <summary>From the menu into play.</summary>
	public void ToGame()
	{
		ToMenu();
		Run("press PanelMenu.OnButton_Start");
		WaitFor(GameManager.GameState.GAME);
	}
}
