/*
 * Turns NGUI press, drag and click events on this object into messages sent to eventReceiver.
 * Holding for 0.5 s without moving sends the long-press message, letting go after that or after a
 * drag sends the release message, and a short tap sends the click message. The flags tie the
 * events together: triggered marks a long press already sent, isDrag marks a cancelled one, and
 * isLongRelease swallows the click that NGUI may deliver right after such a release.
 */
using UnityEngine;

/// <summary>
/// 长按检测器
/// </summary>
public class LongPressDetector : MonoBehaviour
{
	/// <summary>
	/// 长按检测的全局使能，用于控制整体
	/// </summary>
	public static bool GlobalEnabled = true;

	/// <summary>
	/// 长按的时间
	/// </summary>
	public const float LONG_PRESS_TIME = 0.5F;

	/// <summary>
	/// 取消长按的距离
	/// </summary>
	public const float CANCEL_PRESS_DISTANCE = 50F;

	/// <summary>
	/// 事件接收者
	/// </summary>
	public GameObject eventReceiver;

	/// <summary>
	/// 长按函数名
	/// </summary>
	public string longPressFunctionName = "OnLongPress";

	/// <summary>
	/// 长按松开函数名
	/// </summary>
	public string longReleaseFunctionName = string.Empty;

	/// <summary>
	/// 点击函数名
	/// </summary>
	public string clickFunctionName = string.Empty;

	private Vector2 mTouchPosition;
    private Vector2 mReleasePosition;

	private bool triggered;
	private bool isLongRelease;

	/// <summary>
	/// 是否拖动
	/// </summary>
	private bool isDrag;

	/// <summary>
	/// 开始
	/// </summary>
	private void Start()
	{
		if (eventReceiver == null)
		{
			eventReceiver = gameObject;
		}
	}

	/// <summary>
	/// 禁用的处理
	/// </summary>
	private void OnDisable()
	{
		// Sends the release message if the object is disabled during a long press, so the receiver
		// is not left waiting for it.
		if (triggered)
		{
			DoRelease();
		}
	}

	/// <summary>
	/// 长按事件
	/// </summary>
	/// <param name="isDown"></param>
	private void OnPress(bool isDown)
	{
		// GlobalEnabled gates only press handling; drag and click handling still run.
		if (!GlobalEnabled || !enabled)
		{
			return;
		}

		if (isDown)
		{
            DoPress();
		}
		else
		{
            DoRelease();
		}
	}

	/// <summary>
	/// 点击事件
	/// </summary>
	private void OnClick()
	{
		if (isLongRelease)
		{
			isLongRelease = false;
			return;
		}

		if (string.IsNullOrEmpty(clickFunctionName))
		{
			return;
		}

		eventReceiver.SendMessage(clickFunctionName);
	}

	/// <summary>
	/// 按下的处理
	/// </summary>
	private void DoPress()
	{
		//记录初次触摸的位置
		mTouchPosition = UICamera.lastTouchPosition;
		mReleasePosition = mTouchPosition;

		//延时发送长按事件
		Invoke("LongPressMethod", LONG_PRESS_TIME);
		// NGUI's click is suppressed while the press may still become a long press; a short
		// release restores it.
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;
		isDrag = false;
		isLongRelease = false;
	}

	/// <summary>
	/// 抬起的处理
	/// </summary>
	private void DoRelease()
	{
		if (triggered)
		{
            Debug.Log("enter LongReleaseMethod");
			//长按事件已经发送，需要发送长按松手事件
			triggered = false;
			isLongRelease = true;
			if (string.IsNullOrEmpty(longReleaseFunctionName))
			{
				return;
			}

			eventReceiver.SendMessage(longReleaseFunctionName);
		}
		else if (!isDrag)
		{
            Debug.Log("cancel LongReleaseMethod");
			//取消延时的长按事件
			CancelInvoke("LongPressMethod");
			UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
		}
		else
		{
			//拖动后松手，需要发送长按松手事件
			isLongRelease = true;
			if (string.IsNullOrEmpty(longReleaseFunctionName))
			{
				return;
			}
			
			eventReceiver.SendMessage(longReleaseFunctionName);
		}
	}

	/// <summary>
	/// 拖动事件
	/// </summary>
	/// <param name="delta"></param>
	private void OnDrag(Vector2 delta)
	{
		mReleasePosition = UICamera.lastTouchPosition;
		float dx = mReleasePosition.x - mTouchPosition.x;
		float dy = mReleasePosition.y - mTouchPosition.y;
		//触摸的结束位置与开始位置的差大于设定值表示滑动
		if (Mathf.Abs(dx) + Mathf.Abs(dy) > CANCEL_PRESS_DISTANCE)
		{
            CancelInvoke("LongPressMethod"); 
			triggered = false;
			isDrag = true;
		}
	}

	/// <summary>
	/// 长按处理
	/// </summary>
	private void LongPressMethod()
	{
		if (string.IsNullOrEmpty(longPressFunctionName))
		{
			return;
		}
		
		eventReceiver.SendMessage(longPressFunctionName);
		// triggered is set only after a message is sent, so with an empty longPressFunctionName
		// the release behaves like a short tap.
		triggered = true;
	}
}
