/*
 * Shows the monthly service diamond reward row: title, a diamond reward icon with a count, and a
 * receive button whose look depends on whether the reward was already retrieved.
 * SetMonthlyServiceData stores the retrieved flag and diamond amount, then redraws. The reward
 * icon shows a tooltip on press. UpdateAddedServicesRespond, given an UpdateAddedServiceRes, marks
 * the reward retrieved, queues a diamond entry in GetItemModule and redraws.
 */
using System.Collections.Generic;
using UnityEngine;
using DivinaMProtocol;
using DivinaMProtocol.Consume;


public class MonthServiceRewardItemRenderer : MonoBehaviour
{
    public UILabel LabelTitle;

    public BoxCollider Button;
    public UISprite SpriteButton;
    public UISprite SpriteFinish;
    public UILabel LabelButton;

    public BoxCollider ButtonReward;
    public UISprite spriteNormalReward;
    public DNMIcon itemReward;
    public UISprite spriteFragment;
    public UILabel LabelCount;

    /// <summary>
    /// 1 means already retrieved; any other value is treated as not retrieved.
    /// </summary>
    int Retrieved = 0;
    int diamondNum = 0;
    /// <summary>
    /// Description from GetRewardItemStruct, shown by the press tooltip.
    /// </summary>
    string _rewardTip;

    protected void Awake()
    {
        // Plain assignment here, so this replaces any press handler already set on that listener.
        UIEventListener.Get(ButtonReward.gameObject).onPress = OnRewardIconPress;
        UIEventListener.Get(Button.gameObject).onClick += OnReceiveRewardClick;
    }

    public void SetMonthlyServiceData(int iRetrieve, int iDiamonNum)
    {
        Retrieved = iRetrieve;
        diamondNum = iDiamonNum;
        
        Redraw();
    }

    protected void Redraw()
    {
        LabelTitle.text = ConstDataUtil.GetUIText(1217);
        LabelButton.text = ConstDataUtil.GetUIText(1181);

        // The count argument is 0; the label count comes from diamondNum inside SetRewardItem.
        SetRewardItem(ExchangeType.Diamond, diamondNum, 0);

        // When retrieved, the button collider is off, its label is hidden and the finish sprite is
        // shown. Otherwise the button takes clicks and shows a white label.
        if (Retrieved == 1)
        {
            Button.GetComponent<BoxCollider>().enabled = false;
            SpriteButton.color = new Color(0.5f,0.5f,0.5f,0.5f);
            NGUITools.SetActive(LabelButton.gameObject, false);
            NGUITools.SetActive(SpriteFinish.gameObject, true);
        }
        else
        {
            Button.GetComponent<BoxCollider>().enabled = true;
            SpriteButton.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            NGUITools.SetActive(LabelButton.gameObject, true);
            LabelButton.color = new Color(1f,1f,1f,1f);
            NGUITools.SetActive(SpriteFinish.gameObject, false);
        }
          
    }

    public void SetRewardItem(ExchangeType type, int param, int num)
    {
        DNMTools.RewardItemStruct rstruct = DNMTools.GetRewardItemStruct(type, param, num);

        NGUITools.SetActive(this.ButtonReward.gameObject, true);

        // Only one of the item icon and the normal sprite is active, chosen by rstruct.IsItem. The
        // fragment overlay is added only for fragments.
        NGUITools.SetActive(this.itemReward.gameObject, rstruct.IsItem, false);
        if (rstruct.IsItem)
        {
            this.itemReward.Type = rstruct.itemIconType;
            this.itemReward.UpdateValue(param);
        }

        NGUITools.SetActive(this.spriteNormalReward.gameObject, !rstruct.IsItem, false);
        NGUITools.SetActive(this.spriteFragment.gameObject, rstruct.IsFragment, false);
        this.spriteNormalReward.spriteName = rstruct.normalRewardIconName;
        this.spriteNormalReward.MakePixelPerfect();

        NGUITools.SetActive(this.LabelCount.gameObject, true);
        this.LabelCount.text = diamondNum.ToString();

        this._rewardTip = rstruct.rewardDescribe;
    }

    private void OnReceiveRewardClick(GameObject gameObject)
    {
    }

    private void UpdateAddedServicesRespond(ServerServiceEvent evt)
    {
        UpdateAddedServiceRes res = evt.data as UpdateAddedServiceRes;
        // Responses of any other type are ignored and leave the row unchanged.
        if (res == null)
        {
            return;
        }
        
        Retrieved = 1;
        
        // Queues one diamond entry of diamondNum for the item-received display before redrawing
        // the row as retrieved.
        GetItemTipData data = new GetItemTipData();
        data.iconType = REWARD_ICON_TYPE.Diamond;
        data.itemNumber = diamondNum;
        
        List<GetItemTipData> list = new List<GetItemTipData>();
        list.Add(data);
        ModuleBase<GetItemModule>.Instance.AddData(list);
        
        Redraw();
    }

    private void OnPayStoreClick(GameObject gameObject)
    {
        Singleton<UIManager>.Instance.OpenNextPage(UIName.PayStore);
    }

    private void OnRewardIconPress(GameObject go, bool isPressed)
    {           
        // The tooltip is shown on the press only; TooltipBase hides it on release.
        if (!isPressed) return;
        ShowRewardInfo();
    }

    private void ShowRewardInfo()
    {
        TooltipBase<string>.Show(this.gameObject, _rewardTip);    
    }
}
