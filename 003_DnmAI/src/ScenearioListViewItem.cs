/*
 * List row view that sets its name label and switches the state sprite to one of two fixed sprite
 * names for the clear and new states.
 */
using UnityEngine;

public class ScenearioListViewItem : UIListViewItem 
{
    public UILabel SceneArioName;
    public UISprite Attribute;
    public UISprite State;

    public void SetNameText(string s)
    {
        SceneArioName.text = s;
    }

	public void ShowClear(){
		State.spriteName = "U_MAIN_002_FUN_17";

	}

	public void ShowNew(){
		State.spriteName = "U_MAIN_002_FUN_18";
		
	}

	public void ChangeAttrbute(int type){
	}
}
