using System;
using UnityEngine;

/// <summary>
/// Starts the game: builds the scene, runs it until idle, then reads commands from standard input.
/// </summary>
public static class Program
{
	public static void Main()
	{
		GameScene.Build();
		EngineHost.RunUntilIdle();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			try
			{
				if (!Commands.Run(line, Console.Out)) break;
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + (e.InnerException ?? e).Message);
			}
		}
	}
}
