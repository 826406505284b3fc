/*
 * Drives the client's social modules against an in-process game server: mail, friends and
 * comrades, inviter codes, achievements and the attendance book, activities and activity quests,
 * player data sync and pause notifications. Each test opens its own Game in a using block and
 * calls SocialPlay.Begin to reach the state the first load leaves. Accounts that must already
 * exist are made beforehand with LoginAs from other device strings. The module singletons hold
 * only the player of the last login, so a test switches accounts with LoginAs or game.Login before
 * reading the other side. Server state is arranged directly through game.Server.State before the
 * client asks for it, replies are awaited with game.Send, game.Until or SocialPlay.Wait, and
 * private screen methods are invoked by reflection to check what a view would list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DivinaMProtocol;
using DivinaMProtocol.Achievement;
using DivinaMProtocol.ActivityQuest;
using DivinaMProtocol.Battle;
using DivinaMProtocol.Common;
using DivinaMProtocol.Login;
using DivinaMProtocol.Mail;
using DivinaMProtocol.Player;
using Galnevia.Common;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>Steps the social tests share: players of other devices, and the data the first load brings.</summary>
static class SocialPlay
{
	/// <summary>Logs in as another device's account (creating its player once); the client then holds that player.</summary>
	public static int LoginAs(Game game, string device, string name)
	{
		// A result of success_NewPlayer means the device has no player yet, so one is created
		// under the given name. A later LoginAs for the same device skips creation and only makes
		// that player current again, which is how the tests switch sides.
		if (game.Login(device).iResultValue == Response_Result.success_NewPlayer)
			game.Send<CreatePlayerRes>(cb => ModuleBase<PlayerDataModule>.Instance.SendCommand(new CreatePlayerReq { Name = name, UnityID = device }, cb));
		// The invite code is returned because the tests use it as the player's id: it keys
		// game.Server.State.SocialOf and FindPlayer, and it is compared with m_nPlayerID in
		// comrade lists.
		return ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviteCode;
	}

	/// <summary>A new player on this device, with the constant data, the server time and the modules started, as the first load leaves them.</summary>
	public static int Begin(Game game, string name = "Alice")
	{
		// Both shipped tables are read before the player exists, because later steps read constant
		// rows and variables from them, such as MONEY_MAX, level rows and achievement rows.
		Game.ReadShipped("DN_TEXTDATA_JP");
		Game.ReadShipped("DN_CONSTDATA_JP");
		game.NewPlayer(name);
		// The system series is fetched before any module starts, because the tests later read
		// ServerTime from what it brings.
		game.Send<SystemSeriesRes>(cb => ModuleBase<PlayerDataModule>.Instance.SendCommand(new SystemSeriesReq(), cb));
		// The modules of these jobs start as ModuleManager.Startup starts them in the first load.
		ModuleBase<PlayerDataModule>.Instance.Startup();
		// Only these three modules are started here. Tests that need another module, such as
		// CardModule or WorldModule, start it themselves.
		ModuleBase<MailModule>.Instance.Startup();
		ModuleBase<AchievementModule>.Instance.Startup();
		return ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviteCode;
	}

	/// <summary>
	/// Turns a callback-style call into a blocking one: the callback stores the reply in a
	/// nullable, and game.Until pumps until it is set. Because T is a struct, a reply equal to
	/// default(T), such as result code 0, still counts as arrived, since only HasValue is checked.
	/// </summary>
	public static T Wait<T>(Game game, Action<Action<T>> send) where T : struct
	{
		T? result = null;
		send(r => result = r);
		game.Until(() => result != null);
		return result.Value;
	}

	/// <summary>
	/// Used after calls that pass no callback, such as DeleteMail or a ReceiveMail with null, so
	/// their effect is checked only once the server service has no request left running.
	/// </summary>
	public static void Idle(Game game)
	{
		game.Until(() => !GameServerService.Instance.IsRunning);
	}
}

/// <summary>
/// Mail tests: listing, unread counts and read marks, receiving attachments and deleting.
/// </summary>
public class SocialMailTests
{
	[Fact]
	public void MailModuleListsReceivesAndDeletesTheServersMail()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			MailModule mail = ModuleBase<MailModule>.Instance;
			mail.RequireMailList();
			// The seeded server holds two mails, one carrying items and one carrying gold. The
			// wait ends when the list reply has filled MailList.
			game.Until(() => mail.MailList.Count == 2);
			// Neither mail has a read mark yet, so both count toward NotifyCount.
			Assert.Equal(2, mail.NotifyCount);
			MailInfo potions = mail.MailList.Single(m => m.m_AttachType == (byte)ExchangeType.Item);
			MailInfo gold = mail.MailList.Single(m => m.m_AttachType == (byte)ExchangeType.Gold);

			int purse = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold;
			MailInfo received = null;
			// ReceiveMail returns true once the request is accepted for sending. The mail object
			// itself only arrives through the callback.
			Assert.True(mail.ReceiveMail(gold.m_mailID, m => received = m));
			game.Until(() => received != null);
			// The gold mail adds 1000 to the purse read just before it.
			Assert.Equal(purse + 1000, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold);
			// Kept without its attachment, which the mail screen reads as a mail to delete.
			Assert.Same(received, mail.FindMail(gold.m_mailID));
			// The received object is the same instance the module still lists, now with its
			// attachment id cleared to 0.
			Assert.Equal(0, received.m_AttachID);

			// DeleteMail takes no callback, so Idle waits for the server round trip before the
			// mail is looked up.
			mail.DeleteMail(gold.m_mailID);
			SocialPlay.Idle(game);
			Assert.Null(mail.FindMail(gold.m_mailID));
		}
	}

	[Fact]
	public void MailListPrunesReadMarksOfGoneMailAndCountsTheUnread()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			MailModule mail = ModuleBase<MailModule>.Instance;
			game.Send<MailListRes>(cb => mail.SendCommand(new MailListReq(), cb));
			// Marks the first listed mail as read, together with an id that no listed mail has.
			long read = mail.MailList[0].m_mailID;
			ModuleBase<PlayerDataModule>.Instance.LocalData.MailReadMark = new List<long> { read, 424242 };

			// The second list reply is what prunes the read marks, so the marks must be set
			// between the two requests.
			game.Send<MailListRes>(cb => mail.SendCommand(new MailListReq(), cb));

			// Only the mark of a listed mail survives the prune.
			Assert.Equal(new List<long> { read }, ModuleBase<PlayerDataModule>.Instance.LocalData.MailReadMark);
			// Two mails minus one read mark leaves 1 unread.
			Assert.Equal(1, mail.NotifyCount);
			Assert.False(mail.IsNewMail(read));
		}
	}

	[Fact]
	public void MailThatCannotBeTakenIsRefusedAndAnAttachmentIsTakenOnce()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			ItemModule items = ModuleBase<ItemModule>.Instance;
			// The item list is loaded first, so the module knows the 5 potions already owned
			// before the mail adds 3.
			game.Send<DivinaMProtocol.Item.ItemListRes>(cb => items.SendCommand(new DivinaMProtocol.Item.ItemListReq(), cb));
			MailModule mail = ModuleBase<MailModule>.Instance;
			game.Send<MailListRes>(cb => mail.SendCommand(new MailListReq(), cb));
			MailInfo potions = mail.MailList.Single(m => m.m_AttachType == (byte)ExchangeType.Item);
			MailInfo gold = mail.MailList.Single(m => m.m_AttachType == (byte)ExchangeType.Gold);

			// An id that matches no listed mail is refused at once with false and sends nothing.
			Assert.False(mail.ReceiveMail(987654, null));
			// The gold (its amount is the id; the count is 1) would pass the purse's cap.
			ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold = ConstDataUtil.GetIVariable("MONEY_MAX") - gold.m_AttachID + 1;
			Assert.False(mail.ReceiveMail(gold.m_mailID, null));
			// Both refusals happen in the client: no request was sent.
			Assert.False(GameServerService.Instance.IsRunning);

			// The three potions come as a new stack; taken once, the mail has nothing more to give.
			mail.ReceiveMail(potions.m_mailID, null);
			SocialPlay.Idle(game);
			Assert.Equal(5 + 3, items.GetItemOwnNum(potions.m_AttachID));
			var results = new List<MailInfo>();
			// The second receive of the same mail reaches its callback with null and leaves the
			// item count at 8.
			mail.ReceiveMail(potions.m_mailID, results.Add);
			game.Until(() => results.Count == 1);
			Assert.Null(results[0]);
			Assert.Equal(5 + 3, items.GetItemOwnNum(potions.m_AttachID));
		}
	}
}

/// <summary>
/// Friend, comrade, inviter and agent-card tests, several of which switch between accounts.
/// </summary>
public class SocialFriendTests
{
	[Fact]
	public void FriendApplicationIsFoundSentAndConfirmed()
	{
		using (var game = new Game())
		{
			// The other account is created first so its invite code exists. Begin then makes this
			// device's new player current.
			int bob = SocialPlay.LoginAs(game, "bob-device", "Bob");
			int alice = SocialPlay.Begin(game, "Alice");
			SocialModule social = ModuleBase<SocialModule>.Instance;

			AdventurerInfo found = null;
			// The search key is the invite code returned by LoginAs.
			social.SearchAdventurer(bob, a => found = a);
			game.Until(() => found != null);
			Assert.Equal("Bob", found.m_sPlayerName);
			// A sent application reports success_SocialBeFriend through the callback that Wait
			// turns into a return value.
			Assert.Equal(Response_Result.success_SocialBeFriend, SocialPlay.Wait<Response_Result>(game, cb => social.SendFriendApply(found, cb)));

			// Switching to the other account is what lets the client see the application addressed
			// to it.
			SocialPlay.LoginAs(game, "bob-device", "Bob");
			social.UpdateFriendApplyList();
			// ApplyNumber turns 1 when the list reply arrives. NotifyCount counts the pending
			// application.
			game.Until(() => social.ApplyNumber == 1);
			Assert.Equal(1, social.NotifyCount);
			AdventurerInfo applicant = social.ApplyList[0];
			Assert.Equal(alice, applicant.m_nInviteCode);

			// Confirming clears the pending notice. The applicant's own AdventurerInfo object
			// becomes the friend entry, and the server's record of the other account now lists the
			// applicant as its only friend.
			Assert.Equal(Response_Result.success_SocialConfirmFriendApply, SocialPlay.Wait<Response_Result>(game, cb => social.ConfirmApply(applicant, cb)));
			Assert.Equal(0, social.NotifyCount);
			Assert.Same(applicant, social.GetFriendData(alice));
			Assert.Equal(new[] { alice }, game.Server.State.SocialOf(bob).Friends);
		}
	}

	[Fact]
	public void FriendApplyIsRefusedLocallyForSelfAndFullLists()
	{
		using (var game = new Game())
		{
			int me = SocialPlay.Begin(game);
			SocialModule social = ModuleBase<SocialModule>.Instance;
			var results = new List<Response_Result>();

			// Each of these calls is answered in the client and synchronously: the results are
			// asserted with no wait, and the server stays idle. The first call applies to one's
			// own invite code, and the second applies to a player flagged as having a full list.
			social.SendFriendApply(new AdventurerInfo { m_nInviteCode = me }, results.Add);
			social.SendFriendApply(new AdventurerInfo { m_nInviteCode = 5, m_bFriendListFull = true }, results.Add);
			// Fills this player's own list to exactly FriendSpace entries, so both the application
			// and the confirm after it hit err_SocialMyFriendListFull.
			social.UpdateFriendListFromIntegrateReq(Enumerable.Range(1, social.FriendSpace).Select(i => new AdventurerInfo { m_nPlayerID = i }).ToList());
			social.SendFriendApply(new AdventurerInfo { m_nInviteCode = 5 }, results.Add);
			social.ConfirmApply(new AdventurerInfo { m_nInviteCode = 5 }, results.Add);

			Assert.Equal(new[] { Response_Result.err_SocialSelf, Response_Result.err_SocialPlayerFriendListFull,
				Response_Result.err_SocialMyFriendListFull, Response_Result.err_SocialMyFriendListFull }, results);
			Assert.False(GameServerService.Instance.IsRunning);
		}
	}

	[Fact]
	public void FriendNotifyAddsConfirmedFriendsAndDropsDeletedOnes()
	{
		using (var game = new Game())
		{
			int bob = SocialPlay.LoginAs(game, "bob-device", "Bob");
			int carol = SocialPlay.LoginAs(game, "carol-device", "Carol");
			int alice = SocialPlay.Begin(game, "Alice");
			// Arranges the server side directly. The friend list holds the first account, the
			// confirmed queue holds the second, and the deleted queue holds the first again.
			GameState.Social state = game.Server.State.SocialOf(alice);
			state.Friends.Add(bob);
			state.Confirmed.Add(carol);
			state.Deleted.Add(bob);
			SocialModule social = ModuleBase<SocialModule>.Instance;
			// GetFriendList returns only the Friends list, so the count is 1 before any notice is
			// applied.
			social.GetFriendList();
			game.Until(() => social.FriendNumber == 1);

			// The notice adds the confirmed player and removes the deleted one, so the count stays
			// at 1 with a different member.
			social.UpdateFriendNotify();
			game.Until(() => social.GetFriendData(carol) != null);

			Assert.Null(social.GetFriendData(bob));
			Assert.Equal(1, social.FriendNumber);
		}
	}

	[Fact]
	public void FriendsComeBackWithTheFirstLoadOfTheNextLoginAndTheNoticeOnlyOnce()
	{
		using (var game = new Game())
		{
			int bob = SocialPlay.LoginAs(game, "bob-device", "Bob");
			int alice = SocialPlay.Begin(game, "Alice");
			SocialModule social = ModuleBase<SocialModule>.Instance;
			// The application is sent without a callback. The player id is set as well as the
			// invite code, since the later lookup is by player id.
			social.SendFriendApply(new AdventurerInfo { m_nInviteCode = bob, m_nPlayerID = bob }, null);
			SocialPlay.LoginAs(game, "bob-device", "Bob");
			social.UpdateFriendApplyList();
			game.Until(() => social.ApplyNumber == 1);
			SocialPlay.Wait<Response_Result>(game, cb => social.ConfirmApply(social.ApplyList[0], cb));

			// Logs this device's player in again, as a fresh session would.
			game.Login();
			ModuleBase<MailModule>.Instance.Startup();
			// The society series brings the friend list together with the confirmed notice. The
			// second request shows that nothing is added twice, and the server's Confirmed queue
			// has been emptied by the first.
			game.Send<SocietySeriesRes>(cb => ModuleBase<PlayerDataModule>.Instance.SendCommand(new SocietySeriesReq(), cb));
			Assert.Equal(1, social.FriendNumber);
			Assert.Equal("Bob", social.GetFriendData(bob).m_sPlayerName);
			game.Send<SocietySeriesRes>(cb => ModuleBase<PlayerDataModule>.Instance.SendCommand(new SocietySeriesReq(), cb));
			Assert.Equal(1, social.FriendNumber);
			Assert.Empty(game.Server.State.SocialOf(alice).Confirmed);
		}
	}

	[Fact]
	public void ComradesCarryTheirLeaderSoTheRoleFilterKeepsThem()
	{
		using (var game = new Game())
		{
			SocialPlay.LoginAs(game, "bob-device", "Bob");
			SocialPlay.Begin(game, "Alice");
			SocialModule social = ModuleBase<SocialModule>.Instance;
			social.UpdateAdventurerList();
			game.Until(() => social.IsAdventurerUpdated);

			// The comrade list holds the other account alone, with the leader card and level the
			// server attaches.
			AdventurerInfo bob = social.ComradeList.Single();
			Assert.Equal(200001, bob.m_leaderCardInfo.m_iCardID);
			Assert.Equal(1, bob.m_nPlayerLevel);
			var selector = new GameObject("Comrades").AddComponent<ComradeSelector>();
			// The selector's private UpdateListView filters the list by role and returns what it
			// keeps. A comrade without a leader card would have nothing for the filter to match.
			var kept = (List<AdventurerInfo>)typeof(ComradeSelector).GetMethod("UpdateListView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.Invoke(selector, new object[] { social.ComradeList });
			Assert.Equal(new[] { bob }, kept);
		}
	}

	[Fact]
	public void ComradesPutFriendsFirstLeaveOutFriendsAsAdventurersAndRestUsedFriends()
	{
		using (var game = new Game())
		{
			int bob = SocialPlay.LoginAs(game, "bob-device", "Bob");
			int carol = SocialPlay.LoginAs(game, "carol-device", "Carol");
			int alice = SocialPlay.Begin(game, "Alice");
			// The friendship is written only on the server, so GetFriendList must run before the
			// adventurer list for friends to be ordered first.
			game.Server.State.SocialOf(alice).Friends.Add(bob);
			SocialModule social = ModuleBase<SocialModule>.Instance;
			social.GetFriendList();
			game.Until(() => social.FriendNumber == 1);
			social.UpdateAdventurerList();
			game.Until(() => social.IsAdventurerUpdated);

			// The friend comes first and then the adventurer. The friend is not repeated among the
			// adventurers.
			Assert.Equal(new long[] { bob, carol }, social.ComradeList.Select(c => c.m_nPlayerID));

			// Marking a comrade as used removes it from ComradeList at once, with no server reply
			// awaited.
			social.MarkComradeBeUsed(bob);
			Assert.Equal(new long[] { carol }, social.ComradeList.Select(c => c.m_nPlayerID));
			social.MarkComradeBeUsed(carol);
			// The last comrade marked becomes CurrentTeammateInfo even though the list is now
			// empty.
			Assert.Equal(carol, social.CurrentTeammateInfo.m_nPlayerID);
			Assert.Empty(social.ComradeList);
		}
	}

	[Fact]
	public void AnInviteCodeSetsTheInviterOnceAndCountsForTheInviter()
	{
		using (var game = new Game())
		{
			int bob = SocialPlay.LoginAs(game, "bob-device", "Bob");
			SocialPlay.Begin(game, "Alice");
			SocialModule social = ModuleBase<SocialModule>.Instance;
			// A code the server does not accept is refused, and the inviter stays unset, so the
			// real code can still be set next.
			Assert.Equal(Response_Result.err_SocialSetInviter, SocialPlay.Wait<Response_Result>(game, cb => social.SetInviter(1, cb)));
			Assert.Equal(Response_Result.success_SocialSetInviter, SocialPlay.Wait<Response_Result>(game, cb => social.SetInviter(bob, cb)));
			Assert.Equal(bob, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviterID);
			Assert.True(social.HaveAlreadySetInviter);
			// Once an inviter is set, any further attempt is refused with
			// err_InviterAlreadySetted.
			Assert.Equal(Response_Result.err_InviterAlreadySetted, SocialPlay.Wait<Response_Result>(game, cb => social.SetInviter(bob, cb)));

			SocialPlay.LoginAs(game, "bob-device", "Bob");
			// The inviter's own InvitedNumber, seen after switching to that account, counts the
			// one player who named it.
			Assert.Equal(1, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InvitedNumber);
		}
	}

	[Fact]
	public void TheAgentCardStandsForThePlayerInOthersComradeLists()
	{
		using (var game = new Game())
		{
			SocialPlay.LoginAs(game, "bob-device", "Bob");
			SocialPlay.Begin(game, "Alice");
			CardModule cards = ModuleBase<CardModule>.Instance;
			// CardModule is not started by Begin, so it is started here and its list fetched
			// before a card can be looked up.
			cards.Startup();
			game.Send<DivinaMProtocol.Card.CardListRes>(cb => cards.SendCommand(new DivinaMProtocol.Card.CardListReq(), cb));
			CardItem agent = cards.FindCardByCardID(200005);
			SocialModule social = ModuleBase<SocialModule>.Instance;
			bool set = false;
			// SetAgentCard reports completion through a parameterless callback. After it runs, the
			// card itself reports being the player's agent.
			social.SetAgentCard(agent.UniqueID, () => set = true);
			game.Until(() => set);
			Assert.True(agent.IsPlayerAgent());
			// Sent straight through GameServerService, bypassing the module's own checks, so that
			// the server's refusal of an agent identifier that matches no card is seen.
			var refused = game.Send<DivinaMProtocol.Friend.SetPlayerAgentRes>(cb => GameServerService.Instance.SendCommand(new DivinaMProtocol.Friend.SetPlayerAgentReq { m_iAgentIdentify = 1 }, cb));
			Assert.Equal(Response_Result.err_NotExistAgent, refused.iResultValue);

			SocialPlay.LoginAs(game, "bob-device", "Bob");
			social.UpdateAdventurerList();
			game.Until(() => social.IsAdventurerUpdated);
			// The other account's comrade list now shows the agent card as this player's leader.
			Assert.Equal(200005, social.ComradeList.Single().m_leaderCardInfo.m_iCardID);
		}
	}
}

/// <summary>
/// Achievement tests: local status rules, claiming, server sync, counters and the attendance book.
/// </summary>
public class SocialAchievementTests
{
	/// <summary>
	/// Wraps one field in a NotifyPlayInfo. Values travel as strings, so numbers are converted with
	/// ToString.
	/// </summary>
	static NotifyPlayInfo Notify(NotifyPlayInfo.NotifyType type, object value)
	{
		var info = new NotifyPlayInfo();
		info.Add(type, value.ToString());
		return info;
	}

	[Fact]
	public void ReachedAchievementIsCountedListedAndClaimed()
	{
		using (var game = new Game())
		{
			int alice = SocialPlay.Begin(game);
			AchievementModule achievements = ModuleBase<AchievementModule>.Instance;
			ACHIEVEMENT levelTwo = achievements.GetAchievementData(1);
			// A new player has not reached this achievement yet.
			Assert.Equal(AchievementUtility.AchievementStatus.Unfit, achievements.GetAchievementStatus(levelTwo));

			// The status turns Ready from the local player data alone, before the server is asked,
			// and the notice count follows it.
			ModuleBase<PlayerDataModule>.Instance.SyncPlayerInfo(Notify(NotifyPlayInfo.NotifyType.EXP, 100));
			Assert.Equal(AchievementUtility.AchievementStatus.Ready, achievements.GetAchievementStatus(levelTwo));
			Assert.Equal(1, achievements.NotifyCount);

			// Marks the same achievement Ready on the server, so the fetched list records it both
			// in GetAchievementNotify and in the saved LocalData.AchievementList.
			game.Server.State.SocialOf(alice).Achievements["1"] = new AchievementInfo { m_iAchievementID = 1, m_iStatus = (short)AchievementUtility.AchievementStatus.Ready };
			game.Send<AchievementListRes>(cb => achievements.SendCommand(new AchievementListReq(), cb));
			Assert.Equal(new List<int> { 1 }, achievements.GetAchievementNotify);
			Assert.Equal(new List<int> { 1 }, ModuleBase<PlayerDataModule>.Instance.LocalData.AchievementList);

			Assert.Equal(Response_Result.success_AchievementClaim, SocialPlay.Wait<Response_Result>(game,
				cb => achievements.RetrieveAchievementReward(levelTwo, (a, r) => cb(r))));
			Assert.Equal(AchievementUtility.AchievementStatus.Got, achievements.GetAchievementStatus(levelTwo));
			Assert.Equal(0, achievements.NotifyCount);
		}
	}

	[Fact]
	public void AnAchievementReachedOnTheServerIsClaimedOnceWithItsGold()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			AchievementModule achievements = ModuleBase<AchievementModule>.Instance;
			ACHIEVEMENT login = achievements.GetAchievementData(5);     // one login: 10 gold
			ACHIEVEMENT activity = achievements.GetAchievementData(4);  // activity points the player lacks
			int gold = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold;
			// A new player already has one login, so this achievement is Ready without further
			// steps.
			Assert.Equal(AchievementUtility.AchievementStatus.Ready, achievements.GetAchievementStatus(login));

			Assert.Equal(Response_Result.success_AchievementClaim, SocialPlay.Wait<Response_Result>(game,
				cb => achievements.RetrieveAchievementReward(login, (a, r) => cb(r))));
			Assert.Equal(AchievementUtility.AchievementStatus.Got, achievements.GetAchievementStatus(login));
			Assert.Equal(gold + 10, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold);

			// A second claim is refused by the server with err_AchievementAlreadyFinished.
			Assert.Equal(Response_Result.err_AchievementAlreadyFinished, SocialPlay.Wait<Response_Result>(game,
				cb => achievements.RetrieveAchievementReward(login, (a, r) => cb(r))));
			// An unmet achievement is refused with err_DoNotFinishrequireAchievement, and the gold
			// check after it shows that neither refusal paid anything.
			Assert.Equal(Response_Result.err_DoNotFinishrequireAchievement, SocialPlay.Wait<Response_Result>(game,
				cb => achievements.RetrieveAchievementReward(activity, (a, r) => cb(r))));
			Assert.Equal(gold + 10, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold);
		}
	}

	[Fact]
	public void ACommissionCountedByALoginIsClaimedOnce()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			AchievementModule achievements = ModuleBase<AchievementModule>.Instance;
			ACHIEVEMENT commission = achievements.GetAchievementData(7);   // one login counted (group 50): 30 gold
			Assert.Equal(AchievementUtility.AchievementStatus.Unfit, achievements.GetAchievementStatus(commission));
			// The extra login raises the counter that this achievement reads, which turns it from
			// Unfit to Ready.
			game.Login();
			Assert.Equal(AchievementUtility.AchievementStatus.Ready, achievements.GetAchievementStatus(commission));
			int gold = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold;

			Assert.Equal(Response_Result.success_AchievementClaim, SocialPlay.Wait<Response_Result>(game,
				cb => achievements.RetrieveAchievementReward(commission, (a, r) => cb(r))));
			Assert.Equal(AchievementUtility.AchievementStatus.Got, achievements.GetAchievementStatus(commission));
			Assert.Equal(gold + 30, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold);
			Assert.Equal(Response_Result.err_AchievementAlreadyFinished, SocialPlay.Wait<Response_Result>(game,
				cb => achievements.RetrieveAchievementReward(commission, (a, r) => cb(r))));
		}
	}

	[Fact]
	public void StatusNeedsThePrerequisiteClaimedAndTheCounterReachedUnlessTheServerSaysReady()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			AchievementModule achievements = ModuleBase<AchievementModule>.Instance;
			// Gives enough experience for level three, so only the prerequisite stands between
			// that achievement and Ready.
			ModuleBase<PlayerDataModule>.Instance.SyncPlayerInfo(Notify(NotifyPlayInfo.NotifyType.EXP, 300));
			ACHIEVEMENT levelThree = achievements.GetAchievementData(2);   // needs achievement 1 claimed
			ACHIEVEMENT activity = achievements.GetAchievementData(4);     // needs 20 activity points: counter 50 at 3
			var claimed = new AchievementInfo { m_iAchievementID = 1, m_iStatus = (short)AchievementUtility.AchievementStatus.Got };

			Assert.Equal(AchievementUtility.AchievementStatus.Unfit, achievements.GetAchievementStatus(levelThree));
			// Feeding achievement 1 as Got meets the prerequisite.
			achievements.UpdateAchievementFromIntegratePlayerExtendInfo(new Dictionary<string, AchievementInfo> { { "1", claimed } });
			Assert.Equal(AchievementUtility.AchievementStatus.Ready, achievements.GetAchievementStatus(levelThree));

			// At counter 2 the activity points are still 0. At counter 3 they reach the 20 that
			// achievement 4 needs.
			achievements.UpdateAchievementCounterFromIntegratePlayerExtendInfo(new Dictionary<string, int> { { "50", 2 } });
			Assert.Equal(0, achievements.GetActivityPoint());
			Assert.Equal(AchievementUtility.AchievementStatus.Unfit, achievements.GetAchievementStatus(activity));
			achievements.UpdateAchievementCounterFromIntegratePlayerExtendInfo(new Dictionary<string, int> { { "50", 3 } });
			Assert.Equal(20, achievements.GetActivityPoint());
			Assert.Equal(AchievementUtility.AchievementStatus.Ready, achievements.GetAchievementStatus(activity));

			// Experience is set back to 0, yet a status of Ready sent by the server for
			// achievement 2 keeps it Ready, because the server's Ready overrides the local checks.
			ModuleBase<PlayerDataModule>.Instance.SyncPlayerInfo(Notify(NotifyPlayInfo.NotifyType.EXP, 0));
			achievements.UpdateAchievementFromIntegratePlayerExtendInfo(new Dictionary<string, AchievementInfo>
			{
				{ "2", new AchievementInfo { m_iAchievementID = 2, m_iStatus = (short)AchievementUtility.AchievementStatus.Ready } },
			});
			Assert.Equal(AchievementUtility.AchievementStatus.Ready, achievements.GetAchievementStatus(levelThree));
		}
	}

	[Fact]
	public void SyncDataInsertsUpdatesAndDeletesAchievementsAndCounters()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			AchievementModule achievements = ModuleBase<AchievementModule>.Instance;
			// Achievement 3 is held first, so the DELETE below has something to remove.
			achievements.UpdateAchievementFromIntegratePlayerExtendInfo(new Dictionary<string, AchievementInfo>
			{
				{ "3", new AchievementInfo { m_iAchievementID = 3 } },
			});
			var res = new AchievementListRes
			{
				AchievementNotifyInfo = new MutipleNotifyInfo<NotifyAchievementInfo, int>(),
				AchievementCounterNotifyInfo = new MutipleNotifyInfo<NotifyAchievementCounter, int>(),
			};
			// Achievement 1 is inserted and then updated to status 2 in the same batch, and the
			// final status is the update's.
			res.AchievementNotifyInfo.Add(1, NotifyAchievementInfo.NotifyType.INSERT, 1);
			res.AchievementNotifyInfo.Add(1, NotifyAchievementInfo.NotifyType.UPDATE, 2);
			res.AchievementNotifyInfo.Add(2, NotifyAchievementInfo.NotifyType.INSERT, 9);   // value must be the ID
			res.AchievementNotifyInfo.Add(3, NotifyAchievementInfo.NotifyType.DELETE, 3);
			res.AchievementNotifyInfo.Add(4, NotifyAchievementInfo.NotifyType.UPDATE, 2);   // not held: dropped
			// The counter is inserted and then updated to 7. The update's value wins.
			res.AchievementCounterNotifyInfo.Add(50, NotifyAchievementCounter.NotifyType.INSERT, 50);
			res.AchievementCounterNotifyInfo.Add(50, NotifyAchievementCounter.NotifyType.UPDATE, 7);
			bool synced = false;
			achievements.OnSyncDataFinished += () => synced = true;

			// One call applies both the achievement and the counter notices, then raises
			// OnSyncDataFinished.
			achievements.UpdateSyncData(res);

			Assert.True(synced);
			// Only "1" remains: the insert with a mismatched value, the delete and the update of
			// an unheld id all leave no entry.
			Assert.Equal(new[] { "1" }, achievements.AchievementData.Keys);
			Assert.Equal(2, achievements.AchievementData["1"].m_iStatus);
			Assert.Equal(7, achievements.GetAchievementCountByCounterID(50));
		}
	}

	[Fact]
	public void PassDayDropsDailyAchievementsAndFetchesTheListAgain()
	{
		using (var game = new Game())
		{
			int alice = SocialPlay.Begin(game);
			AchievementModule achievements = ModuleBase<AchievementModule>.Instance;
			// Status 3 is used for both achievements, so the only difference that matters is that
			// achievement 2 resets daily.
			achievements.UpdateAchievementFromIntegratePlayerExtendInfo(new Dictionary<string, AchievementInfo>
			{
				{ "1", new AchievementInfo { m_iAchievementID = 1, m_iStatus = 3 } },
				{ "2", new AchievementInfo { m_iAchievementID = 2, m_iStatus = 3 } },   // resets daily
			});
			// The server holds achievement 5, so the fetch after the day change shows that the
			// list really came back.
			game.Server.State.SocialOf(alice).Achievements["5"] = new AchievementInfo { m_iAchievementID = 5 };

			// PassDay drops the daily achievement at once, and it also queues a list request that
			// is not sent yet.
			achievements.PassDay();
			Assert.Equal(new[] { "1" }, achievements.AchievementData.Keys);

			// Sending the queued requests fetches the list again, which brings achievement 5.
			GameServerService.Instance.SendAllTemparoryRequest();
			game.Until(() => achievements.AchievementData.ContainsKey("5"));
		}
	}

	/// <summary>
	/// The attendance book as MainController's check pops it. A new account's book lists this
	/// month's tiles and the newcomer tiles, each day-1 tile ready; a login on a new server day
	/// counts the day (another that day counts nothing, a missed day restarts the continuous count)
	/// and readies that day's tile, whose click claims its gold once; a VIP player's login counts a VIP
	/// day too and lists the VIP tiles; the first login of a month restarts both counts at 1.
	/// </summary>
	[Fact]
	public void ALoginOnANewDayReadiesTheBooksTileWhoseClaimGivesItsRewardOnce()
	{
		using (var game = new Game())
		{
			// Begin's invite code finds the server's own record of the player. Rewriting its
			// LastLoginTime and Consumption is how the test makes a day pass or the player a VIP.
			PlayerInfo server = game.Server.State.FindPlayer(SocialPlay.Begin(game)).Info;
			// Each call logs in again and returns the counters in this order: attendance, VIP
			// attendance, continuous, accumulated.
			Func<int[]> days = () =>
			{
				game.Login();
				PlayerInfo p = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData;
				return new int[] { p.AttendanceCount, p.VIPAttendanceCount, p.ContinuousLogin, p.AccumulateLogin };
			};
			Assert.Equal(new[] { 1, 1, 1, 1 }, days());
			AttendanceBookController book = null;
			// The book's prefab, listed among UIManager's views as the scene lists them.
			AccountKit.View(UIName.AttendanceBook, AccountKit.Screen<AttendanceBookController>((view, go) =>
			{
				// Builds the list and each tile renderer with the parts their private fields
				// expect, mirroring the prefab.
				view.listView = AccountKit.Part<UIItemList>(go);
				view.listView.itemRendererPrefab = AccountKit.Screen<AttendanceBookRewardItemRenderer>((tile, o) =>
				{
					AccountKit.SetPrivate(tile, "dailyField", AccountKit.Part<UILabel>(o).gameObject.AddComponent<DNMText>());
					AccountKit.SetPrivate(tile, "achievedMark", NGUITools.AddChild(o));
					AccountKit.SetPrivate(tile, "achieveEffect", AccountKit.Part<TweenEffect>(o));
					AccountKit.SetPrivate(tile, "rewardIcon", AccountKit.Part<ExchangeIcon>(o));
				}).gameObject;
			}));
			// The object stays inactive, so the component's Awake and Start never run. Only the
			// private attendance check is invoked on it.
			var town = new GameObject("Main");
			town.SetActive(false);
			MainController main = town.AddComponent<MainController>();
			// For example, in March this is 300, so the tile for the 2nd has id 302.
			int month = ServerTime.Date.Month * 100;   // this month's book: ACHIEVEMENT month * 100 + day
			// An empty lookup until the first pop binds the real tiles.
			Func<int, AttendanceBookRewardItemRenderer> tile = id => null;
			Action pop = () =>
			{
				// The previous book is closed first, so FindUI returns the newly opened one.
				if (book != null)
					Singleton<UIManager>.Instance.Close(book, true);
				typeof(MainController).GetMethod("CheckAttendanceBook", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, null);
				book = (AttendanceBookController)Singleton<UIManager>.Instance.FindUI(UIName.AttendanceBook);
				// The list is filled once the book has its data. The single engine step after it
				// lets the tiles show their statuses.
				game.Until(() => book.listView.ItemRendererNum > 0);
				EngineLoop.Step(1f / 30f);   // the tiles' first frame
				var tiles = book.listView.ListItemRenderers().Cast<AttendanceBookRewardItemRenderer>().ToList();
				// Tiles are rebound after every pop, since each pop builds new renderers.
				tile = id => tiles.Single(t => ((ACHIEVEMENT)t.Data).n_ID == id);
			};
			Func<int, int> claim = id =>
			{
				// Checks that the tile is Ready and clicks it, then waits until it reads Got. The
				// second click must send nothing, so the server stays idle. The function returns
				// the gold gained.
				Assert.Equal(AchievementUtility.AchievementStatus.Ready, tile(id).Status);
				int gold = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold;
				UICamera.Notify(tile(id).gameObject, "OnClick", null);
				game.Until(() => tile(id).Status == AchievementUtility.AchievementStatus.Got);
				UICamera.Notify(tile(id).gameObject, "OnClick", null);
				Assert.False(GameServerService.Instance.IsRunning);
				return ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold - gold;
			};

			pop();
			// A new account gets the newcomer book as well as the monthly one.
			Assert.True(ModuleBase<PlayerDataModule>.Instance.LocalData.nowNewComerAttendBook);
			// Lists this month's tiles for days 1 to 3, then the newcomer tiles 21 to 23. The
			// newcomer day-2 tile is not ready yet, and clicking it sends nothing.
			Assert.Equal(new[] { month + 1, month + 2, month + 3, 21, 22, 23 }, book.listView.ListItemRenderers().Select(t => ((ACHIEVEMENT)t.Data).n_ID));
			Assert.Equal(AchievementUtility.AchievementStatus.Unfit, tile(22).Status);
			Assert.Equal(500, claim(21));
			UICamera.Notify(tile(22).gameObject, "OnClick", null);
			Assert.False(GameServerService.Instance.IsRunning);

			// On a month's first day the day before is last month's: the count restarts instead.
			int day = DateTime.Today.Day > 1 ? 2 : 1;
			// Moving the last login back one day makes the next login fall on a new server day.
			server.LastLoginTime -= 86400;
			// For example, on the 10th the counters become 2, 1, 2, 2, and claiming tile month + 2
			// pays 200.
			Assert.Equal(new[] { day, 1, 2, 2 }, days());
			pop();
			// The next day's tile stays Unfit.
			Assert.Equal(AchievementUtility.AchievementStatus.Unfit, tile(month + day + 1).Status);
			Assert.Equal(day * 100, claim(month + day));

			server.Consumption = 300;   // VIP level 2, the shipped VIP rows' lowest
			// Another day passes, this time as a VIP. On the 10th the counters become 3, 2, 3, 3.
			// The VIP tile ids are 10000 above the monthly ones, and the claim pays day * 500,
			// which is 1000.
			server.LastLoginTime -= 86400;
			Assert.Equal(new[] { day == 2 ? 3 : 1, day, 3, 3 }, days());
			pop();
			Assert.Equal(AchievementUtility.AchievementStatus.Unfit, tile(10000 + month + day + 1).Status);
			Assert.Equal(day * 500, claim(10000 + month + day));

			// Puts the last login two days before the first of this month. For example, on the
			// 10th this is 11 days back, which is always in last month. Only the accumulated count
			// keeps growing.
			server.LastLoginTime = (int)new DateTimeOffset(DateTime.Today.AddDays(-DateTime.Today.Day - 1)).ToUnixTimeSeconds();
			Assert.Equal(new[] { 1, 1, 1, 4 }, days());
		}
	}
}

/// <summary>
/// Activity schedule and activity quest tests, including the pages that list them.
/// </summary>
public class SocialActivityTests
{
	[Fact]
	public void ActivityListIsSortedAndGroupedBySchedule()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			// The seeded activities 1 and 3, after 2 and 99 (which has no schedule row).
			game.Server.State.Activities.InsertRange(0, new[] { 2, 99 }.Select(id => new ActivityData { m_iActivityID = id }));
			ActivityModule activities = ModuleBase<ActivityModule>.Instance;
			bool changed = false;
			activities.OnActivityChanged += () => changed = true;

			// The callback runs the module's ActivityListResponse before handing the reply on, so
			// the grouping happens inside this call.
			game.Send<ActivityListRes>(cb => activities.SendCommand(new ActivityListReq(), evt => { activities.ActivityListResponse(evt); cb(evt); }));

			Assert.True(changed);
			// Activity 99 has no schedule row and is left out. Activity 2 joins group 10 with
			// activity 1, and group 0 has no detail list.
			Assert.Equal(new[] { 1, 3 }, activities.listActivityGroupData.Select(g => g.m_iActivityID));
			Assert.Equal(new[] { 10, 20 }, activities.listActivityGroupData.Select(g => g.iGroupID));
			Assert.Equal(new[] { 1, 2 }, activities.ActivityGroupDetailData(10).Select(a => a.m_iActivityID));
			Assert.Null(activities.ActivityGroupDetailData(0));
			Assert.True(activities.IsAnyActivityExist());
		}
	}

	[Fact]
	public void TheSeedsActivityGroupPageListsItsActivity()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			// WorldModule is started here. Begin does not start it.
			ModuleBase<WorldModule>.Instance.Startup();
			game.Send<ActivityListRes>(cb => ModuleBase<ActivityModule>.Instance.SendCommand(new ActivityListReq(), cb));
			var go = new GameObject("SubActivity");
			go.SetActive(false);
			var page = go.AddComponent<SubActivityUIController>();
			page.listView = go.AddComponent<UIItemList>();

			// OnShow receives the group id, here 10, and lists only that group's activity.
			typeof(SubActivityUIController).GetMethod("OnShow", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(page, new object[] { 10 });

			Assert.Equal(1, Assert.Single(page.listView.DataProvider.Cast<ActivityData>()).m_iActivityID);
		}
	}

	[Fact]
	public void TheSeedQuestsPageShowsItsRowWhoseRewardIsClaimed()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			ActivityQuestModule quests = ModuleBase<ActivityQuestModule>.Instance;
			// The quest list arrives by server reply, so the page is only filled after
			// ActivityList is set.
			quests.UpdateActivityQuestList();
			game.Until(() => quests.ActivityList != null);
			var go = new GameObject("ActivityQuest");
			go.SetActive(false);
			var page = go.AddComponent<ActivityQuestController>();
			page.ItemListQuestContent = go.AddComponent<UIItemList>();

			// The private UpdateQuestContent turns the quest list into one row per activity, each
			// carrying that activity's achievements.
			typeof(ActivityQuestController).GetMethod("UpdateQuestContent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(page, new object[] { quests.ActivityList });

			var row = Assert.Single(page.ItemListQuestContent.DataProvider.Cast<ActivityQuestQuestContentItem.UIData>());
			List<int> ids = row.AchievementList.Select(a => a.n_ID).ToList();
			int gold = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold;
			Assert.Equal(Response_Result.success_ActivityQuestReward, SocialPlay.Wait<Response_Result>(game,
				cb => quests.ReceiveReward(row.Activity.ActivityID, ids, (r, id, list) => cb(r))));
			// Claiming every achievement in the row pays the sum of their quantities in gold.
			Assert.Equal(gold + row.AchievementList.Sum(a => a.n_QUANTITY), ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold);
		}
	}

	[Fact]
	public void ActivityQuestListIsFetchedOncePerIntervalAndRewardsAreClaimed()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			// Quest 7's achievements (group 60) ask for one login, which the new player has.
			game.Server.State.ActivityQuests.Add(new ActivityQuestData { ActivityID = 7, ActivityType = ActivityQuestData.ActivityQuestType.ONCE, AchievementGroup = 60, DailyStartTime = 0, DailyEndTime = 24 });
			ActivityQuestModule quests = ModuleBase<ActivityQuestModule>.Instance;
			int calls = 0;

			// The first call fetches and invokes its callback twice. The second call, made within
			// the interval, answers at once with no request, so the count goes from 2 to 3 while
			// the server stays idle.
			quests.UpdateActivityQuestList(() => calls++);
			game.Until(() => calls == 2);
			quests.UpdateActivityQuestList(() => calls++);
			Assert.Equal(3, calls);
			Assert.False(GameServerService.Instance.IsRunning);

			Assert.True(quests.IsAnyActiveActivity());
			Assert.True(quests.IsActivityAchieveable(ActivityQuestData.ActivityQuestType.ONCE));
			int gold = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold;
			// Achievement 5 is one login, which the new player already has, so the claim pays 10
			// gold.
			Assert.Equal(Response_Result.success_ActivityQuestReward, SocialPlay.Wait<Response_Result>(game,
				cb => quests.ReceiveReward(7, new List<int> { 5 }, (r, id, list) => cb(r))));
			Assert.Equal(gold + 10, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold);
			// The claim also marks the achievement Got in AchievementModule, so the quest is no
			// longer achievable and a second claim fails.
			Assert.Equal(AchievementUtility.AchievementStatus.Got, ModuleBase<AchievementModule>.Instance.GetAchievementStatus(ModuleBase<AchievementModule>.Instance.GetAchievementData(5)));
			Assert.False(quests.IsActivityAchieveable(ActivityQuestData.ActivityQuestType.ONCE));
			Assert.NotEqual(Response_Result.success_ActivityQuestReward, SocialPlay.Wait<Response_Result>(game,
				cb => quests.ReceiveReward(7, new List<int> { 5 }, (r, id, list) => cb(r))));

			bool changed = false;
			quests.OnActivityQuestListChange += () => changed = true;
			// Removing the quest raises OnActivityQuestListChange, and no ONCE quest is left.
			quests.RemoveActivityQuest(7);
			Assert.True(changed);
			Assert.Null(quests.GetActivityQuestData(ActivityQuestData.ActivityQuestType.ONCE));
		}
	}

	[Fact]
	public void OnceQuestOutsideItsDailyHoursHasNothingToClaim()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			int hour = ServerTime.Date.Hour;
			// The daily window opens an hour from now, so the quest is outside its hours at the
			// moment of the claim.
			game.Server.State.ActivityQuests.Add(new ActivityQuestData { ActivityID = 7, ActivityType = ActivityQuestData.ActivityQuestType.ONCE, AchievementGroup = 60, DailyStartTime = hour + 1, DailyEndTime = hour + 2 });
			ActivityQuestModule quests = ModuleBase<ActivityQuestModule>.Instance;
			quests.UpdateActivityQuestList();
			game.Until(() => quests.ActivityList != null);

			Assert.False(quests.IsActivityAchieveable(ActivityQuestData.ActivityQuestType.ONCE));
			// Outside its hours the server treats the quest as absent and answers
			// err_ActivityQuestNotExist.
			Assert.Equal(Response_Result.err_ActivityQuestNotExist, SocialPlay.Wait<Response_Result>(game,
				cb => quests.ReceiveReward(7, new List<int> { 5 }, (r, id, list) => cb(r))));
		}
	}
}

/// <summary>
/// Player data tests: notices, challenge points, saved local data, stage data and the town's
/// banners.
/// </summary>
public class SocialPlayerInfoTests
{
	[Fact]
	public void PlayerNotifyAppliesFieldsAndResolvesTheNewLevel()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			PlayerDataModule player = ModuleBase<PlayerDataModule>.Instance;
			var levels = new List<int>();
			int changes = 0;
			player.PlayerLevelChangedEvent += (from, to) => { levels.Add(from); levels.Add(to); };
			player.OnPlayerDataChanged += () => changes++;
			var notify = new NotifyPlayInfo();
			notify.Add(NotifyPlayInfo.NotifyType.EXP, "300");
			notify.Add(NotifyPlayInfo.NotifyType.Gold, "777");
			notify.Add(NotifyPlayInfo.NotifyType.Name, "Alicia");

			// Only PlayerNotifyInfo is set, and UpdateSyncData applies all three fields from it.
			player.UpdateSyncData(new AchievementListRes { PlayerNotifyInfo = notify });

			// Experience 300 moves the level from 1 to 3, and the level event fires once with both
			// ends rather than once per level.
			Assert.Equal(new[] { 1, 3 }, levels);
			Assert.Equal(3, player.Level);
			// LevelData is swapped to the new level's row in the same pass.
			Assert.Equal(34, player.LevelData.n_MAX_ACT);
			Assert.Equal(777, player.PlayerInfoData.Gold);
			Assert.Equal("Alicia", player.PlayerInfoData.Name);
			// All three fields together raise OnPlayerDataChanged only once.
			Assert.Equal(1, changes);
		}
	}

	[Fact]
	public void ChallengePointsRecoverByWholePeriodsUpToTheCap()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			PlayerPVPInfo pvp = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData;
			int now = ServerTime.UnixTimeStamp;
			pvp.challengePoint = 2;
			pvp.challengeUpdateTime = now - 1500;   // 2 periods of 600 s and 300 s over

			// Reading challengePoint applies the recovery itself. 1500 s is 2 periods of 600 s
			// plus 300 s, so the points go from 2 to 4 and the update time moves forward by 1200
			// s, keeping the 300 s remainder.
			Assert.Equal(4, ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.challengePoint);
			Assert.Equal(now - 300, pvp.challengeUpdateTime);

			pvp.challengePoint = 2;
			pvp.challengeUpdateTime = now - 40 * 600;
			// Forty periods would give 42 points, but recovery stops at the cap of 5.
			Assert.Equal(5, ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.challengePoint);
		}
	}

	[Fact]
	public void ASpentChallengePointAtTheCapIsNotRecoveredByTheNotify()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			PlayerDataModule player = ModuleBase<PlayerDataModule>.Instance;
			player.PlayerPVPInfoData.challengePoint = 5;
			// The points are at the cap, with an update time 3000 s old, which would be five
			// periods if it counted.
			player.PlayerPVPInfoData.challengeUpdateTime = ServerTime.UnixTimeStamp - 3000;
			var notify = new NotifyPlayPVPInfo();
			notify.Add(NotifyPlayPVPInfo.NotifyType.ChallengePoint, 4);
			notify.Add(NotifyPlayPVPInfo.NotifyType.ChallengeUpdateTime, ServerTime.UnixTimeStamp);

			player.UpdateSyncData(new AchievementListRes { PlayerPVPNotifyInfo = notify });

			// The notice resets the update time to now, so the old elapsed time recovers nothing
			// and the spent point stays spent.
			Assert.Equal(4, player.PlayerPVPInfoData.challengePoint);
		}
	}

	[Fact]
	public void LocalDataIsSavedPerPlayerAndReadBackAtTheNextLogin()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			PlayerDataModule player = ModuleBase<PlayerDataModule>.Instance;
			PlayerLocalData saved = player.LocalData;
			saved.MailReadMark = new List<long> { 11, 12 };
			saved.LastWorldID = 3;
			saved.CardLockStatus = new Dictionary<string, bool> { { "1001", true } };
			// A fixed time with seconds, to show that the saved value comes back exactly.
			saved.LastShowMainTime = new DateTime(2015, 3, 4, 5, 6, 7);
			// SaveLocalData writes the data under the current player. The next login reads it back
			// into a new object.
			player.SaveLocalData();

			game.Login();
			PlayerLocalData loaded = player.LocalData;
			Assert.NotSame(saved, loaded);
			Assert.Equal(saved.MailReadMark, loaded.MailReadMark);
			Assert.Equal(3, loaded.LastWorldID);
			Assert.True(loaded.CardLockStatus["1001"]);
			Assert.Equal(saved.LastShowMainTime, loaded.LastShowMainTime);
			// The invite code is also stored under its own key.
			Assert.Equal(player.PlayerInfoData.InviteCode, LocalDataUtil.Load<int>(PlayerLocalData.inviteCode));

			SocialPlay.LoginAs(game, "bob-device", "Bob");
			// Another account gets its own local data, which has no read marks.
			Assert.Null(player.LocalData.MailReadMark);
		}
	}

	[Fact]
	public void BattleStageDataTakesTheStagesScenesAndMoney()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			SaveDataMgr save = ModuleBase<SaveDataMgr>.Instance;
			// The expected values are read from STAGE row 1.
			STAGE stage = ConstDataUtil.GetRowData<STAGE>(ConstDataTables.STAGE, 1);

			save.EnterBattleStage(900001);
			// An index beyond the one-scene list still gives the first scene as CurrentSceneID.
			save.CurrentStageSceneListIndex = 5;
			save.SetTimeEventBonusMoney(15);

			Assert.Equal(new List<int> { stage.n_SCENE_ID_1 }, save.StageSceneList);
			Assert.Equal(stage.n_SCENE_ID_1, save.CurrentSceneID);
			Assert.Equal(stage.n_FINAL_MONEY, save.BonusMoney);
			// The bonus is a whole-number percentage of the stage money. For example, 250 money at
			// 15 gives 3750 / 100 = 37.
			Assert.Equal(stage.n_MONEY * 15 / 100, save.TimeBonusMoney);
		}
	}

	[Fact]
	public void TheTownShowsTheServersBannersOnceTheirImagesCame()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			UIView panel = null;
			UIImageBanner banner = null;
			// Builds the town screen with each private banner field it reads given a part.
			// UseCreationCheck makes the banner wait for its images.
			MainController main = AccountKit.Screen<MainController>((view, go) =>
			{
				TreasureKit.Fill(view);
				view.ActorPlate.ActorLoaders = new ActorRender[0];
				AccountKit.SetPrivate(view, "bannerPanel", panel = AccountKit.Part<UIView>(go));
				AccountKit.SetPrivate(view, "bannerOffsetPanel", NGUITools.AddChild(go));
				AccountKit.SetPrivate(view, "banner", banner = AccountKit.Part<UIImageBanner>(go));
				banner.UseCreationCheck = true;
				AccountKit.SetPrivate(view, "switchFoldBtn", NGUITools.AddChild(go));
				AccountKit.SetPrivate(view, "bannerEventListener", NGUITools.AddChild(go));
			});
			main.Show();
			// The banner panel only shows once the banner images have come from the server.
			game.Until(() => panel.IsVisible);

			// The two banners, then the first again, which the carousel wraps to.
			Assert.NotNull(banner.getImageObj(2).GetComponent<UITexture>().mainTexture);
			// The first banner links to the announcement page under the server's patch URL. The
			// second holds the Gacha view's number as text.
			Assert.Equal(game.Server.PatchUrl + "Web/Announce.html", banner.getImageObj(0).bannerInfo.Val);
			Assert.Equal(((int)UIName.Gacha).ToString(), banner.getImageObj(1).bannerInfo.Val);
		}
	}
}

/// <summary>
/// Notification tests: alarms scheduled on pause and cleared on resume.
/// </summary>
public class SocialNotificationTests
{
	/// <summary>
	/// Converts local time to UTC and counts ticks since the Unix epoch. Ticks are 100 ns, so
	/// dividing by 10000 gives milliseconds.
	/// </summary>
	static long Millis(DateTime time)
	{
		return (time.ToUniversalTime().Ticks - new DateTime(1970, 1, 1).Ticks) / 10000;
	}

	[Fact]
	public void PauseSchedulesTheRefillAndActivityNotificationsAndResumeClearsThem()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			PlayerInfo info = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData;
			info.ActionPoint = 20;
			info.ActionUpdateTime = ServerTime.UnixTimeStamp - 600;   // 2 of 10 points back, 8 * 300 s to go
			// Two coming activities with the same begin time. Only the one with m_bPush set gets
			// an alarm.
			ModuleBase<ActivityModule>.Instance.UpdateActivity(new List<ActivityData>(), new List<ActivityData>
			{
				new ActivityData { m_iActivityID = 1, m_bPush = true, m_iBeginTime = 2099010112 },
				new ActivityData { m_iActivityID = 2, m_bPush = false, m_iBeginTime = 2099010112 },
			});

			// The expected time is taken just before the pause, and the check below allows 5 s
			// either way for the time between.
			long expected = Millis(DateTime.Now.AddSeconds(8 * 300));
			EngineLoop.Pause(true);

			NotificationBinding.Alarm ap = NotificationBinding.Alarms.Single(a => a.type == "APFull");
			Assert.InRange(ap.time, expected - 5000, expected + 5000);
			NotificationBinding.Alarm activity = NotificationBinding.Alarms.Single(a => a.type == "Activity");
			// The alarm time is the activity's begin time, unpacked into the local date and hour
			// that the expected value spells out.
			Assert.Equal(Millis(new DateTime(2099, 1, 1, 12, 0, 0)), activity.time);

			EngineLoop.Pause(false);
			// Resuming removes every scheduled alarm.
			Assert.Empty(NotificationBinding.Alarms);
		}
	}

	[Fact]
	public void TheSeedsComingActivitysReminderHoldsItsName()
	{
		using (var game = new Game())
		{
			SocialPlay.Begin(game);
			// The seeded activity list holds a coming activity whose alarm body names it.
			game.Send<ActivityListRes>(cb => ModuleBase<ActivityModule>.Instance.SendCommand(new ActivityListReq(), cb));

			// The pause is undone at the end, so that the alarm list is cleared again.
			EngineLoop.Pause(true);

			Assert.Equal("Golden Hunt has begun.", NotificationBinding.Alarms.Single(a => a.type == "Activity").body);
			EngineLoop.Pause(false);
		}
	}
}
