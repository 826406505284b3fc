using System;
using System.Diagnostics;
using System.Threading;
using DivinaMProtocol;
using DivinaMProtocol.Login;
using DivinaMProtocol.Player;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the client as Host starts it: a fresh servers' stand-in on 127.0.0.1, the client's
/// settings pointed at it, and the start-up object with GameSystem; Dispose tears both down.
/// </summary>
public sealed class Game : IDisposable
{
	public readonly StandInServer Server = new StandInServer();

	static Game()
	{
		// VIPUtility reads the VIP table once per process, when first used: in the game that is after
		// the data is read; so it is here too, before any test's login can use it.
		GameSystem.RegisterConstData();
		ReadShipped("DN_CONSTDATA_JP");
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(VIPUtility).TypeHandle);
	}

	public Game()
	{
		EngineLoop.Reset();
		// The last run's modules save their local data when disposed: clean them before the wipe.
		ModuleManager.Instance.Clean();
		PlayerPrefs.DeleteAll();
		// A fresh device: no files kept from an earlier run's downloads (placeholders change).
		if (System.IO.Directory.Exists(Application.persistentDataPath)) System.IO.Directory.Delete(Application.persistentDataPath, true);
		Galnevia.Common.ConstDataReader.Instance.Clear();
		// Nor the patch queue's loaded files (a drama's speakers stay listed there after it ends).
		typeof(DNMPatchManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		Server.Start();
		PlayerPrefs.SetString("IP", Server.Host);
		Config.PATCH_IP = Server.PatchHost;
		Program.StartUpObject();
		EngineLoop.Step(1f / 30f);
	}

	/// <summary>Reads a data file the patch host ships (e.g. "DN_CONSTDATA_JP"), as the client reads it after the download.</summary>
	public static void ReadShipped(string name)
	{
		Galnevia.Common.ConstDataReader.Instance.ReadData(System.IO.Path.Combine(AppContext.BaseDirectory, "StandIn/Patch/pcz", name + ".unity3d"));
	}

	/// <summary>Runs frames until the condition holds (replies arrive over real HTTP), else fails.</summary>
	public void Until(Func<bool> condition, double seconds = 15)
	{
		var watch = Stopwatch.StartNew();
		while (!condition())
		{
			Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out waiting for the client");
			EngineLoop.Step(1f / 30f);
			Thread.Sleep(2);
		}
	}

	/// <summary>Makes the client send (send gets the reply callback) and runs frames until the reply is handled.</summary>
	public T Send<T>(Action<Action<ServerServiceEvent>> send) where T : class
	{
		object reply = null;
		bool done = false;
		send(evt => { reply = evt.data; done = true; });
		Until(() => done);
		return Assert.IsAssignableFrom<T>(reply);
	}

	/// <summary>Guest login through LoginServerService, as LoginController does, then entering the game server; by default as this device.</summary>
	public EnterGameServerRes Login(string device = null)
	{
		string id = device ?? SystemInfo.deviceUniqueIdentifier;
		var login = Send<ConnectToLoginServerRes>(cb => LoginServerService.Instance.Login(
			ConnectToLoginServerReq.Login_Type.login_UnityID, id, id, cb));
		if (login.iResultValue == Response_Result.success_CreateNewAccount)
			login = Send<ConnectToLoginServerRes>(cb => LoginServerService.Instance.Login(
				ConnectToLoginServerReq.Login_Type.login_UnityID, id, id, cb));
		Assert.Equal(Response_Result.success_LoginToLoginServer, login.iResultValue);
		GameServerService.Instance.Token = login.Token;
		GameServerService.Instance.ServerUrl = login.m_strUri;
		return Send<EnterGameServerRes>(cb => ModuleBase<PlayerDataModule>.Instance.SendCommand(new EnterGameServerReq(), cb));
	}

	/// <summary>Logs in and creates a player with the first starting actor, as CreatePlayerController does.</summary>
	public CreatePlayerRes NewPlayer(string name = "Tester", string device = null)
	{
		Assert.Equal(Response_Result.success_NewPlayer, Login(device).iResultValue);
		return Send<CreatePlayerRes>(cb => ModuleBase<PlayerDataModule>.Instance.SendCommand(
			new CreatePlayerReq { Name = name, ActorIndex = 0, UnityID = device ?? SystemInfo.deviceUniqueIdentifier }, cb));
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		Server.Dispose();
	}
}
