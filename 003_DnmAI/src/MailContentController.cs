/*
 * Shows one mail's subject, body and attachment, with close, delete and receive buttons wired in
 * Awake. OnShow picks a layout: a mail whose attachment type or id is 0 shows delete and hides
 * every reward widget; any other mail shows receive and fills the reward through SetRewardItem.
 * Receiving checks space for attachment types 1 and 6, then asks MailModule, and its reply runs
 * OnShow again with the returned mail to refresh the view. Deleting tells MailModule and closes
 * the view.
 */
using DivinaMProtocol;
using DivinaMProtocol.Common;
using UnityEngine;

public class MailContentController : UIViewContainer
{

    public UIButton btnClose;
    public UIButton btnDelete;
    public UIButton btnReceive;
    public UILabel labelSubject;
    public UILabel labelContent;
    public UISprite spriteNormalReward;
    public DNMIcon itemReward;
    public UISprite spriteItemRewardBackGround;
    public UILabel labelReward;
    public UISprite spriteFragment;
    /// <summary>
    /// The reward sprite's width captured in Awake, so every ScaleWithWidth call scales against the
    /// same base and not against an earlier result.
    /// </summary>
    private int defaultRewardWidth;

    /// <summary>
    /// Set only when OnShow receives a MailInfo; other input leaves the previous mail in place.
    /// </summary>
    private MailInfo currentMail;

    public override string Title
    {
        get
        {
            return string.Empty;
        }
    }


    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(btnClose.gameObject).onClick += CloseHandler;
        UIEventListener.Get(btnDelete.gameObject).onClick += DeleteHandler;
        UIEventListener.Get(btnReceive.gameObject).onClick += OnReceiveHandler;
        defaultRewardWidth = spriteNormalReward.width;
    }

    protected override void OnShow(object info)
    {
        MailInfo mailInfo = info as MailInfo;
        if (mailInfo == null)
        {
            return;
        }
        currentMail = mailInfo;
        if (currentMail.m_AttachType == 0 || currentMail.m_AttachID == 0)
        {
            NGUITools.SetActive(btnDelete.gameObject, true);
            NGUITools.SetActive(btnReceive.gameObject, false);
            NGUITools.SetActive(itemReward.gameObject, false);
            NGUITools.SetActive(spriteItemRewardBackGround.gameObject, false);
            NGUITools.SetActive(spriteNormalReward.gameObject, false);
            NGUITools.SetActive(spriteFragment.gameObject, false);
            labelReward.text = string.Empty;
        }
        else
        {
            NGUITools.SetActive(btnDelete.gameObject, false);
            NGUITools.SetActive(btnReceive.gameObject, true);
            SetRewardItem((ExchangeType)currentMail.m_AttachType, currentMail.m_AttachID, currentMail.m_AttachNum);
        }
        labelSubject.text = currentMail.m_Subject;
        labelContent.text = currentMail.m_Content;
        if (labelContent != null)
        {
            labelContent.effectStyle = UILabel.Effect.None;
            labelContent.color = new Color(0,0,0);
        }
        if (labelReward != null)
        {
            labelReward.effectStyle = UILabel.Effect.None;
            labelReward.color = new Color(0, 0, 0);
        }
    }

    protected override void OnShowLater()
    {
    }

    protected override void OnHide()
    {
    }

    protected override void OnHideLater()
    {
    }

    protected override void OnReset()
    {
    }

    /// <summary>
    /// Attachment type 1 is refused when the item module is full, and type 6 when the card module
    /// is full. Other types go straight to the request. If ReceiveMail returns false, UI text 848
    /// is shown.
    /// </summary>
    private void OnReceiveHandler(GameObject go)
    {
        if (currentMail.m_AttachType == 1)
        {
            if (ModuleBase<ItemModule>.Instance.IsFull)
            {
                DNMTools.ShowItemFullMessage();
                return;
            }
        }
        else if (currentMail.m_AttachType == 6)
        {
            if (ModuleBase<CardModule>.Instance.IsFull)
            {
                DNMTools.ShowCardFullMessage();
                return;
            }
        }
        if (!ModuleBase<MailModule>.Instance.ReceiveMail(currentMail.m_mailID, OnRetrieveResponse))
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(848));
        }
    }

    /// <summary>
    /// A null reply leaves the view as it was.
    /// </summary>
    private void OnRetrieveResponse(MailInfo mail)
    {
        if (mail != null)
        {
            OnShow(mail);
        }
    }

    private void CloseHandler(GameObject go)
    {
        Singleton<UIManager>.Instance.Close(UIName.Mail_Content);
    }

    /// <summary>
    /// Deletes and closes at once, without waiting for any reply.
    /// </summary>
    private void DeleteHandler(GameObject go)
    {
        ModuleBase<MailModule>.Instance.DeleteMail(currentMail.m_mailID);
        Singleton<UIManager>.Instance.Close(UIName.Mail_Content);
    }

    /// <summary>
    /// Item rewards show the icon widget and hide the normal sprite; other rewards do the reverse.
    /// The fragment sprite follows IsFragment on its own. The icon widget's depth is set to 15 on
    /// every call.
    /// </summary>
    public void SetRewardItem(ExchangeType type, int param, int num)
    {
        DNMTools.RewardItemStruct reward = DNMTools.GetRewardItemStruct(type, param, num);
        NGUITools.SetActive(itemReward.gameObject, reward.IsItem);
        if (reward.IsItem)
        {
            itemReward.Type = reward.itemIconType;
            itemReward.UpdateValue(param);
        }
        NGUITools.SetActive(spriteNormalReward.gameObject, !reward.IsItem);
        NGUITools.SetActive(spriteFragment.gameObject, reward.IsFragment);
        spriteNormalReward.spriteName = reward.normalRewardIconName;
        labelReward.text = reward.rewardDescribe;
        DNMTools.ScaleWithWidth(spriteNormalReward, defaultRewardWidth);
        UIWidget widget = itemReward.GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.depth = 15;
        }
    }
}
