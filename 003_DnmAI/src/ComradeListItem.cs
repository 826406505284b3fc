/*
 * Renders one adventurer entry in a comrade, friend or free-AP list: name, player level, two
 * leader-skill names, the leader card's icon, magic-field and class sprites, and a per-mode
 * extra-info line. Redraw copies the sort and list mode from the owning ComradeSelector and fills
 * every widget from the bound AdventurerInfo. When the list is sorted by attack, defence or health
 * points, a looping alpha tween makes the agent-info label alternate between the card level and
 * that stat. Clicks and long presses are sent up the hierarchy by message name, where the list's
 * controller handles them.
 */
using System;
using UnityEngine;
using DivinaMProtocol.Common;

public class ComradeListItem : AbstractSelectorItemRenderer
{
    /// <summary>
    /// Members are cast to and from the selector's integer sort type, so their order is the numeric
    /// contract shared with ComradeSelector.SortList.
    /// </summary>
    public enum ComradeSortType
    {
        LEVEL,
        DEFENCE,
        ATTACK,
        HEALTHPOINT,
        RANK
    };

    public enum ComradeListType : byte
    {
        FRIEND = 0,
        COMRADE = 1,
        RETRIEVEFREEAP = 2
    };
    private const string fpSpriteName = "U_FIGHT_FUN_014";
    private const string cpSpriteName = "U_MAIN_032_friendskill";
    private const string friendName = "U_MAIN_016_02_FRIEND";
    private const string adventurerName = "U_MAIN_016_02_QUEST";

    public DNMIcon iconAgent;
    public UILabel labelName;
    public UILabel labelLeaderSkill1;
    public UILabel labelLeaderSkill2;
    public UILabel labelExtraInfo;
    public UILabel labelLevel;
    public UISprite spriteMagicField;
    public UILabel labelAgentInfo;
    public UISprite roleSprite;
    public TweenAlpha agentInfoTweener;
    public UISprite spriteFriendPoint;
    public UISprite tagIcon;   // 图标1好友 2冒険传令
    public UISprite spriteRetrieveFreeAP;
    public UILabel labelRetrieveFreeAPCount;
    public ComradeSortType SortType;
    public ComradeListType ListType;

    public Color disableColor = new Color(0.25f, 0.25f, 0.25f, 0.5f);
    
    /// <summary>
    /// Set only through Data; while it is null, Redraw leaves the widgets untouched.
    /// </summary>
    private AdventurerInfo refComradeInfo;

    // agent info show temp info when change info label from level to sort type
    private bool bSwitchInfoLabel = false;
    private bool bShowAgentInfo = false;
    private string strTempAgentInfo1;
    private string strTempAgentInfo2;
    public NumberController selectionNumberController;
    public ColorController colorController;


    protected override void Initialize()
    {
        Invalidate(false);
    }

    public override System.Object Data
    {
        // A value that is not an AdventurerInfo becomes null here, and base.Data receives that
        // null as well.
        set
        {
            refComradeInfo = value as AdventurerInfo;
            base.Data = refComradeInfo;
        }
    }

    protected override void Redraw()
    {
        if (refComradeInfo == null)
        {
            return;
        }

        // Only a ComradeSelector parent supplies the modes. Under any other list the item keeps
        // the SortType and ListType values it already has.
        ComradeSelector parentList = listView as ComradeSelector;
        if (parentList != null)
        {
            SortType = (ComradeSortType)parentList.SortType;
            ListType = parentList.ListType;
        }
        // UI text 787 is the fallback for a leader-skill slot whose name lookup returns null or
        // empty.
        string strNone = ConstDataUtil.GetUIText(787);
        labelName.text = refComradeInfo.m_sPlayerName;
        if (labelLevel != null)
        {
            labelLevel.text = ConstDataUtil.GetUIText(179, refComradeInfo.m_nPlayerLevel);
        }



        string firstSkillName = ConstDataUtil.GetSkillName(refComradeInfo.m_leaderCardInfo.m_iLeaderAbility1);
        string secondSkillName = ConstDataUtil.GetSkillName(refComradeInfo.m_leaderCardInfo.m_iLeaderAbility2);

        if (string.IsNullOrEmpty(firstSkillName))
        {
            labelLeaderSkill1.text = strNone;
        }
        else
        {
            labelLeaderSkill1.text = firstSkillName;
        }

        if (string.IsNullOrEmpty(secondSkillName))
        {
            labelLeaderSkill2.text = strNone;
        }
        else
        {
            labelLeaderSkill2.text = secondSkillName;
        }

        // The three modes decide the extra-info line and the tag icon. COMRADE shows the
        // friend-point sprite and a tag. RETRIEVEFREEAP shows the AP sprite and count. FRIEND
        // shows the time since the player's last login.
        if (ListType == ComradeListType.COMRADE)
        {
            NGUITools.SetActive(spriteFriendPoint.gameObject, true);
            // A friend who is not yet used shows variable 16, a used friend shows nothing, and a
            // non-friend shows variable 17.
            if (refComradeInfo.m_bIsFriend)
            {
                if (!refComradeInfo.m_bIsUsed && labelExtraInfo != null)
                {
                    labelExtraInfo.text = ConstDataUtil.GetIVariable(16).ToString();
                }
                else if (labelExtraInfo != null)
                {
                    labelExtraInfo.text = string.Empty;
                }
            }
            else if (labelExtraInfo != null)
            {
                labelExtraInfo.text = ConstDataUtil.GetIVariable(17).ToString();
            }

            if (tagIcon != null)
            {
                tagIcon.enabled = true;
                tagIcon.spriteName = refComradeInfo.m_bIsFriend ? friendName : adventurerName;
                tagIcon.MakePixelPerfect();
            }
        }
        else if (ListType == ComradeListType.RETRIEVEFREEAP)
        {
            NGUITools.SetActive(spriteFriendPoint.gameObject, false);
            NGUITools.SetActive(spriteRetrieveFreeAP.gameObject, true);
            NGUITools.SetActive(labelRetrieveFreeAPCount.gameObject, true);

            labelRetrieveFreeAPCount.text = ConstDataUtil.GetIVariable("GET_GIFT_AP").ToString();


            if (labelExtraInfo != null)
            {
                labelExtraInfo.text = string.Empty;
            }

            if (tagIcon != null)
            {
                tagIcon.enabled = false;
            }
        }
        else
        {
            NGUITools.SetActive(spriteFriendPoint.gameObject, false);
            // This is the difference between the current server time and the player's stored
            // last-login time. Both are in the units of ServerTime.UnixTimeStamp.
            int nElapsedTimeInHour = ServerTime.UnixTimeStamp - refComradeInfo.m_nLastLoginTime;
            if (labelExtraInfo != null)
            {
                labelExtraInfo.text = DNMTimerManager.GetRemainTimeText(nElapsedTimeInHour, 132, 337);
            }

            if (tagIcon != null)
            {
                tagIcon.enabled = false;
            }
        }

        iconAgent.UpdateValue(refComradeInfo.m_leaderCardInfo.m_iCardID, ConstDataUtil.GetCardTextureID(refComradeInfo.m_leaderCardInfo.m_iCardID, refComradeInfo.m_leaderCardInfo.m_iRare));

        CardItem agentCard = CardItem.CreateCardItem(refComradeInfo.m_leaderCardInfo);
        // Only a MagicField equal to exactly one of the bits 1 to 32 selects a sprite. For
        // example, 8 is 1 << 3 and gives suffix 4. Any other value leaves spriteMagicField with
        // whatever sprite name it already had.
        for (int i = 0; i < 6; i++)
        {
            int nCurrentField = 1 << i;
            if (agentCard != null && agentCard.MagicField == nCurrentField)
            {
                string sFieldSpriteName = string.Format("U_MAIN_016_ICON_FRIEND_{0}", i + 1);
                spriteMagicField.spriteName = sFieldSpriteName;
                break;
            }
        }

        strTempAgentInfo1 = ConstDataUtil.GetUIText(95, new object[] 
        {
            agentCard.Level.ToString()
        });

        labelAgentInfo.text = strTempAgentInfo1;


        roleSprite.spriteName = ConstDataUtil.GetClassIconName(agentCard.Role, agentCard.MagicField);

        // The switch has no default, so a sort type outside the five members keeps the previous
        // stat text and switch flag.
        if (agentCard != null)
        {
            switch (SortType)
            {
                case ComradeSortType.ATTACK:
                    strTempAgentInfo2 = agentCard.Attack.ToString();
                    bSwitchInfoLabel = true;
                    break;
                case ComradeSortType.DEFENCE:
                    strTempAgentInfo2 = agentCard.Defence.ToString();
                    bSwitchInfoLabel = true;

                    break;
                case ComradeSortType.HEALTHPOINT:
                    strTempAgentInfo2 = agentCard.HealthPoint.ToString();
                    bSwitchInfoLabel = true;
                    break;
                case ComradeSortType.LEVEL:
                    strTempAgentInfo2 = string.Empty;
                    bSwitchInfoLabel = false;
                    break;
                case ComradeSortType.RANK:
                    strTempAgentInfo2 = string.Empty;
                    bSwitchInfoLabel = false;
                    break;
            }
        }

        // Resetting to false makes the first tween end show the stat, because the end handler
        // reads the flag before flipping it.
        bShowAgentInfo = false;

        SwitchInfoLabel(bSwitchInfoLabel);

       
    }

    protected override void Destroy()
    {
     
    }

    /// <summary>
    /// The shown controllers implement AgentDetailInfoClick, which opens the leader card's detail
    /// page. DontRequireReceiver means nothing happens if no ancestor implements it.
    /// </summary>
    public void OnLongPress()
    {
        base.SendMessageUpwards("AgentDetailInfoClick", refComradeInfo, UnityEngine.SendMessageOptions.DontRequireReceiver);
    }

    public void OnClick()
    {
        // The message goes up first so the controller reacts before the base selector click runs.
        base.SendMessageUpwards("ComradeListItemClickEvent", refComradeInfo, UnityEngine.SendMessageOptions.DontRequireReceiver);
        base.OnClick();
    }

    #region show agent main info or sort info tweener
    /// <summary>
    /// Starts or stops the level/stat alternation on labelAgentInfo. Without both the label and the
    /// tweener, nothing changes.
    /// </summary>
    private void SwitchInfoLabel(bool bShowSwitch)
    {
        if (labelAgentInfo == null)
        {
            return;
        }

        // tweener null return
        if (agentInfoTweener == null)
        {
            return;
        }
     
        // The tween is sampled at its start, disabled and cleared of finish handlers before any
        // new setup. Only then is AgentInfoTweenEndHandler registered again for this redraw.
        agentInfoTweener.Sample(0, false);
        agentInfoTweener.enabled = false;
        agentInfoTweener.RemoveOnFinished();

        if (bShowSwitch)
        {
            // Each cycle fades the label from 0 to 1 over 2 seconds, and then the end handler
            // swaps the text.
            agentInfoTweener.from = 0f;
            agentInfoTweener.to = 1f;
            agentInfoTweener.duration = 2f;
            EventDelegate.Add(agentInfoTweener.onFinished, AgentInfoTweenEndHandler);
            agentInfoTweener.ResetToBeginning();
            agentInfoTweener.PlayForward();
        }
        else
        {
            // Without switching, the alpha is forced to 1 because sampling the tween at 0 may have
            // left the label transparent.
            labelAgentInfo.alpha = 1f;
        }
    }

    /// <summary>
    /// Writes the level text when bShowAgentInfo is true and the stat text otherwise.
    /// </summary>
    private void ChangeAgentInfoLabel()
    {
        if (labelAgentInfo == null)
        {
            return;
        }

        if (bShowAgentInfo)
        {
            labelAgentInfo.text = strTempAgentInfo1;
        }
        else
        {
            labelAgentInfo.text = strTempAgentInfo2;
        }
    }

    /// <summary>
    /// Keeps the cycle going: swap the text, flip the flag, replay the fade. After Redraw, the
    /// label shows the level, then after 2 s the stat, after 4 s the level again, and so on until
    /// SwitchInfoLabel stops it.
    /// </summary>
    private void AgentInfoTweenEndHandler()
    {
        ChangeAgentInfoLabel();
      
        bShowAgentInfo = !bShowAgentInfo;
        agentInfoTweener.ResetToBeginning();
        agentInfoTweener.PlayForward();
    }

    #endregion
}
