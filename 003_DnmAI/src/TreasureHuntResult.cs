/*
 * Shows one treasure reward slot. ShowResult stores the reward's type, ID and count, then shows
 * either a currency sprite with a number or a loaded item or card icon. IsItem and IsCard let the
 * hunt screen check bag space before claiming, and OnLongPress opens a detail popup. ShowAnimation
 * slides the slot and hides it at the end; Reset removes the tween and hides it. The reward effect
 * prefab is static, so once loaded it is shared by every slot.
 */
using UnityEngine;
using DivinaMProtocol;
using DivinaMProtocol.Common;

public class TreasureHuntResult : UITextureLoader
{
    private const string GOLD_SPRITE_NAME = "U_MAIN_025_FUN_01";
    private const string DIAMOND_SPRITE_NAME = "U_MAIN_025_FUN_02";
    private const string FRIENDPOINT_SPRITE_NAME = "U_MAIN_025_FUN_03";
    private const string NORMAL_BACKGROUND = "U_SHARE_CHR_SINGLE";
    private const string CHOOSED_BACKGROUND = "U_SHARE_CHR_SINGLE";

    public GameObject HuntResultObj = null;
    public UISprite GoldIcon = null;
    public UISprite Background = null;
    public DNMIcon ItemIcon = null;
    public UILabel LabelNum = null;
    public UISprite NumBackground = null;

    private ExchangeType m_eType;
    /// <summary>
    /// Offset for ShowAnimation: added for a slide without delay, subtracted for a delayed one.
    /// </summary>
    private Vector3 AniPos = new Vector3(0f, 220f, 0f);
    /// <summary>
    /// Starting local position captured in Awake, so every slide starts from the same place.
    /// </summary>
    private Vector3 InitPos;

    private GameObject rewardFxObject;
    private static GameObject rewardFxObjectPrefab;

    public int ID { get; set; }
    public int Num { get; set; }
    public bool IsCard()
    {
        return m_eType == ExchangeType.Card;
    }
    public bool IsItem()
    {
        // Fragment and DropTable count as items, so claiming them checks bag space.
        return m_eType == ExchangeType.Item 
            || m_eType == ExchangeType.Fragment
            || m_eType == ExchangeType.DropTable;
    }
    public GameObject ResultObj
    {
        get 
        {
            return HuntResultObj.gameObject;
        }
    }

    public void Clean()
    {
        UnloadAndStop();
        Target.enabled = false;
    }
    protected override void Awake()
    {
        base.Awake();
        InitPos = ResultObj.transform.localPosition;

        if (rewardFxObjectPrefab == null)
        {
            rewardFxObjectPrefab = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(ModuleBase<BattleModule>.Instance.BattleRewardFxName), true);
        }
    }

    public void ShowResult(short siType, int iID, int iNum, bool bPlayFx, bool bChoosed)
    {
        Background.spriteName = bChoosed ? CHOOSED_BACKGROUND : NORMAL_BACKGROUND;
        NGUITools.SetActive(ResultObj, true, true);

        if (bPlayFx) AddFx();

        // siType is cast straight to ExchangeType; values matching no listed case fall to the
        // default and show a fallback sprite with the number.
        m_eType = (ExchangeType)siType;
        ID = iID;
        Num = iNum;

        string strIcon = null;
        string strGold = null;
        
        switch (m_eType)
        {
            case ExchangeType.Gold:
                strGold = GOLD_SPRITE_NAME;
                break;
            case ExchangeType.Diamond:
                strGold = DIAMOND_SPRITE_NAME;
                break;
            case ExchangeType.Friend_Point:
                strGold = FRIENDPOINT_SPRITE_NAME;
                break;
            case ExchangeType.Item:
                strIcon = ConstDataUtil.GetItemIcon(iID);
                break;
            case ExchangeType.Card:
                strIcon = ConstDataUtil.GetCardIcon(iID);
                break;
            case ExchangeType.Fragment:
                strIcon = ConstDataUtil.GetItemIcon(iID);
                break;
            case ExchangeType.DropTable:
                strIcon = ConstDataUtil.GetItemIcon(iID);
                break;
            default:
                strGold = "U_SHARE_124";
                break;
        }

        // Currency-style rewards show a sprite, a count and the count's background; icon rewards
        // show only the loaded icon.
        NGUITools.SetActive(GoldIcon.gameObject, strGold != null);
        NGUITools.SetActive(LabelNum.gameObject, strGold != null);
        NGUITools.SetActive(NumBackground.gameObject, strGold != null);
        NGUITools.SetActive(ItemIcon.gameObject, strIcon != null, false);
        if (strIcon != null)
        {
            ItemIcon.Load(AssetHelper.GetIconPath(strIcon));
        }
        if (strGold != null)
        {
            GoldIcon.spriteName = strGold;
            LabelNum.text = iNum.ToString();
        }
    }

    public void OnLongPress()
    {
        // Fragment rewards open no popup.
        if (m_eType == ExchangeType.Item 
            || m_eType == ExchangeType.DropTable)
        {
            BackpackItem item = BackpackItem.CreateNewItem(ID, (short)Num);
            Singleton<UIManager>.Instance.Popup(item.IsEquipment() ? UIName.EquipmentDetail : UIName.ItemDetail, item);
        }
        else if (m_eType == ExchangeType.Card)
        {
            CardInfo info = new CardInfo();
            info.m_iCardID = ID;
            CARD_DATA cardFix = ConstDataUtil.GetRowData<CARD_DATA>(ID);
            CardItem card = new CardItem(info, cardFix);
            Singleton<UIManager>.Instance.Popup(UIName.SimpleCardDetail, card);
        }
        else if (m_eType == ExchangeType.Fragment)
        {

        }
    }

    /// <summary>
    /// A slot with no delay moves up by AniPos, a delayed one moves down by it; the hunt screen
    /// gives the chosen slot no delay. Delays below 0.01 count as none.
    /// </summary>
    public void ShowAnimation(float duration, float delay)
    {
        TweenPosition tweenPosition = ResultObj.GetComponent<TweenPosition>();
        if (tweenPosition == null)
        {
            tweenPosition = ResultObj.AddComponent<TweenPosition>();
        }
        tweenPosition.from = InitPos;
        tweenPosition.to = InitPos + AniPos;
        if (delay > 0.01f)
        {
            tweenPosition.to = InitPos - AniPos;
        }
        tweenPosition.duration = duration;
        tweenPosition.delay = delay;
        tweenPosition.ResetToBeginning();
        tweenPosition.PlayForward();
        EventDelegate.Set(tweenPosition.onFinished, OnAnimationFinishHandler);
    }
    /// <summary>
    /// Rewinds the tween so the slot is back at InitPos before it is hidden.
    /// </summary>
    public void OnAnimationFinishHandler()
    {
        UITweener.current.ResetToBeginning();
        NGUITools.SetActive(ResultObj, false);
    }

    /// <summary>
    /// Spawns the shared reward effect under the slot and attaches FXPlayEndDetector to it.
    /// </summary>
    private void AddFx()
    {
        if (rewardFxObjectPrefab)
        {
            rewardFxObject = NGUITools.AddChild(ResultObj, rewardFxObjectPrefab);

            if (rewardFxObject != null)
            {
                rewardFxObject.SetActive(true);
                rewardFxObject.AddComponent<FXPlayEndDetector>();
            }
        }
    }
    /// <summary>
    /// Destroys the TweenPosition, so the next ShowAnimation adds a fresh one.
    /// </summary>
    public void Reset()
    {
        Background.spriteName = NORMAL_BACKGROUND;
        TweenPosition tweenPosition = ResultObj.GetComponent<TweenPosition>();
        if (tweenPosition)
        {
            tweenPosition.ResetToBeginning();
            Destroy(tweenPosition);
        }
        NGUITools.SetActive(ResultObj, false);
    }
}
