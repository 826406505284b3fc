/*
 * Fills a PVP daily reward row from an achievement: the reward item, amount, claim state and
 * condition text. When no PVP row matches, it stops right after storing the data.
 */
using UnityEngine;
using DivinaMProtocol;
using DivinaMProtocol.Common;

public class PVPDailyRewardListItem : RewardListItem {
	public GameObject objRewardIcon;
	
	public UILabel labelCondition;
	
	public UILabel labelRewardNum;
	
	public void SetData(ACHIEVEMENT data) {
		parentData = data;
		
		PVP pvpData = ConstDataUtil.GetRowData<PVP>(ConstDataUtil.HalfToFull(data.n_VALUE_1, 20));
		if (pvpData == null) {
			return;
		}
		
		// The byte cast keeps the low 8 bits of the item type, so 258 maps to 2.
		SetRewardItem((ExchangeType)(byte)data.n_ITEMTYPE, data.n_QUANTITY, data.n_QUANTITY2);
		labelRewardNum.text = data.n_QUANTITY2.ToString();
		
		// The amount defaults to the second quantity. Currency types show the first quantity, and
		// Action_Point shows a UI text when that quantity is -1.
		switch ((ExchangeType)(byte)data.n_ITEMTYPE) {
			case ExchangeType.Friend_Point:
			case ExchangeType.Diamond:
			case ExchangeType.Gold:
				labelRewardNum.text = data.n_QUANTITY.ToString();
				break;
				
			case ExchangeType.Action_Point:
				labelRewardNum.text = (data.n_QUANTITY == -1) ? ConstDataUtil.GetUIText(963) : data.n_QUANTITY.ToString();
				break;
		}	
		
		AchievementUtility.AchievementStatus status = ModuleBase<AchievementModule>.Instance.GetAchievementStatus(data);
		SetRetrieveItem(status);

		labelCondition.text = ModuleBase<AchievementModule>.Instance.GetAchievementText(data.n_ID);
		
		NGUITools.SetActive(objRewardIcon, true);
	}
}
