/*
 * Plays a sound as the scrollbar value changes under a press: once when the press starts, then at
 * most every half second of real time while changes continue.
 */
using UnityEngine;

public class DNMScrollbar : UIScrollBar {

    private float prevTime;
	// 是否已按下
	private bool isPress;
	
	protected override void OnStart () {
        
	    EventDelegate.Add (this.onChange, new EventDelegate.Callback(ChangeHandler));

        prevTime = Time.realtimeSinceStartup;
		isPress = false;
	    base.OnStart ();
	}

    private void ChangeHandler()
    {        
        bool isPressed = UIHelper.IsPressed;
        float time = Time.realtimeSinceStartup;

		// 按下调整,每触发一次发一个音效
        if ((isPressed && !isPress) || (isPressed && time - prevTime > .5f))
        {
            DNMTools.PlaySound("SHARE_SOUND_03");
            prevTime = time;
        }
		
		isPress = isPressed;
    }
}
