/*
 * Shows one assist battle as a list row. SetData looks up the battle's activity, stage and boss in
 * shared modules and constant tables, fills the labels, and stores the expiry and total duration.
 * Update then uses those values to move the remaining-time bar each frame. A defeated battle shows
 * the retrieve button and the finish sprite.
 */
using UnityEngine;

public class AssistBattleListViewItem : UIListViewItem
{
    public UILabel labelName;
    public UILabel labelLevel;
    public UILabel labelRemainTime;
    public UILabel labelOwnerName;
    public UIButton btnRetrieveFinderPoint;
    public UISprite spriteFinish;
    public UIProgressBar remainTimeProgressBar;
    public DNMIcon mobIcon;

    /// <summary>
    /// Set only after the activity and stage lookups succeed, so a row whose SetData returned early
    /// keeps its previous battle or null.
    /// </summary>
    private DivinaMProtocol.Common.AssistBattle currentBattle;
    private int totalTime;
    /// <summary>
    /// Minutes left, as a float; Update compares its integer part to decide whether to redraw the
    /// bar.
    /// </summary>
    private float remainTime;
    private int expireTime;

    public void SetData(DivinaMProtocol.Common.AssistBattle Battle)
    {
        DivinaMProtocol.Common.AssistActivityData assistActivity = ModuleBase<AssistModule>.Instance.FindAssistActivity(Battle.m_ID);
        if (assistActivity == null)
            return;

        StageItem stage = ModuleBase<WorldModule>.Instance.FindStageByID(ConstDataUtil.FullToHalf(assistActivity.m_iStageID));
        if (stage == null)
            return;

        currentBattle = Battle;

        MOB_DATA mob = ConstDataUtil.GetRowData<MOB_DATA>(ConstDataTables.MOB_DATA, ConstDataUtil.FullToHalf(assistActivity.m_iBossID));
        if (mob == null)
            return;

        if (mobIcon != null)
        {
            mobIcon.UpdateValue(mob.n_ID, mob.n_TEXTURES);
        }

        labelName.text = ConstDataUtil.GetMobName(assistActivity.m_iBossID);
        labelLevel.text = ConstDataUtil.GetUIText(581, Battle.m_Level);
        labelRemainTime.text = DNMTimerManager.GetRemainTimeText(Battle.m_ExpireTime - ServerTime.UnixTimeStamp, 431, 0);
        if (Battle.m_IamOwner == true)
        {
            labelOwnerName.text = ConstDataUtil.GetUIText(938, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name);
        }
        else
        {
            labelOwnerName.text = ConstDataUtil.GetUIText(938, ModuleBase<SocialModule>.Instance.GetFriendName(Battle.m_Owner));
        }

        // Variable 166 is integer-divided by 60. For example, 3600 gives 60 minutes, and a battle
        // expiring in 1800 seconds then gives remainTime 30 and a bar value of 0.5.
        totalTime = ConstDataUtil.GetIVariable(166) / 60;
        expireTime = Battle.m_ExpireTime;
        int remainTimestamp = expireTime - ServerTime.UnixTimeStamp;
        if (remainTimestamp <= 0)
        {
            remainTime = 0;
            remainTimeProgressBar.value = 0;
        }
        else
        {
            remainTime = remainTimestamp / 60.0f;
            remainTimeProgressBar.value = remainTime / totalTime;
        }

        // Zero remaining HP marks the battle as defeated. For the owner, the timer label and bar
        // are hidden; for other players' battles their visibility is left as it was.
        if (Battle.m_RemainHP == 0)
        {
            NGUITools.SetActive(btnRetrieveFinderPoint.gameObject, true);
            if (Battle.m_IamOwner == true)
            {
                NGUITools.SetActive(labelRemainTime.gameObject, false);
                NGUITools.SetActive(remainTimeProgressBar.gameObject, false);
            }
        }
        else
        {
            NGUITools.SetActive(btnRetrieveFinderPoint.gameObject, false);
            if (Battle.m_IamOwner == true)
            {
                NGUITools.SetActive(labelRemainTime.gameObject, true);
                NGUITools.SetActive(remainTimeProgressBar.gameObject, true);
            }
        }
        // The handler is removed before it is added on every SetData call, so a reused row keeps
        // a single subscription.
        UIEventListener.Get(btnRetrieveFinderPoint.gameObject).onClick -= this.OnRetrieveFinderPoint;
        UIEventListener.Get(btnRetrieveFinderPoint.gameObject).onClick += this.OnRetrieveFinderPoint;
        NGUITools.SetActive(spriteFinish.gameObject, Battle.m_RemainHP == 0 ? true : false);
    }

    public void OnRetrieveFinderPoint(GameObject go)
    {
        if (currentBattle == null)
            return;

        // The module call runs only for a defeated battle, and it carries no battle argument.
        if (currentBattle.m_RemainHP == 0)
        {
            ModuleBase<AssistModule>.Instance.RetrieveFinderPoint();
        }
    }

    public void OnClick()
    {
        // DontRequireReceiver avoids an error when no parent handles the message; the payload is
        // null if SetData never got past its first two lookups.
        SendMessageUpwards("AssistBattleListItemClickEvent", currentBattle, SendMessageOptions.DontRequireReceiver);
    }

    void Update()
    {
        // The bar is rewritten only when the whole-minute part changes: going from 30.9 to 30.2
        // minutes returns early, while 29.98 updates it. The label text is not refreshed here.
        int remainTimestamp = expireTime - ServerTime.UnixTimeStamp;
        if (remainTimestamp <= 0)
        {
            remainTimeProgressBar.value = 0;
        }
        else
        {
            float tempRemainTime = remainTimestamp / 60.0f;
            if ((int)tempRemainTime == (int)remainTime)
                return;

            remainTime = tempRemainTime;
            remainTimeProgressBar.value = remainTime / totalTime;
        }
    }
}
