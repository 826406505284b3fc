namespace DivinaMProtocol
{
	/// <summary>
	/// 成就類型
	/// </summary>
	public enum AchievementType : short
	{
		#region 主選單
        /// <summary> 累積登入天數 </summary>
		Login_Day = 1,
		
        /// <summary> 連續登入小時數 </summary>
        Login_Hour = 2,
		
        /// <summary> 累積登入次數 </summary>
        Login_Accumulation = 3,
		
        /// <summary> 儲值鑽石 </summary>
        TopUp = 4,
		
        /// <summary> 等級 </summary>
        Level = 5,
		
        /// <summary> 邀請人次 </summary>
        Invite_Number = 6,
		
        /// <summary> 邀請排名最高 </summary>
        Invite_Highest = 7,

        /// <summary> 探索度 </summary>
        Stage = 8,

        //PVP每日勝場數
        PVP_DailyWins = 10,

        //Survival總累積勝場
        Survival_TotalWins = 12,

      //學期重置
         AttendanceBook = 13,

         //協力者等級
         CoordinationLevel = 16,

         //協力者撃敗
         CoordinationKilled = 17,

         /// <summary> 委託 (claimed with AchievementClaimActivityReq) </summary>
         COMMISSION = 18,
         COMMISSION2 = 19,

         /// <summary> 解鎖: counted by the achievement's count group </summary>
         UnLockBook_20 = 20,
         UnLockMagicCircle_21 = 21,
         UnLockSkill_22 = 22,
         UnLockSuccessSkill_23 = 23,
         UnLockSkillEffect_24 = 24,

        #endregion

        /// <summary> 每日活動排名 </summary>
        Activity = 9,

        /// <summary> PVP排名 </summary>
        PVP_Rank = 11,

        //VIPAttendance
        VIP_Attendance = 15,

		#region 遊戲系統

        #region 消耗體力

        /// <summary> 累積消耗體力 </summary>
		Total_AP_Consumption = 101,

        #endregion

		#region 戰鬥次數

        /// <summary> 戰鬥類型 </summary>
        Total_Class_Fight = 102,
       
        /// <summary> 魔法戰鬥 </summary>
        Total_Magic_Fight = 104,

        /// <summary> 特定戰鬥類型 </summary>
        Total_SpecifiedClassFight = 103,

        /// <summary>  特定魔法戰鬥 </summary>
        Total_SpecifiedMagicFight = 105,

        #endregion

        #region 任務

        /// <summary> 正規任務勝利 </summary>
        Total_MainStage = 201,
		
        /// <summary> 活動任務勝利 </summary>
        Total_ActivityStage = 202,

        #endregion

		#region 寶箱

        /// <summary> 寶箱開啟 </summary>
        Total_Treasure = 203,

		#endregion

		#region 特定地點

        /// <summary> 資源點 </summary>
        Total_Irrigate = 204,

		#endregion

		#region 精英副本
		
        /// <summary> 精英副本 </summary>
        Total_EliteStage = 205,
		
		#endregion

        #region 製作

        /// <summary> 製作 </summary>
        Total_Compose = 206,

        #endregion
		
		#region 強化
		
        /// <summary> 卡牌強化 </summary>
        Total_CardEnhance = 207,
		
        /// <summary> 裝備強化 </summary>
        Total_Blacksmith = 208,
		
		#endregion

        #region 體力回復

        /// <summary> 體力回復 </summary>
        Total_APRecorver = 209,

        #endregion

        #region 扭蛋

        /// <summary> 鑽石扭蛋 </summary>
        Total_DiamondGacha = 210,

        #endregion
		
        #region 購入鑽石

        /// <summary> 購入鑽石 </summary>
        Total_PurchaseDiamond = 211,

        #endregion

        #region 領取活動特典

        /// <summary> 活動獎勵 </summary>
        Total_ActivityPoint = 212,

        #endregion

        /// <summary> 守護女神庫 </summary>
        Daily_Support = 213,

		#endregion
	}
}
