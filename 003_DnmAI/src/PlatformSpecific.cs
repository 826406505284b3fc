using UnityEngine;

/// <summary>
/// 基于平台限定
/// </summary>
public class PlatformSpecific : MonoBehaviour
{
	/// <summary>
	/// 仅限
	/// </summary>
	public enum Platforms : byte
	{
		/// <summary>
		/// 移动端
		/// </summary>
		MobileOnly = 0,

		/// <summary>
		/// pad端
		/// </summary>
		PadOnly = 1,

		/// <summary>
		/// 两者都有
		/// </summary>
		Both = 2,
	}

	/// <summary>
	/// 平台
	/// </summary>
	public Platforms platform;

	/// <summary>
	/// 对象
	/// </summary>
	public GameObject target;

	/// <summary>
	/// 移动端在模拟器下的宽度
	/// </summary>
	public float mobileWidth = 960f;
	/// <summary>
	/// 移动端在模拟器下的高度
	/// </summary>
	public float mobileHeight = 640f;

	/// <summary>
	/// 开始
	/// </summary>
	private void Start()
	{
		// At the default values, 960 by 640, the dividing aspect ratio is 1.5.
		float standardAspect = mobileWidth / mobileHeight;
		float screenAspect = (float)Screen.width / (float)Screen.height;

		// In landscape, aspects narrower than the standard count as pad and wider or equal count
		// as mobile.
		if (Screen.width > Screen.height)
		{//横屏
			if ((screenAspect < standardAspect && platform == Platforms.MobileOnly)
			    || (screenAspect >= standardAspect && platform == Platforms.PadOnly))
			{
				// Both modes are only hidden on the opposite shape; a Both target is always shown.
				NGUITools.SetActive(target, false);
			}
			else
			{
				NGUITools.SetActive(target, true);
			}
		}
		else
		{//竖屏
			// In portrait, the comparison is reversed against the same landscape standard, so a
			// portrait screen is treated as mobile only when its aspect is at or below 1.5.
			if ((screenAspect > standardAspect && platform == Platforms.MobileOnly)
			    || (screenAspect <= standardAspect && platform == Platforms.PadOnly))
			{
				NGUITools.SetActive(target, false);
			}
			else
			{
				NGUITools.SetActive(target, true);
			}
		}
	}
}
