using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The console player: it plays the engine's part, starting on the splash scene and running the
/// typed commands until the game quits or the input ends. The save file lands in the working
/// folder.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Scenes.Setup();
		Host.Reset(Path.Combine(Environment.CurrentDirectory, "Data"), Environment.TickCount);
		Host.Load("Splash");
		foreach (string line in Host.TakeEvents())
		{
			Console.WriteLine(line);
		}
		string command;
		while (!Host.Quitted && (command = Console.ReadLine()) != null && command.Trim() != "quit")
		{
			foreach (string line in Commands.Run(command))
			{
				Console.WriteLine(line);
			}
		}
	}
}
