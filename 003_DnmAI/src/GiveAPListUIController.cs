using UnityEngine;

/// <summary>
/// A free-AP giving page whose only wired action clears the selector's selection. Both buttons are
/// hooked up in Awake before base.Awake runs.
/// </summary>
public class GiveAPListUIController : AdventurerListUIController
{
    public UILabel labelDailyGiveCounts;
    public UIButton GiveBtn;
    public UIButton CleanSelectionBtn;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(1082);
        }
    }

    protected override void Awake()
    {
        UIEventListener.Get(CleanSelectionBtn.gameObject).onClick += CleanSelectionHandler;
        UIEventListener.Get(GiveBtn.gameObject).onClick += GiveHandler;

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

    private void GiveHandler(GameObject go)
    {

    }
}
