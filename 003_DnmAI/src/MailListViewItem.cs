/*
 * Fills one mail row. It keeps the mail as parentData, shows the attachment through the inherited
 * reward display and sets the new mark and mail sprite. It also sets the delivery date as
 * month/day, the time left until recycling, the subject and a shortened body. A click shows the
 * row as read and passes the mail up to MailController.OpenMailDetail.
 */
using System;
using DivinaMProtocol;
using DivinaMProtocol.Common;

public class MailListViewItem : RewardListItem
{
    public UILabel labelTitle;
    public UILabel labelContent;
    public UILabel labelDeliveryTime;
    public UILabel labelRemailTime;
    public UISprite spriteNewMark;
    public UISprite spriteMail;
    /// <summary>
    /// Content of 11 or more characters is cut to its first 11 and followed by "...". A
    /// 15-character body shows 11 characters plus the dots, and an exactly 11-character body gains
    /// the dots too.
    /// </summary>
    private const int MaxContentLength = 11;

    public void SetData(MailInfo mail, bool IsNew)
    {
        parentData = mail;
        SetRewardItem((ExchangeType)mail.m_AttachType, mail.m_AttachID, mail.m_AttachNum);
        SetRetrieveItem(AchievementUtility.AchievementStatus.Got);
        NGUITools.SetActive(spriteNewMark.gameObject, IsNew);
        ChangeMailState(IsNew);
        DateTime deliveryTime = ServerTime.UnixTimeStampToDateTime(mail.m_DeliveryTime);
        labelDeliveryTime.text = deliveryTime.ToString("MM/dd");
        // Time left is the recycle timestamp minus the current server timestamp, formatted with UI
        // text 431.
        labelRemailTime.text = DNMTimerManager.GetRemainTimeText(mail.m_RecycleTime - ServerTime.UnixTimeStamp, 431);
        labelTitle.text = mail.m_Subject;
        if (mail.m_Content.Length >= MaxContentLength)
        {
            labelContent.text = mail.m_Content.Substring(0, MaxContentLength) + "...";
        }
        else
        {
            labelContent.text = mail.m_Content;
        }
    }

    private void OnClick()
    {
        // Does nothing until SetData has supplied a mail.
        if (parentData == null)
        {
            return;
        }
        ChangeMailState(false);
        NGUITools.SetActive(spriteNewMark.gameObject, false);
        // DontRequireReceiver keeps the message from raising an error when no ancestor handles it.
        SendMessageUpwards("OpenMailDetail", parentData, UnityEngine.SendMessageOptions.DontRequireReceiver);
    }

    public void ChangeMailState(bool isNew)
    {
        if (isNew)
        {
            spriteMail.spriteName = "U_MAIN_017_01";
        }
        else
        {
            spriteMail.spriteName = "U_MAIN_017_02";
        }
    }

}
