/*
 * Detects a quick swipe from an NGUI press and release. If the release comes within timeThreshold
 * seconds of the press, and the camera-space distance measured per detectType reaches
 * minSwipeDist, it messages eventReceiver. It sends left or right by horizontal direction, then
 * sends the full displacement. None of the messages require a receiver.
 */
using UnityEngine;

/// <summary>
/// 滑动侦测器
/// </summary>
public class SwipeDetector : MonoBehaviour
{
    /// <summary>
    /// 检测类型
    /// </summary>
	public enum DetectType
	{
        Both,
        Horizontal,
        Vertical
	}

    /// <summary>
    /// 检测类型
    /// </summary>
    public DetectType detectType;

	/// <summary>
	/// 事件接收者
	/// </summary>
	public GameObject eventReceiver;

    /// <summary>
    /// 向左的函数名
    /// </summary>
	public string slideLeftFunctionName = "OnSlideLeft";

    /// <summary>
    /// 向右的函数名
    /// </summary>
	public string slideRightFunctionName = "OnSlideRight";

	/// <summary>
	/// 滑动方向 向量
	/// </summary>
	public string slideFunctionName = "OnSlide";

	/// <summary>
	/// 滑动的最小像素
	/// </summary>
	public float minSwipeDist = 100;
	
    /// <summary>
    /// 时间阈值
    /// </summary>
	public float timeThreshold = 1;
	
    /// <summary>
    /// 按下的位置
    /// </summary>
	private Vector2 pressPos;

    /// <summary>
    /// 按下的时间
    /// </summary>
	private float pressTime;

	private void Awake()
	{
		if (eventReceiver == null)
		{
			eventReceiver = gameObject;
		}
	}

	/// <summary>
	/// 按下的事件
	/// </summary>
	/// <param name="isPressed"></param>
	private void OnPress(bool isPressed)
	{
		if (isPressed) //按下
		{
			pressTime = RealTime.time;//记录按下的时间
            pressPos = UIHelper.ScreenToCamera(UICamera.lastTouchPosition);//记录按下的位置
		}
        else //抬起
		{
			//时间间隔在指定阈值
			float releaseTime = RealTime.time;
			// RealTime is used, so the window is measured in unscaled seconds.
			if ((releaseTime - pressTime) <= timeThreshold)
			{
                Vector2 releasePosition = UIHelper.ScreenToCamera(UICamera.lastTouchPosition);
				float distance = 0;

				// For a press at (0,0) and a release at (120,30), Both gives about 123.7 and
				// Horizontal gives 120, and both pass 100; Vertical gives 30 and sends nothing.
				switch(detectType)
				{
                case DetectType.Both:
                    distance = Vector2.Distance(releasePosition, pressPos);
					break;
                case DetectType.Horizontal:
                    distance = Mathf.Abs(releasePosition.x - pressPos.x);
                    break;
                case DetectType.Vertical:
                    distance = Mathf.Abs(releasePosition.y - pressPos.y);
                    break;
				}

                if (distance >= minSwipeDist)
				{
                    // Left or right always follows x, even in Vertical mode. When x is equal,
                    // neither is sent, but the slide vector still is.
                    if (releasePosition.x > pressPos.x) //向右
					{
                        eventReceiver.SendMessage(slideRightFunctionName, SendMessageOptions.DontRequireReceiver);
					}
                    else if (releasePosition.x < pressPos.x) //向左
                    {
                        eventReceiver.SendMessage(slideLeftFunctionName, SendMessageOptions.DontRequireReceiver);
					}

					eventReceiver.SendMessage(slideFunctionName, releasePosition - pressPos, SendMessageOptions.DontRequireReceiver);//不管想左右都调用
				}
            }
		}
	}
}
