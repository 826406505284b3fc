/*
 * Draws one row of the facility list: an icon, a name from config table 524, a level text, and a
 * tint showing whether the facility is available. Setting Data moves the level-change subscription
 * from the old item to the new one, so a level change on the bound item invalidates and redraws
 * only this row. A click sets the owning list's selected index to this row's data index.
 */
using System;
using UnityEngine;

public class FacilityItemRenderer : AbstractItemRenderer
{
    #region 参数
	public Color disableColor;
    public UILabel NameField;
    public UILabel LevelField;
    public DNMIcon IconLoader;
	public GameObject InfoView;
    public ColorController colorController;
    #endregion

    #region 字段
	private FacilityItem item;
    #endregion

    #region public
    public override object Data
    {
        set 
        {
            // Unhooking the previous item keeps a reused renderer from redrawing for an item it no
            // longer shows.
            if (null != item)
            {
                item.LevelChangeEvent -= LevelChangeHandler;
            }
            
            item = value as FacilityItem;
            
            if (null != item)
            {
                item.LevelChangeEvent += LevelChangeHandler;
            }

            base.Data = item;
        }
    }


    #endregion

    #region 事件

    void OnClick()
    {
        if (null != listView)
        {
            listView.SelectedIndex = DataIndex;
        }
    }

    #endregion

    #region private

    protected override void Redraw()
    {
        // With no item, or no current level data, the icon is unloaded and the info view is
        // hidden.
        if (null != item && null != item.NowLevelData)
		{
			try
			{
				NGUITools.SetActive(InfoView, true);
				IconLoader.UpdateValue(item.NowLevelData.n_ID);
			    Galnevia.Common.DataRow territoryConfig = ConstDataUtil.DataReader.GetRow(524, item.NowLevelData.n_ID);
			    NameField.text = territoryConfig.Field<string>("s_NAME");
                // A max-level item shows fixed text 540; any other item shows text 539 formatted
                // with its level.
                if (!item.IsMaxLevel)
			    {
			        LevelField.text = ConstDataUtil.GetUIText(539, item.Level);
			    }
			    else
			    {
			        LevelField.text = ConstDataUtil.GetUIText(540);
			    }

                // 变色
                if (colorController != null)
                {
                    // Colour is reset for available facilities and set to disableColor otherwise.
                    if (TerritoryModule.CheckFacilityAvaiable(item))
                    {
                        colorController.ResetColor();
                    }
                    else
                    {
                        colorController.ChangeColor(disableColor);
                    }
                }
			}
			catch(Exception ex)
			{
				// Any failure while filling the row hides the info view and resets the tint, so
				// the row does not keep a stale disabled colour.
				Debug.LogException(ex);
				NGUITools.SetActive(InfoView, false);
                // 防止变色 出异常
                if (colorController != null)
                {
                    colorController.ResetColor();
                }
			}
		}
		else
		{
			IconLoader.UnloadAndStop();
			NGUITools.SetActive(InfoView, false);
		}
    }
	
	private void LevelChangeHandler(int level)
	{
		// A change to the bound item's level marks this row for redraw through Invalidate(false).
		Invalidate(false);
	}
    #endregion
}
