/*
 * Leads the player to the treasure entry in the main menu. It first waits out page transitions,
 * then either a drama on the scene list or the map animation. After its own drama it returns to
 * Main through the home bar if needed, fixes the menu at a 60 degree angle and requires a click on
 * the child named "06". The main panel is kept in a field so that OnTerminate can re-enable its
 * menu if the tutorial stops early.
 */
using Galnevia.Tutorial;
using UnityEngine;

public class FirstTreasureTutorialScript : TutorialScript
{
	private const string TREASURE_NAME = "06";

	private const float TREASURE_ANGLE = 60f;

	private MainController mainPanel;

	public FirstTreasureTutorialScript()
	{
	}

	protected override System.Collections.IEnumerator OnTutorial(object data)
	{
		yield return new WaitForTutorialUI("4Main");
		yield return new WaitForPopup();
		// yield return 1 just passes a frame while the UI manager reports a page transition.
		while (Singleton<UIManager>.Instance.IsPageTransition)
		{
			yield return 1;
		}
		UIName nowPage = Singleton<UIManager>.Instance.CurrentPage;
		if (UIName.SceneList == nowPage)
		{
			yield return new WaitForDrama();
		}
		else if (UIName.Map == nowPage)
		{
			WorldMapController mapPanel = Singleton<UIManager>.Instance.FindUI(UIName.Map) as WorldMapController;
			if (null != mapPanel)
			{
				// One frame passes before IsPlaying is polled; the loop then waits until the map
				// stops playing.
				yield return new UnityEngine.WaitForEndOfFrame();
				while (mapPanel.IsPlaying)
				{
					yield return new UnityEngine.WaitForEndOfFrame();
				}
			}
		}
		Singleton<UIManager>.Instance.Popup(UIName.Drama, ConstDataUtil.GetIVariable(0x105));
		yield return new WaitForDrama();
		TutorialManager.Instance.IsBlockUI = true;
		LongPressDetector.GlobalEnabled = false;
		yield return new WaitForUI(UIName.HomeBar);
		if (Singleton<UIManager>.Instance.CurrentPage != UIName.Main)
		{
			HomeBarController homeBar = Object.FindObjectOfType<HomeBarController>();
			if (null == homeBar)
			{
				Stop();
				yield break;
			}
			yield return new WaitForTweener(homeBar.gameObject);
			yield return new WaitForClickWithTip(homeBar.HomeBtn.gameObject, ConstDataUtil.GetTutorialTip(0x4b1), null, true);
		}
		yield return new WaitForUI(UIName.Main);
		yield return new WaitForUI(UIName.MenuBar);
		this.mainPanel = (Singleton<UIManager>.Instance.FindUI(UIName.Main) as MainController);
		if (null == this.mainPanel)
		{
			Stop();
			yield break;
		}
		// The menu component stays disabled with its angle set while the player is prompted, and
		// is enabled again right after the click.
		this.mainPanel.Menu.enabled = false;
		this.mainPanel.Menu.Angle = TREASURE_ANGLE;
		UnityEngine.GameObject trasureBtn = this.mainPanel.Menu.gameObject.FindInChild(TREASURE_NAME);
		if (null == trasureBtn)
		{
			Stop();
			yield break;
		}
		yield return new WaitForClickWithTip(trasureBtn.gameObject, ConstDataUtil.GetTutorialTip(0x4b2), null, true);
		this.mainPanel.Menu.enabled = true;
		this.mainPanel = null;
		TutorialManager.Instance.IsBlockUI = false;
		LongPressDetector.GlobalEnabled = true;
		yield break;
	}

	/// <summary>
	/// Restores input blocking, long-press detection and the menu whether or not the click step was
	/// reached.
	/// </summary>
	protected override void OnTerminate()
	{
		TutorialManager.Instance.IsBlockUI = false;
		LongPressDetector.GlobalEnabled = true;
		if (null != this.mainPanel)
		{
			this.mainPanel.Menu.enabled = true;
			this.mainPanel = null;
		}
	}
}
