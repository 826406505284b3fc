/*
 * Shows one achievement: its condition icon, description and reward text, plus either an x/y
 * progress label or a finish sprite, depending on the counter read from the achievement module.
 */
using UnityEngine;
using DivinaMProtocol;

public class ActivityQuestActivityIcon : AbstractItemRenderer
{
	public DNMIcon Icon;
	public UISprite SpriteFinish;
	public UILabel Label1;
	public UILabel Label2;
	public UILabel LabelProgress;

	protected override void Redraw()
	{
		// Any data that is not an ACHIEVEMENT leaves the icon as it was.
		if(this.data == null || !(this.data is ACHIEVEMENT))
		{
			return ;
		}
	
		ACHIEVEMENT achievement = this.data as ACHIEVEMENT;
		
		this.Icon.UpdateValue(new object[] { achievement.n_CONDITION_TYPE });
		
		int count = ModuleBase<AchievementModule>.Instance.GetAchievementCountByCounterID(achievement.n_COUNT_GROUP);
		// A count of 3 with n_COUNT 5 shows "3/5". Any count of 5 or more hides the label and
		// shows the finish sprite instead.
		if( count >= achievement.n_COUNT )
		{
			NGUITools.SetActive(this.LabelProgress.gameObject, false);
			NGUITools.SetActive(this.SpriteFinish.gameObject, true);
		}
		else
		{
			NGUITools.SetActive(this.LabelProgress.gameObject, true);
			this.LabelProgress.text = string.Format("{0}/{1}", count, achievement.n_COUNT);
			NGUITools.SetActive(this.SpriteFinish.gameObject, false);
		}
		
		this.Label1.text = ModuleBase<AchievementModule>.Instance.GetAchievementText(achievement.n_ID);
		this.Label2.text = ConstDataUtil.GetUIText(TEXT_ID.ACHIEVEMENT_REWARD_STRING, achievement.n_QUANTITY);
	}
}
