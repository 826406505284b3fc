/*
 * Lets the player pick a starting actor from a male list and a female list shown on Plate, and
 * reports the choice as an index. Awake builds card items for the starting actor IDs and splits
 * them into the two lists. The gender buttons swap the list on Plate, and each time the plate's
 * tween ends, the front actor's tip and name are read and confirming is enabled. Confirming plays
 * that actor's attack animation with clicks blocked, and ConfirmActorEvent is raised when the
 * animation finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DivinaMProtocol.Common;
using Galnevia.Common;

public class SelectActorController : UIView
{
    /// <summary>
    /// This texture is also queued in the boot drama's second download batch, and OnShow reads it
    /// from local assets.
    /// </summary>
    private const string LOGIN_BACKGROUND_NAME = "U_LOGIN_002_05";

    #region Inspector
    public ActorPlateController2 Plate;
    public UIButton MaleBtn;
    public UIButton FemaleBtn;
    public UILabel HelpTipField;
    public UILabel NameField;
    public UIButton ConfirmBtn;
    public MeshRenderer background;
    #endregion

    public event Action<int> ConfirmActorEvent;

    private List<CardItem> maleList;
    private List<CardItem> femaleList;
    /// <summary>
    /// The full list in starting-ID order; ConfirmActorEvent reports indexes into this list.
    /// </summary>
    private List<CardItem> actorList;

    /// <summary>
    /// Non-null only while the confirm animation runs, which blocks a second confirm.
    /// </summary>
    private ActorRender selectedActor;

    protected override void Awake()
    {
        base.Awake();

        actorList = CreateCardItems(ModuleBase<PlayerDataModule>.Instance.ListInitActorIDs());
        maleList = new List<CardItem>();
        femaleList = new List<CardItem>();

        int count = actorList.Count;
        // The split goes by position: even indexes go to male and odd indexes to female, so IDs
        // [a, b, c, d] give male [a, c] and female [b, d].
        for (int i = 0; i < count; i++)
        {
            if (i % 2 == 0)
            {
                maleList.Add(actorList[i]);
            }
            else
            {
                femaleList.Add(actorList[i]);
            }
        }

        Plate.EndTweenEvent += ActorChangeHandler;
        Plate.StartTweenEvent += CleanHelpTip;
        EventDelegate.Add(MaleBtn.onClick, MaleBtnClickHandler);
        EventDelegate.Add(FemaleBtn.onClick, FemaleBtnClickHandler);
        UIEventListener.Get(ConfirmBtn.gameObject).onClick += ConfirmHandler;
    }

    protected override void OnShow(object info)
    {
        background.material.mainTexture = Singleton<AssetManager>.Instance.GetAssetFromLocal<Texture>(AssetHelper.GetTexture(LOGIN_BACKGROUND_NAME), true, false);
    }

    protected override void OnShowLater()
    {
        // The male list is shown first.
        MaleBtnClickHandler();
        ActorChangeHandler();
    }

    protected override void OnReset()
    {
        CleanHelpTip();
    }

    private void ActorChangeHandler()
    {
        // Only the actor in front on the plate is described; with no such actor the labels clear
        // and confirm stays off.
        CardItem item = Plate.FirstActor != null ? Plate.FirstActor.CurrentCardItem : null;

        if (item != null)
        {
            try
            {
                // Any failure while reading the row is logged and leaves confirm disabled.
                DataRow row = ConstDataUtil.DataReader.GetRow(508, item.CardID);
                HelpTipField.text = row.Field<string>("s_TIP");
                NameField.text = row.Field<string>("s_NAME");
                ConfirmBtn.isEnabled = true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                CleanHelpTip();
            }
        }
        else
        {
            CleanHelpTip();
        }
    }

    private List<CardItem> CreateCardItems(List<int> cardIDs)
    {
        if (cardIDs == null) { return null; }

        List<CardItem> list = new List<CardItem>(cardIDs.Count);
        //Mock
        CardInfo card = new CardInfo();
        // One shared CardInfo backs every item, so items differ only in their CARD_DATA row.
        foreach (int id in cardIDs)
        {
            CARD_DATA cardData = ConstDataUtil.GetRowData<CARD_DATA>(id);
            CardItem item = new CardItem(card, cardData);
            list.Add(item);
        }

        return list;
    }

    private void CleanHelpTip()
    {
        HelpTipField.text = string.Empty;
        NameField.text = string.Empty;
        ConfirmBtn.isEnabled = false;
    }

    private void FemaleBtnClickHandler()
    {
        // Switching is ignored while the plate is moving, and the pressed button is disabled so
        // the list already shown can't be loaded again.
        if(Plate.IsRunning)
        {
            return;
        }

        FemaleBtn.isEnabled = false;
        MaleBtn.isEnabled = true;
        Plate.Show(femaleList, PlateShowEndHandler);
        CleanHelpTip();
    }

    private void MaleBtnClickHandler()
    {
        if (Plate.IsRunning)
        {
            return;
        }

        FemaleBtn.isEnabled = true;
        MaleBtn.isEnabled = false;
        Plate.Show(maleList, PlateShowEndHandler);
        CleanHelpTip();
    }

    private void PlateShowEndHandler(UIView view)
    {
        ActorChangeHandler();
    }

    private void ConfirmHandler(GameObject go)
    {
        if (Plate.FirstActor == null || Plate.IsRunning)
        {
            return;
        }

        if (selectedActor != null)
        {
            return;
        }

        selectedActor = Plate.FirstActor;
        // Clicks are blocked across the UI until the attack animation finishes.
        UIHelper.UseClick = false;
        selectedActor.Content.OnFinish += ConfirmActorEndHandler;
        selectedActor.Content.PlayAnimation(ActorAnimation.ATK);
    }

    private void ConfirmActorEndHandler()
    {
        UIHelper.UseClick = true;

        if (selectedActor == null)
        {
            return;
        }

        selectedActor.Content.OnFinish -= ConfirmActorEndHandler;
        CardItem card = selectedActor.CurrentCardItem;
        selectedActor = null;

        if (ConfirmActorEvent != null)
        {
            // The index is into the full actorList, not the gender list: the second female item is
            // actorList[3], so it reports 3.
            ConfirmActorEvent(actorList.IndexOf(card));
        }
    }
}
