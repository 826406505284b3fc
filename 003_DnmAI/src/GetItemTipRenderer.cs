/*
 * Draws one row of the reward popup. The row holds a reward icon child, created once from
 * rewardIconPrefab and reused on later redraws, plus a sentence built from a UI text template
 * chosen by reward type. Templates carry $V1 and $V2 placeholders, which are replaced with the
 * name and the count.
 */
using UnityEngine;
using DivinaMProtocol;

public class GetItemTipRenderer : AbstractItemRenderer
{
    public GameObject rewardIconPrefab;
    public UILabel describeLabel;

    GameObject rewardIconObject;

    protected override void Redraw()
    {
        // Rows without data keep whatever they showed before.
        if (data == null)
        {
            return;
        }

        // A data object of another type throws here rather than reaching the null check.
        GetItemTipData itemData = (GetItemTipData)data;

        if (itemData == null)
        {
            return;
        }

        if (rewardIconObject == null)
        {
            // Created only on the first redraw, so repeated redraws reuse one icon child.
            rewardIconObject = NGUITools.AddChild(gameObject, rewardIconPrefab);
        }        

        RewardIcon rewardIconScript = rewardIconObject.GetComponent<RewardIcon>();

        // Without a RewardIcon component the row stops here and the description is not updated.
        if (rewardIconScript == null)
        {
            return;
        }

        // 设置图标偏移
        Vector3 oldPos = rewardIconScript.gameObject.transform.localPosition;
        // The x offset is reapplied on each redraw; y and z are kept.
        oldPos.x = -120;
        rewardIconScript.gameObject.transform.localPosition = oldPos;

        rewardIconScript.Load(itemData.iconType, itemData.itemID, itemData.itemNumber);
        // The icon's count label is hidden; amounts go into the description text where the
        // template uses one.
        rewardIconScript.numberLabel.gameObject.SetActive(false);

        string describeString = string.Empty;

        // 根据不同类型设置物件描述文本
        switch (itemData.iconType)
        {
            case REWARD_ICON_TYPE.Item:
                // 道具
                string itemName = ConstDataUtil.GetItemName(itemData.itemID);

                // A single item uses template 765 with only the name; any other count uses 766,
                // e.g. itemNumber 3 puts the name in $V1 and 3 in $V2.
                if (itemData.itemNumber == 1)
                {
                    // 获得物件X
                    describeString = ConstDataUtil.GetUIText(765);
                    // 替换物件名
                    describeString = describeString.Replace("$V1", itemName);
                }
                else
                {
                    // 获得物件XxY
                    describeString = ConstDataUtil.GetUIText(766);
                    // 替换物件名
                    describeString = describeString.Replace("$V1", itemName);
                    // 替换物件数量
                    describeString = describeString.Replace("$V2", itemData.itemNumber.ToString());
                }

                break;
            case REWARD_ICON_TYPE.Gold:
                // 金币
                describeString = ConstDataUtil.GetUIText(770);
                // 替换数量
                describeString = describeString.Replace("$V1", itemData.itemNumber.ToString());
                break;
            case REWARD_ICON_TYPE.Friend_Point:
                // 友情点
                describeString = ConstDataUtil.GetUIText(768);
                // 替换数量
                describeString = describeString.Replace("$V1", itemData.itemNumber.ToString());
                break;
            case REWARD_ICON_TYPE.Action_Point:
                // 行动力
                describeString = ConstDataUtil.GetUIText(993, itemData.itemNumber);            
                break;
            case REWARD_ICON_TYPE.Diamond:
                // 钻石
                describeString = ConstDataUtil.GetUIText(769);
                // 替换数量
                describeString = describeString.Replace("$V1", itemData.itemNumber.ToString());
                break;
            case REWARD_ICON_TYPE.Card:
                // 卡片
                string cardName = ConstDataUtil.GetCardName(itemData.itemID);
                // 获得物件X
                describeString = ConstDataUtil.GetUIText(765);
                // 替换物件名
                describeString = describeString.Replace("$V1", cardName);
                // Only card rewards shrink the icon, to 0.8 on x and y, leaving z unchanged.
                Vector3 scale = rewardIconObject.transform.localScale;
                scale.x = 0.8f;
                scale.y = 0.8f;
                rewardIconObject.transform.localScale = scale;
                break;
            // Experience, and any reward type without a case, leaves the description empty.
            case REWARD_ICON_TYPE.Exp:
                // 经验
                break;
            case REWARD_ICON_TYPE.PVP_Point:
                // stp
                describeString = ConstDataUtil.GetUIText(772);
                break;
            case REWARD_ICON_TYPE.Assist_Point:
                //Ap
                describeString = ConstDataUtil.GetUIText(767);
                // 替换数量
                describeString = describeString.Replace("$V1", itemData.itemNumber.ToString());
                break;
            case REWARD_ICON_TYPE.GalleryFragment:
                //画廊碎片
                string iIIustrationsName = ConstDataUtil.GetIIIustrationsName(itemData.itemID);
                // 获得物件X
                describeString = ConstDataUtil.GetUIText(828);
                // 替换物件名
                describeString = describeString.Replace("$V1", iIIustrationsName);
                // 替换物件数量
                describeString = describeString.Replace("$V2", itemData.itemNumber.ToString());
                break;
        }

        // Set on every redraw that gets past the checks, so the label never keeps the previous
        // row's text.
        describeLabel.text = describeString;
    }
}
