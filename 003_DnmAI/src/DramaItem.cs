/*
 * Groups the DRAMA rows that share one n_GROUP into an ordered list of DramaMessage objects, kept
 * in the order they are added. Whether the group was played is read from DramaModule's shared
 * DramaStatus dictionary, not stored here. Create builds a group by querying the table for rows
 * whose n_GROUP matches the given ID.
 */
using System.Collections.Generic;
using Galnevia.Common;

/// <summary>
/// 劇情集合
/// </summary>
public class DramaItem {
    /// <summary>
    /// 劇情大編號
    /// </summary>
    private int groupID;

	/// <summary>
	/// 訊息集合
	/// </summary>
	private List<DramaMessage> messages;

    /// <summary>
    /// 建構子
    /// </summary>
	public DramaItem(int groupID) {
        this.groupID = groupID;
		messages = new List<DramaMessage>();
	}

    #region Property
    /// <summary>
    /// 劇情大編號
    /// </summary>
    public int GroupID
    {
        get
        {
            return groupID;
        }
    }

    /// <summary>
    /// 是否已經看過
    /// </summary>
    public bool IsPlayed {
        get
        {
            bool isPlayed = false;

            // The raw group ID's string form is the key, with no FullToHalf step; a missing key
            // leaves isPlayed false.
            ModuleBase<DramaModule>.Instance.DramaStatus.TryGetValue(groupID.ToString(), out isPlayed);

            return isPlayed;
        }
    }
	
	/// <summary>
	/// 訊息集合
	/// </summary>
    public List<DramaMessage> Messages {
        get {
            return messages;
        }
	}
    #endregion

	/// <summary>
	/// 加入訊息
	/// </summary>
	public void AddMessage(DramaMessage dramaMessage)
	{
		messages.Add(dramaMessage);
	}

	/// <summary>
	/// 用索引取得訊息
	/// </summary>
	public DramaMessage GetMessageByIndex(int index)
	{
		// Stepping past either end yields null rather than an exception.
		if (index < 0 || index >= messages.Count)
		{
			return null;
		}

		return messages[index];
	}

    /// <summary>
    /// 建立劇情集合
    /// </summary>
    /// <param name="groupID">劇情大編號</param>
    /// <returns>劇情集合</returns>
    public static DramaItem Create(int groupID)
    {
        DramaItem item = new DramaItem(groupID);
        DRAMA[] dramas = ConstDataUtil.DataReader.GetRows<DRAMA>(
            18,
            new string[] {
                "n_GROUP",
            },
            new object[] {
                groupID,
            });
        // No matching rows gives an empty group, never null.
        if (dramas != null && dramas.Length > 0)
        {
            foreach(DRAMA data in dramas)
            {
                item.AddMessage(new DramaMessage(data));
            }
        }
        return item;
    }
}
