/*
 * Forwards a click on this facility entry to the controller as a ShowUpgradeUI message carrying
 * this game object, but only when type is above zero.
 */
using UnityEngine;

public class DevelopFacilityData : MonoBehaviour {
    public UISprite facilityIconSprite;
    public UILabel nameLabel;
    public UILabel levelLabel;
    public UISprite backgroundSprite;
    public int type;
    public int level;
    public DevelopUIController developUIController;
	
	private void OnClick()
	{
		if (0 >= type)
		{
			return; 	
		}
		
		developUIController.SendMessage ("ShowUpgradeUI", gameObject);
		Debug.Log("Click");
	}
	
}
