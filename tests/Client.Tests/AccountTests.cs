/*
 * Drives the client's account screens and services against the test server of the Game harness:
 * patch download, region choice, reading of text and constant data, inheritance, login, settings,
 * name change and serial codes. Each test opens a Game in a using block, often reads the shipped
 * data tables first, and builds screens with AccountKit.Screen and Part so their fields are wired
 * before they activate. It then steps frames with game.Until until a callback result, a UI state
 * or a reply is seen. AwaitReply hooks a handler onto both services around one send, so a test can
 * read the decoded reply whichever service handles the request. Reflection reaches private fields
 * and methods the screens keep, such as UIManager's view map and the controls of
 * TermsOfUseController.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Login;
using DivinaMProtocol.Player;
using Galnevia.Common;
using UnityEngine;
using Xunit;

/// <summary>What the account tests share: the patch files, loading through AssetManager, screens with their parts.</summary>
static class AccountKit
{
	/// <summary>
	/// Patch paths under pcz/ that AssetManager lists and loads; the tests compare what it returns
	/// for them with the bytes Shipped reads from disk.
	/// </summary>
	public const string TextData = "pcz/DN_TEXTDATA_JP.unity3d";
	public const string ConstData = "pcz/DN_CONSTDATA_JP.unity3d";

	/// <summary>
	/// Reads the expected bytes straight from disk under AppContext.BaseDirectory, bypassing
	/// AssetManager, so a test can compare a download with them; a missing file makes
	/// File.ReadAllBytes throw.
	/// </summary>
	public static byte[] Shipped(string path)
	{
		return File.ReadAllBytes(System.IO.Path.Combine(AppContext.BaseDirectory, "StandIn/Patch", path));
	}

	/// <summary>
	/// Clears ConstDataReader before reading so tables left from an earlier test in the same
	/// process do not mix in, then reads the text data before the constant data, the same order the
	/// frame-driven test further down uses.
	/// </summary>
	public static void ReadShippedData()
	{
		ConstDataReader.Instance.Clear();
		Game.ReadShipped("DN_TEXTDATA_JP");
		Game.ReadShipped("DN_CONSTDATA_JP");
	}

	/// <summary>The client's patch check against the stand-in; true when the file list came.</summary>
	public static bool CheckVersion(Game game)
	{
		// Nullable so the wait can tell "no callback yet" from a false result; ok.Value is read
		// only after Until returns.
		bool? ok = null;
		Singleton<AssetManager>.Instance.CheckVersion(result => ok = result);
		game.Until(() => ok != null);
		return ok.Value;
	}

	/// <summary>AssetManager.LoadAsset as LoginController calls it; the content, or the error.</summary>
	public static object Load(Game game, string path)
	{
		// Both handlers write the same variable, so the wait ends on success or on error and the
		// caller tells them apart by type, as with Assert.IsType<TextAsset>; the error object is
		// returned as it came.
		object result = null;
		IAssetToken token = Singleton<AssetManager>.Instance.LoadAsset(path);
		token.OnComplete += t => result = t.Content;
		token.OnError += (t, error) => result = error;
		game.Until(() => result != null);
		return result;
	}

	/// <summary>A screen made as its scene holds it: parts wired before it wakes.</summary>
	public static T Screen<T>(Action<T, GameObject> wire) where T : Component
	{
		// The object starts inactive, so AddComponent does not run the component's Awake or
		// OnEnable until wire has assigned its fields; SetActive(true) then wakes it with every
		// part in place.
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T view = go.AddComponent<T>();
		wire(view, go);
		go.SetActive(true);
		return view;
	}

	/// <summary>A part under the screen; a button gets the collider it takes clicks with.</summary>
	public static C Part<C>(GameObject parent) where C : Component
	{
		// NGUITools.AddChild makes a new child under parent; for UIButton or any type derived from
		// it a BoxCollider is added first, since NGUI delivers clicks through colliders.
		GameObject go = NGUITools.AddChild(parent);
		if (typeof(UIButton).IsAssignableFrom(typeof(C)))
			go.AddComponent<BoxCollider>();
		return go.AddComponent<C>();
	}

	/// <summary>A screen's prefab (UI/ and its name), listed among UIManager's views as the scene lists them.</summary>
	public static UIManager.UIViewInfo View(UIName name, Component screen)
	{
		// Registers the screen's object in Resources under "UI/" plus the name, then stores a
		// UIViewInfo with that same path in UIManager's private infoMap, replacing any entry for
		// the name, so UIManager can find the prefab when the view is opened.
		Resources.Add("UI/" + name, screen.gameObject);
		// infoMap is private and read by reflection; GetField gives null if no such field exists,
		// and GetValue on that null throws.
		var views = (Dictionary<UIName, UIManager.UIViewInfo>)typeof(UIManager).GetField("infoMap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Singleton<UIManager>.Instance);
		return views[name] = new UIManager.UIViewInfo { Name = name, PrefabPath = "UI/" + name };
	}

	/// <summary>The message box's prefab (UIName.CheckBox: the wrapper, its box and the button template), listed among UIManager's views.</summary>
	public static void MessageBox()
	{
		// The wrapper's view is a MessageCheckBox child filled by TreasureKit.Fill; a UILabel is
		// then added under its buttonPrefab, so buttons made from that template carry a label.
		View(UIName.CheckBox, Screen<MessageBoxController>((wrapper, go) =>
		{
			wrapper.view = Part<MessageCheckBox>(go);
			TreasureKit.Fill(wrapper.view);
			Part<UILabel>(wrapper.view.buttonPrefab);
		}));
	}

	/// <summary>Waits for the message box, then clicks its button of that text.</summary>
	public static void ClickMessage(Game game, string button)
	{
		var ui = Singleton<UIManager>.Instance;
		game.Until(() => ui.CheckIsOpened(UIName.CheckBox));
		// Buttons are looked up under buttonContainer by object name, which this method takes to
		// be the button's text; FindChild gives null when none matches, and Click then throws on
		// button.gameObject.
		Click(((MessageBoxController)ui.FindUI(UIName.CheckBox)).view.buttonContainer.transform.FindChild(button));
	}

	/// <summary>
	/// Finds an instance field that is not public on the target's runtime type; with these flags
	/// GetField does not return private fields declared on a base class, so such a field gives null
	/// and SetValue throws.
	/// </summary>
	public static void SetPrivate(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}

	public static void Click(Component button)
	{
		// Invokes the onClick delegate of the object's UIEventListener directly, as a tap would;
		// UIEventListener.Get adds a listener when the object has none, and if nothing set onClick
		// the call throws.
		UIEventListener.Get(button.gameObject).onClick(button.gameObject);
	}

	/// <summary>Runs frames until the service has handled the reply to a request of type TReq.</summary>
	public static object AwaitReply<TReq>(Game game, Action send) where TReq : Request
	{
		// The same handler is added to GameServerService and to LoginServerService because a
		// request type may go through either; whichever handles the reply sets it, and both
		// registrations are removed once it is seen. The reply comes back as object and callers
		// cast it to the matching response type.
		object reply = null;
		Action<object> handler = data => reply = data;
		GameServerService.Instance.AddResponseHandler<TReq>(handler);
		LoginServerService.Instance.AddResponseHandler<TReq>(handler);
		send();
		game.Until(() => reply != null);
		GameServerService.Instance.RemoveResponseHandler<TReq>(handler);
		LoginServerService.Instance.RemoveResponseHandler<TReq>(handler);
		return reply;
	}
}

public class AccountPatchTests
{
	[Fact]
	public void CheckVersionTakesTheServerListAndLoadAssetFetchesThenKeepsAChangedFile()
	{
		// From an empty local store the check takes the server's list: version 1, the listed size
		// of the text data equal to the shipped file's length, and the file marked to update.
		// After one Load the file is saved locally and no longer needs updating.
		using (var game = new Game())
		{
			var assets = Singleton<AssetManager>.Instance;
			// Clean(true) empties the local store, so no local copy or local list affects the
			// check below.
			assets.Clean(true);

			Assert.True(AccountKit.CheckVersion(game));
			Assert.Equal(1, assets.NowVersion);
			Assert.Equal(AccountKit.Shipped(AccountKit.TextData).Length, assets.GetFileInfo(AccountKit.TextData).Size);
			Assert.True(assets.CheckNeedUpdate(AccountKit.TextData));

			var content = Assert.IsType<TextAsset>(AccountKit.Load(game, AccountKit.TextData));
			// The loaded TextAsset holds exactly the shipped bytes, so the download is not altered
			// on the way.
			Assert.Equal(AccountKit.Shipped(AccountKit.TextData), content.bytes);
			Assert.True(assets.LocalContains(AccountKit.TextData));
			Assert.False(assets.CheckNeedUpdate(AccountKit.TextData));
		}
	}

	[Fact]
	public void OnlyFilesChangedSinceTheLocalListAreFetchedAgain()
	{
		using (var game = new Game())
		{
			var assets = Singleton<AssetManager>.Instance;
			assets.Clean(true);
			// text and constant hold the shipped bytes; the device's copies written below differ
			// from them, which lets the loads show where each file came from.
			byte[] text = AccountKit.Shipped(AccountKit.TextData), constant = AccountKit.Shipped(AccountKit.ConstData);
			// The device holds version 0: the text data as listed now (a local copy told apart by
			// one letter), the constant data of an older version.
			byte[] localText = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(text).Replace("Guest", "GUEST"));
			assets.SaveToLocal(AccountKit.TextData, localText);
			assets.SaveToLocal(AccountKit.ConstData, new byte[] { 1, 2, 3 });
			assets.SaveToLocal("UpdateFileList.txt", Encoding.UTF8.GetBytes(string.Format(
				"0\n{0},1,{1},0\n{2},0,3,0\n", AccountKit.TextData, text.Length, AccountKit.ConstData)));

			Assert.True(AccountKit.CheckVersion(game));
			// Only the constant data counts as changed; the Where keeps paths under pcz/, so other
			// files on the server's list do not enter the comparison.
			Assert.Equal(new[] { AccountKit.ConstData }, assets.ListAllNeedUpdateAssets().Select(f => f.Path).Where(p => p.StartsWith("pcz/")));

			// The text data loads from the local copy with "GUEST", which shows the unchanged file
			// was not fetched again; the constant data comes from the server with the shipped
			// bytes, and then nothing under pcz/ is left to update.
			Assert.Equal(localText, Assert.IsType<TextAsset>(AccountKit.Load(game, AccountKit.TextData)).bytes);
			Assert.Equal(constant, Assert.IsType<TextAsset>(AccountKit.Load(game, AccountKit.ConstData)).bytes);
			Assert.DoesNotContain(assets.ListAllNeedUpdateAssets(), f => f.Path.StartsWith("pcz/"));
			assets.Clean(true);   // the altered local copy stays out of later runs
		}
	}

	[Fact]
	public void AFileListThatCannotBeFetchedFailsTheCheckAndKeepsTheVersion()
	{
		using (var game = new Game())
		{
			var assets = Singleton<AssetManager>.Instance;
			assets.Clean(true);
			// Points AssetManager at a base URL under which, as the asserts show, no file list can
			// be fetched.
			assets.ChangeUrl(game.Server.BaseUrl + "NoPatch/");

			// The failed check keeps NowVersion at 0 and writes no UpdateFileList.txt locally.
			Assert.False(AccountKit.CheckVersion(game));
			Assert.Equal(0, assets.NowVersion);
			Assert.False(assets.LocalContains("UpdateFileList.txt"));
		}
	}

	[Fact]
	public void DNMPatchManagerDownloadsEveryFileStillToUpdate()
	{
		using (var game = new Game())
		{
			var assets = Singleton<AssetManager>.Instance;
			assets.Clean(true);
			Assert.True(AccountKit.CheckVersion(game));
			// Every path still to update is handed to DNMPatchManager in one Load;
			// ItemCompleteEvent reports each path and LoadCompleteEvent fires when the queue ends.
			var paths = assets.ListAllNeedUpdateAssets().Select(f => f.Path).ToList();
			Assert.Contains(AccountKit.ConstData, paths);

			var patch = DNMPatchManager.Instance;
			var items = new System.Collections.Generic.List<string>();
			bool complete = false;
			Action<string, object> onItem = (path, content) => items.Add(path);
			Action onComplete = () => complete = true;
			patch.ItemCompleteEvent += onItem;
			patch.LoadCompleteEvent += onComplete;
			// The handlers come off in finally so a failing wait does not leave them on the shared
			// patch manager for later tests.
			try
			{
				patch.Load(paths);
				game.Until(() => complete);
			}
			finally
			{
				patch.ItemCompleteEvent -= onItem;
				patch.LoadCompleteEvent -= onComplete;
			}

			Assert.True(patch.IsDone);
			// Both lists are sorted before comparing, so items may complete in any order, but each
			// path must be reported once.
			Assert.Equal(paths.OrderBy(p => p), items.OrderBy(p => p));
			// Nothing is left to update, so each downloaded file was saved locally as it came.
			Assert.Empty(assets.ListAllNeedUpdateAssets());

			// A file the host lacks: cancelling the error box stops the queue and closes Loading; a later load comes to its end.
			AccountKit.View(UIName.Loading, AccountKit.Screen<LoadingController>((view, go) => view.mask = NGUITools.AddChild(go)));
			AccountKit.MessageBox();
			var ui = Singleton<UIManager>.Instance;
			// Shown without its block (as the download screen shows it), then as a load shows it: the mask blocks again.
			ui.Open(UIName.Loading, true);
			game.Until(() => ui.CheckIsOpened(UIName.Loading));
			var loading = (LoadingController)ui.FindUI(UIName.Loading);
			Assert.False(loading.mask.activeSelf);
			ui.Close(UIName.Loading, false);
			ui.Open(UIName.Loading);
			Assert.True(loading.mask.activeSelf);
			ui.Close(UIName.Loading, false);
			// A path the server lacks makes the download fail; the message box opens while Loading
			// stays open.
			patch.Load("Actor/NOT_SHIPPED.unity3d");
			game.Until(() => ui.CheckIsOpened(UIName.CheckBox));
			Assert.True(ui.CheckIsOpened(UIName.Loading));
			// The button is found by the text GetUIText(8) gives; clicking it must close Loading.
			AccountKit.ClickMessage(game, ConstDataUtil.GetUIText(8));
			Assert.False(ui.CheckIsOpened(UIName.Loading));
			// complete is reset and onComplete attached again, since the finally above took it
			// off; a new load reaching its end shows the queue was not left stuck by the cancelled
			// file.
			complete = false;
			patch.LoadCompleteEvent += onComplete;
			patch.Load(AccountKit.TextData);
			game.Until(() => complete);
			patch.LoadCompleteEvent -= onComplete;
		}
	}

	[Fact]
	public void PreloadReadsTheRegionFileAndMovesAnUnknownStoredHostToTheValidRegion()
	{
		using (var game = new Game())
		{
			// A stored host that matches no region; after preload it is replaced by the valid
			// region's host.
			PlayerPrefs.SetString("IP", "old-login.example");
			PreloadController preload = AccountKit.Screen<PreloadController>((view, go) =>
				AccountKit.SetPrivate(view, "imagePlayer", go.AddComponent<ImagePlayer>()));
			// One frame lets the screen's Start run and begin its work.
			UnityEngine.EngineLoop.Step(1f / 30f);

			game.Until(() => LoginServerService.Instance.CurrentRegion != null);
			Assert.Equal("Connecting...", ConstDataUtil.GetUIText(818));   // the app's default text
			RegionSetting region = LoginServerService.Instance.CurrentRegion;
			Assert.Equal("Local", region.Name);
			Assert.Equal(game.Server.Host, region.Url);
			Assert.Contains(CommonData.ClientBuild, region.AccessBuild);
			// The stored IP now holds the test server's host, and the login service's URL follows
			// the chosen region.
			Assert.Equal(game.Server.Host, PlayerPrefs.GetString("IP"));
			Assert.Equal(game.Server.LoginServerUrl, LoginServerService.Instance.ServerUrl);
		}
	}
}

public class AccountRegionTests
{
	[Fact]
	public void RegionRulesTakeTheFirstRegionOfThisVersionAndBuildAndMatchHostsByUrl()
	{
		using (new Game())
		{
			var service = LoginServerService.Instance;
			// Clears registered regions so only the three made below count.
			service.ClearRegionSetting();
			// Three regions: one of an older Ver, one of this Ver whose AccessBuild holds another
			// build, and one matching both; GetValidRegion gives null until the last is
			// registered.
			var oldVersion = new RegionSetting { Name = "Old", Url = "old.example:80", Ver = "0.0.1" };
			oldVersion.AccessBuild.Add(CommonData.ClientBuild);
			var otherBuild = new RegionSetting { Name = "Other", Url = "other.example:80", Ver = CommonData.AppVersion };
			otherBuild.AccessBuild.Add(CommonData.ClientBuild + 1);
			var valid = new RegionSetting { Name = "Valid", Url = "valid.example:80", Ver = CommonData.AppVersion };
			valid.AccessBuild.Add(CommonData.ClientBuild);
			service.RegistNewRegion(oldVersion);
			service.RegistNewRegion(otherBuild);
			Assert.Null(service.GetValidRegion());

			service.RegistNewRegion(valid);
			// Assert.Same shows the registered object itself is returned, not a copy.
			Assert.Same(valid, service.GetValidRegion());
			// isCurrentIPCorrect matches a host without its ":80" port against the region URLs and
			// returns the region even when it is not valid for this build; an unknown host gives
			// null.
			Assert.Same(otherBuild, service.isCurrentIPCorrect("other.example"));
			Assert.Null(service.isCurrentIPCorrect("unknown.example"));
			Assert.Equal("Valid", service.GetRegionNameByIP("valid.example"));
			// GetRegionNameByIP falls back to the host itself when no region matches.
			Assert.Equal("unknown.example", service.GetRegionNameByIP("unknown.example"));
		}
	}
}

public class AccountTextDataTests
{
	[Fact]
	public void TextThenConstantDataAreReadOverFramesAsLoginControllerReadsThem()
	{
		using (var game = new Game())
		{
			Singleton<AssetManager>.Instance.Clean(true);
			// The GameSystem object hosts the coroutines, since ReadDataAsync is an enumerator
			// that must be started on a MonoBehaviour.
			var host = (MonoBehaviour)UnityEngine.Object.FindObjectOfType(typeof(GameSystem));
			bool done = false;

			byte[] text = Assert.IsType<TextAsset>(AccountKit.Load(game, AccountKit.TextData)).bytes;
			ConstDataReader.Instance.Clear();
			// isLazyMode false here; the next test sets it true around a synchronous ReadData.
			ConstDataReader.Instance.isLazyMode = false;
			// The callback sets done when the coroutine has read the whole table; until then
			// frames are stepped.
			host.StartCoroutine(ConstDataReader.Instance.ReadDataAsync(text, () => done = true));
			game.Until(() => done);
			Assert.Equal("Guest", ConstDataUtil.GetUIText(287));

			// done is reused for the second read, so it is reset first.
			done = false;
			byte[] constant = Assert.IsType<TextAsset>(AccountKit.Load(game, AccountKit.ConstData)).bytes;
			// The reader is not cleared before the constant data, so the text entries read first
			// stay available, as the GetUIText check after it shows.
			host.StartCoroutine(ConstDataReader.Instance.ReadDataAsync(constant, () => done = true));
			game.Until(() => done);
			Assert.Equal(5, ConstDataUtil.MAX_LEVEL);
			// The leader-skill transfer screen's rate (table 66): 5000 * 1.1^2 from rarity 1 to 3.
			Assert.Equal(6050, WorldTreeModule.GetTransferRate(1, 3));
			Assert.Equal("Guest", ConstDataUtil.GetUIText(287));
			Assert.Equal("The password is wrong.", ConstDataUtil.GetMessage((int)Response_Result.err_PasswordIncorrect));
		}
	}

	[Fact]
	public void TextLookupsFillPlaceholdersTakeFullIdsAndNameWhatIsMissing()
	{
		using (new Game())
		{
			ConstDataReader.Instance.Clear();
			ConstDataReader.Instance.isLazyMode = true;   // as PreloadController reads its default text
			// The finally restores isLazyMode even if reading throws, since
			// ConstDataReader.Instance is shared with later tests.
			try
			{
				ConstDataReader.Instance.ReadData(AccountKit.Shipped(AccountKit.TextData));
			}
			finally
			{
				ConstDataReader.Instance.isLazyMode = false;
			}

			// GetUIText fills the entry's placeholders in order from its extra arguments; the
			// minute 5 comes out padded as 05.
			Assert.Equal("Valid until 2015/6/1 9:05", ConstDataUtil.GetUIText(894, 2015, 6, 1, 9, 5));
			// A missing UI text id gives a marker string naming the id, while a missing message id
			// gives null.
			Assert.Equal("TEXT_NOT_FOUND_ID=99999", ConstDataUtil.GetUIText(99999));
			// GetMessage takes the full message id as given.
			Assert.Equal("This version of the app is out of date. Please update it.", ConstDataUtil.GetMessage(51200007));
			Assert.Null(ConstDataUtil.GetMessage(99999));
		}
	}
}

public class AccountLoginTests
{
	/// <summary>Another device's account with a player, its inherit password set as SetInheritanceAccount sends it.</summary>
	private static void OldDeviceWithPassword(Game game, string password)
	{
		const string old = "old-device";
		game.NewPlayer("Heir", old);
		// The request carries the old account name, the password and the token GameServerService
		// holds after NewPlayer; game.Send returns the reply passed to cb.
		var set = game.Send<SetInheritanceAccountPasswordRes>(cb => LoginServerService.Instance.SendCommand(
			new SetInheritanceAccountPasswordReq { Account = old, Password = password, Token = GameServerService.Instance.Token }, cb));
		Assert.Equal(Response_Result.success_SetInheritAccount, set.iResultValue);
	}

	private static SetInheritanceAccount SetInheritanceScreen()
	{
		// Wires the parts the tests below read or set: labels for the code, expiry and notice, the
		// confirm button and both password inputs.
		return AccountKit.Screen<SetInheritanceAccount>((view, go) =>
		{
			view.labelMyInheritanceAccount = AccountKit.Part<UILabel>(go);
			view.labelExpireTime = AccountKit.Part<UILabel>(go);
			view.labelNotice = AccountKit.Part<UILabel>(go);
			view.btnConfirm = AccountKit.Part<UIButton>(go);
			view.inputPassword = AccountKit.Part<UIInput>(go);
			view.inputPasswordConfirm = AccountKit.Part<UIInput>(go);
		});
	}

	private static InheritAccount InheritScreen()
	{
		return AccountKit.Screen<InheritAccount>((view, go) =>
		{
			view.btnStartGame = AccountKit.Part<UIButton>(go);
			view.btnClose = AccountKit.Part<UIButton>(go);
			view.inputAccount = AccountKit.Part<UIInput>(go);
			view.inputPassword = AccountKit.Part<UIInput>(go);
		});
	}

	[Fact]
	public void InheritanceHandsTheOtherDevicesPlayerToThisOne()
	{
		using (var game = new Game())
		{
			AccountKit.ReadShippedData();
			OldDeviceWithPassword(game, "secret1");
			SetInheritanceAccount setScreen = SetInheritanceScreen();
			// Show asks for the account's inherit info; awaiting that reply makes sure the labels
			// are filled before they are read.
			AccountKit.AwaitReply<InheritanceAccountInfoReq>(game, () => setScreen.Show());
			string code = setScreen.labelMyInheritanceAccount.text;
			Assert.False(string.IsNullOrEmpty(code));
			Assert.StartsWith("Valid until ", setScreen.labelExpireTime.text);

			InheritAccount inherit = InheritScreen();
			inherit.Show();
			// Start stays disabled until both the account and the password inputs hold text.
			Assert.False(inherit.btnStartGame.isEnabled);
			inherit.inputAccount.value = code;
			inherit.inputPassword.value = "secret1";
			Assert.True(inherit.btnStartGame.isEnabled);
			// The click sends InheritOthersAccountReq with the code and password typed above.
			var res = (InheritOthersAccountRes)AccountKit.AwaitReply<InheritOthersAccountReq>(game, () => AccountKit.Click(inherit.btnStartGame));
			Assert.Equal(Response_Result.success_Inherit, res.iResultValue);

			// Logging in on this device now reaches the inherited player, named Heir.
			Assert.Equal(Response_Result.success_LoginToGameServer, game.Login().iResultValue);
			Assert.Equal("Heir", ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name);
		}
	}

	[Fact]
	public void AWrongInheritPasswordLeavesThePlayerOnTheOtherDevice()
	{
		using (var game = new Game())
		{
			AccountKit.ReadShippedData();
			OldDeviceWithPassword(game, "secret1");
			// The code is fetched with a direct request here rather than through the set screen.
			string code = game.Send<InheritanceAccountInfoRes>(cb => LoginServerService.Instance.SendCommand(
				new InheritanceAccountInfoReq { Token = GameServerService.Instance.Token }, cb)).Account;

			InheritAccount inherit = InheritScreen();
			inherit.Show();
			inherit.inputAccount.value = code;
			inherit.inputPassword.value = "secret2";
			var res = (InheritOthersAccountRes)AccountKit.AwaitReply<InheritOthersAccountReq>(game, () => AccountKit.Click(inherit.btnStartGame));

			Assert.Equal(Response_Result.err_PasswordIncorrect, res.iResultValue);
			// With the wrong password nothing moves: logging in here still makes a new player.
			Assert.Equal(Response_Result.success_NewPlayer, game.Login().iResultValue);
		}
	}

	[Fact]
	public void SetInheritanceLocksEditingOnTheDayThePasswordWasSet()
	{
		using (var game = new Game())
		{
			AccountKit.ReadShippedData();
			game.Login();
			// The SystemSeries reply is in place before the screen is built; the serial-code block
			// test sends it too before its time checks.
			game.Send<SystemSeriesRes>(cb => ModuleBase<PlayerDataModule>.Instance.SendCommand(new SystemSeriesReq(), cb));
			SetInheritanceAccount screen = SetInheritanceScreen();

			// With 0 editing stays open; with now plus CommonData.inheritExpireTime the inputs and
			// confirm are locked and the notice shows.
			screen.UpdateTimeLabel(0);
			screen.inputPassword.value = screen.inputPasswordConfirm.value = "secret1";
			Assert.True(screen.inputPassword.enabled);
			Assert.True(screen.btnConfirm.isEnabled);
			Assert.False(screen.labelNotice.gameObject.activeSelf);

			screen.UpdateTimeLabel(ServerTime.UnixTimeStamp + CommonData.inheritExpireTime);
			Assert.False(screen.inputPassword.enabled);
			Assert.False(screen.btnConfirm.isEnabled);
			Assert.True(screen.labelNotice.gameObject.activeSelf);
		}
	}

	[Fact]
	public void AcceptingTheTermsOfUseIsRememberedAndContinuesTheLogin()
	{
		using (var game = new Game())
		{
			AccountKit.ReadShippedData();
			UIToggle check = null;
			DNMButton confirm = null;
			TermsOfUseController terms = AccountKit.Screen<TermsOfUseController>((view, go) =>
			{
				// The controller's controls are private fields, set by reflection while the object
				// is still inactive.
				AccountKit.SetPrivate(view, "contextField", AccountKit.Part<UILinkLabel>(go));
				AccountKit.SetPrivate(view, "checkBox", check = AccountKit.Part<UIToggle>(go));
				AccountKit.SetPrivate(view, "confirmBtn", confirm = AccountKit.Part<DNMButton>(go));
			});
			// One frame lets the screen's Start run before Show.
			UnityEngine.EngineLoop.Step(1f / 30f);
			bool continued = false;
			// Show takes the action to run once the terms are confirmed.
			terms.Show(new Action(() => continued = true));

			check.value = true;
			// Ticking the check box is what enables confirm.
			Assert.True(confirm.isEnabled);
			// EventDelegate.Execute runs the button's NGUI onClick list, as a tap would.
			EventDelegate.Execute(confirm.onClick);
			Assert.True(continued);
			// Acceptance is stored as 1 under LoginController.TERMS_OF_USE_CHECKED_NAME; 0 is the
			// default read when nothing was stored.
			Assert.Equal(1, PlayerPrefs.GetInt(LoginController.TERMS_OF_USE_CHECKED_NAME, 0));
		}
	}

	[Fact]
	public void TheTitleTapAcceptsTheTermsLogsInAndAfterARejectedEntryTheNextTapLogsInAgain()
	{
		using (var game = new Game())
		{
			AccountKit.MessageBox();
			AccountKit.View(UIName.TermsOfUse, AccountKit.Screen<TermsOfUseController>((view, go) =>
			{
				AccountKit.SetPrivate(view, "contextField", AccountKit.Part<UILinkLabel>(go));
				AccountKit.SetPrivate(view, "checkBox", AccountKit.Part<UIToggle>(go));
				AccountKit.SetPrivate(view, "confirmBtn", AccountKit.Part<DNMButton>(go));
			}));
			LoginController login = AccountKit.Screen<LoginController>((view, go) =>
			{
				// The LoginController's own object takes the taps, so it gets a collider; the test
				// sends OnClick to it by SendMessage.
				go.AddComponent<BoxCollider>();
				// Several fields share one label, button or object, since the test looks only at
				// touchScreenButton and at the replies.
				view.labelVersion = view.StatusLabel = view.nowAccountField = view.labelSelectedRegion = AccountKit.Part<UILabel>(go);
				view.btnInheritance = view.btnSelectRegion = view.accountBtn = view.guestLoginBtn = AccountKit.Part<UIButton>(go);
				view.editorLoginGroup = view.releaseLoginGroup = view.accountGroup = view.accountLoginGroup = view.touchScreenButton = NGUITools.AddChild(go);
				view.touchScreenEffect = AccountKit.Part<TweenEffect>(go);
				// Panels stays inactive, so the account and region panels under it do not wake.
				var panels = new GameObject("Panels");
				panels.SetActive(false);
				view.accountPanel = AccountKit.Part<AccountPanelController>(panels);
				view.regionListPanel = AccountKit.Part<RegionListController>(panels);
			});
			UnityEngine.EngineLoop.Step(1f / 30f);

			// The tap starts the steps; the terms come first, and once accepted the screen takes no tap while the rest run.
			login.SendMessage("OnClick");
			game.Until(() => Singleton<UIManager>.Instance.CheckIsOpened(UIName.TermsOfUse));
			var terms = (TermsOfUseController)Singleton<UIManager>.Instance.FindUI(UIName.TermsOfUse);
			// One frame lets the terms screen start before its private controls are read.
			UnityEngine.EngineLoop.Step(1f / 30f);
			((UIToggle)typeof(TermsOfUseController).GetField("checkBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(terms)).value = true;
			var confirm = (DNMButton)typeof(TermsOfUseController).GetField("confirmBtn", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(terms);
			// Confirming the terms continues the login as far as EnterGameServerReq, whose reply
			// is awaited.
			var entry = (EnterGameServerRes)AccountKit.AwaitReply<EnterGameServerReq>(game, () => EventDelegate.Execute(confirm.onClick));
			Assert.Equal(Response_Result.success_NewPlayer, entry.iResultValue);
			Assert.False(login.touchScreenButton.activeSelf);

			// An entry the game server rejects is told, and the next tap logs in again.
			typeof(LoginController).GetMethod("OnEnterGameServerRes", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(login,
				new object[] { new ServerServiceEvent { data = new EnterGameServerRes { iResultValue = Response_Result.err_ServerInMaintenance } } });
			game.Until(() => Singleton<UIManager>.Instance.CheckIsOpened(UIName.CheckBox));
			// The next tap sends EnterGameServerReq again, and this time the server accepts it.
			entry = (EnterGameServerRes)AccountKit.AwaitReply<EnterGameServerReq>(game, () => login.SendMessage("OnClick"));
			Assert.Equal(Response_Result.success_NewPlayer, entry.iResultValue);
		}
	}
}

public class AccountSettingsTests
{
	[Fact]
	public void SettingSlidersSetChannelVolumesAndNotificationsWhileShown()
	{
		using (new Game())
		{
			SystemSettingController settings = AccountKit.Screen<SystemSettingController>((view, go) =>
			{
				view.sliderBGM = AccountKit.Part<UISlider>(go);
				view.sliderSound = AccountKit.Part<UISlider>(go);
				view.sliderVoice = AccountKit.Part<UISlider>(go);
				view.sliderActionPoint = AccountKit.Part<UISlider>(go);
				view.sliderChallengePoint = AccountKit.Part<UISlider>(go);
				view.sliderBattleMessage = AccountKit.Part<UISlider>(go);
				view.sliderTreasurePoint = AccountKit.Part<UISlider>(go);
			});
			AudioChannelBase bgm = Singleton<AudioManager>.Instance.FindChannel(AudioChannelType.Music);
			settings.Show();
			// Show sets the BGM slider from the music channel's volume, and the action point
			// slider starts at 1.
			Assert.Equal(bgm.Volume, settings.sliderBGM.value);
			Assert.Equal(1f, settings.sliderActionPoint.value);

			// While shown, moving the BGM slider sets the channel volume, and 0.6 on the action
			// point slider turns its notification off.
			settings.sliderBGM.value = 0.2f;
			settings.sliderActionPoint.value = 0.6f;
			Assert.Equal(0.2f, bgm.Volume);
			Assert.False(Config.EnableActionPointNotification);

			// After Hide(true) the slider no longer drives the setting: moving it back to 1 leaves
			// the flag false.
			settings.Hide(true);
			settings.sliderActionPoint.value = 1f;
			Assert.False(Config.EnableActionPointNotification);
		}
	}

	[Fact]
	public void HelpGroupListsOnlyTopicsThatHaveATip()
	{
		using (new Game())
		{
			AccountKit.ReadShippedData();
			HelpSubController help = AccountKit.Screen<HelpSubController>((view, go) => view.helpListView = AccountKit.Part<UIList>(go));
			UnityEngine.EngineLoop.Step(1f / 30f);
			// Show(1) lists the topics of group 1; in the shipped data only topic 1 has a tip, so
			// it is the only entry.
			help.Show(1);

			var topics = help.helpListView.DataProvider.Cast<ButtonListParam>().ToList();
			Assert.Equal(new[] { 1 }, topics.Select(t => t.iCommandID));
			Assert.Equal("Logging in", topics[0].buttonText);
		}
	}

	[Fact]
	public void BugReportSendsWhatTheScreenHoldsThenShowsTheResponsePanel()
	{
		using (var game = new Game())
		{
			AccountKit.ReadShippedData();
			game.NewPlayer();
			// The report screen's parts are filled by TreasureKit.Fill.
			BugReport report = AccountKit.Screen<BugReport>((view, go) => TreasureKit.Fill(view));
			report.Show();
			report.inputQuestionDescription.value = "The gate does not open";
			report.inputContactMail.value = "tester@example.com";

			AccountKit.Click(report.btnSend);
			// After sending, the response panel shows and the main panel is hidden.
			game.Until(() => report.objResponsePanel.activeSelf);
			Assert.False(report.objMainPanel.activeSelf);
			// The server got exactly one report, holding the typed text, the GAMEPLAY type as a
			// short and the device's memory size.
			BugReportReq sent = Assert.Single(game.Server.State.BugReports);
			Assert.Equal("The gate does not open", sent.Description);
			Assert.Equal("tester@example.com", sent.ContactMail);
			Assert.Equal((short)QuestionType.GAMEPLAY, sent.QuestionType);
			Assert.Equal(SystemInfo.systemMemorySize, sent.Memory);
		}
	}
}

public class AccountPlayerTests
{
	private static ChangePlayerNameUIController NameScreen()
	{
		return AccountKit.Screen<ChangePlayerNameUIController>((view, go) =>
		{
			view.btnConfirm = AccountKit.Part<UIButton>(go);
			view.inputName = AccountKit.Part<UIInput>(go);
		});
	}

	[Fact]
	public void ChangingTheNameRenamesThePlayerOnBothSides()
	{
		using (var game = new Game())
		{
			AccountKit.ReadShippedData();
			game.NewPlayer("Alice");
			ChangePlayerNameUIController screen = NameScreen();
			screen.Show();
			screen.inputName.value = "Bob";

			// Confirm sends ChangeNameReq; the client's player data takes the new name, and
			// logging in again shows the server kept it.
			var res = (ChangeNameRes)AccountKit.AwaitReply<ChangeNameReq>(game, () => AccountKit.Click(screen.btnConfirm));
			Assert.Equal(Response_Result.success_ChangeName, res.iResultValue);
			Assert.Equal("Bob", ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name);
			game.Login();
			Assert.Equal("Bob", ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name);
		}
	}

	[Fact]
	public void ANameRefusedHereOrByTheServerIsNotTaken()
	{
		using (var game = new Game())
		{
			AccountKit.ReadShippedData();
			game.NewPlayer("Alice");
			ChangePlayerNameUIController screen = NameScreen();
			screen.Show();

			bool sent = false;
			// A handler on ChangeNameReq records any reply; none may arrive for names the client
			// refuses.
			Action<object> onSent = data => sent = true;
			GameServerService.Instance.AddResponseHandler<ChangeNameReq>(onSent);
			// "Bob!" and the eleven-letter "ElevenChars" are both refused before any request is
			// sent.
			foreach (string bad in new[] { "Bob!", "ElevenChars" })
			{
				screen.inputName.value = bad;
				AccountKit.Click(screen.btnConfirm);
			}
			// Twenty frames give a request time to be answered before sent is checked.
			for (int i = 0; i < 20; i++)
				UnityEngine.EngineLoop.Step(1f / 30f);
			GameServerService.Instance.RemoveResponseHandler<ChangeNameReq>(onSent);
			Assert.False(sent);

			// The player's own name passes the client's checks and is refused by the server with
			// err_TheSameName.
			screen.inputName.value = "Alice";
			var res = (ChangeNameRes)AccountKit.AwaitReply<ChangeNameReq>(game, () => AccountKit.Click(screen.btnConfirm));
			Assert.Equal(Response_Result.err_TheSameName, res.iResultValue);
			Assert.Equal("Alice", ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name);
		}
	}

	[Fact]
	public void OffTheMainSceneALoadOpensItsPageInTheNewSceneAndTheNextPageHidesIt()
	{
		using (var game = new Game())
		{
			AccountKit.ReadShippedData();
			var ui = Singleton<UIManager>.Instance;
			AccountKit.View(UIName.ChangePlayerName, NameScreen());
			AccountKit.View(UIName.Exchange_SerialNumber, CodeScreen());

			// A load without the loading screen opens its page once the new scene is in.
			DNMTools.LoadLevel("3Login", UIName.ChangePlayerName, null, false);
			// Waits for both the scene switch and the page opening; CurrentPage then names the
			// opened page.
			game.Until(() => Application.loadedLevelName == "3Login" && ui.CheckIsOpened(UIName.ChangePlayerName));
			Assert.Equal(UIName.ChangePlayerName, ui.CurrentPage);

			// Opening a new page closes the current one while the next takes its place.
			ui.OpenNewPage(UIName.Exchange_SerialNumber);
			game.Until(() => ui.CheckIsOpened(UIName.Exchange_SerialNumber));
			Assert.False(ui.CheckIsOpened(UIName.ChangePlayerName));
			Assert.Equal(UIName.Exchange_SerialNumber, ui.CurrentPage);
		}
	}

	private static ExchangeCodeController CodeScreen()
	{
		return AccountKit.Screen<ExchangeCodeController>((view, go) =>
		{
			view.btnConfirm = AccountKit.Part<UIButton>(go);
			view.inputSerialNumber = AccountKit.Part<UIInput>(go);
			view.labelConfirm = AccountKit.Part<UILabel>(go);
		});
	}

	private static Response_Result Exchange(Game game, ExchangeCodeController screen, string code)
	{
		screen.inputSerialNumber.value = code;
		// Types the code, clicks confirm and returns the server's result for
		// SerialNumberExchangeReq.
		return ((SerialNumberExchangeRes)AccountKit.AwaitReply<SerialNumberExchangeReq>(game, () => AccountKit.Click(screen.btnConfirm))).iResultValue;
	}

	[Fact]
	public void ASerialCodeIsExchangedOnce()
	{
		using (var game = new Game())
		{
			AccountKit.ReadShippedData();
			game.NewPlayer();
			ExchangeCodeController screen = CodeScreen();
			screen.Show();
			// Confirm stays disabled while the input is empty.
			Assert.False(screen.btnConfirm.isEnabled);

			Assert.Equal(Response_Result.success_SerialNumber, Exchange(game, screen, "WELCOME2015"));
			// The same code again is refused as already used.
			Assert.Equal(Response_Result.err_SerialNumberAlreadyUsed, Exchange(game, screen, "WELCOME2015"));
		}
	}

	[Fact]
	public void ThreeWrongCodesBlockTheInputForTheConfiguredTime()
	{
		using (var game = new Game())
		{
			AccountKit.ReadShippedData();
			game.NewPlayer();
			game.Send<SystemSeriesRes>(cb => ModuleBase<PlayerDataModule>.Instance.SendCommand(new SystemSeriesReq(), cb));
			// ResetErrorInput clears the count of wrong entries, so the three below start from
			// zero.
			ModuleBase<PlayerDataModule>.Instance.ResetErrorInput();
			ExchangeCodeController screen = CodeScreen();
			screen.Show();

			// Two wrong codes leave the input open; the third sets IsBlockSerialNumber, and the
			// button disables on a later frame.
			Exchange(game, screen, "WRONG1");
			Exchange(game, screen, "WRONG2");
			Assert.False(ModuleBase<PlayerDataModule>.Instance.IsBlockSerialNumber);
			Exchange(game, screen, "WRONG3");
			Assert.True(ModuleBase<PlayerDataModule>.Instance.IsBlockSerialNumber);
			game.Until(() => !screen.btnConfirm.isEnabled);

			// Moving the server clock past the block, by GetIVariable(108) plus one second, lifts
			// it, and the button enables again.
			ServerTime.SyncServerTime(ServerTime.UnixTimeStamp + ConstDataUtil.GetIVariable(108) + 1);
			Assert.False(ModuleBase<PlayerDataModule>.Instance.IsBlockSerialNumber);
			game.Until(() => screen.btnConfirm.isEnabled);
			game.Send<SystemSeriesRes>(cb => ModuleBase<PlayerDataModule>.Instance.SendCommand(new SystemSeriesReq(), cb));
		}
	}
}
