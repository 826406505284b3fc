/*
 * Shows an area's bonus icon and, while it is pressed, a tooltip of its bonus list. PlayBonus
 * stores the list and shows the object. One bonus gets a fixed icon, while several cycle, and each
 * end of showEffect calls PlayNext for the next entry. The cycle lasts until StopBonus stops the
 * effect and hides the object, which OnDisable also does.
 */
using System.Collections.Generic;
using UnityEngine;
using DivinaMProtocol;
using DivinaMProtocol.Common;

public class AreaBonusController : MonoBehaviour {
	
	public UISprite mainIcon;
	
	public TweenEffect showEffect;

	private int index;
	
	private List<BonusAreaData> bonusList;
	
	public void OnPress(bool isPress) {
		if (isPress) {
			TooltipBase<List<BonusAreaData>>.Show(gameObject, bonusList);
		}
		else {
			TooltipBase<List<BonusAreaData>>.Hide(false);
		}
	}
	
	private void OnDisable() {
		StopBonus();
	}
	
	public void StopBonus() {
		showEffect.Stop();
		NGUITools.SetActive(gameObject, false, false);
	}
	
	public void PlayBonus(List<BonusAreaData> bonusList) {
		this.bonusList = bonusList;
		
		if (bonusList.Count > 0) {
			NGUITools.SetActive(gameObject, true, false);
			
			if (bonusList.Count == 1) {
				mainIcon.spriteName = GetSpriteName((BonusMapType)bonusList[0].m_iBonusType);
				mainIcon.MakePixelPerfect();
			}
			else {
				// Starts at -1 so the first increment shows entry 0; with 3 bonuses the order runs
				// 0, 1, 2, 0 and so on.
				index = -1;
				PlayNext();
			}
		}
	}
	
	private void PlayNext() {
		++index;
		
		if (index >= bonusList.Count) {
			index = 0;
		}
		
		BonusAreaData data = bonusList[index];
		
		mainIcon.spriteName = GetSpriteName((BonusMapType)data.m_iBonusType);
		mainIcon.MakePixelPerfect();
		
		showEffect.Execute(ShowEffectEndHandler);
	}
	
	private void ShowEffectEndHandler(IOperation op) {
		PlayNext();
	}
	
	private string GetSpriteName(BonusMapType type) {
		string spname = string.Empty;
		switch (type) {
			case BonusMapType.Gold:
				spname = "U_MAIN_FUN_04";
				break;

			case BonusMapType.AP:
				spname = "U_MAIN_FUN_05";
				break;

			case BonusMapType.EXP:
				spname = "U_MAIN_FUN_02";
				break;

			case BonusMapType.Drop:
				spname = "U_MAIN_FUN_03";
				break;
		}
		return spname;
	}
}
