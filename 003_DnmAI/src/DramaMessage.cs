/*
 * Wraps one DRAMA row and derives the speaker, animation, text and music a drama message needs.
 * The row's n_MOBID, after FullToHalf, is either a monster table ID or LEADER_MOB_ID. For the
 * leader, model, data and name are read from the selected party's leader on every access, so they
 * follow party changes. Text is looked up in the DRAMA_TIP table by the row's n_ID, and
 * FormatedText passes it through DramaModule's placeholder formatting.
 */
using DivinaMProtocol;
using Galnevia.Common;

/// <summary>
/// 劇情訊息
/// </summary>
public class DramaMessage
{ 
    /// <summary>
    /// 我方隊長怪獸ID
    /// </summary>
    public const int LEADER_MOB_ID = 99996;

    /// <summary>
    /// 資料參考
    /// </summary>
    private DRAMA dataRef;

	/// <summary>
	/// 怪獸資料參考
	/// </summary>
	private MOB_DATA mobDataRef;

    /// <summary>
    /// 建構子
    /// </summary>
    public DramaMessage(DRAMA data)
    {
        dataRef = data;

		// 半全型轉換
        int fullMobID = ConstDataUtil.FullToHalf(this.dataRef.n_MOBID);
        // The leader ID has no monster row, so mobDataRef stays null and the speaker getters fall
        // back to the party leader.
        if (LEADER_MOB_ID == fullMobID)
		{
			return;
		}

		// 找出對應的怪獸資料
		mobDataRef = ConstDataUtil.GetRowData<MOB_DATA>(
            ConstDataTables.MOB_DATA, fullMobID);
    }

    /// <summary>
    /// 說話時的動作
    /// </summary>
    public ActorAnimation SpeakerAnimate
    {
        get
        {
            // An empty s_SHOW means the ready pose; any other value must name an ActorAnimation
            // member, or Enum.Parse throws.
            if (string.IsNullOrEmpty(dataRef.s_SHOW))
            {
                return ActorAnimation.RDY;
            }
            return (ActorAnimation)System.Enum.Parse(
                typeof(ActorAnimation), dataRef.s_SHOW);
        }
    }

    /// <summary>
    /// 訊息流水號
    /// </summary>
    public int DramaID
    {
        get
        {
            return this.dataRef.n_ID;
        }
    }

    /// <summary>
    /// 訊息資料
    /// </summary>
    public DRAMA DataRef
    {
        get
        {
            return dataRef;
        }
    }

    /// <summary>
    /// 扮演類型
    /// </summary>
    public DramaShowType ShowType
    {
        get
        {
            return (DramaShowType)dataRef.n_SEAT;
        }
    }

    /// <summary>
    /// 對話內容
    /// </summary>
    public string Text
    {
        get
        {
            DRAMA_TIP data = ConstDataUtil.GetRowData<DRAMA_TIP>(ConstDataTables.DRAMA_TIP, this.DramaID);

            // A message without a tip row shows empty text rather than null.
            if (data == null)
            {
                return string.Empty;
            }
            return data.s_DRAMA_WORD;
        }
    }

    /// <summary>
    /// 說話者怪獸模型
    /// </summary>
    public string SpeakerModel
    {
        get
        {
            // A found monster row wins; otherwise only the leader ID has a model, and any other
            // unmatched ID returns null.
            if (mobDataRef != null)
            {
                return mobDataRef.s_MODEL;
            }

            int mobID = dataRef.n_MOBID;
            // 半全型轉換
            mobID = ConstDataUtil.FullToHalf(mobID);

            if (LEADER_MOB_ID == mobID)
            {
                return ModuleBase<PartyModule>.Instance.SelectedParty.Leader.Data.s_MODEL;
            }

            return null;
        }
    }

    /// <summary>
    /// 說話者怪獸的資料
    /// </summary>
    public MOB_DATA SpeakerMobData
    {
        get
        {
            if (mobDataRef != null)
            {
                return mobDataRef;
            }

            int mobID = dataRef.n_MOBID;
            // 半全型轉換
            mobID = ConstDataUtil.FullToHalf(mobID);

            if (LEADER_MOB_ID == mobID)
            {
                return DNMTools.CreateMobDataFromCard(
                    ModuleBase<PartyModule>.Instance.SelectedParty.Leader);
            }

            return null;
        }
    }

    /// <summary>
    /// 說話者怪獸名稱
    /// </summary>
    public string SpeakerName
    {
        get
        {
            int mobID = dataRef.n_MOBID;
            // 半全型轉換
            mobID = ConstDataUtil.FullToHalf(mobID);
			
            if (LEADER_MOB_ID == mobID)
            {
                return ModuleBase<PartyModule>.Instance
                    .SelectedParty.Leader.GetCardName();
            }

            // Unlike the model and data getters, the name comes from a separate name table keyed
            // by the converted ID, and is empty rather than null when missing.
            var mobNameData = ConstDataUtil.DataReader
                .GetRow<MOB_NAME>(502,
                ConstDataUtil.FullToHalf(dataRef.n_MOBID));

            return mobNameData != null ? mobNameData.s_NAME : string.Empty;
        }
    }

    /// <summary>
    /// 格式化過後的對話內容
    /// </summary>
    public string FormatedText
    {
        get
        {
            return DramaModule.FormatDramaText(Text);
        }
    }

    /// <summary>
    /// 背景音樂路徑
    /// </summary>
    public string BGMPath
    {
        get
        {
            return dataRef.s_MEDIA;
        }
    }
}
