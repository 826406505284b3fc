/*
 * Keeps the client's gacha activity lists and per-group draw records, filled from server responses
 * whose handlers Initialize registers for GetGachaInfoReq, GetGachaRecordsReq and GachaReq.
 * GetGachaInfoHandler splits incoming activities into a regular list and a tutorial list. It then
 * picks the first currently open FriendPoint activity, and NotifyCount reports how many draws of
 * it the player can afford. That handler and UpdateSyncData raise NotifyCountChangedEvent so
 * listeners re-read the count. GachaActivityItem joins a constant-table row with the server's
 * preview cards and open window.
 */
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Gacha;
using Galnevia.Common;
using Galnevia.Tutorial;
using System;
using System.Collections.Generic;
using UnityEngine;
using TimeStamp = System.Int64;

public class GachaModule : ModuleBase<GachaModule>, INotifyCounter
{
	/// <summary>
	/// Measured in seconds against Time.realtimeSinceStartup, so each group's records are requested
	/// from the server at most once per 300 seconds.
	/// </summary>
	private const float UPDATE_GACHA_RECORD_COOL_DOWN = 300f; // 轉蛋紀錄更新的冷卻的時間
	/// <summary>
	/// Upper bound on preview cards kept per activity; longer server lists are cut to their first
	/// 10 entries.
	/// </summary>
	private const int MAX_DISPLAY_COUNT = 10;

	private List<GachaActivityItem> gachaInfoList;
	private List<GachaActivityItem> tutorialInfoList;

	private List<GachaRecordInfo> gachaRecordList = null;
	private int nowVersion = -1;

	private GACHA_LIST currentNotifyGacha;

	/// <summary>
	/// Cached draw records keyed by group ID, each carrying the time it was last requested; created
	/// in Startup.
	/// </summary>
	private Dictionary<int, GachaActivityRecord> gachaRcordMap;
	public event Action NotifyCountChangedEvent;

	public int NowVersion { get { return this.nowVersion; } }
    public List<GachaRecordInfo> GachaRecordList { get { return gachaRecordList; } }
    /// <summary>
    /// While a GachaTutorialScript is running, the tutorial activity list is returned instead, so
    /// the tutorial activity is only visible then.
    /// </summary>
    public List<GachaActivityItem> GachaInfoList
    {
        get
        {
            if (TutorialManager.Instance.CurrentScript is GachaTutorialScript)
            {
                return tutorialInfoList;
            }

            return gachaInfoList;
        }
    }

    /// <summary>
    /// Builds a new list on every read, keeping activities where StartTime &lt;= now &lt; EndTime.
    /// For example, an activity ending at 12:00 is excluded at exactly 12:00. When the source list
    /// is null, the result is empty, not null.
    /// </summary>
    public List<GachaActivityItem> AvaiableGachaList
    {
        get
        {
            List<GachaActivityItem> src = this.GachaInfoList;
            List<GachaActivityItem> newList = new List<GachaActivityItem>();
            System.DateTime now = ServerTime.Date;
            if (src != null)
            {
                foreach (GachaActivityItem item in src)
                {
                    if (now >= item.StartTime && now < item.EndTime)
                    {
                        newList.Add(item);
                    }
                }
            }
            return newList;
        }
    }

    /// <summary>
    /// Integer division rounds down: 250 points at a price of 100 gives 2. A price of 0 throws
    /// DivideByZeroException, which is logged and turned into 0.
    /// </summary>
    public int NotifyCount
    {
        get
        {
            if(currentNotifyGacha == null)
            {
                return 0;
            }

            int currentCoin = GetPlayerCoin((GachaCoinType)currentNotifyGacha.n_COINTYPE);
            try
            {
                return currentCoin / currentNotifyGacha.n_COIN;
            }
            catch (DivideByZeroException)
            {
                Debug.LogWarning(string.Format("轉蛋價格為零, id={0}", currentNotifyGacha.n_ID));
            }

            return 0;
        }
    }

	public override void Startup()
	{
		gachaRcordMap = new Dictionary<int, GachaActivityRecord>();
	}

	public override void Initialize()
	{
		RegisterCommandHandler<GetGachaInfoReq>(GetGachaInfoHandler);
		RegisterCommandHandler<GetGachaRecordsReq>(GetGachaRecordHandler);
		RegisterCommandHandler<GachaReq>(GachaHandler);
	}

	/// <summary>
	/// Maps the notify activity's coin type to a notify-info key and raises the event only when the
	/// sync data contains that key. Other coin types leave tempID at -1, so nothing is raised.
	/// </summary>
	public override void UpdateSyncData(GameServerRes res)
	{
		if (NotifyCountChangedEvent == null || currentNotifyGacha == null || res.PlayerNotifyInfo == null ||
			res.PlayerNotifyInfo.dicNotifyInfo == null)
        {
			return;
		}

		int tempID = -1;
		switch ((GachaCoinType)currentNotifyGacha.n_COINTYPE)
		{
		case GachaCoinType.CoordinationPoint:
			tempID = 21;
			break;

		case GachaCoinType.FriendPoint:
			tempID = 4;
			break;
		}

		if (tempID > 0 && res.PlayerNotifyInfo.dicNotifyInfo.ContainsKey(tempID.ToString())) {
			NotifyCountChangedEvent();
		}
	}

	private void GetGachaRecordHandler(object data)
	{
        GetGachaRecordsRes res = (GetGachaRecordsRes)data;
        // Only a result of 2100 stores the records; any other value goes to PopupError and leaves
        // the old list in place.
        if ((int)res.iResultValue == 2100)
        {
			gachaRecordList = res.records;
        }
        else
        {
            PopupError(res.iResultValue);
        }
    }

    /// <summary>
    /// Only the non-2100 path does anything here, by showing the error.
    /// </summary>
    private void GachaHandler(object data)
	{
		GachaRes res = (GachaRes)data;
		if ((int)res.iResultValue != 2100)
		{
			PopupError(res.iResultValue);
			return;
		}
    }

	/// <summary>
	/// 請求轉蛋資訊的Response
	/// </summary>
	/// <param name="data"></param>
	private void GetGachaInfoHandler(object data)
	{
		GetGachaInfoRes res = (GetGachaInfoRes)data;

		// On 2100 both lists are rebuilt from scratch, so activities missing from the response
		// disappear.
		if ((int)res.iResultValue == 2100)
		{
			gachaInfoList = new List<GachaActivityItem>();
			tutorialInfoList = new List<GachaActivityItem>();

			// The configured tutorial ID goes through FullToHalf before it is compared with each
			// item's ActivityID.
			int tutorialActivityID = ConstDataUtil.GetIVariable(ConstData.TUTORIAL_GACHA_ACTIVITY_ID);
			tutorialActivityID = ConstDataUtil.FullToHalf(tutorialActivityID);

			foreach (GachaActivityInfo info in res.activities)
			{
				// 超過最大值則進行修剪
				if (info.displayCards != null && info.displayCards.Count > MAX_DISPLAY_COUNT)
				{
					Debug.LogWarning(string.Format("轉蛋預覽的卡片超過上限值({0}/{1})", info.displayCards.Count, MAX_DISPLAY_COUNT));
					info.displayCards = info.displayCards.GetRange(0, MAX_DISPLAY_COUNT);
				}

				// Create returns null when the constant table has no row for the ID; such
				// activities are logged and dropped.
				GachaActivityItem item = GachaActivityItem.Create(info);
				if (item != null)
				{
                    if (item.ActivityID != tutorialActivityID)
                    {
                        gachaInfoList.Add(item);
                    }
                    else
                    {
                        tutorialInfoList.Add(item);
                    }
				}
				else
				{
					Debug.LogWarning("無法建立轉蛋資料，ConstData不存在, id=" + info.id);
				}
			}

      // The version only advances on a successful response.
      this.nowVersion = res.version;
		}
		else
		{
			// On any other result the old list is kept but expired entries (now >= EndTime) are
			// pruned. The loop runs backwards so that RemoveAt does not shift entries not yet
			// visited.
			if(gachaInfoList != null)
			{
				System.DateTime date = ServerTime.Date;
				int count = gachaInfoList.Count;
				for (int i = count - 1; i >= 0; --i)
				{
					GachaActivityItem item = gachaInfoList[i];
					if (date >= item.EndTime)
					{
						gachaInfoList.RemoveAt(i);
					}
				}
			}
		}

		// Cleared before reselecting so a closed activity is never kept; it stays null when no
		// open FriendPoint activity exists, and NotifyCount is then 0.
		currentNotifyGacha = null;
		List<GachaActivityItem> currentAvaiableList = this.AvaiableGachaList;
		if (currentAvaiableList.Count > 0)
		{
			foreach (GachaActivityItem item in currentAvaiableList)
			{
				if (item == null)
				{
					continue;
				}

				if (item.CoinType == GachaCoinType.FriendPoint)
				{
					currentNotifyGacha = item.DataRef;
					break;
				}
			}
		}

		// Raised after both successful and failed responses, since either can change the notify
		// activity.
		if (NotifyCountChangedEvent != null)
		{
			NotifyCountChangedEvent();
		}
	}

	/// <summary>
	/// The record is created and stored before the request, so the response lambda fills the same
	/// instance the map holds. lastTime is set at send time, so calls within the cool-down get the
	/// existing record immediately without another request.
	/// </summary>
	public void CommandGetGachaRecords(int groupID, Action<GachaActivityRecord> callback)
	{
		GachaActivityRecord record = null;
        gachaRcordMap.TryGetValue(groupID, out record);

		float now = Time.realtimeSinceStartup;
		if (record == null || now - record.lastTime >= UPDATE_GACHA_RECORD_COOL_DOWN)
		{
			if (record == null)
			{
				record = new GachaActivityRecord();
				gachaRcordMap.Add(groupID, record);
			}

            Singleton<GameServerService>.Instance.SendCommand(new GetGachaRecordsReq
            {
                group = groupID
            }, evt =>
            {
                GetGachaRecordsRes res = evt.data as GetGachaRecordsRes;
                if(res != null)
                {
                    // Records are replaced only when the response has the expected type; the
                    // callback still runs either way.
                    record.records = res.records;
                }

                if(callback != null)
                {
                    callback(record);
                }
            });

			record.lastTime = now;
		}
		else if (callback != null)
		{
			callback(record);
		}
	}

    /// <summary>
    /// Unlisted coin types give 0, which makes NotifyCount 0 for them.
    /// </summary>
    public int GetPlayerCoin(DivinaMProtocol.GachaCoinType type)
	{
		switch (type)
		{
		case GachaCoinType.CoordinationPoint:
            return ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.CoordinationPoint;

		case GachaCoinType.Diamond:
            return ModuleBase<PlayerDataModule>.Instance.TotalDiamond;

		case GachaCoinType.FriendPoint:
            return ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.FriendPoint;

        default:
            return 0;
        }
	}
}

// 轉蛋的抽卡紀錄
public class GachaActivityRecord
{
	public float					lastTime;
	public List<GachaRecordInfo>	records;
}

public class GachaActivityItem
{
    private GACHA_LIST dataRef;
    private List<Int32> displayCards;
    private GachaCoinType coinType;
    private DateTime startTime;
    private DateTime endTime;

    public GachaActivityItem(GACHA_LIST data)
    {
        dataRef         = data;
        coinType        = (GachaCoinType)data.n_COINTYPE;
    }

    public List<Int32> DisplayCards { get { return displayCards; } }
    public DateTime StartTime { get { return startTime; } }
    public DateTime EndTime { get { return endTime; } }
    /// <summary>
    /// True only when the table row's n_CONTINUOUS is exactly 1.
    /// </summary>
    public bool AllowMulti { get { return dataRef.n_CONTINUOUS == 1; } }
    public GACHA_LIST DataRef { get { return dataRef; } }
    public int ActivityID { get { return dataRef.n_ID; } }
    public GachaCoinType CoinType { get { return coinType; } }

    public void UpateInfo(List<Int32> displayCards, DateTime startTime, DateTime endTime)
    {
        this.displayCards = displayCards;
        this.startTime    = startTime;
        this.endTime      = endTime;
    }

    /// <summary>
    /// Returns null when GACHA_LIST has no row for info.id. The start and end times arrive as Unix
    /// timestamps and are converted through ServerTime.
    /// </summary>
    public static GachaActivityItem Create(GachaActivityInfo info)
    {
        GACHA_LIST data = ConstDataUtil.GetRowData<GACHA_LIST>(ConstDataTables.GACHA_LIST, info.id);
        if (data == null)
        {
            return null;
        }

        GachaActivityItem item = new GachaActivityItem(data);
        item.UpateInfo(info.displayCards, ServerTime.UnixTimeStampToDateTime(info.startTime), ServerTime.UnixTimeStampToDateTime(info.endTime));

        return item;
    }
}
