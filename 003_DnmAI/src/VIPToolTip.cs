/*
 * Fills a single label with the tooltip text for one VIP feature list entry, choosing the text by
 * entry type: a level info line, a gift description, or a function description. A null entry
 * clears the label.
 */
using DivinaMProtocol;
using UnityEngine;

public class VIPToolTip : TooltipBase<VIPFuncInfo>
{
    [SerializeField]
    private UILabel nameField;

    public override void OnShow(VIPFuncInfo info)
    {
        if (info != null)
        {
            switch (info.Type)
            {
                case VIPFuncInfo.InfoType.Info:
                    // Level 2 has its own text; higher levels use a second text that takes the
                    // level number.
                    if (info.Level == 2)
                    {
                        nameField.text = ConstDataUtil.GetUIText(883);
                    }
                    else
                    {
                        nameField.text = ConstDataUtil.GetUIText(884, info.Level);
                    }

                    break;
                case VIPFuncInfo.InfoType.Gift:
                    // An unknown award ID leaves the label as it was.
                    ACHIEVEMENT achieveData = ModuleBase<AchievementModule>.Instance.GetAchievementData(info.awardID);
                    if (achieveData != null)
                    {
                        ExchangeType incomeType = (ExchangeType)achieveData.n_ITEMTYPE;
                        string giftName = string.Empty;
                        // By default the count is the reward's second quantity. For gold and
                        // diamonds the first quantity holds the amount instead, so it replaces the
                        // count. Any other reward type keeps an empty gift name.
                        int count = achieveData.n_QUANTITY2;
                        switch (incomeType)
                        {
                            case ExchangeType.Item:
                                giftName = ConstDataUtil.GetItemName(achieveData.n_QUANTITY);
                                break;
                            case ExchangeType.Card:
                                giftName = ConstDataUtil.GetCardName(achieveData.n_QUANTITY);
                                break;
                            case ExchangeType.Gold:
                                count = achieveData.n_QUANTITY;
                                giftName = ConstDataUtil.GetVariableText(7, 5);
                                break;
                            case ExchangeType.Diamond:
                                count = achieveData.n_QUANTITY;
                                giftName = ConstDataUtil.GetUIText(276, count);
                                break;
                        }

                        // Combines the achievement name, gift name and count into one line.
                        nameField.text = ConstDataUtil.GetUIText(827, ConstDataUtil.GetAchievementName(achieveData.n_ID), giftName, count);
                    }

                    break;
                case VIPFuncInfo.InfoType.VIP:
                    VIP_TIP row = ConstDataUtil.GetRowData<VIP_TIP>(ConstDataTables.VIP_TIP, (int)info.FuncType);
                    if (row != null)
                    {
                        // The tip row is found by function type, and its text is filled with that
                        // function's value at the entry's level.
                        nameField.text = StringParseUtil.Parse(row.s_VIP_CONTENT1, VIPUtility.GetFunctionFixedValue(info.FuncType, info.Level, true));
                    }
                    else
                    {
                        nameField.text = string.Empty;
                    }

                    break;
            }
        }
        else
        {
            nameField.text = string.Empty;
        }
    }
}
