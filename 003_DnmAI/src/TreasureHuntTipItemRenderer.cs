/*
 * Draws one entry of the treasure hunt reward list and opens a detail popup on a long press.
 * Redraw chooses one of two looks by entry type. Currency types show a fixed sprite with an amount
 * label, while items, cards and fragments load an icon and show a rank mark chosen by their
 * n_INTENSITY. OnLongPress reuses the entry stored by the last Redraw to open item, equipment,
 * card or fragment details; currency entries open nothing.
 */
using UnityEngine;
using DivinaMProtocol;
using Galnevia.Common;

public class TreasureHuntTipItemRenderer : AbstractItemRenderer
{
    const string GOLD_SPRITE_NAME = "U_MAIN_025_FUN_01";
    const string DIAMOND_SPRITE_NAME = "U_MAIN_025_FUN_02";
    const string FRIENDPOINT_SPRITE_NAME = "U_MAIN_025_FUN_03";
    const string ACTIONPOINT_SPRITE_NAME = "U_MAIN_001_FUN_43";
    public UISprite GoldIcon;
    public UISprite MarkRank;
    public DNMIcon ItemIcon;
    public UILabel LabelNum;
    public UISprite FragmentIcon;
  
    /// <summary>
    /// Set by Redraw and read by OnLongPress, so a long press acts on the last drawn data.
    /// </summary>
    TreasureHuntTipItem TipItem;
    public TreasureHuntTipItemRenderer()
        : base()
    {

    }
    protected override void Awake()
    {
        base.Awake();
    }
    protected override void Redraw()
    {
        // A payload that isn't a tip item leaves the previous drawing untouched.
        TipItem = this.data as TreasureHuntTipItem;
        if (TipItem == null) return;
        string ItemResourceName = null;
        string GoldSpriteName = null;
        string NumLabelString = null;

        // Rank from the data tables; it stays 0 for currency types, which keeps the rank mark
        // hidden.
        int iCardColor = 0;
        // Renderers are reused across entries, so the fragment overlay is hidden first and only
        // the fragment case turns it back on.
        NGUITools.SetActive(FragmentIcon.gameObject, false);

        switch (TipItem.type)
        {
            case ExchangeType.Gold:


                GoldSpriteName = GOLD_SPRITE_NAME;

                // Gold shows a range, e.g. 100 and 300 give "100-300".
                NumLabelString = string.Format("{0}-{1}", TipItem.iValueX, TipItem.iValueY);
                break;
            case ExchangeType.Diamond:
                GoldSpriteName = DIAMOND_SPRITE_NAME;
                // Diamonds show only iValueX, but the label is still hidden when iValueY is 0.
                NumLabelString = string.Format("{0}", TipItem.iValueX);
                break;
            case ExchangeType.Friend_Point:
                GoldSpriteName = FRIENDPOINT_SPRITE_NAME;
                NumLabelString = string.Format("{0}-{1}", TipItem.iValueX, TipItem.iValueY);
                break;
            case ExchangeType.Action_Point:
                GoldSpriteName = ACTIONPOINT_SPRITE_NAME;
                NumLabelString = string.Format("{0}-{1}", TipItem.iValueX, TipItem.iValueY);
                break;
            case ExchangeType.Item:
                ItemResourceName = ConstDataUtil.GetItemIcon(TipItem.iValueX);
                ITEM_DATA itemData = ConstDataReader.Instance.GetRowByFullID<ITEM_DATA>(TipItem.iValueX);
                if (itemData != null)
                {
                    iCardColor = itemData.n_INTENSITY;
                }

                break;
            case ExchangeType.Card:
                ItemResourceName = ConstDataUtil.GetCardIcon(TipItem.iValueX,-1);
                CARD_DATA cardData = ConstDataReader.Instance.GetRowByFullID<CARD_DATA>(TipItem.iValueX);
                if (cardData != null)
                {
                    iCardColor = cardData.n_INTENSITY;
                }
                break;
            case ExchangeType.Fragment:
                IIIUSTRATIONS iIIustrationsData = ConstDataReader.Instance.GetRowByFullID<IIIUSTRATIONS>(TipItem.iValueX);
                if (iIIustrationsData != null)
                {
                    // A fragment takes the rank of the card its illustration exchanges for.
                    CARD_DATA cardData2 = ConstDataReader.Instance.GetRowByFullID<CARD_DATA>(iIIustrationsData.n_EXCHANGE_ID);
                    if (cardData2 != null)
                    {
                        iCardColor = cardData2.n_INTENSITY;
                    }
                }
                ItemResourceName = ConstDataUtil.GetIIIustrationsIconName(TipItem.iValueX);
                NGUITools.SetActive(FragmentIcon.gameObject, ItemResourceName != null);
                break;
            default:
                // Any other type falls back to a generic sprite with no amount label.
                GoldSpriteName = "U_SHARE_124";
                break;

        }
        NGUITools.SetActive(GoldIcon.gameObject, GoldSpriteName != null);
        // Also requires a non-zero iValueY, so entries whose iValueY is 0 show no amount.
        NGUITools.SetActive(LabelNum.gameObject, NumLabelString != null && TipItem.iValueY != 0);
        NGUITools.SetActive(ItemIcon.gameObject, ItemResourceName != null);
        NGUITools.SetActive(MarkRank.gameObject, iCardColor > 0);
        if (ItemResourceName != null)
        {
            ItemIcon.Load(AssetHelper.GetIconPath(ItemResourceName));
        }

        if (GoldSpriteName != null)
        {
            GoldIcon.spriteName = GoldSpriteName;
        }

        if (NumLabelString != null)
        {
            LabelNum.text = NumLabelString;
        }

        // Ranks 1 to 6 each map to a mark sprite; other values leave the sprite as it was, and the
        // mark is already hidden when the rank is 0 or below.
        switch (iCardColor)
        {
            case 1:
                MarkRank.spriteName = "U_MAIN011_02_1E";
                break;
            case 2:
                MarkRank.spriteName = "U_MAIN011_02_2D";
                break;
            case 3:
                MarkRank.spriteName = "U_MAIN011_02_3C";
                break;
            case 4:
                MarkRank.spriteName = "U_MAIN011_02_4D";
                break;
            case 5:
                MarkRank.spriteName = "U_MAIN011_02_5A";
                break;
            case 6:
                MarkRank.spriteName = "U_MAIN011_02_6S";
                break;
            default:
                break;
        }
    }
    public void OnLongPress()
    {
        if (TipItem.type == ExchangeType.Item)
        {
            // Builds a backpack item with quantity 1 so the popup can tell equipment from ordinary
            // items.
            BackpackItem item = BackpackItem.CreateNewItem(TipItem.iValueX, 1);
            Singleton<UIManager>.Instance.Popup(item.IsEquipment() ? UIName.EquipmentDetail : UIName.ItemDetail,  item, false, false);
        }
        else if (TipItem.type == ExchangeType.Card)
        {
            // Only the card ID is filled in; the rest comes from the card's table row.
            DivinaMProtocol.Common.CardInfo cardInfo = new DivinaMProtocol.Common.CardInfo();
            cardInfo.m_iCardID = TipItem.iValueX;
            CARD_DATA cardData = ConstDataUtil.GetRowData<CARD_DATA>(TipItem.iValueX);
            CardItem cardItem = new CardItem(cardInfo, cardData);
            Singleton<UIManager>.Instance.Popup(UIName.SimpleCardDetail, cardItem, false, false);
        }
        else if (TipItem.type == ExchangeType.Fragment)
        {
            IIIUSTRATIONS iIIustrationsData = ConstDataReader.Instance.GetRowByFullID<IIIUSTRATIONS>(TipItem.iValueX);
            
            DivinaMProtocol.Common.CardInfo cardInfo = new DivinaMProtocol.Common.CardInfo();
            // The popup shows the card that the fragment exchanges for, not the illustration row
            // itself.
            cardInfo.m_iCardID = iIIustrationsData.n_EXCHANGE_ID;
            CARD_DATA cardData = ConstDataUtil.GetRowData<CARD_DATA>(iIIustrationsData.n_EXCHANGE_ID);
            CardItem cardItem = new CardItem(cardInfo, cardData);
            Singleton<UIManager>.Instance.Popup(UIName.MyFragmentDetail, cardItem, false, false);
        }
    }
}
