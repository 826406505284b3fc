using System;
using UnityEngine;

/// <summary>
/// A page for receiving free AP from other players. The giver list is fetched from SocialModule
/// only when it is not already marked updated, and CheckCreated holds the page until it is. Awake
/// wires the clear, retrieve and retrieve-all buttons, and clearing simply resets the selector's
/// selection.
/// </summary>
public class RetrieveComplimentaryAPListUIController : AdventurerListUIController
{
    public UILabel labelDailyReceiveCounts;
    public UIButton RetrieveBtn;
    public UIButton RetrieveAllBtn;
    public UIButton CleanSelectionBtn;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(1083);
        }
    }

    public override void Show(object data = null, Action<UIView> callback = null, bool useTransition = true)
    {
        // Unlike the other list pages, base.Show runs before the request, and the request is
        // skipped when IsAPGiverUpdated is already true.
        base.Show(data, callback, useTransition);
        if (!ModuleBase<SocialModule>.Instance.IsAPGiverUpdated)
        {
            ModuleBase<SocialModule>.Instance.GetMyComplimentaryAPGiverList();
        }  
    }

    public override bool CheckCreated()
    {
        return base.CheckCreated() && ModuleBase<SocialModule>.Instance.IsAPGiverUpdated;
    }

    protected override void Awake()
    {
        UIEventListener.Get(CleanSelectionBtn.gameObject).onClick += CleanSelectionHandler;
        UIEventListener.Get(RetrieveBtn.gameObject).onClick += RetrieveHandler;
        UIEventListener.Get(RetrieveAllBtn.gameObject).onClick += RetrieveAllHandler;
        base.Awake();
    }

    protected override void OnShow(object info)
    {
        RefreshUI();
    }

    private void RefreshUI()
    {

    }

    private void CleanSelectionHandler(GameObject go)
    {
        comradeSelector.CleanSelection();
    }

    private void RetrieveHandler(GameObject go)
    {

    }

    private void RetrieveAllHandler(GameObject go)
    {

    }
}
