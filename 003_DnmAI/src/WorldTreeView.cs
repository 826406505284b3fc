/*
 * Shows the world tree's level, its remaining free grow-ups or diamond cost, its energy bar and
 * its action buttons, and sends grow-up, manure and harvest requests to the server. A grow-up or
 * manure response refreshes the labels, then the viewport animates the tree. When that ends, an
 * effect picked by success type plays and energy spots fly to the bar. Each spot adds its share
 * through SpotEndHandler until SpotAllEndHandler sets the bar to the real value. Clicks stay off
 * from the response until all spots land.
 */
using DivinaMProtocol.WorldTree;
using DivinaMProtocol;
using Galnevia.Tutorial;
using UnityEngine;

public class WorldTreeView : UIViewContainer
{
	private const string GROWUP_SPRITE_NAME = "U_MAIN_035_WATER";
	private const string MANURE_SPRITE_NAME = "U_MAIN_035_GROW";

	private const string EFFECT_NORMAL = "U_MAIN_037_FX_02";
	private const string EFFECT_SUPER = "U_MAIN_037_FX_03_NoWave";
	private const string EFFECT_EXCELLENT = "U_MAIN_037_FX_04_NoWave";

	public WorldTreeViewport treeViewport;
	public WorldTreeEnergyBar energyBar;
	public DNMText timesField;
	public DNMText levelField;
	public UILabel priceField;
	public UIButton funcBtn;
	public UIButton harvestBtn;
	public GameObject diamondCostView;
	public UILabel costNameField;
	public float spotPerEnergy = 1f;

	public UnityEngine.Transform spotStart;
	public UnityEngine.Transform spotEnd;
	public UnityEngine.Transform spotControl1;
	public UnityEngine.Transform spotControl2;

	public GameObject effectContainer;

	public UIButton tipBtn;
	
	private WorldTreeInfo treeInfo;
	private WorldTreeSuccessType successType;
	private int lastEnergy;

	private IOperation growupEffect;

	public override string Title {
		get {
			return name;
		}
	}

	protected override void OnShow (object info)
	{
		SpotManager.Instance.OnPopupCompleted += SpotEndHandler;
		SpotManager.Instance.OnAllCompleted += SpotAllEndHandler;

		UpdateWorldTree (ModuleBase<WorldTreeModule>.Instance.Info);
		// Set without a tween to Energy / MaxEnergy; for example, 30 of 120 gives 0.25.
		energyBar.SetProgress((float)treeInfo.Energy / (float)ModuleBase<WorldTreeModule>.Instance.MaxEnergy, false);
		ShowHarvestBtn ();
		treeViewport.UpdateTree (treeInfo, false);
	}

	protected override void OnHide ()
	{	
		SpotManager.Instance.OnPopupCompleted -= SpotEndHandler;
		SpotManager.Instance.OnAllCompleted -= SpotAllEndHandler;

	}

	protected override void Awake ()
	{
		base.Awake ();

		// UpdateWorldTree replaces this handler, setting funcBtn to grow-up or manure depending on
		// level.
		EventDelegate.Add (funcBtn.onClick, GrowupBtnClickHandler);
		EventDelegate.Add (harvestBtn.onClick, HarvestHandler);


		NGUITools.SetActive(tipBtn.gameObject, false);
		NGUITools.SetActive(tipBtn.gameObject, true);
		EventDelegate.Add(tipBtn.onClick, TipBtnHandler);
	}

	private GameObject harvestFx01Object;

	protected override void Start ()
	{
		treeViewport.Show ();

		base.Start ();
		harvestFx01Object = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject> (AssetHelper.GetFX (ModuleBase<WorldTreeModule>.Instance.HarvestFx01));
	}

	private void TipBtnHandler()
	{
		// Calls ShowWorldTreeTip up the hierarchy, where WorldTreeController pops up the tip view.
		SendMessageUpwards("ShowWorldTreeTip");
	}

	private void GrowupBtnClickHandler ()
	{
		// Once free grow-ups are used up, a confirmation showing the diamond price for the current
		// level comes first; otherwise growth proceeds without asking.
		if (treeInfo.FreeCount >= ModuleBase<WorldTreeModule>.Instance.MaxFreeNum) {
			DNMTools.ShowMessage (
				ConstDataUtil.GetUIText (875, WorldTreeModule.GetGrowPrice (treeInfo.level))
			, 
				ConstDataUtil.GetUIText (183), 
				ConfirmGrowUpHandler,
				ConstDataUtil.GetUIText (992), null);
		} else {
			ConfirmGrowUpHandler(null);
		}
	}

	private void ConfirmGrowUpHandler (GameObject go)
	{
	
		if (ModuleBase<WorldTreeModule>.Instance.NowLevel >= ModuleBase<WorldTreeModule>.Instance.MaxLevel || treeInfo == null) {
			return;
		}

		// Diamonds are checked only for a paid grow-up, against the same level price shown in the
		// confirmation.
		if (treeInfo.FreeCount >= ModuleBase<WorldTreeModule>.Instance.MaxFreeNum && ModuleBase<PlayerDataModule>.Instance.TotalDiamond < WorldTreeModule.GetGrowPrice (treeInfo.level)) {
			DNMTools.ShowDiamondNotEnoughMessage ();
			return;

			
		}

		//技芽生长中，按钮灰色不可点击
		funcBtn.isEnabled = false;




		// Sent before the request so the controller knows the coming info change follows a
		// grow-up; lastEnergy keeps the starting energy for the spot count.
		SendMessageUpwards("ReceiveGrowUpBtnClickEvent");

		var req = new DivinaMProtocol.WorldTree.GrowUpReq ();
		lastEnergy = ModuleBase<WorldTreeModule>.Instance.Info.Energy;
		Singleton<GameServerService>.Instance.SendCommand (req, GrowupHandler);
	}

	private void HarvestHandler ()
	{
		// During a tutorial the harvest goes ahead without the confirmation dialog.
		if (TutorialManager.Instance.IsRunning) {
			ConfirmHarvest (null);
		} else {
			DNMTools.ShowMessage (ConstDataUtil.GetUIText (1001), ConstDataUtil.GetUIText (1123), ConfirmHarvest, ConstDataUtil.GetUIText (1124), null);
		}
	}

	private void ConfirmHarvest (GameObject go)
	{
		energyBar.SetProgress(0);

		// If a skill is already held, no request is sent and the skill view opens straight away.
		if(ModuleBase<WorldTreeModule>.Instance.NowSkill != null)
		{
			SendMessageUpwards("ShowLeaderSkillView");
			return;
		}


		SendMessageUpwards("ReceiveHarvestBtnClickEvent");
		var req = new DivinaMProtocol.WorldTree.HarvestSkillReq ();
		ModuleBase<WorldTreeModule>.Instance.SendCommand (req, null);
	

		treeViewport.HarvestWorldTree();
	}

	private void UpdateWorldTree (WorldTreeInfo info)
	{
		treeInfo = info;

		if (treeInfo != null) {
			var frees = ModuleBase<WorldTreeModule>.Instance.MaxFreeNum - treeInfo.FreeCount;
			// Below max level, the free-use count is shown while any uses remain, otherwise the
			// diamond price. At max level, the cost area shows the manure price from variable 235.
			if (treeInfo.level < ModuleBase<WorldTreeModule>.Instance.MaxLevel) {
				
				if (frees > 0) {
					diamondCostView.SetActive (false);
					timesField.UpdateText (frees);
				} else {
					timesField.Clean ();
					diamondCostView.SetActive (true);
					costNameField.text = ConstDataUtil.GetUIText (454);
					priceField.text = WorldTreeModule.GetGrowPrice (treeInfo.level).ToString ();
				}

			} else {
				timesField.Clean ();
				diamondCostView.SetActive (true);

				costNameField.text = ConstDataUtil.GetUIText (908);
				priceField.text = ConstDataUtil.GetIVariable (235).ToString ();
			}

			levelField.UpdateText (treeInfo.level);

			funcBtn.isEnabled = (treeInfo.level < ModuleBase<WorldTreeModule>.Instance.MaxLevel);

		} else {
			timesField.enabled = false;
			NGUITools.SetActive (diamondCostView, false);
			funcBtn.isEnabled = false;
			levelField.UpdateText (0);
		}

		// This block overrides the funcBtn.isEnabled set above. Below max level the button is
		// grow-up and enabled; at max level it is manure and enabled only while energy is below
		// MaxEnergy. EventDelegate.Set replaces the previous click handler instead of adding
		// another.
		if (info != null && info.level < ModuleBase<WorldTreeModule>.Instance.MaxLevel) {

			funcBtn.normalSprite = GROWUP_SPRITE_NAME;
			EventDelegate.Set (funcBtn.onClick, GrowupBtnClickHandler);
			funcBtn.isEnabled = true;

		} else if (info != null) {
			funcBtn.normalSprite = MANURE_SPRITE_NAME;
			EventDelegate.Set (funcBtn.onClick, ManureBtnClickHandler);
			funcBtn.isEnabled = (info.Energy < ModuleBase<WorldTreeModule>.Instance.MaxEnergy);
		}



	}

	private void ManureBtnClickHandler ()
	{
		DNMTools.ShowMessage (ConstDataUtil.GetUIText (876, ConstDataUtil.GetIVariable (235)), ConstDataUtil.GetUIText (183), ConfirmManureHandler, ConstDataUtil.GetUIText (8), null);
	}

	private void ConfirmManureHandler (GameObject go)
	{
		// Manure needs a level above zero and at least the variable 235 diamond price.
		if (treeInfo.level <= 0) {
			return;
		}

		var requireDiamond = ConstDataUtil.GetIVariable (235);
		if (ModuleBase<PlayerDataModule>.Instance.TotalDiamond < requireDiamond) {
			DNMTools.ShowDiamondNotEnoughMessage ();
			return;
		}

		var req = new DivinaMProtocol.WorldTree.ManureReq ();
		lastEnergy = ModuleBase<WorldTreeModule>.Instance.Info.Energy;
		Singleton<GameServerService>.Instance.SendCommand (req, ManureHandler);
	}

	private void ManureHandler (ServerServiceEvent evt)
	{
		var result = evt.data as ManureRes;
		if (result == null) {
			return;
		}
		successType = result.SuccessType;
		UpdateWorldTree (ModuleBase<WorldTreeModule>.Instance.Info);
		// Clicks stay off until the viewport's update animation calls WorldTreeGrowupEndHandler;
		// GrowupHandler follows the same path.
		UIHelper.UseClick = false;
		treeViewport.UpdateTree (ModuleBase<WorldTreeModule>.Instance.Info, true, WorldTreeGrowupEndHandler);
	}

	private void GrowupHandler (ServerServiceEvent evt)
	{
		var result = evt.data as GrowUpRes;
		if (result == null) {
			return;
		}
		successType = result.SuccessType;
		UpdateWorldTree (ModuleBase<WorldTreeModule>.Instance.Info);
		UIHelper.UseClick = false;
		treeViewport.UpdateTree (ModuleBase<WorldTreeModule>.Instance.Info, true, WorldTreeGrowupEndHandler);
	}

	private void WorldTreeGrowupEndHandler ()
	{
		UIHelper.UseClick = true;

		if (growupEffect != null) {
			growupEffect.Stop ();
		}

		//ボタン、ハーベストボタン有効にもどす
		ShowHarvestBtn();

		string effectPath = null;
		var addEnergy = ModuleBase<WorldTreeModule>.Instance.Info.Energy - lastEnergy;
		// The spot count is the energy gain divided by spotPerEnergy, rounded up and at least one.
		// A gain of 7 with spotPerEnergy 2 gives ceil(3.5) = 4 spots, and a non-positive
		// spotPerEnergy gives one spot.
		var icnt = spotPerEnergy > 0 ? Mathf.CeilToInt (addEnergy / spotPerEnergy) : 1;
		icnt = Mathf.Max (icnt, 1);
		switch (successType) {
		case WorldTreeSuccessType.Excellent:
			effectPath = EFFECT_EXCELLENT;
			break;
		case WorldTreeSuccessType.Super:
			effectPath = EFFECT_SUPER;
			break;
		default:
			effectPath = EFFECT_NORMAL;
			break;
		}


		if (!string.IsNullOrEmpty (effectPath)) {
			var fx = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject> (AssetHelper.GetFX (effectPath));
			growupEffect = new FXOperation (effectContainer, fx, 2f);
			growupEffect.Execute (GrowupEffectHandler);
		}

		// Path points are converted into SpotManager's local space before they go into SpotData.
		var start = SpotManager.Instance.transform.InverseTransformPoint (spotStart.position);
		var end = SpotManager.Instance.transform.InverseTransformPoint (spotEnd.transform.position);
		var p1 = SpotManager.Instance.transform.InverseTransformPoint (spotControl1.position);
		var p2 = SpotManager.Instance.transform.InverseTransformPoint (spotControl2.position);
		// Each spot carries an equal share as a fraction of the bar: 7 energy over 4 spots is 1.75
		// each, or 0.0175 with MaxEnergy 100.
		var singleVal = (float)addEnergy / (float)icnt;
		singleVal /= ModuleBase<WorldTreeModule>.Instance.MaxEnergy;

		UIHelper.UseClick = false;
		float time = 0.1f;
		// Each spot starts near spotStart at a random offset and curves through a jittered copy of
		// one of the two control points. It launches 0.1 s after the previous spot and flies for
		// 0.6 s.
		for (int i = 0; i < icnt; i++) {
			Vector3 s = start;
			s.x += Random.Range (-30f, 30f);
			s.y += Random.Range (0f, 50f);
			Vector3 c = (Random.Range (0, 2) == 0) ? p1 : p2;
			c.x += Random.Range (-100f, 100f);
			c.y += Random.Range (-100f, 100f);
			SpotManager.Instance.Popup (new SpotData{ fromPos = s, toPos = end, controlPos = c, val = singleVal },0.6f, i * time);
		}

		energyBar.ShowEnergyMarkHighline ();
	}

	private void GrowupEffectHandler (IOperation op)
	{
		growupEffect = null;
	}

	private void SpotEndHandler (AbstractPopupIcon obj)
	{
		var spot = (SpotIcon)obj;
		energyBar.Hit (spot.Data.val);
	}

	private void SpotAllEndHandler ()
	{
		// Tweens to the real energy ratio once all spots land, so the bar ends there whatever the
		// summed shares reached.
		energyBar.SetProgress ((float)ModuleBase<WorldTreeModule>.Instance.Info.Energy / (float)ModuleBase<WorldTreeModule>.Instance.MaxEnergy);

		energyBar.HideEnergyMarkHighline ();
		UIHelper.UseClick = true;
	}

	private void ShowHarvestBtn ()
	{
		// The harvest button fades in from transparent only when it becomes visible, not on every
		// refresh.
		if (treeInfo.level > 0) {
			if (!harvestBtn.gameObject.activeSelf) {
				harvestBtn.gameObject.SetActive (true);
				var ta = TweenAlpha.Begin (harvestBtn.gameObject, 1, 1);
				ta.from = 0;
			}
		} else {
			harvestBtn.gameObject.SetActive (false);
		}
	}
}
