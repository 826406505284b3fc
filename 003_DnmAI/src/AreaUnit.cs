/*
 * Renders an area entry in a list: its name, its new, clear or emergency marks, and a text line of
 * its bonuses. Redraw sets the marks from the area's state and fills BonusGroup from BonusModule.
 * With no area, the name is blanked and every mark and the bonus group are hidden. Clicks send
 * OnAreaUnitClick upward with the data.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using DivinaMProtocol;
using DivinaMProtocol.Common;

public class AreaUnit : AbstractItemRenderer {
	
	public GameObject ClearMark;
	
	public GameObject NewMark;

	public GameObject EmergencyMark;

	public UILabel NameField;

	public UILabel BonusField;
	
	public GameObject BonusGroup;
	
	protected override void Redraw() {
		AreaItem item = data as AreaItem;
		
		if (item != null) {
			// The bonus group is hidden first so it stays hidden when the area has no bonus.
			StopBonus();

			NameField.text = ConstDataUtil.GetAreaName(item.LocationID);
			if (item.IsNew) {
				NGUITools.SetActive(NewMark, true);
				NGUITools.SetActive(EmergencyMark, false);
				NGUITools.SetActive(ClearMark, false);
			}
			else if (item.IsClear) {
				NGUITools.SetActive(NewMark, false);
				NGUITools.SetActive(EmergencyMark, false);
				NGUITools.SetActive(ClearMark, true);
			}
			else {
				bool isEmergency = false;
				if (item.EliteSceneList != null && item.EliteSceneList.Count > 0) {
					isEmergency = true;
					foreach (SceneItem scene in item.NormalSceneList) {
						if (!scene.IsClear) {
							isEmergency = false;
							break;
						}
					}
				}
				NGUITools.SetActive(NewMark, !isEmergency);
				NGUITools.SetActive(EmergencyMark, isEmergency);
				NGUITools.SetActive(ClearMark, false);
			}
			
			List<BonusAreaData> list = ModuleBase<BonusModule>.Instance.GetAreaBonus(item.LocationID);
			if (list != null && list.Count > 0) {
				PlayBonus(list);
			}
		}
		else {
			NameField.text = string.Empty;
			NGUITools.SetActive(NewMark, false);
			NGUITools.SetActive(EmergencyMark, false);
			NGUITools.SetActive(ClearMark, false);
			
			StopBonus();
		}
	}
	
	private void OnClick() {
		SendMessageUpwards("OnAreaUnitClick", data);
	}
	
	private void StopBonus() {
		NGUITools.SetActive(BonusGroup, false);
	}
	
	private void PlayBonus(List<BonusAreaData> list) {
		NGUITools.SetActive(BonusGroup, true);
		
		StringBuilder sb = new StringBuilder();
		foreach (BonusAreaData data in list) {
			BonusMapType bType = (BonusMapType)data.m_iBonusType;
			// Values are stored in hundredths: 150 becomes 1.5 for the text.
			float value = (float)data.m_iBonusValue / 100;
			// Each entry is a VIP prefix, empty when none applies, followed by the bonus's named
			// text; entries are joined with no separator.
			sb.Append(GetVIPBonusText(bType) + ConstDataUtil.GetUIText(data.m_iBonusNameID, value));
		}
		
		BonusField.text = sb.ToString();
	}
	
	private string GetVIPBonusText(BonusMapType type) {

		VIPFunction vf = VIPFunction.Count;
		
		switch (type) {
			case BonusMapType.Gold:
				vf = VIPFunction.GoldIncrease;
				break;
		
			case BonusMapType.AP:
				vf = VIPFunction.APDecrease;
				break;
			
			case BonusMapType.EXP:
				vf = VIPFunction.EXPIncrease;
				break;
			
			case BonusMapType.Drop:
				vf = VIPFunction.DropIncrease;
				break;

			default:
				return string.Empty;
		}

		// Types outside the four mapped ones, and VIP functions worth 0 for the player, give no
		// prefix.
		if (ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo.GetFunctionValue(vf) == 0) {
			return string.Empty;
		}

		return ConstDataUtil.GetUIText(650, new object[]{VIPUtility.GetFunctionFixedValue(vf, ModuleBase<PlayerDataModule>.Instance.VIPLevel)});
	}
}
