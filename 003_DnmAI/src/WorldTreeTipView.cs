/// <summary>
/// Lets the player browse leader skills by element and tree level. Each element button stores a
/// MAGIC_AREA and each level button steps nWorldTreeLv; every change rebuilds the list from
/// ConstDataUtil.GetLeaderSkill for that pair, clears the selection and forces a redraw. Level
/// steps are clamped between 1 and GetIVariable(64). Levels 1 to 6 also move the energy bar to a
/// fixed fraction, with the mark highlighted only at 6; other levels leave the bar as it was. Awake
/// starts at level 1 with the bar at 0.1, matching case 1, and OnReset empties the list.
/// </summary>
public class WorldTreeTipView : UIViewContainer
{
	public WorldTreeEnergyBar energyBar;
	public UIList WorldTreeSkillList;
	public UIButton fireBtn;
	public UIButton waterBtn;
	public UIButton treeBtn;
	public UIButton earthBtn;
	public UIButton saintBtn;
	public UIButton darkBtn;
	public UIButton normalBtn;
	public UIButton WorldTreeLvUpBtn;
	public UIButton WorldTreeLvDownBtn;

	private MAGIC_AREA eMagicAreaIndex;
	private bool isClickTipUI;
	private int nWorldTreeLv = 1;
	public override string Title
	{
		get 
		{
			return ConstDataUtil.GetUIText(1195);
		}
	}

	protected override void OnShow (object info)
	{
		UpdateSkillDataList();
	}
	
	protected override void OnReset ()
	{
		WorldTreeSkillList.DataProvider = null;
	}

	protected override void Awake ()
	{
		base.Awake();
		EventDelegate.Add (fireBtn.onClick, FireBtnClickHandler);
		EventDelegate.Add (waterBtn.onClick, WaterBtnClickHandler);
		EventDelegate.Add (treeBtn.onClick, TreeBtnClickHandler);
		EventDelegate.Add (earthBtn.onClick, EarthBtnClickHandler);
		EventDelegate.Add (saintBtn.onClick, SaintBtnClickHandler);
		EventDelegate.Add (darkBtn.onClick, DarkBtnClickHandler);
		EventDelegate.Add (normalBtn.onClick, NormalkBtnClickHandler);
		EventDelegate.Add (WorldTreeLvUpBtn.onClick, WorldTreeUpBtnClickHandler);
		EventDelegate.Add (WorldTreeLvDownBtn.onClick, WorldTreeLvDownBtnClickHandler);

		energyBar.SetProgress(0.1f,true);
	
		UpdateSkillDataList();
	}

	private void FireBtnClickHandler()
	{
		eMagicAreaIndex = MAGIC_AREA.eFire;
		UpdateSkillDataList();
	}

	private void WaterBtnClickHandler()
	{
		eMagicAreaIndex = MAGIC_AREA.eWater;
		UpdateSkillDataList ();
	}

	private void TreeBtnClickHandler()
	{
		eMagicAreaIndex = MAGIC_AREA.eTree;
		UpdateSkillDataList();
	}

	private void EarthBtnClickHandler()
	{
		eMagicAreaIndex = MAGIC_AREA.eEarth;
		UpdateSkillDataList();
	}

	private void SaintBtnClickHandler()
	{
		eMagicAreaIndex = MAGIC_AREA.eSaint;
		UpdateSkillDataList();
	}

	private void DarkBtnClickHandler()
	{
		eMagicAreaIndex = MAGIC_AREA.eDark;
		UpdateSkillDataList();
	}

	private void NormalkBtnClickHandler()
	{
		eMagicAreaIndex = MAGIC_AREA.eNormal;
		UpdateSkillDataList ();
	}

	private void WorldTreeUpBtnClickHandler()
	{
		UpdateWorldTreeLv(1);
	}

	private void WorldTreeLvDownBtnClickHandler()
	{
		UpdateWorldTreeLv(-1);
	}

	private void UpdateWorldTreeLv(int plus)
	{
		nWorldTreeLv += plus;

		if(plus > 0)
		{
			if(nWorldTreeLv >= ConstDataUtil.GetIVariable(64)  ) // 64 => 樹の最高レベル
			{
				nWorldTreeLv = ConstDataUtil.GetIVariable(64);
			}
		}
		else if(plus < 0)
		{
			if(nWorldTreeLv <= 1)
			{
				nWorldTreeLv = 1;
			}
		}
		else
		{
		}




		switch(nWorldTreeLv)
		{
			case 1 :
				energyBar.SetProgress(0.1f,true);
				energyBar.HideEnergyMarkHighline();
			break;
			
			case 2 :
				energyBar.SetProgress(0.251f,true);
				energyBar.HideEnergyMarkHighline();
			break;
			
			case 3 :
				energyBar.SetProgress(0.51f,true);
				energyBar.HideEnergyMarkHighline();
				break;
			
			case 4:
				energyBar.SetProgress(0.6251f,true);
				energyBar.HideEnergyMarkHighline();
				break;
			
			case 5 :
				energyBar.SetProgress(0.751f,true);
				energyBar.HideEnergyMarkHighline();
				break;
			
			case 6 :
				energyBar.SetProgress(1f,true);
				energyBar.ShowEnergyMarkHighline();
				break;
			
			
			default:
				break;
		}

		UpdateSkillDataList();
	}
	private void UpdateSkillDataList()
	{
		WorldTreeSkillList.DataProvider = ConstDataUtil.GetLeaderSkill(eMagicAreaIndex, nWorldTreeLv);
		WorldTreeSkillList.SelectedIndex = -1;
		WorldTreeSkillList.Invalidate(true);
		WorldTreeSkillList.Refresh(true);
	}

}
