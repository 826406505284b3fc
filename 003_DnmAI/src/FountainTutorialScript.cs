/*
 * Guides the player through harvesting the territory fountain. After a drama it opens the
 * territory page, pauses the fountain view's checks and sets that view to phase 2. A widget with a
 * box collider is placed over the fountain as the click target for the tips. The last click is
 * forwarded to the fountain view as an OnClick message, checks resume, and the script waits for
 * the tutorial harvest request. The panel field lets OnTerminate resume checks if the tutorial
 * stops early.
 */
using Galnevia.Tutorial;

public class FountainTutorialScript : TutorialScript
{
	private TerritoryController territoryPanel;

	public FountainTutorialScript()
	{
	}

	protected override System.Collections.IEnumerator OnTutorial(object data)
	{
		yield return new WaitForTutorialUI("4Main");
		yield return new WaitForPopup();
		Singleton<UIManager>.Instance.Popup(UIName.Drama, ConstDataUtil.GetIVariable(0x11e));
		yield return new WaitForDrama();
		TutorialManager.Instance.IsBlockUI = true;
		Singleton<UIManager>.Instance.OpenNextPage(UIName.Territory);
		yield return new WaitForUI(UIName.Territory, true, -1f);
		this.territoryPanel = (Singleton<UIManager>.Instance.FindUI(UIName.Territory) as TerritoryController);
		if (null == this.territoryPanel)
		{
			Stop();
			yield break;
		}
		this.territoryPanel.FountainView.StopCheck();
		this.territoryPanel.FountainView.UpdatePhase(2);
		// The proxy is a 241 by 175 widget pivoted at its bottom and placed at y -165.3 under the
		// tutorial manager, with its collider sized to the widget.
		UnityEngine.GameObject fountainProxy = TutorialManager.Instance.AddTutorialChild();
		fountainProxy.AddComponent<UnityEngine.BoxCollider>();
		UIWidget widget = fountainProxy.AddComponent<UIWidget>();
		widget.pivot = UIWidget.Pivot.Bottom;
		widget.autoResizeBoxCollider = true;
		widget.width = 0xf1;
		widget.height = 0xaf;
		fountainProxy.transform.localPosition = new UnityEngine.Vector3(0f, -165.3f);
		yield return new WaitForClickAnyWithTip(fountainProxy, ConstDataUtil.GetTutorialTip(0x51b), false);
		// This tip has no target object, unlike the steps before and after it, which use the
		// proxy.
		yield return new WaitForClickAnyWithTip(ConstDataUtil.GetTutorialTip(0x51c), false);
		yield return new WaitForClickWithTip(fountainProxy, ConstDataUtil.GetTutorialTip(0x51d), null, false);
		this.territoryPanel.FountainView.SendMessage("OnClick");
		this.territoryPanel.FountainView.StartCheck();
		yield return new WaitForResponse(typeof(DivinaMProtocol.Territory.TutorialHarvestFountainReq));
		TutorialManager.Instance.IsBlockUI = false;
		yield break;
	}

	/// <summary>
	/// Unblocks input, and resumes fountain checks only if the territory panel was found.
	/// </summary>
	protected override void OnTerminate()
	{
		TutorialManager.Instance.IsBlockUI = false;
		if (null != this.territoryPanel)
		{
			this.territoryPanel.FountainView.StartCheck();
			this.territoryPanel = null;
		}
	}
}
