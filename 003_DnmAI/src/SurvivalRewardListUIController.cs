/*
 * Survival reward list page. Each show writes the player's current survival points, clears the
 * container and adds every SURVIVE_GIFT row of the configured group before laying out the grid.
 * The container is the SurvivalRewardListContainer on the same object, fetched in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class SurvivalRewardListUIController : UIViewContainer
{
    private SurvivalRewardListContainer container;

    public UILabel CurrentScore;

    #region implemented abstract members of UIViewContainer

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(443);
        }
    }

    protected override void OnShow(object info)
    {
        CurrentScore.text = ConstDataUtil.GetUIText(434, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.SurvivalPoint);
        container.ClearData();
        if( container == null )
        {
            container = GetComponent<SurvivalRewardListContainer>();
        }
        int groupID = ConstDataUtil.GetIVariable("SURVIVE_GIFT_GROUP_ID");
        List<SURVIVE_GIFT> tempList = ConstDataUtil.DataReader.GetTable("SURVIVE_GIFT").ListRows<SURVIVE_GIFT>();
        // Rows are walked from last to first, so they are added in reverse table order.
        for( int i = tempList.Count - 1; i > -1; --i )
        {
            // Only gifts whose group ID equals the SURVIVE_GIFT_GROUP_ID variable are listed.
            if( tempList[i].n_GROUP_ID == groupID )
            {
                container.AddReward(tempList[i], false);
            }
        }
        container.ResetPosition();
    }

    protected override void OnHideLater()
    {
    }

    protected override void OnHide()
    {
    }

    protected override void OnReset()
    {
    }

    protected override void OnShowLater()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        if (container == null)
        {
            container = GetComponent<SurvivalRewardListContainer>();
        }
    }

    #endregion
}
