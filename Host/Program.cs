// The start: does the engine's part and no more. It points the client's settings at the servers'
// stand-in on 127.0.0.1, starts the stand-in, creates the start-up object with GameSystem (and the
// tutorial and notification components beside it) as the start-up scene would, and runs the
// engine stand-in's frame loop for a bounded number of frames.
// Usage: dotnet run --project Host [frames]
using System;
using GameServerStandIn;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
		try
		{
			using (var server = new StandInServer())
			{
				server.Start();
				Console.WriteLine("Servers' stand-in at " + server.BaseUrl);
				PlayerPrefs.SetString("IP", server.Host);
				Config.PATCH_IP = server.PatchHost;

				StartUpObject();
				for (int i = 0; i < frames && !EngineLoop.QuitRequested; i++)
					EngineLoop.Step(1f / 30f);
				EngineLoop.Quit();
				Console.WriteLine("Ran " + Time.frameCount + " frames.");
			}
			return 0;
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e);
			return 1;
		}
	}

	/// <summary>The start-up scene's object: GameSystem and the components the code finds there for the whole run.</summary>
	public static GameObject StartUpObject()
	{
		GameObject start = new GameObject("GameSystem");
		// Added before GameSystem, whose Awake finds the tutorial manager to register its scripts on.
		start.AddComponent<Galnevia.Tutorial.TutorialManager>();
		start.AddComponent<NotificationManager>();
		start.AddComponent<NotificationScheduler>();
		start.AddComponent<GameSystem>();
		return start;
	}
}
