/*
 * Confirmation box for store purchases, driven by a StoreMessageOption passed as the show data.
 * OnShow picks the coin icon, the player's balance in that coin and the confirm button sprite,
 * then fills the body and cost. Confirm checks diamonds again before closing and calling back with
 * true. Cancel and close call back with false, and reset or hide clears the fields and drops the
 * option.
 */
using UnityEngine;
using DivinaMProtocol;

public class StoreMessageBoxController : UIView
{
    const string DIAMOND_SPRITE_NAME = "U_MAIN_025_FUN_02";
    const string GOLD_SPRITE_NAME = "U_MAIN_025_FUN_01";
    const string FRIEND_POINT_SPRITE_NAME = "U_MAIN_025_FUN_03";
    const string COORDINATION_POINT_SPRITE_NAME = "U_MAIN_043_01_02_02";
    const string DIAMOND_BUTTON_NAME = "U_MAIN_010_BUTTON_05";
    const string DEFAULT_BUTTON_NAME = "U_MAIN_010_BUTTON";

    public UILabel bodyField;
    public DNMText costField;
    public DNMText playerCoinField;
    public UISprite coinIcon;
    public UIButton confirmBtn;
    public UIButton cancelBtn;
    public UIButton closeBtn;

    private CoinType coinType;
    private StoreMessageOption option;
    private int defaultWidth;

    protected override void Awake()
    {
        base.Awake();
        EventDelegate.Add(confirmBtn.onClick, ConfirmBtnClickHandler);
        EventDelegate.Add(cancelBtn.onClick, CancelBtnClickHandler);
        EventDelegate.Add(closeBtn.onClick, CancelBtnClickHandler);
        // The icon's inspector width is kept so every coin sprite is scaled to the same width.
        defaultWidth = coinIcon.width;
    }

    protected override void OnShow(object info)
    {
        // A direct cast, so show data of any other type throws here.
        option = (StoreMessageOption)info;

        var spriteName = (string)null;
        var confirmBtnNormalSprite = DEFAULT_BUTTON_NAME;
        var coin = 0;
        // A coin type not listed leaves the sprite null and the balance 0, so the icon is hidden.
        switch (option.coinType)
        {
            case CoinType.Gold:
                spriteName = GOLD_SPRITE_NAME;
                coin = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold;
                break;
            case CoinType.Diamond:
                spriteName = DIAMOND_SPRITE_NAME;
                coin = ModuleBase<PlayerDataModule>.Instance.TotalDiamond;
                confirmBtnNormalSprite = DIAMOND_BUTTON_NAME;
                break;
            case CoinType.FriendPoint:
                spriteName = FRIEND_POINT_SPRITE_NAME;
                coin = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.FriendPoint;
                break;
            case CoinType.CoordinationPoint:
                spriteName = COORDINATION_POINT_SPRITE_NAME;
                coin = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.CoordinationPoint;
                break;
        }
        confirmBtn.normalSprite = confirmBtnNormalSprite;
        coinIcon.spriteName = spriteName;
        // The icon is enabled only when a sprite name was chosen and the sprite is valid.
        coinIcon.enabled = !string.IsNullOrEmpty(spriteName) && coinIcon.isValid;
        DNMTools.ScaleWithWidth(coinIcon, defaultWidth);
        bodyField.text = option.body;
        playerCoinField.UpdateText(coin);
        costField.UpdateText(option.cost);
    }

    protected override void OnReset()
    {
        Clean();
    }

    protected override void OnHideLater()
    {
        Clean();
    }

    private void Clean()
    {
        coinIcon.enabled = false;
        bodyField.text = string.Empty;
        playerCoinField.Clean();
        costField.Clean();
        option = null;
    }

    private void CancelBtnClickHandler()
    {
        // The callback is taken from the option before closing and called after, so it does not
        // rely on the option surviving the close.
        var callback = option.callback;
        UIManager.Instance.Close(UIName.StoreMessageBox, false);
        if (callback != null)
            callback(false);
    }

    private void ConfirmBtnClickHandler()
    {
        var callback = option.callback;
        // Only diamond costs are checked again; on a shortage the box stays open, shows the
        // diamond message and reports false.
        if (option.coinType == CoinType.Diamond)
        {
            if (ModuleBase<PlayerDataModule>.Instance.TotalDiamond < option.cost)
            {
                DNMTools.ShowDiamondNotEnoughMessage(null, null);
                if (callback != null)
                    callback(false);
                return;
            }
        }

        UIManager.Instance.Close(UIName.StoreMessageBox, false);
        if (callback != null)
            callback(true);
    }
}

/// <summary>
/// Settings for one store message box; the constructor stores each argument in its matching field.
/// </summary>
public class StoreMessageOption
{
    public CoinType coinType;
    public int cost;
    public System.Action<bool> callback;
    public string body;
    public string title;
    public string subTitle;
    public StoreMessageOption(string title, string subTitle, string body, CoinType coinType, int cost, System.Action<bool> callback)
    {
        this.title = title;
        this.subTitle = subTitle;
        this.body = body;
        this.coinType = coinType;
        this.cost = cost;
        this.callback = callback;
    }
}
