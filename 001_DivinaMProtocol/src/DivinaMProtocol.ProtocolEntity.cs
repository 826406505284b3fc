namespace DivinaMProtocol
{
    /// <summary>
    /// 玩家資料庫欄位
    /// </summary>
    public enum PLAYER_DB_COLUMN : long
    {
        /// <summary>
        /// Each member is a distinct single bit, so several columns can be named in one value by
        /// OR. For example, NAME | GOLD is 0x81. NONE is zero, names no column and leaves a mask
        /// unchanged when OR-ed in. A new member needs the next unused power of two. The highest in
        /// use is bit 46 (0x400000000000), and bit 63 would make the long negative.
        /// </summary>
        NONE = 0x0000000000,
        NAME = 0x0000000001,
        AP = 0x0000000002,
        AP_TIME = 0x0000000004,
        EXP = 0x0000000008,
        FP = 0x0000000010,
        CONSUMPTION = 0x0000000020,
        /// <summary>
        /// IOS購買的鑽石
        /// </summary>
        DIAMOND_IOS = 0x0000000040,
        GOLD = 0x0000000080,
        PROGRESS = 0x0000000100,
        PROGRESS_ELITE = 0x0000000200,
        CONTINUOUS_LOGIN = 0x0000000400,
        LASTLOGIN_TIME = 0x0000000800,
        INVITE_CODE = 0x0000001000,
        EXTRA_FRIEND_SPACE = 0x0000002000,
        EXTRA_ITEM_SPACE = 0x0000004000,
        EXTRA_CARD_SPACE = 0x0000008000,
        PARTY_GROUP = 0x0000010000,
        ACCUMULATE_LOGIN = 0x0000020000,
        INVITER_ID = 0x0000040000,
        INVITEDNUMBER = 0x0000080000,
        HIGHESTINVITER = 0x0000100000,
        TOTAL_FREE_DIAMOND = 0x0000200000,
        SURVIVALPOINT = 0x0000400000,
        SURVIVALWINS = 0x0000800000,
        STAGETREASURE = 0x0001000000,
        AGENTIDENTIFY = 0x0002000000,
        /// <summary>
        /// 分散怪物掉落的信願值
        /// </summary>
        COORDINATION_POINT = 0x0004000000,
        COORDINATION_LEVEL = 0x0008000000,
        COORDINATION_SPIRIT = 0x0010000000,
        COORDINATION_UPDATETIME = 0x0020000000,
        /// <summary>
        /// 刪除
        /// </summary>
        COORDINATION_KILLED = 0x0040000000,
        FEVER_POINT = 0x0080000000,
        /// <summary>
        /// From here on the bits lie above 32, which is why the enum is backed by long. In an
        /// unchecked cast to int, ATTENDANCE_COUNT (0x100000000) and every later column become 0
        /// and silently drop out of the mask.
        /// </summary>
        ATTENDANCE_COUNT = 0x0100000000,
        DEAD_COUNT = 0x0200000000,
        PUSH_TOKEN = 0x0400000000,
        LOGIN_TOKEN = 0x0800000000,
        TREASURE_POINT = 0x1000000000,
        TREASURE_TIME = 0x2000000000,
        TREASURE_ITEM = 0x4000000000,
        /// <summary>
        /// VIP的出席次數
        /// </summary>
        VIP_ATTENDANCE_COUNT = 0x8000000000,
        /// <summary>
        /// 美金轉換成的鑽石
        /// </summary>
        FREE_DIAMOND = 0x10000000000,
        /// <summary>
        /// 月消費
        /// </summary>
        MONTH_CONSUMPTION = 0x20000000000,
        DIAMOND_ANDROID = 0x40000000000,
        DAILY_GIVEAP = 0x80000000000,
        RECEIVE_GIVEAP = 0x100000000000,
        // UnityID
        UNITY_ID = 0x200000000000,
        // 欧米茄芯片
        OMNI_CHIP = 0x400000000000,

    }

    /// <summary>
    /// 一代的PlayerCreate
    /// </summary>
    public enum Response_Result : int
    {
        /// <summary>
        /// Client and server share these codes as int values, so an existing number must keep its
        /// value and must not be given a second meaning. Values under 100 are general failures not
        /// tied to one feature. Most features own a block of a hundred: successes start at the base
        /// and errors at base + 50, as with success_Equip 400 and err_Equip 453. Some blocks split
        /// elsewhere, such as errors from 1951 or from 3461, so read the listed numbers rather than
        /// assume the split.
        /// </summary>
        Default = 0,
        err_DBConnection = 1,
        err_DBQuery = 2,
        err_InvalidToken = 3,
        err_ServerNotReady = 4,
        err_InvalidRequireData = 5,
        err_CanNotGetPlayerData = 6,
        err_InvalidVersion = 7,
        err_PreviousProcessing = 8,
        err_ServerTimeInCompatible = 9,
        err_TooFast = 10,
        err_NullResponse = 11,
        err_CommandException = 12,
        err_ForbitAccount = 13,
        success_CreateNewAccount = 100,    //創角結果 : 創建新帳號成功    登入伺服器
        success_LoginToLoginServer = 101,   //創角結果 : 已經有帳號登入 查詢成功 登入伺服器
        err_Password_Invalid = 150,      //創角結果 : 密碼錯誤  請檢查密碼或是帳號是否正確
        err_ServerInMaintenance = 151,   //創角結果 : 伺服器維護中  理應在app端就有判斷不允許的
        success_SetInheritAccount = 170,   //創角結果 : 成功設定繼承帳號
        success_Inherit = 171,   //創角結果 : 繼承成功
        err_PreviousInheritExist = 180,   //創角結果 : 繼承者的無法設置為被繼承者
        err_PasswordIncorrect = 181,   //創角結果 : 繼承密碼錯誤
        err_Expired = 182,   //創角結果 : 該繼承帳號已被繼承
        err_PasswordConfirm = 183,   //創角結果 : 兩次輸入的密碼不相符
        err_AccountAlreadyHadChar = 184,   //創角結果: 該帳號已建立角色
        /// <summary>
        /// Codes 200 to 202 all mean the login succeeded. Only 200 means the account has no
        /// character and the creation screen must be shown.
        /// </summary>
        success_NewPlayer = 200,   //創角結果 : 登入成功 進入遊戲  玩家帳號沒有角色資料/刪除角色    顯示創角UI
        success_LoginToGameServer = 201,    //創角結果 : 登入成功 進入遊戲  玩家已創角   取得玩家帳號下的角色資料
        success_GetPlayerInfo = 202,    //創角結果 : 登入成功 進入遊戲  玩家已創角   取得玩家帳號下的角色資料
        // 創角成功
        success_PlayerCreated = 300,   //創角成功
        err_PlayerCreated_CardNotFound = 301,   //創角失敗 卡片不存在
        err_PlayerCreated_InvalidName = 302,   //創角失敗 不合法暱稱
        err_PlayerAlreadyExist = 303,   //該玩家已創角
        err_ActivationCodeNoExist = 304,   //序號不存在
        err_ActivationCodeUsed = 305,   //序號已被使用
        success_ActivationCodeOK = 306,   //成功兌換序號
        success_Equip = 400,   //玩家裝備
        err_previousCardUnequip = 450,   //紋章已被裝備
        err_previousItemUnbind = 451,   //道具已被裝備
        err_ItemOrCardNotExist = 452,   //道具或紋章不存在
        err_Equip = 453,   //裝備失敗
        err_InvalidEquipmentType = 454,   //道具或卡片和部位不相符
        err_LevelNotEnought = 455,   //等級不夠
        err_InvalidRoleType = 456,   //職業not in 劍 槍 杖 輔 全
        success_Upgrade = 500,   //玩家升級(武器/騎士)
        err_NotEnoughtGold = 550,   //玩家升級金錢不足
        err_NotEnoughtLevel = 551,   //玩家升級等級不足
        err_MaximumLevel = 552,   //玩家升級等級最大
        err_NotEnoughItem = 553,   //玩家升級物品不足
        success_EnterBattleScene = 600,   //成功進入戰鬥場景
        err_AP_Inadequate = 650,   //體力不足
        err_LV_Invalid = 651,   //等級不足
        err_Progress_Invalid = 652,   //進度不足
        err_DailyAllowance = 653,   //超過每日入場限制
        err_Battle_ItemCapacityFull = 654,   //物品背包已達上限
        err_Battle_CardCapacityFull = 655,   //輔助卡背包已達上限
        err_ActivityClosed = 656,   //活動未開始
        success_RemoveReward = 700,   //玩家結算通關獎勵
        success_ExchangeReward = 701,   //玩家兌換獎勵
        err_RewardNotExistOrTimeInvalid = 750,   //該獎勵不可兌換
        err_DeleteUsedItem = 751,   //該道具已不存在
        err_InvalidSurvivalScore = 752,   //不合法的生存戰分數
        success_PocketItemList = 800,   //取得道具口袋的列表
        success_NoPocketList = 801,   //無道具口袋列表
        err_PocketItemNotFound = 802,   //道具不存在
        success_PocketSettingChanged = 900,   //道具口袋設置更改成功
        success_House = 1000,   //房屋區相關功能成功
        err_House = 1050,   //房屋區相關功能失敗
        err_House_CostNotEnough = 1051,   //房屋區花費奧幣不足
        err_House_CardNotFound = 1054,   //輔助卡不存在
        err_House_LeaderIsEmpty = 1055,   //隊長為空或是找不到卡片
        success_ItemList = 1200,   //取得背包道具列表成功
        err_InvalidItemBag = 1250,   //包道具列表失敗
        success_CraftItem = 1300,   //打造武器/防具成功
        /// <summary>
        /// Despite its success_ prefix, 1301 reports a failed craft. It sits with the craft
        /// outcomes below 1350, not among the errors.
        /// </summary>
        success_CraftItemFail = 1301,   //打造武器/防具失敗
        success_CraftItem_Special = 1302,   //打造武器/防具特別演出
        err_InvalidCraftLv = 1350,   //打造不存在
        err_NotEnoughCraftGold = 1351,   //打造點數不夠
        err_NotEnoughCraftItem = 1352,   //打造素材不夠
        success_Sell = 1400,   //玩家賣物成功
        err_SellItem = 1450,   //玩家賣物失敗
        success_Card = 1500,   //玩家相關卡片獲取
        err_Card = 1550,   //玩家相關卡片失敗
        err_Card_Delete = 1551,   //玩家相關卡片刪除失敗
        err_Card_CardInParty = 1552,   //玩家相關卡片僅刪除隊伍所裝備失敗
        err_Card_CardNotFound = 1553,   //玩家相關卡片僅刪除不存在
        err_Card_MoneyNotEnough = 1554,   //玩家相關卡片等級提升或祝福重生的奧幣或是雙通不足
        err_Card_GradeMaterialNotEnough = 1555,   //玩家相關卡片等級提升材料不足
        err_Card_CardGradeIsMax = 1556,   //卡片等級最大
        err_Card_GradeTargetNotFound = 1557,   //卡片找不到所要升級的目標
        err_Card_CardLevelIsMax = 1558,   //卡片等級最大
        err_Card_Exploring = 1559,   //卡片外出中, 無法作相對應的操作
        err_Card_Harvesting = 1560,   //卡片採集中, 無法作相對應的操作
        err_Card_Agent = 1561,   //卡片委託中, 無法作相對應的操作
        success_SocialPlayerExist = 1700,   //玩家邀請碼存在
        success_SocialBeFriend = 1701,   //玩家邀請成功
        success_SocialDeleteFriend = 1702,   //玩家刪除好友成功
        success_SocialConfirmFriendApply = 1703,   //玩家確認好友成功
        success_SocialRejectFriendApply = 1704,   //玩家拒絕好友邀請成功
        success_ComradeSelectList = 1705,   //玩家請求可選夥伴成功
        success_SocialFriendStatus = 1706,   //玩家查詢好友狀態成功
        success_SocialFriendList = 1707,   //玩家查詢好友列表成功
        success_SocialSetInviter = 1708,   //玩家設置填寫推薦人成功
        success_SetAgent = 1709,   //設置好友街友委託成功
        err_SocialPlayerNonExistent = 1750,   //該玩家不存在
        err_SocialPlayerIsFriend = 1751,   //該玩家已是自己的好友
        err_SocialMyFriendListFull = 1752,   //自己的好友列表已滿
        err_SocialPlayerFriendListFull = 1754,   //該玩家的好友列表已滿
        err_SocialDelereFriend = 1755,   //刪除好友失敗
        err_SocialAlreadyApply = 1756,   //已向該玩家提出申請
        err_SocialFriendStatus = 1757,   //好友狀態異常
        err_SocialNoFriend = 1758,   //無好友
        err_SocialNoApply = 1759,   //無指定好友申請
        err_SocialBeFriend = 1760,   //玩家雙方已成為好友
        err_SocialSearchFriend = 1761,   //玩家查詢好友失敗
        err_SocialConfirmFriend = 1762,   //玩家確認好友失敗
        err_SocialRejectFriend = 1763,   //玩家拒絕好友失敗
        err_SocialSelf = 1764,   //自己為自己加好友
        err_SocialSetInviter = 1765,   //推薦人設置失敗
        err_TheSameAgentUID = 1766,   //同一好友委託出去(已算入人數)卻又替換到別的該好友
        err_NotExistAgent = 1767,   //委託角色不存在
        err_SocialAlreadyInvited = 1768,   //已發送過邀請
        err_InviterAlreadySetted = 1769,   //已設定過推薦人
        success_AchievementClaim = 1800,   //達成成就回傳
        err_AchievementNotExist = 1850,   //玩家無此成就
        err_AchievementAlreadyFinished = 1851,   //玩家已領取的成就
        err_DoNotFinishrequireAchievement = 1852,   //玩家尚未達成該成就
        err_ConditionCheckFail = 1853,   //該成就不符合達成的條件
        err_InvalidStageType = 1854,   //透過成就兌換虛擬獎勵回傳
        err_InvalidAchievementType = 1855,   //成就重複領取
        err_ExchangeRewardFail = 1856,   //兌換獎勵失敗
        success_deduct = 1900,   //指定扣除成功
        success_ChargeVerify = 1901,   //儲值完成
        err_InvalidConsumptionType = 1951,   //指定扣除失敗
        err_NotEnoughDiamond = 1952,   //指定扣除 鑽石不足
        err_ReachLimit = 1953,   //指定扣除 已達單日上限
        err_ReachConsumptionLimit = 1954,   //指定扣除 月消費已達上限
        err_Consume_GoodsNotFound = 1956,   //指定扣除 商品不存在
        err_IAP_ALREADY = 1957,   //該交易號碼已經存在
        err_InvalidReceipt = 1958,   //無此願意交易號碼
        err_ConsumeBattleNotStart = 1959,   //戰鬥尚未開始，無法免費復活
        err_BiliUO_ChargeVerifyRetry = 1960,   //指定扣除 Retry
        err_BiliUO_ChargeVerifyFail = 1961,   //指定扣除 Fail
        err_ChargeVerifyFail = 1962,   //指定扣除 失敗
        err_AddedServiceAlreadyBought = 1963,   //玩家已經購買月卡
        err_AddedServiceNotExist = 1964,   //月卡設定不存在
        success_GalleryUpdate = 2000,  //抽卡圖鑑更新
        success_GalleryNoNeedUpdate = 2001,  //抽卡圖鑑不需更新
        success_Materialize = 2002,   //成功轉換材料
        err_FragmentNotEnough = 2050,   //輔助卡碎片不足
        err_InvalidGalleryID = 2051,   //沒有指定的輔助卡
        err_NotEnoughMoney = 2052,   //資金不足
        success_Gacha = 2100,   //普抽成功
        success_Gacha_NotNeedToUpgradeInfo = 2101,   //普抽成功不需要更新優惠倒數資訊
        err_Gacha = 2150,   //普抽失敗
        err_Gacha_CoinNotEnough = 2151,   //抽卡券不足
        success_MatchList = 2200,   //查詢PVP列表成功
        success_PermitPVPStart = 2201,   //允許進入PVP戰鬥
        err_ChallengePointNotEnough = 2250,   //挑戰點數不足
        err_InvalidRival = 2251,   //指定對手無法進行PVP
        err_InvalidmyPVPRankTime = 2252,   //玩家自己的排名時間戳無效
        err_InvalidMatchReq = 2253,   //一般配對要求沒有進入 PVPMatching
        err_PlayerLevelTooLow = 2254,   //玩家沒抵達等級門檻
        err_SeasonNotStartYet = 2255,   //當季PVP尚未開始
        err_InvalidExchangeDay = 2256,   //不在兌換期間
        success_ChangeName = 2300,   //成功一次改名
        err_TheSameName = 2350,   //與自己目前的名稱一樣
        success_GetMailList = 2400,   //成功取得郵件列表
        success_RetrieveMail = 2401,   //成功取得郵件附件
        Success_DeleteMail = 2402,   //刪除郵件成功
        err_InvalidMailOrOwner = 2450,   //無效的郵件或玩家
        success_SerialNumber = 2500,   //輸入序號獲得獎勵
        err_SerialNumberNotExist = 2550,   //序號不存在
        err_SerialNumberExpired = 2551,   //序號過期
        err_SerialNumberAlreadyUsed = 2552,   //序號已經被使用過了
        err_SerialNumberSameActivity = 2553,   //共用活動tag的序號已經使用
        success_Push = 2600,   //推播註冊成功
        err_RegisterDeviceToken = 2601,   //推播註冊失敗
        success_SuddenEvent = 2700,   //突發事件
        err_EventNotExist = 2750,   //事件不存在
        err_EventType = 2751,   //事件類型錯誤
        succes_WorldTree = 2800,   //得到異界樹精華
        err_WorldTree_Harvested = 2801,   //已採集過，無法再度進行
        err_WorldTree_DiamondNotEnough = 2802,   //鑽石數量不足
        err_WorldTree_GroupIsMax = 2803,   //技能組滿
        err_WorldTree_CardNotFound = 2804,   //指定卡片不存在
        err_WorldTree_LevelNotEnough = 2805,   //指定卡片等級不足
        err_WorldTree_SkillNotFound = 2806,   //指定技能不存在
        err_WorldTree_GroupInvalid = 2807,   //指定技能組不存在
        success_Enhance = 2900,   //強化成功
        success_Big_Enhance = 2901,   //大強化成功
        success_Super_Enhance = 2902,   //超強化成功
        err_EnhanceCardNotExist = 2950,   //指定卡片不存在
        err_EnhanceDeleteItem = 2951,   //指定道具已經刪除
        err_EnhanceData = 2952,   //傳兌的資料有錯
        err_EnhanceCardLvNotEnough = 2953,   //卡片等級不足
        err_EnhanceGoldNotEnough = 2954,   //金錢不足
        err_EnhanceUpdate = 2955,   //紋章升級失敗
        err_EnhanceMaxReached = 2956,   //紋章已到最大
        success_Territory = 3000,   //領地功能正常
        err_Territory_CannotHarvest = 3001,   //無法採集
        err_Territory_ItemCapacityFull = 3002,   //道具背包化滿
        err_Territory_TutorialNotFound = 3003,   //教學過程遺失
        success_Talent = 3100,   //天賦系統洗滌成功
        err_Talent_Exist = 3101,   //天賦已存在
        err_Talent_Not_Avaiable = 3102,   //不符合天賦條件
        err_Talent_PointNotEnough = 3103,   //天賦點數不足
        err_Talent_LevelNotEnough = 3104,   //魔將等級不足
        err_Talent_DiamondNotEnough = 3105,   //鑽石不足
        err_Talent_NotHasTalent = 3106,   //天賦ID不存在
        success_GetBattleList = 3200,   // 取得助戰列表
        success_AssistBattleStart = 3201,   // 進入助戰列表
        success_AssistBattleEnd = 3202,   // 離開助戰列表
        success_FinderRetrieve = 3203,   // 尋找主人
        success_HelpSent = 3204,   // 要求助戰
        success_Giveup = 3205,   // 解散助戰列表
        err_AssistHelp_InvalidAssister = 3250,   // 助戰無效
        err_AssistHelp_AlreadyAssigned = 3251,   // 助戰已指派
        err_AssistHelp_BattleNotExist = 3252,   //助戰關卡不存在
        err_AssistHelp_NoActivity = 3253,   //助戰關卡不存在
        err_AssistBattle_BattleNotExist = 3254,   //助戰關卡不存在
        err_AssistRetrieve_BattleNotExist = 3255,   //助戰關卡不存在
        err_AssistRetrieve_NotFinishedYet = 3256,   //未完成初始化資料
        err_AssistRetrieve_BossDead = 3257,   //在次打怪關卡BOSS已死
        success_AutoEquipItems = 3300,   //戰鬥道具卡片一次準備
        err_Auto_ItemOrCardNotExist = 3350,   //道具或紋章不存在
        err_Auto_AlreadyMountedBySomeone = 3351,   //道具或卡片已經被同隊上人員裝備
        err_Auto_InvalidEquipmentType = 3352,   //道具或卡片和部位不相符
        err_Auto_LevelNotEnought = 3353,   //等級不夠
        err_Auto_InvalidRoleType = 3354,   //職業not in 劍 槍 杖 輔 全
        success_Tutorial = 3400,   //請求玩家教學ID成功
        err_Tutorial_NotFound = 3401,   //找到錯誤的戰鬥教學資料
        err_Tutorial_Invalid = 3402,   //玩家傳送的教學ID不合法
        err_Tutorial_Executing = 3403,   //玩家上一次執行的教學沒有執行完畢
        success_ItemCanGet = 3450,   //調查可領取物品列表
        success_Investigate = 3451,   //領取指定可領取物品成功
        success_GetItem = 3452,   //重置物品成功
        err_RewardItem_OverDue = 3461,   //指定物品已超過可領取時間
        err_RewardItem_NoReceive = 3462,   //無指定可領取物品
        err_Investigate_NoGold = 3463,   //調查奧幣不足
        err_Investigate_DataError = 3464,   //調查資料錯誤
        err_SreachTreasurePointNotEnough = 3465,   //搜裝備點數不足
        err_GetItem_DataError = 3466,   //調查資料錯誤
        err_GetItem_Failed = 3467,   //領取物品失敗
        success_Transaction = 3500,   //偷換成功
        err_GetTransactionData = 3501,   //偷換賣場資料失敗
        err_ExchangedMaxTimes = 3502,   //本日可替換次數已用完
        err_RequirementItemNotEnough = 3503,   //替換商品所需精華不足
        err_UpdateGroupExchngedTimes = 3504,   //GroupData正常，但總表與儲值資料中沒有更改到要替換的資料
        success_GiveAP = 4000,  //派遣成功
        success_RetrieveAP = 4001,  //撤回派遣成功
        err_reachDailyGiveLimit = 4051,  //派遣已達每日限制
        err_InvalidGiveAPList = 4052,  //傳兌的派遣訊息不合法
        err_APReachLimit = 4053,  //玩家體力已至上限
        err_reachDailyRetrieveLimit = 4054,  //領回已達每日限制
        success_ActivityQuestReward = 4100,  //體驗活動關卡獎勵兌換
        err_ActivityQuestNotExist = 4150,  //無此體驗活動關卡資料
        success_TransferInviteCode = 4200,  //轉移遊戲帳號成功
        Request_AssistBattleList = 5000,  //請求助戰清單
        CheatCode_Giv_Card_And_Item_Success = 5100,  //作弊碼: 給予卡片與道具成功
    }

    /// <summary>
    /// These are sequential categories 1 to 4, not bit flags, even though they are written in hex.
    /// For example, 3 is ACTIVITY, not ACCOUNT_CHARGE | GAMESYSTEM.
    /// </summary>
    public enum QuestionType : short
    {
        ACCOUNT_CHARGE = 0x0001,//扣除、增加DIAMOND、金錢、成就  指定抽卡  創角
        GAMESYSTEM = 0x0002,//短信、加好友、升級武器/騎士、賣東西
        ACTIVITY = 0x0003,
        GAMEPLAY = 0x0004,//關卡、打怪物 、reset地形、世界樹
    }

    /// <summary>
    /// TANK, MELEE, MAGIC and HEAL are single bits. ALL is their union, 1|2|4|8 = 15, so roles can
    /// be combined and tested with bitwise AND.
    /// </summary>
    public enum RoleType : byte
    {
        TANK = 1,       //劍 類
        MELEE = 2,      //槍 類 
        MAGIC = 4,      //法杖類
        HEAL = 8,       //輔   類
        ALL = 15,       //ALL  無限制
        /// <summary>
        /// This is a count of the four roles, and it shares the value 4 with MAGIC. A stored 4
        /// cannot be told apart by name, and Enum.ToString may print either member.
        /// </summary>
        MAX_ROLE_TYPE = 4,
    }

    /// <summary>
    /// 關卡類型
    /// </summary>
    public enum StageType : byte
    {
        /// <summary>
        /// 普通關卡
        /// </summary>
        NORMAL = 1,
        /// <summary>
        /// 困難關卡
        /// </summary>
        ELITE = 2,
        /// <summary>
        /// 活動關卡
        /// </summary>
        ACTIVITY = 3,
        /// <summary>
        /// 生存戰
        /// </summary>
        SURVIVAL = 4,
        /// <summary>
        /// 助戰
        /// </summary>
        ASSISTBATTLE = 5,
        /// <summary>
        /// PVP
        /// </summary>
        PVP = 6,
    }

    /// <summary>
    /// 輸入不同版本號 Server可阻擋 維護中 禁用Gacha 不同資源
    /// </summary>
    public enum VersionType : short
    {
        /// <summary>
        /// These are switch IDs, not flags. From 4 on they run 4, 5, 6, 7, so ResourceAndroid (5)
        /// equals Maintain | ResourceIOS and the values cannot be OR-ed together. There is no
        /// member with value 3.
        /// </summary>
        Version_Maintain = 0x01,
        Version_Gacha = 0x0002,
        Version_ResourceIOS = 0x0004,
        Version_ResourceAndroid = 0x0005,
        Version_ResourceDevelop = 0x0006,
        Version_Exchange_Serial = 0x0007, //發行序號
        Version_Invite_Code = 0x0008, //邀請碼活動
        Version_CN_Guest_Trans = 0x0009,//大陸帳號轉移
        Version_CN_BugReport = 0x000A   //大陸版回報問題
    }

    //VIPFunction 描述的定義為下 %d 要代入的參數

    public enum VIPFunction : int
    {
        /// <summary>
        /// (2)%d:鑽石兌換倍數
        /// </summary>
        DiamondNum = 1,
        /// <summary>
        /// (2)%d:體力消耗減少倍率
        /// </summary>
        APDecrease = 2,
        /// <summary>
        /// (2)%d:經驗值倍率
        /// </summary>
        EXPIncrease = 3,
        /// <summary>
        /// (2)%d:物品掉落率倍率
        /// </summary>
        DropIncrease = 4,
        /// <summary>
        /// (2)%d:奧幣獲得倍率
        /// </summary>
        GoldIncrease = 5,
        /// <summary>
        /// (1)%d：每日生存戰可挑戰上限
        /// </summary>
        SurvivalDailyCount = 6,
        /// <summary>
        /// (1)%d:助戰傷害倍率
        /// </summary>
        AssistRate = 7,
        /// <summary>
        /// (1)%d:戰鬥行動條快速倍率
        /// </summary>
        BattleAccelerate = 8,
        /// <summary>
        /// (1)%d:異界樹可祝福上限
        /// </summary>
        WorldTreeBlessCount = 9,
        /// <summary>
        /// (1)%d:PVP 可進行配對的上限
        /// </summary>
        PVPMatchCount = 10,
        /// <summary>
        /// (1)%d:指揮官技能轉換變高倍數
        /// </summary>
        LeaderSkillTransRate = 11,
        /// <summary>PVP score multiplier, stored x10000.</summary>
        PlayerPVPReScoreMagnification = 12,
        /// <summary>
        /// (1)%d:魔將提升魔力倍數
        /// </summary>
        ActorUpgradeRate = 13,
        /// <summary>
        /// (1)%d:道具鍛造出現機率上升倍數
        /// </summary>
        BlacksmithRate = 14,
        /// <summary>
        /// (1)%d:輔助卡紋章升級出現機率上升倍數
        /// </summary>
        EquipmentUpgradeRate = 15,
        /// <summary>
        /// (1)%d:每日可挑戰廢墟的挑戰上限
        /// </summary>
        EliteStageCount = 16,
        /// <summary>
        /// (1)%d:降低之奧幣
        /// </summary>
        PartyCost = 17,
        /// <summary>
        /// (1)%d:VIP 每日獎勵
        /// </summary>
        VIPDailyReward = 18,
        /// <summary>
        /// (1)%d:體力購買次數
        /// </summary>
        APPurchaseCount = 19,
        /// <summary>
        /// (1)%d:賽季點數購買次數
        /// </summary>
        CPPurchaseCount = 20,
        /// <summary>
        /// (1)%d:挑戰點數購買次數
        /// </summary>
        TPPurchaseCount = 21,
        /// <summary>
        /// (1)%d:活動門票額度
        /// </summary>
        ActivityCount = 22,
        /// <summary>
        /// (1)%d:免費復活購買次數
        /// </summary>
        RebornPurchaseCount = 23,
        /// <summary>
        /// Boss score multipliers, stored x10000.
        /// </summary>
        BossReScoreMagnification = 24,
        BossDarkScoreMagnification = 25,
        /// <summary>
        /// Count is one above the highest member, 25. An array of Count entries indexed by value
        /// therefore fits every perk, leaving slot 0 without a member.
        /// </summary>
        Count = 26,
    }

    /// <summary>
    /// 0 means no store service and 9 an unknown one. Values 4 to 8 are free for a new service
    /// without clashing with either.
    /// </summary>
    public enum ServiceType : int
    {
        None_Service = 0,
        IOS_Service = 1,
        Android_Service = 2,
        Galnevia_Service = 3,
        Unknow_Service = 9,
    }

    /// <summary>
    /// The values are implicit: 0, 1, 2 in declaration order. Inserting or reordering members
    /// changes their numbers, and Normal is the default value.
    /// </summary>
    public enum WorldTreeSuccessType : int
    {
        Normal,     //普通的成功異界樹精華
        Super,      //超強的成功異界樹精華
        Excellent,
    }
}
