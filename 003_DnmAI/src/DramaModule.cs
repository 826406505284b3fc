/*
 * Tracks which drama groups have been played and indexes every DRAMA row by group for lookup.
 * FindDrama relies on dramaMap, which only Startup builds; Startup also adopts the player's local
 * DramaPlayedStatus and marks as played the stories of available worlds and of cleared areas and
 * stages. Played state is kept under string keys of FullToHalf-converted IDs, used by both
 * ChangeDramaStatus and CheckDramaIsPlayed. FormatDramaText expands '$' commands in message text
 * into area names, monster names or the player name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Galnevia.Common;

/// <summary>
/// 劇情系統
/// </summary>
public class DramaModule : ModuleBase<DramaModule>
{
    /// <summary>
    /// 命令標記
    /// </summary>
    private const char COMMAND_MARK = '$';

    /// <summary>
    /// 地區意義標記
    /// </summary>
    private const char AREA_MARK = 'a';

    /// <summary>
    /// 怪獸意義標記
    /// </summary>
    private const char MOB_MARK = 'm';

    /// <summary>
    /// 玩家名稱標記
    /// </summary>
    private const char NAME_MARK = 'n';

    /// <summary>
    /// 劇本對應
    /// </summary>
    private Dictionary<int, DramaItem> dramaMap;

    /// <summary>
    /// 劇情狀態
    /// </summary>
    private Dictionary<string, bool> dramaStatus = new Dictionary<string, bool>();

    #region Property
    /// <summary>
    /// 劇情狀態
    /// </summary>
    public Dictionary<string, bool> DramaStatus
    {
        get
        {
            return dramaStatus;
        }
    }
    #endregion

    /// <summary>
    /// 初始化
    /// </summary>
    public override void Initialize()
    {
    }

    /// <summary>
    /// 啟動
    /// </summary>
    public override void Startup()
    {
        // When the local data has no status, one new ordinal-keyed dictionary is stored both there
        // and here, so later changes land in the local data.
        dramaStatus = PlayerDataModule.Instance.LocalData.DramaPlayedStatus;

        if (dramaStatus == null)
        {
            PlayerDataModule.Instance.LocalData.DramaPlayedStatus =
            dramaStatus = new Dictionary<string, bool>(StringComparer.Ordinal);
        }

        List<WorldItem> worldList = WorldModule.Instance.ListAvaiableWorlds();

        if (worldList != null)
        {
            foreach (var world in worldList)
            {
                // Every available world counts as seen for its story; areas need IsClear, and
                // scenes are only walked through to reach their stages.
                ChangeDramaStatus(world.DataRef.n_STORY_ID, true);

                foreach (var area in world.LocationList)
                {
                    if (area.IsClear)
                    {
                        ChangeDramaStatus(area.DataRef.n_STORY_ID, true);
                    }

                    if (area.LocationList == null)
                    {
                        continue;
                    }

                    foreach (var scene in area.LocationList)
                    {
                        if (scene.LocationList == null)
                        {
                            continue;
                        }

                        foreach (var stage in scene.LocationList)
                        {
                            if (stage.IsClear)
                            {
                                // A cleared stage marks its start, end and unlock stories; zero
                                // IDs among them are dropped by ChangeDramaStatus.
                                ChangeDramaStatus(stage.Data.n_STORY_ID, true);
                                ChangeDramaStatus(stage.Data.n_STORY_END_ID, true);
                                ChangeDramaStatus(stage.Data.n_STORY_UNLOCK_ID, true);
                            }
                        }
                    }
                }
            }
        }

        dramaMap = new Dictionary<int, DramaItem>();
        DataTable messages = ConstDataUtil.DataReader.GetTable(18);

        foreach (DRAMA message in messages)
        {
            // Rows are grouped by raw n_GROUP in table order, one DramaItem per group, so each
            // item's message order follows the table.
            if (!dramaMap.ContainsKey(message.n_GROUP))
            {
                dramaMap.Add(message.n_GROUP, new DramaItem(message.n_GROUP));
            }

            DramaItem item = dramaMap[message.n_GROUP];

            item.AddMessage(new DramaMessage(message));
        }
    }

    /// <summary>
    /// 檢查劇情是否已播放
    /// </summary>
    public bool CheckDramaIsPlayed(int id)
    {
        // 半全型轉換
        id = ConstDataUtil.FullToHalf(id);

        bool isPlayed = false;

        dramaStatus.TryGetValue(id.ToString(), out isPlayed);

        return isPlayed;
    }

    /// <summary>
    /// 找劇本
    /// </summary>
    /// <param name="id">劇本大ID</param>
    /// <returns>劇本</returns>
    public DramaItem FindDrama(int id)
    {
        // 半全型轉換
        id = ConstDataUtil.FullToHalf(id);

        // A missing group returns null rather than throwing.
        if (!dramaMap.ContainsKey(id))
        {
            return null;
        }

        return dramaMap[id];
    }

    /// <summary>
    /// 變更劇情狀態
    /// </summary>
    public void ChangeDramaStatus(int dramaGroupID, bool isPlayed)
    {
        if (dramaGroupID <= 0)
        {
            return;
        }
        
        // The zero check runs before conversion; the converted ID's string form is the key,
        // matching CheckDramaIsPlayed, and a repeat call overwrites the stored flag.
        dramaGroupID = ConstDataUtil.FullToHalf(dramaGroupID);

        if (!dramaStatus.ContainsKey(dramaGroupID.ToString()))
        {
            dramaStatus.Add(dramaGroupID.ToString(), isPlayed);
        }
        else
        {
            dramaStatus[dramaGroupID.ToString()] = isPlayed;
        }
    }

    /// <summary>
    /// 格式化劇情文字
    /// </summary>
    /// <param name="source">原文</param>
    /// <returns>格式化過的文字</returns>
    public static string FormatDramaText(string source)
    {
        // 特定物件索引長度
        int areaLen  = ConstDataUtil.HalfToFull(0, 10).ToString().Length;
        // Each index length is the digit count of a full ID built by HalfToFull, so that many
        // characters after the marker letter are parsed as the area or monster index.
        int mobLen   = ConstDataUtil.HalfToFull(0, 1).ToString().Length;
        StringBuilder textBuilder = new StringBuilder(source);

        try
        {
            for (int i = 0; i < textBuilder.Length; i++)
            {
                // 忽略不是命令的符號
                if (textBuilder[i] != COMMAND_MARK)
                {
                    continue;
                }

                int next = i + 1;
                // The marker letter is matched case-insensitively, but the original letter is kept
                // to rebuild the matched text; a '$' as the last character reads past the end,
                // throws, and the catch returns the source unchanged.
                char cmd = textBuilder[next++];

                switch (char.ToLower(cmd))
                {
                    case AREA_MARK:
                        {
                            // 取地區的部分指令
                            int index = Convert.ToInt32(
                                textBuilder.ToString(next, areaLen));
                            string name = ConstDataUtil.GetAreaName(index);

                            // 替換
                            string subject = COMMAND_MARK.ToString() + cmd + index;
                            // Replace is limited to this command's span starting at i, so only
                            // this occurrence changes; next then points just past the inserted
                            // name, so a name containing '$' is not parsed again.
                            textBuilder.Replace(subject, name, i, subject.Length);

                            next = i + name.Length;
                        }
                        break;

                    case MOB_MARK:
                        {
                            // 取怪的部分指令
                            int index = Convert.ToInt32(
                                textBuilder.ToString(next, mobLen));
                            string name = ConstDataUtil.GetMobName(index);

                            // 替換
                            string subject = COMMAND_MARK.ToString() + cmd + index;
                            textBuilder.Replace(subject, name, i, subject.Length);

                            next = i + name.Length;
                        }
                        break;

                    case NAME_MARK:
                        {
                            // 替換
                            string subject = COMMAND_MARK.ToString() + cmd;
                            textBuilder.Replace(
                                subject,
                                ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name,
                                i,
                                subject.Length);

                            // For a name "Ann" replacing "$n" at i = 3, next becomes 6; i is set
                            // to 5 and the loop's increment resumes at 6, the first character
                            // after the name.
                            next = i + ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name.Length;
                        }
                        break;

                    default:
                        // Unknown letters are only logged; next stays one past the letter, so the
                        // '$' and the letter remain in the text and scanning continues after them.
                        UnityEngine.Debug.LogWarning(
                            "無法解析的命令, cmd=" + COMMAND_MARK + cmd);
                        break;
                }

                // The loop's own increment then moves on to next.
                i = next - 1;
            }
        }
        catch (Exception ex)
        {
            // Any parse or lookup failure, such as non-digit index characters, discards every
            // replacement made so far.
            UnityEngine.Debug.LogException(ex);

            // 發生例外，就回傳原始字串
            return source;
        }

        return textBuilder.ToString();
    }

    public int GetWorldDramaIDByWorldID(int nWorldID)
    {
        // Returns 0 for non-positive IDs, unknown worlds or worlds without data, the same value
        // ChangeDramaStatus ignores.
        if (nWorldID <= 0)
        {
            return 0;
        }

        WorldItem item = WorldModule.Instance.FindWorldByID(nWorldID);
        if (null == item)
        {
            return 0;
        }

        if (null == item.DataRef)
        {
            return 0;
        }

        return item.DataRef.n_STORY_ID;
    }
}
