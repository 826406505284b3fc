/*
 * Switches the world tree screen between the tree view and the leader skill view, driven by the
 * WorldTreeModule's info. Each info change goes through InfoChangedHandler. A positive
 * LastLeaderSkill shows the pending skill, either directly or after a fail or harvest effect; any
 * other value returns to the tree. The child WorldTreeView reports grow-up and harvest clicks
 * through SendMessageUpwards, which sets the flags that pick the next path. UIHelper.UseClick is
 * turned off while effects play.
 */
using System;
using UnityEngine;

public class WorldTreeController : UIViewContainer
{
	public WorldTreeView worldTreeView;
	public LeaderSkillView leaderSkillView;
	public WorldTreeTipView worldTreeTipView;

	private DivinaMProtocol.WorldTree.WorldTreeInfo treeInfo;
	/// <summary>
	/// Data handed to the leader skill view. It survives a hide only while the card list page is
	/// current, so returning from that page restores it.
	/// </summary>
	private object lastData;
	private GameObject failObject;
	private bool isClickGrowUpBtn;
	private GameObject harvestFxObject;
	/// <summary>
	/// Set when the grow-up fail effect plays; the next background click then opens the leader
	/// skill view and clears it.
	/// </summary>
	private bool isGrowupFail;
	private bool isClickHarvestBtn;

	private string failFxName = "U_MAIN_035_FX_03";

	public GameObject fxView;

	public override string Title
	{
		get { return ConstDataUtil.GetUIText (451); }
	}

	protected override void Awake ()
	{
		base.Awake ();
	}

	public override void Show (object data = null, Action<UIView> callback = null, bool useTransition = true)
	{
		UIEventListener.Get (fxView).onClick += OnBackgroundClick;

		// Info is requested when absent, and CheckCreated stays false until it arrives.
		if (ModuleBase<WorldTreeModule>.Instance.Info == null) {
			ModuleBase<WorldTreeModule>.Instance.SendCommand (new DivinaMProtocol.WorldTree.GetWorldTreeInfoReq (), null);
		}
		base.Show (data, callback, useTransition);
	}

	protected override void OnShow (object info)
	{
		if (info != null) {
			lastData = info;
		}

		worldTreeTipView.Hide (true, null);

		ModuleBase<WorldTreeModule>.Instance.InfoChangedEvent += InfoChangedHandler;
		// Runs the handler once with the info already held, so the screen is in sync before any
		// change event fires.
		InfoChangedHandler (ModuleBase<WorldTreeModule>.Instance.Info);
	}

	protected override void OnHide ()
	{
		ModuleBase<WorldTreeModule>.Instance.InfoChangedEvent -= InfoChangedHandler;
	}

	protected override void OnHideLater ()
	{
		if (Singleton<UIManager>.Instance.CurrentPage != UIName.CardList) {
			lastData = null;
		}

		isClickGrowUpBtn = false;
		worldTreeView.Hide (true, null);
		leaderSkillView.Hide (true, null);
		worldTreeTipView.Hide (true, null);
	}

	public override bool CheckCreated ()
	{
		return base.CheckCreated () && ModuleBase<WorldTreeModule>.Instance.Info != null;
	}

	private void InfoChangedHandler (DivinaMProtocol.WorldTree.WorldTreeInfo treeInfo)
	{
		if (treeInfo != null) {
			if (treeInfo.LastLeaderSkill > 0) {

				// The grow-up flag is checked before the harvest flag: after a grow-up the fail
				// effect plays and the skill view waits for a background click.
				if (isClickGrowUpBtn) {
					PlayFailFx ();
					isGrowupFail = true;
				} else if (isClickHarvestBtn) {
					PlayHarvestFx ();
				} else {
					ShowLeaderSkillView ();
				}

			} else {

				lastData = null;

				isClickGrowUpBtn = false;

				// With the skill view open and a card chosen, leaving the skill state moves on to
				// that card's detail page rather than back to the tree.
				if (leaderSkillView.IsOpened && leaderSkillView.SelectedCard != null) {

					Singleton<UIManager>.Instance.OpenNextPage (UIName.MyCardDetail, leaderSkillView.SelectedCard);

				} else {
					leaderSkillView.Hide ();

					NGUITools.SetActive (worldTreeView.gameObject, true);

					if (!worldTreeView.IsOpened) {
						worldTreeView.Show ();
					}
				}
			}
		} else {
			NGUITools.SetActive (leaderSkillView.gameObject, false);
			NGUITools.SetActive (worldTreeView.gameObject, false);
		}
	}


	private void PlayFailFx ()
	{

		// Only one fail effect instance exists at a time; replaying it destroys the old one first.
		if (failObject != null) {
			NGUITools.DestroyImmediate (failObject);
		}

		var fx = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject> (AssetHelper.GetFX (failFxName));

		if (fx == null) {
			// Without the asset, clicks stay enabled, yet the caller still marks the grow-up as
			// failed.
			return;
		}

		failObject = NGUITools.AddChild (fxView, fx);
		UIHelper.UseClick = false;

		var detector = failObject.GetComponent<FXPlayEndDetector> ();
		if (detector == null) {
			detector = failObject.AddComponent<FXPlayEndDetector> ();
		}
		// The effect object is kept after playing and destroyed later by ShowLeaderSkillView;
		// removing before adding keeps OnFXFinish subscribed once.
		detector.IsDestroyAfterPlayEnd = false;
		detector.onFinishCallback -= OnFXFinish;
		detector.onFinishCallback += OnFXFinish;
	}

	private void OnFXFinish (IOperation op)
	{
		UIHelper.UseClick = true;
	}

	public void ReceiveGrowUpBtnClickEvent ()
	{
		isClickGrowUpBtn = true;
	}

	public void ShowLeaderSkillView ()
	{
		if (failObject != null) {
			NGUITools.Destroy (failObject);
		}

		NGUITools.SetActive (worldTreeView.gameObject, false);

		NGUITools.SetActive (leaderSkillView.gameObject, true);
		worldTreeView.Hide ();
		leaderSkillView.Show (lastData);
		// Only the harvest flag is cleared here; the grow-up flag clears when info leaves the
		// skill state or the controller hides.
		isClickHarvestBtn = false;
	}

	public void PlayHarvestFx ()
	{
		UIHelper.UseClick = false;

		var fx = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject> (AssetHelper.GetFX (ModuleBase<WorldTreeModule>.Instance.HarvestFx02));

		// A missing asset or a failed instantiation goes straight to the skill view with clicks
		// restored.
		if (fx == null) {
			UIHelper.UseClick = true;
			ShowLeaderSkillView ();
			return;
		}

		harvestFxObject = NGUITools.AddChild (fxView, fx);

		if (harvestFxObject == null) {
			UIHelper.UseClick = true;
			ShowLeaderSkillView ();
			return;
		}

		var tween = harvestFxObject.GetComponent<TweenNull> ();

		// The end of the effect's TweenNull marks the end of the harvest animation; without one,
		// the skill view opens at once.
		if (tween != null) {
			EventDelegate.Add (tween.onFinished, harvestFxEndHandler);
		} else {
			harvestFxEndHandler ();
		}

	}

	private void harvestFxEndHandler ()
	{
		UIHelper.UseClick = true;

		if (harvestFxObject != null) {
			NGUITools.Destroy (harvestFxObject);
		}

		ShowLeaderSkillView ();
	}

	private void OnBackgroundClick (GameObject obj)
	{
		if (!isGrowupFail) {
			return;
		}
		ShowLeaderSkillView ();

		isGrowupFail = false;
	}

	public void ReceiveHarvestBtnClickEvent ()
	{
		isClickHarvestBtn = true;
	}

	private void ShowWorldTreeTip ()
	{
		NGUITools.SetActive (worldTreeTipView.gameObject, true);
		Singleton<UIManager>.Instance.Popup (worldTreeTipView, null);
	}
}
