/*
 * Renders one row of the activity quest list: a title and receive-button caption chosen by the
 * activity's type, up to three reward slots, and a receive button whose state follows achievement
 * progress. Redraw reads the UIData held in data, fills the slots through SetRewardItem, then
 * calls UpdateReceiveButton. For DAILY activities, Update repeats that button refresh every frame
 * because whether the reward can be claimed depends on the server hour. Pressing a reward slot
 * opens a detail page or a tooltip whose text SetRewardItem cached for that slot. Clicking the
 * button checks capacity and affordability for every achievement before sending one reward
 * request, and the reply triggers a redraw.
 */
using UnityEngine;
using System.Collections.Generic;
using DivinaMProtocol.Common;

using DivinaMProtocol;
using DivinaMProtocol.ActivityQuest;


public class ActivityQuestQuestContentItem : AbstractItemRenderer
{
    /// <summary>
    /// Row payload: the activity whose type drives every branch here, and its achievements. Entries
    /// 0 to 2 feed the three reward slots, and entry 0 also supplies the title's count or value and
    /// the status used for the button.
    /// </summary>
    public class UIData
    {
        public ActivityQuestData Activity;

        public List<ACHIEVEMENT> AchievementList;
    }

    /// <summary>
    /// 任务标题
    /// </summary>
    public UILabel LabelTitle;

    /// <summary>
    /// Collider of the receive button. UpdateReceiveButton enables it only when the reward can be
    /// claimed, and Initialize hooks its click to OnReceiveRewardClick.
    /// </summary>
    public BoxCollider Button;
    //领取奖励按鈕底图
    public UISprite SpriteButton;
    /// <summary>
    /// Shown in place of the button caption once the reward has been received.
    /// </summary>
    public UISprite SpriteFinish;
    public UILabel LabelButton;

    /// <summary>
    /// Slot 1 parts: the collider takes presses, the DNMIcon shows item rewards, the normal sprite
    /// shows other rewards, and the fragment sprite overlays fragment rewards. Slots 2 and 3 below
    /// mirror these fields one for one.
    /// </summary>
    public BoxCollider ButtonReward_1;

    public UISprite spriteNormalReward_1;

    public DNMIcon itemReward_1;

    public UISprite spriteFragment_1;

    public UILabel LabelCount_1;

    /// <summary>
    /// Tooltip text for slot 1. SetRewardItem writes it, and ShowRewardInfo shows it for reward
    /// types that have no detail page. It stays null until SetRewardItem has filled this slot.
    /// </summary>
    private string _rewardTip_1;

    public BoxCollider ButtonReward_2;

    public UISprite spriteNormalReward_2;

    public DNMIcon itemReward_2;

    public UISprite spriteFragment_2;

    public UILabel LabelCount_2;

    private string _rewardTip_2;

    public BoxCollider ButtonReward_3;

    public UISprite spriteNormalReward_3;

    public DNMIcon itemReward_3;

    public UISprite spriteFragment_3;

    public UILabel LabelCount_3;

    private string _rewardTip_3;

    /// <summary>
    /// Per-frame refresh for DAILY rows only, since their claimable state changes as the server
    /// hour crosses DailyStartTime or DailyEndTime without any new data arriving.
    /// </summary>
    private void Update()
    {
        if (data == null || !(data is UIData))
        {
            return;
        }
        UIData uiData = data as UIData;
        if (uiData.Activity.ActivityType == ActivityQuestData.ActivityQuestType.DAILY)
        {
            UpdateReceiveButton();
        }
    }

    /// <summary>
    /// Slot presses replace any earlier onPress handler with the per-slot handlers, while the
    /// receive click is added with +=.
    /// </summary>
    protected override void Initialize()
    {
        UIEventListener.Get(ButtonReward_1.gameObject).onPress = OnRewardIconPress_1;
        UIEventListener.Get(ButtonReward_2.gameObject).onPress = OnRewardIconPress_2;
        UIEventListener.Get(ButtonReward_3.gameObject).onPress = OnRewardIconPress_3;
        UIEventListener.Get(Button.gameObject).onClick +=OnReceiveRewardClick;
    }

    protected override void Redraw()
    {
        if(data == null || !(data is UIData))
        {
            Debug.Log("data in ActivityQuestQuestContentItem is null");
            return;
        }
        UIData uiData = data as UIData;
        // Nothing is drawn when there are no achievements or the first is null, because the title
        // and button text read entry 0.
        if(uiData.AchievementList == null || uiData.AchievementList.Count <= 0)
        {
            return;
        }
        if(uiData.AchievementList[0] == null)
        {
            return;
        }
        if(uiData.Activity == null)
        {
            return;
        }

        // The type picks the title and caption text IDs. ACHIEVEMENT and SALE_ACHIEVEMENT put
        // entry 0's n_COUNT in the title, PURCHASE puts its n_VALUE_1, and DAILY puts the start
        // and end hours. A type matching none of these branches, such as PROCESS, leaves both
        // labels as they were.
        if(uiData.Activity.ActivityType == ActivityQuestData.ActivityQuestType.ACHIEVEMENT)
        {
            LabelTitle.text = ConstDataUtil.GetUIText(1100, uiData.AchievementList[0].n_COUNT);
            LabelButton.text = ConstDataUtil.GetUIText(1101);
        }
        else if(uiData.Activity.ActivityType == ActivityQuestData.ActivityQuestType.ONCE)
        {
            LabelTitle.text = ConstDataUtil.GetUIText(1115);
            LabelButton.text = ConstDataUtil.GetUIText(1101);
        }
        else if(uiData.Activity.ActivityType == ActivityQuestData.ActivityQuestType.DAILY)
        {
            LabelTitle.text = ConstDataUtil.GetUIText(1109, uiData.Activity.DailyStartTime, uiData.Activity.DailyEndTime);
            LabelButton.text = ConstDataUtil.GetUIText(1101);
        }
        else if (uiData.Activity.ActivityType == ActivityQuestData.ActivityQuestType.SALE_ACHIEVEMENT)
        {
            LabelTitle.text = ConstDataUtil.GetUIText(1145, uiData.AchievementList[0].n_COUNT);
            LabelButton.text = ConstDataUtil.GetUIText(1146);
        }
        else if (uiData.Activity.ActivityType == ActivityQuestData.ActivityQuestType.PURCHASE)
        {
            LabelTitle.text = ConstDataUtil.GetUIText(1180, uiData.AchievementList[0].n_VALUE_1);
            LabelButton.text = ConstDataUtil.GetUIText(1181);
        }

        // There are always three slots. A slot is filled when the list has an entry at that index
        // that is non-null with a non-zero n_ITEMTYPE; otherwise its collider object is hidden.
        // For example, a list of two achievements fills slots 1 and 2 and hides slot 3.
        for (int i = 0; i < 3; i++)
        {
            if (i < uiData.AchievementList.Count && uiData.AchievementList[i] != null && uiData.AchievementList[i].n_ITEMTYPE != 0)
            {
                var item = uiData.AchievementList[i];
                // n_ITEMTYPE is narrowed to a byte before the ExchangeType cast. n_QUANTITY
                // becomes param and n_QUANTITY2 becomes num.
                SetRewardItem(i, (ExchangeType)(byte)item.n_ITEMTYPE, item.n_QUANTITY, item.n_QUANTITY2);
            }
            else
            {
                if(i == 0)
                {
                    NGUITools.SetActive(ButtonReward_1.gameObject, false);
                }
                else if(i == 1)
                {
                    NGUITools.SetActive(ButtonReward_2.gameObject, false);
                }
                else if(i == 2)
                {
                    NGUITools.SetActive(ButtonReward_3.gameObject , false);
                }
            }
        }
        // Runs after the slots so the button reflects the same data just drawn.
        UpdateReceiveButton();
    }
    
    //设置奖励道具
    public void SetRewardItem(int rewardIconIndex , ExchangeType type , int param , int num)
    {
        DNMTools.RewardItemStruct rewardItemInfo = DNMTools.GetRewardItemStruct(type, param, num);
        if(rewardIconIndex == 0)
        {
            NGUITools.SetActive(ButtonReward_1.gameObject, true);
            // The item icon and the plain sprite are shown one or the other, never both. The
            // sprite name is set even when the sprite is hidden.
            NGUITools.SetActive(itemReward_1.gameObject, rewardItemInfo.IsItem);
            if(rewardItemInfo.IsItem)
            {
                itemReward_1.Type = rewardItemInfo.itemIconType;
                itemReward_1.UpdateValue(param);
            }

            NGUITools.SetActive(spriteNormalReward_1.gameObject, !rewardItemInfo.IsItem);

            NGUITools.SetActive(spriteFragment_1.gameObject, rewardItemInfo.IsFragment);
            spriteNormalReward_1.spriteName = rewardItemInfo.normalRewardIconName;
            spriteNormalReward_1.MakePixelPerfect();

            NGUITools.SetActive(LabelCount_1.gameObject, true);
            if (type == ExchangeType.Friend_Point || type == ExchangeType.Diamond || type == ExchangeType.Gold || type == ExchangeType.Action_Point)
            {
                LabelCount_1.text = param.ToString();
            }
            else
            {
                LabelCount_1.text = num.ToString();
            }
            // Cached for ShowRewardInfo's tooltip fallback.
            _rewardTip_1 = rewardItemInfo.rewardDescribe;
        }
        else if(rewardIconIndex == 1)
        {
            NGUITools.SetActive(ButtonReward_2.gameObject, true);
            NGUITools.SetActive(itemReward_2.gameObject, rewardItemInfo.IsItem);

            if(rewardItemInfo.IsItem)
            {
                itemReward_2.Type = rewardItemInfo.itemIconType;
                itemReward_2.UpdateValue(param);
            }

            NGUITools.SetActive(spriteNormalReward_2.gameObject, !rewardItemInfo.IsItem);

            NGUITools.SetActive(spriteFragment_2.gameObject, rewardItemInfo.IsFragment);
            spriteNormalReward_2.spriteName = rewardItemInfo.normalRewardIconName;
            spriteNormalReward_2.MakePixelPerfect();

            NGUITools.SetActive(LabelCount_2.gameObject, true);

            if (type == ExchangeType.Friend_Point || type == ExchangeType.Diamond || type == ExchangeType.Gold || type == ExchangeType.Action_Point)
            {
                LabelCount_2.text = param.ToString();
            }
            else
            {
                LabelCount_2.text = num.ToString();
            }

            _rewardTip_2 = rewardItemInfo.rewardDescribe;
        }
        else if(rewardIconIndex == 2)
        {
            NGUITools.SetActive(ButtonReward_3.gameObject, true);
            NGUITools.SetActive(itemReward_3.gameObject, rewardItemInfo.IsItem);

            if(rewardItemInfo.IsItem)
            {
                itemReward_3.Type = rewardItemInfo.itemIconType;
                itemReward_3.UpdateValue(param);
            }

            NGUITools.SetActive(spriteNormalReward_3.gameObject, !rewardItemInfo.IsItem);

            NGUITools.SetActive(spriteFragment_3.gameObject, rewardItemInfo.IsFragment);
            spriteNormalReward_3.spriteName = rewardItemInfo.normalRewardIconName;
            spriteNormalReward_3.MakePixelPerfect();

            NGUITools.SetActive(LabelCount_3.gameObject , true);
            if (type == ExchangeType.Friend_Point || type == ExchangeType.Diamond || type == ExchangeType.Gold || type == ExchangeType.Action_Point)
            {
                LabelCount_3.text = param.ToString();
            }
            else
            {
                LabelCount_3.text = num.ToString();
            }
         
            _rewardTip_3 = rewardItemInfo.rewardDescribe;
        }
    }

    /// <summary>
    /// Claims every achievement of the row in one request. Each non-null achievement is checked in
    /// turn: an Item reward with a full inventory, a Card reward with a full card module, or an
    /// amount that CheckExcnangeValueAvaiable rejects stops the whole claim with a message. In that
    /// case no request is sent and the IDs gathered so far are dropped.
    /// </summary>
    private void OnReceiveRewardClick(GameObject gameObject)
    {
        if(data == null || !(data is UIData))
        {
            Debug.Log("data in ActivityQuestQuestContentItem is null");
            return;
        }

        UIData uiData = (UIData)data;

        if(uiData.Activity == null || uiData.AchievementList == null)
        {
            return;
        }
        List<int> achievementIDList = new List<int>();

        foreach(var achievement in uiData.AchievementList)
        {
            if(achievement == null)
            {
                continue;
            }

            if(achievement.n_ITEMTYPE == (byte)ExchangeType.Item)
            {
                if(ModuleBase<ItemModule>.Instance.IsFull)
                {
                    DNMTools.ShowItemFullMessage();
                    return ;
                }
            }
            else if(achievement.n_ITEMTYPE == (byte)ExchangeType.Card)
            {
                if (ModuleBase<CardModule>.Instance.IsFull)
                {
                    DNMTools.ShowCardFullMessage();
                    return ;
                }
            }


            if (!DNMTools.CheckExcnangeValueAvaiable((ExchangeType)(byte)achievement.n_ITEMTYPE, achievement.n_QUANTITY))
            {
                DNMTools.ShowMessage(ConstDataUtil.GetUIText(848));
                return;
            }

            achievementIDList.Add(achievement.n_ID);

        }

        // ActivityQuestModule sends the collected IDs and calls OnReceiveRewardRes with the
        // outcome.
        ModuleBase<ActivityQuestModule>.Instance.ReceiveReward(uiData.Activity.ActivityID , achievementIDList , OnReceiveRewardRes);
    }

    /// <summary>
    /// On success it redraws, so the button moves to its received state. Any other result shows the
    /// message for that result code; err_ActivityQuestNotExist also removes the activity from the
    /// module before redrawing.
    /// </summary>
    private void OnReceiveRewardRes(Response_Result result , int activityID , List<int> achievementList)
    {
        if(result == Response_Result.success_ActivityQuestReward)//领取成功
        {
            Redraw();
        }
        else
        {
            DNMTools.ShowMessage((int)result);
            if(result == Response_Result.err_ActivityQuestNotExist)//成就无效
            {
                ModuleBase<ActivityQuestModule>.Instance.RemoveActivityQuest(activityID);
                Redraw();
            }
        }
    }

    //更新按鈕的状态，收集未完成就是灰色 已领取改为finish，可领取就是可点击
    private void UpdateReceiveButton()
    {
        if(data == null || !(data is UIData))
        {
            Debug.Log("data in ActivityQuestQuestContentItem is null");
            return;
        }

        UIData uiData = data as UIData;
        if (uiData.Activity == null)
        {
            return;
        }

        // isNonReceive means the reward cannot be claimed yet. isFinishReceive means it was
        // already received, and it wins over isNonReceive when both are set.
        bool isNonReceive = false;
        bool isFinishReceive = false;

        // Non-daily types take their state from AchievementModule's status. An empty or null list
        // counts as not claimable.
        if(uiData.Activity.ActivityType == ActivityQuestData.ActivityQuestType.ACHIEVEMENT
            || uiData.Activity.ActivityType == ActivityQuestData.ActivityQuestType.ONCE
            || uiData.Activity.ActivityType == ActivityQuestData.ActivityQuestType.SALE_ACHIEVEMENT
            || uiData.Activity.ActivityType == ActivityQuestData.ActivityQuestType.PURCHASE)
        {
            if(uiData.AchievementList == null || uiData.AchievementList.Count <= 0)
            {
                isNonReceive = true;
                
            }
            else
            {
                foreach(var achievement in uiData.AchievementList)
                {

                    // Each pass queries entry 0's status, so entry 0 sets the outcome: Got marks
                    // the reward received, Unfit marks it not claimable, and any other status
                    // leaves the button claimable.
                    AchievementUtility.AchievementStatus status = ModuleBase<AchievementModule>.Instance.GetAchievementStatus(uiData.AchievementList[0]);
                    if (status == AchievementUtility.AchievementStatus.Got)
                    {
                        isFinishReceive = true;
                        break;
                    }
                    else if(status == AchievementUtility.AchievementStatus.Unfit)
                    {
                        isNonReceive = true;
                        break;
                    }
                }
                
            }
        }
        else
        {
            // DAILY rows can be claimed only while the server hour is at least DailyStartTime and
            // below DailyEndTime. For example, with 12 and 14, hours 12 and 13 pass and hour 14
            // does not. The status loop below can still mark the row received or unfit.
            if(ServerTime.Date.Hour < uiData.Activity.DailyStartTime || ServerTime.Date.Hour >= uiData.Activity.DailyEndTime)
            {
                isNonReceive = true;
            }

            foreach(var achievement in uiData.AchievementList)
            {
                AchievementUtility.AchievementStatus status = ModuleBase<AchievementModule>.Instance.GetAchievementStatus(uiData.AchievementList[0]);
                if (status == AchievementUtility.AchievementStatus.Got)
                {
                    isFinishReceive = true;
                    break;
                }
                else if (status == AchievementUtility.AchievementStatus.Unfit)
                {
                    isNonReceive = true;
                    break;
                }
            }
        }

        // Three visual states. Received disables the collider and swaps the caption for the finish
        // sprite. Not claimable disables the collider, darkens the sprite to 0.25 and greys the
        // caption. Claimable enables the collider and shows a white caption.
        if(isFinishReceive)
        {
            Button.GetComponent<BoxCollider>().enabled = false;
            SpriteButton.color = new Color(0.5f , 0.5f , 0.5f , 0.5f);
            NGUITools.SetActive(LabelButton.gameObject, false);
            NGUITools.SetActive(SpriteFinish.gameObject, true);
        }
        else if(isNonReceive)
        {
            Button.GetComponent<BoxCollider>().enabled = false;
            SpriteButton.color = new Color(0.25f , 0.25f , 0.25f , 0.5f);
            NGUITools.SetActive(LabelButton.gameObject, true);
            LabelButton.color = new Color(0.5f , 0.5f , 0.5f , 1.0f);
            NGUITools.SetActive(SpriteFinish.gameObject, false);
        }
        else
        {
            Button.GetComponent<BoxCollider>().enabled = true;
            SpriteButton.color = new Color(0.5f , 0.5f , 0.5f , 0.5f);
            NGUITools.SetActive(LabelButton.gameObject, true);
            LabelButton.color = new Color(1.0f , 1.0f , 1.0f ,1.0f);
            NGUITools.SetActive(SpriteFinish.gameObject, false);
        }
    }

    /// <summary>
    /// onPress fires on both press and release, and the info is shown only on the press edge.
    /// </summary>
    private void OnRewardIconPress_1(GameObject go , bool isPressed)
    {
        if (!isPressed) return;
        ShowRewardInfo(0);
    }

    private void OnRewardIconPress_2(GameObject go , bool isPressed)
    {
        if (!isPressed) return;
        ShowRewardInfo(1);
    }

    private void OnRewardIconPress_3(GameObject go , bool isPressed)
    {
        if (!isPressed) return;
        ShowRewardInfo(2);
    }

    /// <summary>
    /// Shows detail for the reward of the achievement at this index. Card opens the gallery page
    /// when a gallery ID above zero exists. Item builds a BackpackItem and pops the equipment or
    /// item detail depending on IsEquipment. Fragment resolves the illustration row to its card and
    /// pops the fragment detail. Any other type shows the tooltip text cached by SetRewardItem.
    /// </summary>
    private void ShowRewardInfo(int index)
    {
        if(data == null || !(data is UIData))
        {
            Debug.Log("data in ActivityQuestQuestContentItem is null");
            return;
        }

        UIData uiData = (UIData)data;

        if(uiData.Activity == null || uiData.AchievementList == null)
        {
            return;
        }

        // An index at or past Count has no entry to show.
        if(index >= uiData.AchievementList.Count)
        {
            return;
        }

        ACHIEVEMENT achievement = uiData.AchievementList[index];

        switch(achievement.n_ITEMTYPE)
        {
            case (byte)ExchangeType.Card:
                {
                    int galleryID = ConstDataUtil.GetGalleryIDFromCard((int)achievement.n_QUANTITY);
                    if (galleryID > 0)
                    {
                        Singleton<UIManager>.Instance.OpenNextPage(UIName.GalleryDetail, galleryID);
                    }
                    break;
                }
            case (byte)ExchangeType.Item:
                {
                    ItemInfo itemInfo = new ItemInfo();
                    // n_QUANTITY holds the item ID and n_QUANTITY2 the stack, matching how
                    // SetRewardItem receives param and num. The stack is cast to short.
                    itemInfo.m_iItemID = ConstDataUtil.FullToHalf((int)achievement.n_QUANTITY);
                    itemInfo.m_iStack = (short)achievement.n_QUANTITY2;

                    ITEM_DATA itemData = ConstDataUtil.GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA, itemInfo.m_iItemID);
                    if (itemData != null)
                    {
                        BackpackItem item = new BackpackItem(itemInfo, itemData);
                        Singleton<UIManager>.Instance.Popup(item.IsEquipment() ? UIName.EquipmentDetail : UIName.ItemDetail, item);
                    }
                    break;
                }
            case (byte)ExchangeType.Fragment:
                {
                    // The fragment's illustration row maps to a card through n_EXCHANGE_ID. With
                    // no row or no card, nothing opens.
                    IIIUSTRATIONS ilus = ConstDataUtil.GetRowData<IIIUSTRATIONS>(ConstDataTables.IIIUSTRATIONS, ConstDataUtil.FullToHalf((int)achievement.n_QUANTITY));
                    if (ilus != null)
                    {
                        CardItem item = CardItem.CreateCardItem(new CardInfo() { m_iCardID = ConstDataUtil.FullToHalf((int)ilus.n_EXCHANGE_ID) });

                        if (item != null)
                        {
                            Singleton<UIManager>.Instance.Popup(UIName.MyFragmentDetail, item);
                        }
                    }
                    break;
                }
            default:
                {
                    if(index == 0)
                    {
                        // The tooltip is anchored on this row's cached GameObject.
                        TooltipBase<string>.Show(cachedGameObject, _rewardTip_1);
                        
                    }
                    else if(index == 1)
                    {
                        TooltipBase<string>.Show(cachedGameObject, _rewardTip_2);
                    }
                    else if(index == 2)
                    {
                        TooltipBase<string>.Show(cachedGameObject, _rewardTip_3);
                    }
                    break;
                }
        }
    }
}
