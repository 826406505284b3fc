/*
 * Renders one activity row in a list. The Data setter stores an ActivityGroupData, and Redraw
 * fills the labels and banner from two constant tables and the world module's stage list. Clicking
 * the row opens the activity's sub-page for its group ID.
 */
using UnityEngine;
using DivinaMProtocol;

public class ActivityListViewItem : AbstractItemRenderer
{
	public UILabel activityType;
	public UILabel activityName;
	public UILabel activityTime;
	public UILabel activityCost;
	
	public UISprite backgroundSprite;
	
	private ActivityGroupData activity;
	
	public GameObject groupAPCost; // 不需要顯示耐力value
	
	// 活動類型 1:金錢籌碼 2:桃子種子 3:神仙獎勵 4:心法袖套
	private enum ACTIVITY_BANNER_TYPE
	{
		NONE = 0,
		MONEY = 1,
		FERTILIZER = 2,
		EXP = 3,
		SKILL = 4,
		ROLE = 5,
	}
	
	/// <summary>
	/// Any value that is not an ActivityGroupData leaves activity null, so Redraw then returns
	/// without drawing.
	/// </summary>
	public override object Data {
		set {
			activity = value as ActivityGroupData;
			base.Data = activity;
		}
	}
	
	protected override void Redraw ()
	{
		if (this.activity == null)
			return ;
		
		SCHEDULE_ACTIVITY_NAME activityName = ConstDataUtil.GetRowData<SCHEDULE_ACTIVITY_NAME>(ConstDataTables.SCHEDULE_ACTIVITY_NAME, activity.iGroupID);
		if (activityName != null)
		{
			StageItem stageInfo = ModuleBase<WorldModule>.Instance.FindStageByID(activity.m_iStageID);
			if ( stageInfo != null )
			{
				// Cost is written only when both the name row and the stage exist; otherwise the
				// label keeps whatever text it had before.
				activityCost.text = stageInfo.Cost.ToString();
			}
			
			this.activityType.text = activityName.s_TYPE_NAME;
			this.activityName.text = activityName.s_NAME;
			// Remaining seconds are expiry minus current server time; for example, expiry 1000 and
			// now 400 gives 600.
			this.activityTime.text = DNMTimerManager.GetRemainTimeText((int)activity.m_iExpireTime-ServerTime.UnixTimeStamp, TEXT_ID.ACTIVITY_TIME_TEXT);
		}
		else
		{
			this.activityType.text = string.Empty;
			this.activityName.text = string.Empty;
			this.activityTime.text = string.Empty;
		}
		
		SCHEDULE_ACTIVITY activityData = ConstDataUtil.GetRowData<SCHEDULE_ACTIVITY>(ConstDataTables.SCHEDULE_ACTIVITY, activity.m_iActivityID);
		if(activityData != null)
		{
			// The {0:00} format pads the banner type to two digits, so type 3 becomes
			// U_MAIN_021_03.
			this.backgroundSprite.spriteName = string.Format("U_MAIN_021_{0:00}", activityData.n_BANNER_TYPE);
		}
		
		// The AP cost group is hidden on every redraw, even when a cost was written above.
		NGUITools.SetActive(this.groupAPCost, false);
	}
	
	public void OnClick ()
	{
		if (this.activity != null) {
			Singleton<UIManager>.Instance.OpenNextPage(UIName.SubActivity, this.activity.iGroupID);
		}
	}
}
