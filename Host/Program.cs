// The start: does the engine's part and no more. It points the client's settings at the servers'
// stand-in on 127.0.0.1, starts the stand-in, creates the start-up object with GameSystem as the
// start-up scene would, and runs the engine stand-in's frame loop for a bounded number of frames.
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

				new GameObject("GameSystem").AddComponent<GameSystem>();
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
}
