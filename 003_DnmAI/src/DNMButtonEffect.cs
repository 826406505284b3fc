/*
 * On click, dispatches the shared buttonClickUIEvent and plays the fixed click sound, whatever the
 * button's state.
 */
using UnityEngine;

public class DNMButtonEffect : MonoBehaviour {

    private const string CLICK_SOUND_NAME = "SHARE_SOUND_01";

	/// <summary>
	/// 按钮效果
	/// </summary>
	void OnClick () 
    {		
		GameEventManager.DispatchEvent(new UIEvent("buttonClickUIEvent", this));

        // 播放点击音效( 全局设置 )
        DNMTools.PlaySound(CLICK_SOUND_NAME);
	}
}
