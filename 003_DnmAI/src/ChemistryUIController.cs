/*
 * Lists chemistries in a scrolling view. ChemistryUIController takes either a card, whose
 * chemistries are looked up with that card as head, or a plain list of chemistry IDs with head 0.
 * It wraps each ID in a ChemistryData and gives the list to the list view. Each
 * ChemistryListViewItem then shows the name and tip from the ASSEMBLE_NAME table and up to four
 * required cards, with the head card first and locked cards masked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Galnevia.Common;

/// <summary>
/// Pairs a chemistry ID with the card it is shown for; a headCardID of 0 means no card is placed
/// first.
/// </summary>
public class ChemistryData {
    public int headCardID;
    public int ChemistryID;
}

public class ChemistryListViewItem : AbstractItemRenderer {

    public UILabel labelChemistryName;
    public UILabel labelChemistryTip;
    public ChemistryIconRenderer[] Comrade;
    private int srcChemistryID;

    protected override void Redraw() {
        if (data is ChemistryData) {
            ChemistryData rspData = data as ChemistryData;
            SetData(rspData.headCardID, rspData.ChemistryID);
        } 
    }

    public void SetData(int srcCardID, int chemistryID) {

        //set  name--
        var chemistryData = ConstDataReader.Instance.GetRow("ASSEMBLE_NAME", chemistryID);
        if (chemistryData != null) {
            
            labelChemistryName.text = chemistryData.Field<string>("s_NAME");
            labelChemistryTip.text = chemistryData.Field<string>("s_TIP");
        } else {
            // A chemistry ID with no table row shows a blank name and tip.
            labelChemistryName.text = string.Empty;
            labelChemistryTip.text = string.Empty;
        }

        //  fill cards--
        foreach (var icon in Comrade) {
            // Every icon is cleared and hidden first, so slots not filled below do not keep data
            // from a previous row.
            icon.ItemID = 0;
            NGUITools.SetActive(icon.gameObject, false);
        }
        var lstCardId = ModuleBase<PartyModule>.Instance.GetChemistryRequiredComrade(chemistryID);
        if (lstCardId != null ) {
       
            // The head card goes into slot 0 only if it appears in the required list. Otherwise
            // slot 0 stays hidden while the other cards still start at slot 1.
            if (srcCardID != 0) {

                foreach (var cardId in lstCardId) {
                    if (cardId != srcCardID) {

                        continue;
                    }
                
                    Comrade[0].ItemID = cardId;
                    bool isUnLocked = ModuleBase<CardModule>.Instance.FindCardByCardID(cardId) != null;
                    Debug.Log(isUnLocked);
                    Comrade[0].SetBlackMask(!isUnLocked);
                    NGUITools.SetActive(Comrade[0].gameObject, true);

                }
            }

            // Other cards fill slots starting at 1, or at 0 when there is no head card, skipping
            // the head and stopping at slot index 4. For head 5 and required cards 3, 5, 7, 9 and
            // 11, slot 0 gets 5, slots 1 to 3 get 3, 7 and 9, and 11 is dropped.
            int indexInComrade = srcCardID == 0 ? 0: 1;
            foreach (var cardId in lstCardId) {

                if (indexInComrade >= 4) {

                    break;
                }
                if (cardId == srcCardID) {
                      continue;
                }
                  
                Comrade[indexInComrade].ItemID = cardId;
                // A card counts as unlocked when CardModule finds a card for that ID; locked ones
                // get the black mask.
                bool isUnLocked = ModuleBase<CardModule>.Instance.FindCardByCardID(cardId) != null;
                Debug.Log(isUnLocked);
                Comrade[indexInComrade].SetBlackMask(!isUnLocked);
                NGUITools.SetActive(Comrade[indexInComrade].gameObject, true);
                ++indexInComrade;
            }
        

        }



    }

}

public class ChemistryUIController : UIViewContainer {
    public UIButton btnClose;
    public UIItemList listView;
    public DNMScrollbar scrollbar;
    public override string Title { get { return string.Empty; } }

    protected override void Awake() {
        base.Awake();
        UIEventListener.Get(btnClose.gameObject).onClick += CloseHandler;
    }
    protected override void OnShow(object info)
    {
        IsCloseable = true;
        var card = info as BaseCard;
        if (card != null) {
            SetData(card);
        }

        if (info is List<int>) {
            SetData(info as List<int>);
        }
    

    }

    private void BlackMaskClickHandler() {
        Singleton<UIManager>.Instance.Close(this);
    }


    protected override void OnShowLater() {
        // Resets the scrollbar to 0 each time the view is shown.
        scrollbar.value = 0f;
    }

    public void SetData(BaseCard card) {

        var listChemistries = ModuleBase<PartyModule>.Instance.GetChemistries(card.CardID);
        SetData(listChemistries, card.CardID);
    } 
    private void SetData(List<int> listChemistries, int headCard = 0) {
        // A null list leaves the list view's current data in place.
        if (listChemistries != null ) {
            Debug.Log(listChemistries.Count);

            List<ChemistryData> listToShow = new List<ChemistryData>();
            foreach (var chemistryID in listChemistries) {
                listToShow.Add(new ChemistryData { headCardID = headCard, ChemistryID = chemistryID });
            }

            listView.DataProvider = listToShow;
            listView.Invalidate(true);
            listView.Refresh(true);
        }

    }


    private void CloseHandler(GameObject go) {

        UIManager.Instance.Close(UIName.Chemistry);
    }

}
