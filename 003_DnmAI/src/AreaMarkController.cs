/*
 * Shows an area's name and one status icon. The icon is the new mark, else the clear mark, else
 * the emergency mark when the area has elite scenes and every normal scene is cleared, else none.
 * The icon is enabled only when a sprite name is set and the sprite is valid.
 */
using UnityEngine;

public class AreaMarkController : MonoBehaviour {
	
	private const string NEW_MARK_NAME = "U_MAIN_002_FUN_23";
	
	private const string CLEAR_MARK_NAME = "U_MAIN_002_FUN_22";
	
	private const string EMERGENCY_MARK_NAME = "U_SHARE_109";

	public UISprite markIcon;
	
	public UILabel nameField;
	
	public TweenEffect showEffect;

	private void Start() {
	
	}

	public void UpdateMark(AreaItem item) {
		nameField.text = ConstDataUtil.GetAreaName(item.LocationID);

		if (item.IsNew) {
			markIcon.spriteName = NEW_MARK_NAME;
		}
		else if (item.IsClear) {
			markIcon.spriteName = CLEAR_MARK_NAME;
		}
		else {
			bool emergency = false;
			
			if (item.EliteSceneList != null && item.EliteSceneList.Count > 0) {
				emergency = true;
				foreach (SceneItem scene in item.NormalSceneList) {
					if (!scene.IsClear) {
						emergency = false;
						break;
					}
				}
			}

			if (emergency) {
				markIcon.spriteName = EMERGENCY_MARK_NAME;
			}
			else {
				markIcon.spriteName = null;
			}
		}

		markIcon.enabled = !string.IsNullOrEmpty(markIcon.spriteName) && markIcon.isValid;
		if (markIcon.enabled) {
			markIcon.MakePixelPerfect();
		}
	}
}
