using System.Linq;
using DivinaMProtocol;
using Galnevia.Common;
using Galnevia.Tutorial;
using Xunit;

public class StartTests
{
	[Fact]
	public void GameSystemAwakeRegistersTablesModulesAndTutorials()
	{
		using (new Game())
		{
			Assert.NotNull(ModuleManager.Instance.FindModule<PlayerDataModule>());
			Assert.NotNull(ModuleManager.Instance.FindModule<DramaModule>());
			Assert.NotNull(ModuleManager.Instance.FindModule<MailModule>());
			Assert.Equal(Config.LoginServerURL, LoginServerService.Instance.ServerUrl);
			Assert.Contains("127.0.0.1", LoginServerService.Instance.ServerUrl);
			// The alias must resolve to its script type both here and after a level load.
			Assert.Equal(typeof(WorldTreeTutorialScript), TutorialManager.Instance.GetScriptType("SCRIPT_GACHA_LEADERSKILL"));
		}
	}

	[Fact]
	public void WhatTheStartKeepsLivesAcrossALevelLoadWhichSavesTheLocalData()
	{
		using (var game = new Game())
		{
			game.NewPlayer();
			Assert.True(AccountKit.CheckVersion(game));
			PlayerDataModule player = ModuleBase<PlayerDataModule>.Instance;
			// Set only in memory; the check after the load reads it back from local storage under
			// the player's invite code, so it passes only if the load saved it.
			player.LocalData.LastWorldID = 7;

			DNMTools.LoadLevel("4Main");
			game.Until(() => UnityEngine.Application.loadedLevelName == "4Main");
			// One more frame lets the new scene's objects start before the checks.
			UnityEngine.EngineLoop.Step(1f / 30f);

			Assert.Equal(1, Singleton<AssetManager>.Instance.NowVersion);
			Assert.NotNull(Singleton<AudioManager>.Instance.FindChannel((int)AudioChannelDefine.BGMChannel));
			Assert.Equal(typeof(WorldTreeTutorialScript), TutorialManager.Instance.GetScriptType("SCRIPT_GACHA_LEADERSKILL"));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<NotificationScheduler>());
			Assert.Equal(7, LocalDataUtil.Load<PlayerLocalData>(player.PlayerInfoData.InviteCode.ToString()).LastWorldID);
		}
	}

	[Fact]
	public void PlayerDataModuleEntersTheGameServerAndTakesThePlayerFromTheReply()
	{
		using (var game = new Game())
		{
			var created = game.NewPlayer("Alice");
			Assert.Equal(Response_Result.success_PlayerCreated, created.iResultValue);
			Assert.Equal("Alice", ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name);

			// A second login from the same device finds the existing player, so the result is a
			// game-server login and the name still comes from the reply.
			var again = game.Login();
			Assert.Equal(Response_Result.success_LoginToGameServer, again.iResultValue);
			Assert.Equal("Alice", ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name);
		}
	}
}

public class PatchTests
{
	[Fact]
	public void PatchControllerDownloadsTheListedPatchFilesAndTheMobsToTheEnd()
	{
		using (var game = new Game())
		{
			var assets = Singleton<AssetManager>.Instance;
			// Wiping the local assets makes every listed file count as missing, so the whole list
			// must be downloaded.
			assets.Clean(true);
			Assert.True(AccountKit.CheckVersion(game));
			AccountKit.ReadShippedData();
			int listed = assets.ListPatchFiles().Length;
			Assert.True(listed > 0);

			PatchController patch = AccountKit.Screen<PatchController>((view, go) =>
			{
				view.infoField = AccountKit.Part<UILabel>(go);
				view.progressBar = AccountKit.Part<UIProgressBar>(go);
				view.loadingView = NGUITools.AddChild(go);
				view.blackMask = NGUITools.AddChild(go);
				view.objFlyingBoat = NGUITools.AddChild(go);
			});
			game.Until(() => patch.progressBar.value == 1f && assets.ListPatchFiles().Length == 0);

			// The label ends with done/total, for example "12/12" when 12 files were listed.
			Assert.EndsWith(listed + "/" + listed, patch.infoField.text);
			Assert.StartsWith(ConstDataUtil.GetUIText(362), patch.infoField.text);
			Assert.True(assets.LocalContains("Actor/MM012.unity3d"));
			Assert.True(assets.LocalContains("BGM/MAINCITY.mp3"));
			// A downloaded blank placeholder loads as the engine object its path holds.
			Assert.IsType<UnityEngine.GameObject>(AccountKit.Load(game, "Actor/MM012.unity3d"));
			Assert.IsType<UnityEngine.Texture2D>(AccountKit.Load(game, "ActorTexture/MM098/MM098_0.unity3d"));
		}
	}
}

public class ConstDataTests
{
	[Fact]
	public void ShippedConstantDataReadsIntoRegisteredRows()
	{
		using (var game = new Game())
		{
			string path = System.IO.Path.Combine(System.AppContext.BaseDirectory, "StandIn/Patch/pcz/DN_CONSTDATA_JP.unity3d");
			// The Game constructor clears the reader, so the file is read again here.
			ConstDataReader.Instance.ReadData(path);

			Assert.True(ConstDataReader.Instance.HaveReadData);
			CARD_DATA card = ConstDataReader.Instance.GetRow<CARD_DATA>((int)ConstDataTables.CARD_DATA, 1);
			Assert.Equal(1, card.n_ID);
			// Full ID 200001 and row ID 1 must lead to the very same CARD_DATA row.
			Assert.Same(card, ConstDataReader.Instance.GetRowByFullID<CARD_DATA>(200001));
			Assert.Equal(200001, ModuleBase<PlayerDataModule>.Instance.ListInitActorIDs()[0]);
		}
	}
}
