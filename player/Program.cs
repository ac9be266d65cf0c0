// The start program: builds the main scene as Unity would load it, then reads commands from standard
// input, one a line, until `quit`, the end of input, or Application.Quit.
using System;
using UnityEngine;

public static class Program
{
	public static int Main()
	{
		Engine.Reset();
		UnityEngine.Random.seed = 7;
		MainScene.Build();
		Commands commands = new Commands();

		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			// The echo goes out before the command runs, so what the game logs meanwhile follows it.
			Console.WriteLine("> " + line);
			Console.Out.Flush();
			string output = commands.Execute(line);
			int firstBreak = output.IndexOf('\n');
			if (firstBreak >= 0)
			{
				Console.WriteLine(output.Substring(firstBreak + 1));
			}
			Console.Out.Flush();
			if (line.Trim() == "quit")
			{
				break;
			}
		}
		return 0;
	}
}
