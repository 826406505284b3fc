/*
 * Shows the player's progress toward a VIP level. OnShow hides the panel unless it receives a
 * VIPInfo. UpdateInfo then compares the player's total consumption with the diamond threshold for
 * that level, taken from VIPUtility when it has the level and from the passed info otherwise.
 */
using UnityEngine;
using DivinaMProtocol;
using Galnevia.Common;

public class VIPInfoView : UIView
{
    public GameObject infoView;
    public VIPLevelItemRenderer vipRenderer;
    public UIProgressBar vipProgressBar;
    public UILabel remnantField;

    private VIPInfo currentInfo;

    public VIPInfoView() : base() { }

    protected override void OnShow(object info)
    {
        currentInfo = info as VIPInfo;
        if (currentInfo != null)
        {
            NGUITools.SetActive(infoView, true);

            UpdateInfo();
        }
        else
        {
            NGUITools.SetActive(infoView, false);
        }
    }

    private void UpdateInfo()
    {
        // The header shows the player's current VIP info, whatever level was passed in.
        vipRenderer.Data = ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo;

        int fixedValue = currentInfo.GetFunctionValue(VIPFunction.DiamondNum);

        int cashStandard = fixedValue;
        int cashCost = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Consumption;

        VIPInfo standardVipInfo = VIPUtility.GetVIPInfo(currentInfo.Level);
        if (standardVipInfo != null)
        {
            cashStandard = standardVipInfo.GetFunctionValue(VIPFunction.DiamondNum);
        }

        // A threshold of 0 or less counts as full; e.g. 300 of 1000 gives 0.3 and the text
        // "300/1000", while reaching 1000 shows the max-level text.
        float progress = cashStandard > 0 ? (float)cashCost / (float)cashStandard : 1f;
        progress = Mathf.Min(progress, 1f);

        vipProgressBar.value = progress;

        remnantField.text = progress < 1f ? string.Format("{0}/{1}", cashCost, cashStandard) : ConstDataUtil.GetUIText((int)DataTables.UI.VIP_LEVEL_MAX);
    }
}
