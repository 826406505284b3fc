/*
 * Shows the detail popup for one achievement reward: OnShow reads the ACHIEVEMENT passed as info,
 * builds a one-line description and loads a reward icon. The icon object is created on the first
 * show, kept in rewardIconObject, and reused on later shows. The close button asks UIManager to
 * close the view, and OnHideLater deactivates the icon until the next show turns it back on.
 */
using DivinaMProtocol;
using DivinaMProtocol.Common;
using UnityEngine;

public class AchievementRewardDetail : UIView
{
    public GameObject rewardIconPrefab;

    public UILabel descriptionField;

    public UIButton closeBtn;

    private GameObject rewardIconObject;
    private REWARD_ICON_TYPE rewardIconType;
    private int quantity;

	protected override void Awake()
    {
        // Registered before base.Awake so the close handler is in place whatever the base class
        // does during its own Awake.
        EventDelegate.Add(this.closeBtn.onClick, CloseBtnClickHandler);
		
		base.Awake();
    }

    protected override void OnShow(object info)
    {
        // The direct cast throws if info is anything other than an ACHIEVEMENT.
        ACHIEVEMENT achievement = (ACHIEVEMENT)info;
        ExchangeType exType = (ExchangeType)achievement.n_ITEMTYPE;
        this.rewardIconType = DNMTools.ConvertExchangeTypeToRewardIconType(exType);
        this.quantity = achievement.n_QUANTITY;

        // Every branch fills the same text template 700 with a name and an amount. For Item, Card
        // and Fragment, n_QUANTITY is looked up as an ID and n_QUANTITY2 is the amount. Other
        // types take their name from variable text 7 by item type and use n_QUANTITY as the
        // amount.
        string desc = string.Empty;
        switch (exType)
        {
            case ExchangeType.Item:
                desc = ConstDataUtil.GetUIText(700, new object[] { ConstDataUtil.GetItemName(achievement.n_QUANTITY), achievement.n_QUANTITY2 });
                break;
            case ExchangeType.Card:
                desc = ConstDataUtil.GetUIText(700, new object[] { ConstDataUtil.GetCardName(achievement.n_QUANTITY), achievement.n_QUANTITY2 });
                break;
            case ExchangeType.Fragment:
                desc = ConstDataUtil.GetUIText(700, new object[] { ConstDataUtil.GetIIIustrationsName(achievement.n_QUANTITY), achievement.n_QUANTITY2 });
                break;
            default:
                desc = ConstDataUtil.GetUIText(700, new object[] { ConstDataUtil.GetVariableText(7, achievement.n_ITEMTYPE), achievement.n_QUANTITY });
                break;
        }

        this.descriptionField.text = desc;

        // The icon is parented under ShowEffect only once; later shows reuse the same object.
        if (this.rewardIconObject == null)
        {
            this.rewardIconObject = NGUITools.AddChild(this.ShowEffect.gameObject, rewardIconPrefab);
        }

        RewardIcon icon = this.rewardIconObject.GetComponent<RewardIcon>();
        // If the prefab has no RewardIcon, the description is still shown but the icon is not
        // loaded or activated.
        if (icon == null)
        {
            return;
        }

        Vector3 desition = icon.gameObject.transform.localPosition;
        // Only x is forced. The icon keeps its y and z from the prefab.
        desition.x = -110f;
        icon.gameObject.transform.localPosition = desition;

        icon.Load(this.rewardIconType, this.quantity);

        rewardIconObject.SetActive(true);
    }

    private void CloseBtnClickHandler()
    {
        Singleton<UIManager>.Instance.Close(this);
    }

    protected override void OnHideLater()
    {
        // Hides the reused icon; OnShow turns it back on after loading the next reward.
        this.rewardIconObject.SetActive(false);
    }
}
