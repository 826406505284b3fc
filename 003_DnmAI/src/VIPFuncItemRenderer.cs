/*
 * Draws one row of the VIP function list and supplies its tooltip text. The Data setter caches the
 * payload as VIPFuncInfo. Redraw first stops any icon load and clears the row, then fills it for
 * one of three kinds: a grade info line, an achievement gift or a VIP privilege. Each kind also
 * sets tip, which a press shows as a tooltip, and a click dispatches the cached info through the
 * owning list.
 */
using System;
using UnityEngine;

using DivinaMProtocol;
using Galnevia.Common;

public class VIPFuncItemRenderer : AbstractItemRenderer
{
    [SerializeField]
    private ExchangeIcon exchangeIcon;
    [SerializeField]
    private UITextureLoader loader;
    [SerializeField]
    private UILabel nameField;
    [SerializeField]
    private GameObject newMark;
    [SerializeField]
    private Color giftColor;

    /// <summary>
    /// Captured in Awake so that a reused row which last showed a gift, tinted with giftColor, gets
    /// the normal colour back.
    /// </summary>
    private Color defaultNameColor;

    private VIPFuncInfo info;
    /// <summary>
    /// Text for the press tooltip; empty when the row has no data or its table row is missing.
    /// </summary>
    private string tip;

    private const string GRADE_ICON = "U_MAIN_042_BG_00";

    public VIPFuncItemRenderer() { }

    public override object Data
    {
        set
        {
            // A payload that isn't a VIPFuncInfo becomes null, and Redraw then draws an empty row.
            info = value as VIPFuncInfo;
            base.Data = info;
        }
    }

    protected override void Awake()
    {
        defaultNameColor = nameField.color;

        base.Awake();
    }

    protected override void Redraw()
    {
        // Stops a load still running for the previous data before this row is redrawn.
        if (loader.IsRunning)
        {
            loader.UnloadAndStop();
        }

        loader.gameObject.SetActive(false);
        exchangeIcon.gameObject.SetActive(false);

        tip = string.Empty;
        nameField.text = string.Empty;

        if (info != null)
        {
            nameField.color = defaultNameColor;

            switch (info.Type)
            {
                case VIPFuncInfo.InfoType.Info://特权信息
                    loader.gameObject.SetActive(true);
                    loader.Load(AssetHelper.GetIconPath(GRADE_ICON));
                    if (info.Level == (int)PlayerBeginValue.VIP_FUNCTION_BLANDNESS)//平淡
                    {
                        nameField.text = ConstDataUtil.GetUIText((int)DataTables.UI.VIP_FUNCTION_BLANDNESS);
                    }
                    else
                    {
                        // The displayed level is one less than info.Level, e.g. Level 3 shows 2.
                        nameField.text = ConstDataUtil.GetUIText((int)DataTables.UI.VIP_FUNCTION, info.Level - 1);
                    }
                    tip = nameField.text;
                    break;
                case VIPFuncInfo.InfoType.Gift://赠送物品
                    ACHIEVEMENT achievement = ModuleBase<AchievementModule>.Instance.GetAchievementData(info.awardID);
                    if (achievement != null)
                    {
                        ExchangeType exchangeType = (ExchangeType)achievement.n_ITEMTYPE;
                        string itemName = string.Empty;
                        // For items, cards and fragments n_QUANTITY is the ID and n_QUANTITY2 is
                        // the count, while diamond and gold rewards use n_QUANTITY as the amount.
                        int itemNum = achievement.n_QUANTITY2;
                        bool itemNameFlag = false;
                        switch (exchangeType)
                        {
                            case ExchangeType.Item:
                                itemName = ConstDataUtil.GetItemName(achievement.n_QUANTITY);
                                itemNameFlag = true;
                                break;
                            case ExchangeType.Card:
                                itemName = ConstDataUtil.GetCardName(achievement.n_QUANTITY);
                                itemNameFlag = true;
                                break;
                            case ExchangeType.Diamond:
                                itemNum = achievement.n_QUANTITY;
                                itemName = ConstDataUtil.GetUIText((int)DataTables.UI.EXCHANGE_DIAMOND_NAME);
                                break;
                            case ExchangeType.Fragment:
                                // The fragment ID is converted with FullToHalf before the
                                // illustration lookup, and the name shown is that of the card it
                                // exchanges for.
                                IIIUSTRATIONS ill = ConstDataUtil.GetRowData<IIIUSTRATIONS>(ConstDataTables.IIIUSTRATIONS, ConstDataUtil.FullToHalf(achievement.n_QUANTITY));
                                if (ill != null)
                                {
                                    itemName = ConstDataUtil.GetCardName(ill.n_EXCHANGE_ID);
                                }
                                itemNameFlag = true;
                                break;
                            case ExchangeType.Gold:
                                itemNum = achievement.n_QUANTITY;
                                itemName = ConstDataUtil.GetUIText((int)DataTables.UI.EXCHANGE_GOLD_NAME, itemNum);
                                break;
                        }

                        string achieveName = ConstDataUtil.GetAchievementName(achievement.n_ID);
                        // The tooltip and the label use different UI templates filled with the
                        // same three values.
                        tip = ConstDataUtil.GetUIText((int)DataTables.UI.VIP_GRADEGIFT_TIP, achieveName, itemName, itemNum);
                        itemName = ConstDataUtil.GetUIText((int)DataTables.UI.VIP_ECO_ACHIEVE_GIFT, achieveName, itemName, itemNum);
                        if (itemNameFlag)
                        {
                            // NGUI underline markup, added only to rewards that name a specific
                            // item, card or fragment.
                            itemName = "[u]" + itemName + "[/u]";
                        }

                        nameField.text = itemName;
                        nameField.color = giftColor;
                        exchangeIcon.gameObject.SetActive(true);
                        exchangeIcon.Load(exchangeType, achievement.n_QUANTITY);
                    }
                    break;
                case VIPFuncInfo.InfoType.VIP://特权
                    VIP_TIP vipTipRow = ConstDataUtil.GetRowData<VIP_TIP>(ConstDataTables.VIP_TIP, (int)info.FuncType);
                    if (vipTipRow != null)
                    {
                        // Both texts are filled with the function's fixed value at this row's
                        // level.
                        tip = StringParseUtil.Parse(vipTipRow.s_VIP_CONTENT1, VIPUtility.GetFunctionFixedValue(info.FuncType, info.Level));
                        nameField.text = StringParseUtil.Parse(vipTipRow.s_VIP_TITLE, VIPUtility.GetFunctionFixedValue(info.FuncType, info.Level));
                    }
                    // The icon loads even when the VIP_TIP row is missing, which leaves both texts
                    // empty.
                    loader.gameObject.SetActive(true);
                    loader.Load(AssetHelper.GetIconPath(info.IconName));
                    break;
            }
            newMark.SetActive(info.IsNew);
        }
        else
        {
            nameField.text = string.Empty;
            newMark.SetActive(false);
            loader.UnloadAndStop();
        }
    }

    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            // Shows the tooltip on press only; nothing here hides it on release.
            TooltipBase<string>.Show(cachedGameObject, tip);
        }
    }

    void OnClick()
    {
        if (listView == null)
        {
            return;
        }

        listView.DispatchItemClick(info);
    }
}
