/*
 * Shows one battle reward slot that hides the reward behind a placeholder tween and then reveals
 * it. Start hooks ShowFx to the tween's finish, and AddFx attaches an effect child that stays
 * hidden until then. ShowFx plays the effect, while SkipFx hides it and unhooks ShowFx. Both then
 * call ShowReward, which sets the new and puzzle badges and unlocks long-press detail popups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleSpoilsItem : MonoBehaviour
{
    public DNMIcon rewardIcon;
    public UITweener placeHolder;
    public UISprite amountSprite;
    public UISprite puzzleSprite;
    public UISprite newSprite;
    public UISprite chestSprite;
    public bool bNewRole = false;
    public bool bPuzzle = false;

    /// <summary>
    /// Clone made by AddFx; stays null if AddFx got null or the clone failed, so both reveal paths
    /// check it.
    /// </summary>
    private GameObject rewardFxObject;

    public int rewardID;

    /// <summary>
    /// Set only by ShowReward; until then OnLongPress ignores presses.
    /// </summary>
    bool isFxEnd = false;

    // Use this for initialization
    void Start()
    {
        EventDelegate.Add(placeHolder.onFinished, new EventDelegate.Callback(ShowFx));
    }

    public void AddFx(GameObject fxObject)
    {
        if (fxObject == null)
            return;

        rewardFxObject = NGUITools.AddChild(gameObject, fxObject);
        if (rewardFxObject == null)
            return;

        // Kept hidden so the effect appears only when ShowFx runs.
        rewardFxObject.SetActive(false);
    }

    public void ShowFx()
    {
        if (rewardFxObject != null)
            rewardFxObject.SetActive(true);

        placeHolder.gameObject.SetActive(false);

        ShowReward();
    }
    
    public void SkipFx()
    {
        if (rewardFxObject != null)
            rewardFxObject.SetActive(false);

        // Unhooks ShowFx so a later tween finish does not turn the skipped effect back on.
        EventDelegate.Remove(placeHolder.onFinished, new EventDelegate.Callback(ShowFx));

        placeHolder.gameObject.SetActive(false);

        ShowReward();
    }

    private void ShowReward()
    {
        if (bNewRole)
            newSprite.gameObject.SetActive(true);
        else
            newSprite.gameObject.SetActive(false);

        if (bPuzzle)
            puzzleSprite.gameObject.SetActive(true);
        else
            puzzleSprite.gameObject.SetActive(false);

        isFxEnd = true;
    }
    
    public void OnLongPress()
    {
        if (!isFxEnd)
            return;

        if (rewardIcon == null)
            return;

        switch (rewardIcon.Type)
        {
            case DNMIcon.IconType.ITEM:
                BackpackItem item = ModuleBase<ItemModule>.Instance.FindItemByID(rewardID);
                if (item != null)
                {
                    Singleton<UIManager>.Instance.Popup(item.IsEquipment() ? UIName.EquipmentDetail : UIName.ItemDetail, item, false, false, false);
                }
                break;
            case DNMIcon.IconType.CARD:
                CardItem card = null;
                // For puzzle rewards a card is built from the card table row for rewardID rather
                // than looked up among owned cards.
                if (bPuzzle)
                {
                    CARD_DATA cardData = Galnevia.Common.ConstDataReader.Instance.GetRowByFullID<CARD_DATA>(rewardID);
                    if (cardData != null)
                    {
                        DivinaMProtocol.Common.CardInfo info = new DivinaMProtocol.Common.CardInfo();
                        info.m_iCardID = rewardID;

                        card = CardItem.CreateCardItem(info, BaseCard.eCardType.PLAYERCARD);
                    }
                }
                else
                {
                    card = ModuleBase<CardModule>.Instance.FindCardByCardID(rewardID);
                }

                if (card != null)
                {
                    // Puzzle rewards open the fragment view, other cards the simple card view.
                    Singleton<UIManager>.Instance.Popup(bPuzzle ? UIName.MyFragmentDetail : UIName.SimpleCardDetail, card, false, false, false);
                }
                break;
        }
    }
}
