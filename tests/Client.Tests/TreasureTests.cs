using System;
using System.Linq;
using System.Reflection;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Player;
using DivinaMProtocol.SearchTreasure;
using Galnevia.Common;
using UnityEngine;
using Xunit;

/// <summary>The treasure hunt screen as its scene holds it, shown after a new player's data came.</summary>
static class TreasureKit
{
	/// <summary>Gives each empty inspector field of the component's own class (or of the given base class) a new child holding the field's type (arrays: 3).</summary>
	public static void Fill(Component owner, Type declaring = null)
	{
		foreach (FieldInfo field in (declaring ?? owner.GetType()).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			Array array = field.GetValue(owner) as Array;
			if (field.GetValue(owner) != null && (array == null || array.Length > 0))
				continue;
			Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
			if (!field.FieldType.IsArray)
			{
				field.SetValue(owner, Part(owner.gameObject, type, field.Name));
				continue;
			}
			Array parts = Array.CreateInstance(type, 3);
			for (int i = 0; i < 3; i++)
				parts.SetValue(Part(owner.gameObject, type, field.Name + i), i);
			field.SetValue(owner, parts);
		}
	}

	static object Part(GameObject parent, Type type, string name)
	{
		GameObject go = NGUITools.AddChild(parent);
		go.name = name;
		if (type == typeof(GameObject))
			return go;
		if (typeof(UIButton).IsAssignableFrom(type))
			go.AddComponent<BoxCollider>();
		return go.AddComponent(type);
	}

	/// <summary>A new player, the screen built and shown as UIManager shows a view, the status reply handled.</summary>
	public static TreasureHuntControl Open(Game game)
	{
		Game.ReadShipped("DN_TEXTDATA_JP");
		Game.ReadShipped("DN_CONSTDATA_JP");
		game.NewPlayer();
		game.Send<SystemSeriesRes>(cb => ModuleBase<PlayerDataModule>.Instance.SendCommand(new SystemSeriesReq(), cb));
		new GameObject("UICamera", typeof(Camera), typeof(UICamera));   // the scene's UI camera, which buttons measure clicks with
		TreasureHuntControl view = AccountKit.Screen<TreasureHuntControl>((screen, go) =>
		{
			Fill(screen);
			foreach (TreasureHuntResult result in screen.Results)
			{
				result.HuntResultObj = result.gameObject;
				Fill(result);
			}
			screen.PointLabel.GetComponent<UILabel>().text = "$V1/$V2";
			screen.InvestigateLable.GetComponent<UILabel>().text = "$V1";
		});
		view.Show();
		game.Until(() => (bool)typeof(TreasureHuntControl).GetField("m_bTreasureStatusCheckResponse", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view));
		return view;
	}

	public static PlayerDataModule Player { get { return ModuleBase<PlayerDataModule>.Instance; } }
}

public class TreasureHuntTests
{
	[Fact]
	public void InvestigatePaysGoldAndShowsTheBoxThenAChosenRewardIsTakenForAPoint()
	{
		using (var game = new Game())
		{
			TreasureHuntControl view = TreasureKit.Open(game);
			// Seed: 10 points, last updated long ago; the screen caps them at the maximum.
			Assert.Equal("5/5", view.PointLabel.Text);
			Assert.Equal("100", view.InvestigateLable.Text);
			Assert.All(view.Results, r => Assert.False(r.ResultObj.activeSelf));

			UICamera.Notify(view.InvestigateBtn.gameObject, "OnClick", null);
			game.Until(() => TreasureKit.Player.LocalData.LastTreasureInvestigateTime != 0);
			Assert.InRange(ServerTime.UnixTimeStamp - TreasureKit.Player.LocalData.LastTreasureInvestigateTime, 0, 1);
			Assert.Equal(4900, TreasureKit.Player.PlayerInfoData.Gold);
			// Three different TREASURE rows of the player's band (group 1, level 0): an item's id and
			// count, or gold, diamonds or friend points by their sprite, counting from X to Y.
			var sprites = new[] { null, null, "U_MAIN_025_FUN_01", "U_MAIN_025_FUN_03", null, "U_MAIN_025_FUN_02" };
			var rows = ConstDataReader.Instance.GetTable(ConstDataTables.TREASURE).ListRows<TREASURE>();
			TREASURE[] shown = Array.ConvertAll(view.Results, r => rows.Single(t => t.n_GROUP == 1 && t.n_LEVEL_GROUP == 0 && (r.IsItem()
				? t.n_ITEMS_EVENT == (int)ExchangeType.Item && r.ID == t.n_ITEMS_VALUE_X && r.Num == t.n_ITEMS_VALUE_Y
				: sprites[t.n_ITEMS_EVENT] == r.GoldIcon.spriteName && r.LabelNum.text == r.Num.ToString() && r.Num >= t.n_ITEMS_VALUE_X && r.Num <= t.n_ITEMS_VALUE_Y)));
			Assert.Equal(3, shown.Distinct().Count());
			Assert.All(view.Results, r => Assert.True(r.ResultObj.activeSelf));
			Assert.All(view.InstanceBtns, b => Assert.False(b.isEnabled));
			EngineLoop.Step(1f / 30f);   // the button's countdown is drawn by the next Update
			Assert.False(view.InvestigateBtnGoldIcon.gameObject.activeSelf);
			Assert.EndsWith(" 10:00", view.InvestigateLable.Text.Replace("09:59", "10:00"));

			// A taken count is added to what its sprite shows.
			TreasureHuntResult taken = view.Results.First(r => !r.IsItem());
			PlayerInfo info = TreasureKit.Player.PlayerInfoData;
			var kind = (ExchangeType)Array.IndexOf(sprites, taken.GoldIcon.spriteName);
			Func<int> held = () => kind == ExchangeType.Gold ? info.Gold : kind == ExchangeType.Diamond ? info.FreeDiamond : info.FriendPoint;
			int before = held();
			UICamera.Notify(taken.ResultObj, "OnClick", null);
			game.Until(() => TreasureKit.Player.PlayerInfoData.TreasurePoint == 9);
			Assert.Equal(before + taken.Num, held());
			Assert.InRange(ServerTime.UnixTimeStamp - TreasureKit.Player.PlayerInfoData.TreasureUpdateTime, 0, 1);
			Assert.False(view.InvestigateBtn.gameObject.activeSelf);
			Assert.Equal(Response_Result.err_RewardItem_NoReceive, game.Send<TreasureStatusCheckRes>(cb =>
				GameServerService.Instance.SendCommand(new TreasureStatusCheckReq(), cb)).iResultValue);

			// After the reveal the doors and the priced button come back.
			game.Until(() => view.InvestigateBtn.gameObject.activeSelf);
			Assert.All(view.Results, r => Assert.False(r.ResultObj.activeSelf));
			Assert.All(view.InstanceBtns, b => Assert.True(b.isEnabled));
			Assert.Equal("100", view.InvestigateLable.Text);
		}
	}

	[Fact]
	public void WithLessGoldThanTheCostInvestigateAsksNothingAndShowsNoBox()
	{
		using (var game = new Game())
		{
			TreasureHuntControl view = TreasureKit.Open(game);
			TreasureKit.Player.PlayerInfoData.Gold = 99;

			UICamera.Notify(view.InvestigateBtn.gameObject, "OnClick", null);
			Assert.Equal(Response_Result.err_RewardItem_NoReceive, game.Send<TreasureStatusCheckRes>(cb =>
				GameServerService.Instance.SendCommand(new TreasureStatusCheckReq(), cb)).iResultValue);
			Assert.Equal(0, TreasureKit.Player.LocalData.LastTreasureInvestigateTime);
			Assert.All(view.Results, r => Assert.False(r.ResultObj.activeSelf));
			Assert.True(view.InvestigateBtnGoldIcon.gameObject.activeSelf);
			Assert.Equal("100", view.InvestigateLable.Text);
		}
	}

	[Fact]
	public void PointsAreTheServersPlusWholeIntervalsSinceItsUpdateCappedAndTheNextIsCountedDown()
	{
		using (var game = new Game())
		{
			TreasureHuntControl view = TreasureKit.Open(game);
			PlayerInfo info = TreasureKit.Player.PlayerInfoData;
			// Interval 600 s, maximum 5.
			info.TreasurePoint = 2;
			info.TreasureUpdateTime = ServerTime.UnixTimeStamp - 2 * 600 - 10;
			view.UpdatePlayerInfoUI();
			Assert.Equal("4/5", view.PointLabel.Text);
			EngineLoop.Step(1f / 30f);
			Assert.Contains(view.ResidualTimeLabel.text, new[] { "09:50", "09:49" });

			info.TreasurePoint = 4;
			view.UpdatePlayerInfoUI();
			Assert.Equal("5/5", view.PointLabel.Text);
			EngineLoop.Step(1f / 30f);
			Assert.Equal("00:00", view.ResidualTimeLabel.text);
		}
	}
}
