/*
 * Keeps the active bonus areas indexed by area ID and then by bonus type, and keeps the recent
 * bonus areas as a plain list. Data arrives through UpdateBonusAreaList, either called directly,
 * from the handler that Initialize registers, or from the BonusAreaListResponse callback. Each
 * path rebuilds the index and replaces the recent list reference. GetAreaBonus reads the index
 * back for one area.
 */
using System;
using System.Collections.Generic;
using Galnevia.Common;
using DivinaMProtocol;
using DivinaMProtocol.Battle;
using DivinaMProtocol.Common;

public class BonusModule : ModuleBase<BonusModule>
{
    public event Action OnActivityChanged;

    private bool started;

    /// <summary>
    /// Holds at most one entry per area and bonus type. Restructure rebuilds it completely on each
    /// update.
    /// </summary>
    private Dictionary<int, Dictionary<byte, BonusAreaData>> dicBonusArea = new Dictionary<int, Dictionary<byte, BonusAreaData>>();
    public List<BonusAreaData> listRecentBonusArea = new List<BonusAreaData>();

    public override void Startup()
    {
        started = true;
    }

    public bool Started
    {
        get { return started; }
    }

    public override void Dispose()
    {
        OnActivityChanged = null;
        base.Dispose();
    }

    public override void Initialize()
    {
        RegisterCommandHandler<BonusAreaListReq>(UpdateBonusAreaListHandler);
    }

    #region Network

    public void UpdateBonusAreaList(List<BonusAreaData> listActive, List<BonusAreaData> listRecent)
    {
        Restructure(listActive);
        listRecentBonusArea = listRecent;
    }

    private void UpdateBonusAreaListHandler(object data)
    {
        BonusAreaListRes res = data as BonusAreaListRes;
        if (res != null)
        {
            UpdateBonusAreaList(res.listActiveBonusArea, res.listRecentBonusArea);
        }
    }

    #endregion

    #region find and compute

    public void Restructure(List<BonusAreaData> listActiveBonusArea)
    {
        // Clearing first means any area missing from the new list disappears. The list must not be
        // null, because foreach over null throws. If two items share an area and a type, the later
        // one wins: two entries for area 7 with type 1 leave only the second.
        dicBonusArea.Clear();

        foreach (var item in listActiveBonusArea)
        {
            int id = item.m_iBonusAreaID;
            byte type = item.m_iBonusType;

            if (dicBonusArea.ContainsKey(id))
            {
                if (dicBonusArea[id].ContainsKey(type))
                {
                    dicBonusArea[id][type] = item;
                }
                else
                {
                    dicBonusArea[id].Add(type, item);
                }
            }
            else
            {
                Dictionary<byte, BonusAreaData> dic = new Dictionary<byte, BonusAreaData>();
                dic.Add(type, item);
                dicBonusArea.Add(id, dic);
            }
        }
    }

    public List<BonusAreaData> GetAreaBonus(int AreaID)
    {
        // The ID is passed through FullToHalf before lookup, so callers may pass either form. With
        // no active bonus the method returns null, not an empty list.
        AreaID = ConstDataUtil.FullToHalf(AreaID);
        if ((dicBonusArea != null) && dicBonusArea.ContainsKey(AreaID))
        {
            // Builds a new list on each call, so changing the result does not change the index.
            List<BonusAreaData> data = new List<BonusAreaData>();
            foreach (KeyValuePair<byte, BonusAreaData> dataPair in dicBonusArea[AreaID])
            {
                data.Add(dataPair.Value);
            }
            return data;
        }
        return null;
    }

    #endregion

    public void BonusAreaListResponse(ServerServiceEvent evt)
    {
        // The is-check fails for null data, so an empty event is ignored.
        if (evt != null && evt.data is BonusAreaListRes)
        {
            BonusAreaListRes res = evt.data as BonusAreaListRes;
            UpdateBonusAreaList(res.listActiveBonusArea, res.listRecentBonusArea);
        }
    }
}
