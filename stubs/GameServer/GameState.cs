// Stand-in for the login and game servers' records: accounts made by guest login, their tokens,
// and one player each (cards, items, parties, mail) seeded from Data/seed.json, as are the
// activities, bonus areas, activity quests and town banners. Requests of the start, version check,
// login, player creation and first data load are answered from it; any other request gets its own
// response type with the default result.
using System;
using System.Collections.Generic;
using System.Linq;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Login;
using DivinaMProtocol.Player;
using DivinaMProtocol.Tutorial;
using Newtonsoft.Json;

namespace GameServerStandIn
{
	public sealed partial class GameState
	{
		/// <summary>
		/// What Data/seed.json holds: a new player's record and belongings, the starting card
		/// for each ActorIndex of CreatePlayerReq, and what every player sees: activities (on now and
		/// coming), bonus areas (on now), activity quests, assist activities and banners (image and page
		/// paths under Patch/).
		/// </summary>
		public class Seed
		{
			public PlayerInfo player = new PlayerInfo();
			public PlayerPVPInfo pvp = new PlayerPVPInfo();
			public int[] starters = new int[0];
			public List<CardInfo> cards = new List<CardInfo>();
			public List<ItemInfo> items = new List<ItemInfo>();
			public List<MailInfo> mails = new List<MailInfo>();
			public List<AssistActivityData> assistActivities = new List<AssistActivityData>();
			public List<ActivityData> activities = new List<ActivityData>();
			public List<ActivityData> recentActivities = new List<ActivityData>();
			public List<BonusAreaData> bonusAreas = new List<BonusAreaData>();
			public List<DivinaMProtocol.ActivityQuest.ActivityQuestData> activityQuests = new List<DivinaMProtocol.ActivityQuest.ActivityQuestData>();
			public List<BannerInfo> banners = new List<BannerInfo>();
			public Dictionary<string, int> versionControl = new Dictionary<string, int>();
		}

		public class Player
		{
			public PlayerInfo Info;
			public PlayerPVPInfo Pvp;
			public List<CardInfo> Cards;
			public List<ItemInfo> Items;
			public List<PartyInfo> Parties;
			public byte PvpParty;
			public List<MailInfo> Mails;
			public TutorialInfo Tutorial = new TutorialInfo { flags = new int[4] };
		}

		public class Account
		{
			public string Id;
			public string Password;
			public string Token;
			public string InheritCode;
			public string InheritPassword;
			public Player Player;
			public int ResponseId;
			public Response LastResponse;
		}

		private readonly object sync = new object();
		private readonly string seedText;
		private readonly Seed seed;
		private readonly string gameServerUrl;
		private readonly string patchUrl;
		private readonly int resourceVersion;
		private readonly Dictionary<string, Account> byId = new Dictionary<string, Account>();
		private readonly Dictionary<string, Account> byToken = new Dictionary<string, Account>();
		private readonly Dictionary<string, Func<Account, Request, Response>> handlers = new Dictionary<string, Func<Account, Request, Response>>();
		private long nextUid = 1000;
		private int nextInviteCode = 100001;

		/// <summary>The app versions served (this protocol's Android and iOS builds); a device on another is older and refused.</summary>
		public readonly List<string> ServedVersions = new List<string> { CommonData.AppVersion_Android, CommonData.AppVersion_IOS };

		/// <param name="resourceVersion">The patch file list's version, told to the client in every game reply.</param>
		public GameState(string seedText, string gameServerUrl, string patchUrl, int resourceVersion)
		{
			this.resourceVersion = resourceVersion;
			this.seedText = seedText;
			this.seed = JsonConvert.DeserializeObject<Seed>(seedText);
			this.gameServerUrl = gameServerUrl;
			this.patchUrl = patchUrl;
			RegisterHandlers();
		}

		private static int Now
		{
			get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
		}

		// ---------------------------------------------------------------- login server

		public Response LoginCommand(Request req)
		{
			lock (sync)
			{
				if (req is ConnectToLoginServerReq)
					return Connect((ConnectToLoginServerReq)req);
				if (req is RetreivePatchUrlReq)
				{
					string root = patchUrl.TrimEnd('/');
					return new RetreivePatchUrlRes
					{
						Url = root,
						AnnounceUrl = patchUrl + "Web/Announce.html",
						TermsOfUseUrl = patchUrl + "Web/TermsOfUse.html",
						TermsOfStoreUrl = patchUrl + "Web/TermsOfStore.html",
						ContanctUsUrl = patchUrl + "Web/ContactUs.html",
						AppStoreUrl = patchUrl + "Web/Store.html",
						AndroidStoreUrl = patchUrl + "Web/Store.html",
					};
				}
				Account account = req.Token != null && byToken.ContainsKey(req.Token) ? byToken[req.Token] : null;
				if (req is InheritanceAccountInfoReq && account != null)
					return new InheritanceAccountInfoRes { Account = account.InheritCode, InheritanceExpireTime = account.InheritPassword != null ? Now + 30 * 86400 : 0 };
				if (req is SetInheritanceAccountPasswordReq && account != null)
				{
					account.InheritPassword = ((SetInheritanceAccountPasswordReq)req).Password;
					return new SetInheritanceAccountPasswordRes { iResultValue = Response_Result.success_SetInheritAccount, InheritanceExpireTime = Now + 30 * 86400 };
				}
				if (req is InheritOthersAccountReq)
					return Inherit((InheritOthersAccountReq)req);
				if (req is ApplicationVersionCheckReq)
					return new ApplicationVersionCheckRes { iResultValue = ServedVersions.Contains(((ApplicationVersionCheckReq)req).m_sDeviceVersion) ? Response_Result.Default : Response_Result.err_InvalidVersion };
				return Default(req);
			}
		}

		/// <summary>
		/// An unknown account is made on first sight and answered "new account", upon which the
		/// client logs in again and gets its token and the game server's URL.
		/// </summary>
		private Response Connect(ConnectToLoginServerReq req)
		{
			var res = new ConnectToLoginServerRes { m_strAccount = req.m_strAccount };
			Account account;
			if (string.IsNullOrEmpty(req.m_strAccount))
			{
				res.iResultValue = Response_Result.err_Password_Invalid;
			}
			else if (!byId.TryGetValue(req.m_strAccount, out account))
			{
				account = new Account { Id = req.m_strAccount, Password = req.m_strPassword, InheritCode = "S" + nextInviteCode.ToString() };
				byId.Add(account.Id, account);
				res.iResultValue = Response_Result.success_CreateNewAccount;
			}
			else if (account.Password != req.m_strPassword)
			{
				res.iResultValue = Response_Result.err_Password_Invalid;
			}
			else
			{
				if (account.Token != null)
					byToken.Remove(account.Token);
				account.Token = Guid.NewGuid().ToString("N");
				byToken.Add(account.Token, account);
				res.Token = account.Token;
				res.m_strUri = gameServerUrl;
				res.iResultValue = Response_Result.success_LoginToLoginServer;
			}
			return res;
		}

		/// <summary>
		/// Hands the player of the account holding the inherit code over to the device account.
		/// </summary>
		private Response Inherit(InheritOthersAccountReq req)
		{
			var res = new InheritOthersAccountRes();
			Account source = byId.Values.FirstOrDefault(a => a.InheritCode == req.Account);
			if (source == null || source.InheritPassword == null || source.InheritPassword != req.Password || string.IsNullOrEmpty(req.NewDeviceAccount))
			{
				res.iResultValue = Response_Result.err_PasswordIncorrect;
				return res;
			}
			Account target;
			if (!byId.TryGetValue(req.NewDeviceAccount, out target))
			{
				target = new Account { Id = req.NewDeviceAccount, Password = req.NewDeviceAccount, InheritCode = "S" + nextInviteCode.ToString() };
				byId.Add(target.Id, target);
			}
			target.Player = source.Player;
			source.Player = null;
			source.InheritPassword = null;
			res.iResultValue = Response_Result.success_Inherit;
			return res;
		}

		// ---------------------------------------------------------------- game server

		public Response GameCommand(Request req)
		{
			lock (sync)
			{
				Account account;
				if (req.Token == null || !byToken.TryGetValue(req.Token, out account))
					return new ReloginResponse();
				if (req is RetryReq)
					return account.LastResponse ?? Default(req);

				Func<Account, Request, Response> handler;
				Response res = handlers.TryGetValue(req.GetType().Name, out handler) ? handler(account, req) : Default(req);
				var gameRes = res as GameServerRes;
				if (gameRes != null)
					gameRes.ResourceVersionAndroid = resourceVersion;
				res.iResponseID = ++account.ResponseId;
				account.LastResponse = res;
				return res;
			}
		}

		private void On<T>(Func<Account, T, Response> handler) where T : Request
		{
			handlers[typeof(T).Name] = (account, req) => handler(account, (T)req);
		}

		/// <summary>
		/// A request needing a player, asked before one is made, is refused.
		/// </summary>
		private void OnPlayer<T>(Func<Player, T, Response> handler) where T : Request
		{
			handlers[typeof(T).Name] = (account, req) => account.Player != null
				? handler(account.Player, (T)req)
				: Default(req, Response_Result.err_CanNotGetPlayerData);
		}

		// Each job's handlers, in GameState.<Job>.cs beside this file.
		partial void RegisterCardHandlers();
		partial void RegisterItemHandlers();
		partial void RegisterBattleHandlers();
		partial void RegisterSocialHandlers();
		partial void RegisterTerritoryHandlers();
		partial void RegisterAccountHandlers();
		partial void RegisterTreasureHandlers();

		private void RegisterHandlers()
		{
			RegisterCardHandlers();
			RegisterItemHandlers();
			RegisterBattleHandlers();
			RegisterSocialHandlers();
			RegisterTerritoryHandlers();
			RegisterAccountHandlers();
			RegisterTreasureHandlers();
			AssistActivities.AddRange(seed.assistActivities);
			Activities.AddRange(seed.activities);
			RecentActivities.AddRange(seed.recentActivities);
			ActivityQuests.AddRange(seed.activityQuests);
			On<EnterGameServerReq>((account, req) =>
			{
				var res = new EnterGameServerRes { iResultValue = Response_Result.success_NewPlayer };
				if (account.Player != null)
				{
					CountLoginDay(account.Player, res);
					res.iResultValue = Response_Result.success_LoginToGameServer;
					res.Info = account.Player.Info;
					AchievementsToday(account.Player);
					res.mPVPInfo = account.Player.Pvp;
					CountLogin(account.Player, res);
				}
				return res;
			});
			On<CreatePlayerReq>((account, req) =>
			{
				var res = new CreatePlayerRes();
				if (account.Player != null)
					res.iResultValue = Response_Result.err_PlayerAlreadyExist;
				else if (string.IsNullOrWhiteSpace(req.Name))
					res.iResultValue = Response_Result.err_PlayerCreated_InvalidName;
				else if (req.ActorIndex >= seed.starters.Length)
					res.iResultValue = Response_Result.err_PlayerCreated_CardNotFound;
				else
				{
					account.Player = NewPlayer(req.Name, seed.starters[req.ActorIndex]);
					res.iResultValue = Response_Result.success_PlayerCreated;
					res.Info = account.Player.Info;
					res.mPVPInfo = account.Player.Pvp;
				}
				return res;
			});
			On<SystemSeriesReq>((account, req) => new SystemSeriesRes
			{
				serverTime = Now,
				serverTimeZone = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalHours,
				m_dicVersionControl = new Dictionary<string, int>(seed.versionControl),
			});
			On<DivinaMProtocol.Common.ServerTimeSyncReq>((account, req) => new DivinaMProtocol.Common.ServerTimeSyncRes { serverTime = Now });
			OnPlayer<InventorySeriesReq>((player, req) => new InventorySeriesRes
			{
				m_CardBag = new CardBag { Cards = player.Cards },
				m_ItemBag = new ItemBag { Items = player.Items },
			});
			OnPlayer<PlayerExtendInfoSeriesReq>((player, req) => new PlayerExtendInfoSeriesRes
			{
				m_Tutorialinfo = player.Tutorial,
				m_PartyList = player.Parties,
				m_PVPPartyIndex = player.PvpParty,
				m_TerritoryInfo = LandOf(player).Territory,
				m_Facility = LandOf(player).Facilities,
				m_dicPocketItem = new Dictionary<string, int>(Pocket(player)),
			});
			OnPlayer<ActivitySeriesReq>((player, req) => new ActivitySeriesRes
			{
				m_listActiveActivity = new List<ActivityData>(Activities),
				m_listRecentActivity = new List<ActivityData>(RecentActivities),
				m_listActiveBonusArea = new List<BonusAreaData>(seed.bonusAreas),
				m_listRecentBonusArea = new List<BonusAreaData>(),
				m_listAssistBattle = AssistList(player),
				m_listAssistActivity = new List<AssistActivityData>(AssistActivities),
			});
			// The friend lists as they stand; the confirmed friends come as notices only, so the
			// client adds them once, and the notices are used up.
			OnPlayer<SocietySeriesReq>((player, req) =>
			{
				Social social = SocialOf(player.Info.InviteCode);
				var res = new SocietySeriesRes
				{
					m_FriendList = Adventurers(social.Friends.Except(social.Confirmed)),
					m_FriendApplyList = Adventurers(social.Applies),
					m_MailList = player.Mails,
					m_BeDeletedFriendIDlist = social.Deleted.Select(c => (long)c).ToList(),
					m_BeConfirmedFriendlist = Adventurers(social.Confirmed.Intersect(social.Friends)),
				};
				social.Confirmed.Clear();
				social.Deleted.Clear();
				return res;
			});
			// The seed's banners, their images (and a URL banner's page) under Patch/; the draw records are the
			// player's own, of the group asked (-1: all); a setting is told for a GACHA_LIST event.
			OnPlayer<DivinaMProtocol.Gacha.GetBannerInfoReq>((player, req) => new DivinaMProtocol.Gacha.GetBannerInfoRes
			{
				iResultValue = Response_Result.success_Gacha,
				bannerInfoList = seed.banners.Select(b => new BannerInfo { ImageURL = patchUrl + b.ImageURL, Type = b.Type, Val = b.Type == 0 ? patchUrl + b.Val : b.Val }).ToList(),
			});
			OnPlayer<DivinaMProtocol.Gacha.GetGachaRecordsReq>((player, req) => new DivinaMProtocol.Gacha.GetGachaRecordsRes
			{
				iResultValue = Response_Result.success_Gacha,
				records = GachaRecords(player).Where(r => req.group < 0 || r.gachaGroup == req.group).ToList(),
			});
			OnPlayer<DivinaMProtocol.Gacha.GetGachaSettingReq>((player, req) => Row(79, req.activityID) == null
				? new DivinaMProtocol.Gacha.GetGachaSettingRes { iResultValue = Response_Result.err_Gacha }
				: new DivinaMProtocol.Gacha.GetGachaSettingRes
				{
					iResultValue = Response_Result.success_Gacha,
					gachaSetting = new GachaSetting { id = req.activityID, imageURLs = new List<string>(), message = string.Empty },
				});
			OnPlayer<DivinaMProtocol.Mail.MailListReq>((player, req) => new DivinaMProtocol.Mail.MailListRes
			{
				iResultValue = Response_Result.success_GetMailList,
				mListMail = player.Mails,
			});
			// The attachment is granted and cleared; the mail stays until it is deleted.
			OnPlayer<DivinaMProtocol.Mail.RetrieveMailReq>((player, req) =>
			{
				MailInfo mail = player.Mails.FirstOrDefault(m => m.m_mailID == req.mailID);
				var res = new DivinaMProtocol.Mail.RetrieveMailRes { iResultValue = Response_Result.err_InvalidMailOrOwner };
				if (mail == null || mail.m_AttachID == 0 || !Grant(player, (ExchangeType)mail.m_AttachType, mail.m_AttachID, mail.m_AttachNum, res))
					return res;
				mail.m_AttachType = 0;
				mail.m_AttachID = 0;
				mail.m_AttachNum = 0;
				res.iResultValue = Response_Result.success_RetrieveMail;
				res.mail = mail;
				return res;
			});
			OnPlayer<DivinaMProtocol.Mail.DeleteMailReq>((player, req) =>
			{
				bool removed = player.Mails.RemoveAll(m => m.m_mailID == req.mailID) > 0;
				return new DivinaMProtocol.Mail.DeleteMailRes
				{
					iResultValue = removed ? Response_Result.Success_DeleteMail : Response_Result.err_InvalidMailOrOwner,
					mailID = req.mailID,
				};
			});
			OnPlayer<DivinaMProtocol.Card.CardListReq>((player, req) => new DivinaMProtocol.Card.CardListRes
			{
				iResultValue = Response_Result.success_Card,
				CardBag = new CardBag { Cards = player.Cards },
			});
			OnPlayer<DivinaMProtocol.Item.ItemListReq>((player, req) => new DivinaMProtocol.Item.ItemListRes
			{
				iResultValue = Response_Result.success_ItemList,
				m_ItemBag = new ItemBag { Items = player.Items },
			});
			OnPlayer<DivinaMProtocol.House.PartyListReq>((player, req) => new DivinaMProtocol.House.PartyListRes
			{
				iResultValue = Response_Result.success_House,
				PartyList = player.Parties,
				PVPPartyIndex = player.PvpParty,
			});
			OnPlayer<DivinaMProtocol.House.UpdatePartyReq>((player, req) =>
			{
				if (req.PartyList != null)
				{
					foreach (PartyInfo party in req.PartyList)
					{
						player.Parties.RemoveAll(p => p.PartyGroup == party.PartyGroup);
						player.Parties.Add(party);
					}
					player.Parties.Sort((a, b) => a.PartyGroup.CompareTo(b.PartyGroup));
				}
				return new DivinaMProtocol.House.UpdatePartyRes { iResultValue = Response_Result.success_House };
			});
			OnPlayer<GetTutorialInfoReq>((player, req) => new GetTutorialInfoRes
			{
				iResultValue = Response_Result.success_Tutorial,
				info = player.Tutorial,
			});
			On<DivinaMProtocol.Push.RegisterDeviceTokenReq>((account, req) =>
			{
				if (account.Player != null)
					account.Player.Info.PushToken = req.deviceToken;
				return new DivinaMProtocol.Push.RegisterDeviceTokenRes { iResultValue = Response_Result.success_Push };
			});
		}

		/// <summary>
		/// A player made from the seed (a fresh copy each time), holding the chosen starting card
		/// as leader of party 0, the login's tutorials done.
		/// </summary>
		private Player NewPlayer(string name, int starterCardId)
		{
			Seed copy = JsonConvert.DeserializeObject<Seed>(seedText);
			var player = new Player
			{
				Info = copy.player,
				Pvp = copy.pvp,
				Cards = copy.cards,
				Items = copy.items,
				Mails = copy.mails,
			};
			player.Info.Name = name;
			player.Info.InviteCode = nextInviteCode++;
			player.Info.LastLoginTime = Now;
			player.Info.ActionUpdateTime = Now;
			int now = Now;
			foreach (MailInfo mail in player.Mails)
			{
				mail.m_mailID = nextUid++;
				mail.m_DeliveryTime = now;
				mail.m_RecycleTime = now + 30 * 86400;
			}
			foreach (ItemInfo item in player.Items)
			{
				item.m_iUniqueID = nextUid++;
				item.m_iUpdateTime = now;
			}
			var starter = new CardInfo { m_iCardID = starterCardId };
			player.Cards.Insert(0, starter);
			foreach (CardInfo card in player.Cards)
				card.m_iUniqueID = nextUid++;
			player.Parties = new List<PartyInfo>
			{
				new PartyInfo { PartyGroup = 0, Members = new List<long> { starter.m_iUniqueID } },
			};
			// The login's tutorials (TEACH after flag 0: the first battle and the creation) end with the creation.
			foreach (Dictionary<string, string> teach in Table(82).Values.Where(t => Cell(t, "n_CONDITION_TYPE") == 1 && Cell(t, "n_VALUE_1") == 0))
				new FlagArray(player.Tutorial.flags).UpdateFlag(Cell(teach, "n_FLAG") - 1, true);
			return player;
		}

		/// <summary>
		/// The request's own response type (XReq answered by XRes of the same namespace), with the
		/// given result; a request without one gets a plain response.
		/// </summary>
		private static Response Default(Request req, Response_Result result = Response_Result.Default)
		{
			Type reqType = req.GetType();
			Type resType = null;
			if (reqType.Name.EndsWith("Req", StringComparison.Ordinal))
			{
				string name = reqType.FullName.Substring(0, reqType.FullName.Length - 3) + "Res";
				resType = reqType.Assembly.GetType(name);
			}
			Response res = resType != null && typeof(Response).IsAssignableFrom(resType) && !resType.IsAbstract
				? (Response)Activator.CreateInstance(resType)
				: new PlainRes();
			res.iResultValue = result;
			return res;
		}
	}

	/// <summary>
	/// Answer to a request that has no response type of its own.
	/// </summary>
	public class PlainRes : GameServerRes
	{
	}
}
