/*
 * Builds the 3D territory scene under this view and turns its facility meshes into clickable entry
 * points. Awake loads the territory prefab, clones it under this object, finds each facility by
 * child name, and keeps the GameObject that holds the facility's first MeshRenderer as its target.
 * Click handlers are then attached, and CheckFacilitiesAvaiable hides facilities whose feature
 * switch is off. Most clicks open a page directly, but the warehouse first asks the server for the
 * transactable list and opens the transaction page only if the module accepts it. OnDestroy
 * unloads the prefab loaded in Awake.
 */
using UnityEngine;
using DivinaMProtocol;
using DivinaMProtocol.Territory;
using Galnevia.Common;

public class TerritoryController : UIViewContainer
{
	/// <summary>
	/// Assigned in the inspector; CheckFacilitiesAvaiable shows and hides it together with the
	/// castle mesh found in Awake.
	/// </summary>
	public GameObject castleFacility2D;
	public GameObject worldTreeFacility2D;
	
	private const string TERRITORY_UI_NAME = "TerritoryScene";
	private const string GOLD_MINE_NAME = "Facility - GoldMine";
	private const string FOUTAIN_NAME = "Facility - Fountain";
	private const string WORLD_TREE_NAME = "Facility - WorldTree";
	
	private const string CASTLE_UI_NAME = "Facility - Castle";
	private const string BLACKSMITH_UI_NAME = "Facility - Blacksmith";
	private const string DEVELOPLAB_UI_NAME = "Facility - DevelopLab";
	private const string WAREHOUSE_UI_NAME = "Facility - Warehouse";

	public GameObject BlacksmithFacility {
		get {
			return blacksmithFacility;
		}
	}

	/// <summary>
	/// These fields hold the mesh GameObjects found in Awake, not the named facility roots. Each
	/// stays null when its child or MeshRenderer is missing, and only the non-null ones get click
	/// handlers.
	/// </summary>
	private GameObject blacksmithFacility;
	private GameObject castleFacility;
	private GameObject developLabFacility;
	private GameObject warehouseFacility;

	private GoldMineController goldMineView;
	public GoldMineController GoldMineView {
		get { return goldMineView; }
	}
	private FountainController fountainView;
	public FountainController FountainView {
		get { return fountainView; }
	}
	private GameObject worldTreeFacility;
	
	private GameObject scene3D;

	public override string Title {
		get {
			return ConstDataUtil.GetUIText(248);
		}
	}

	/// <summary>
	/// A feature counts as open only when its constant variable equals exactly 1. A pair is toggled
	/// only when both the 3D mesh and the inspector object are present, so an unassigned 2D object
	/// leaves its 3D mesh as the prefab had it.
	/// </summary>
	private void CheckFacilitiesAvaiable()
	{
		if(castleFacility != null && castleFacility2D != null)
		{
			bool talentOpen = ConstDataUtil.GetIVariable("TALENT_OPEN") == 1;
			NGUITools.SetActive(castleFacility, talentOpen, false);
			NGUITools.SetActive(castleFacility2D, talentOpen, false);
		}
		if(worldTreeFacility != null && worldTreeFacility2D != null)
		{
			bool worldTreeOpen = ConstDataUtil.GetIVariable("WORLD_TREE") == 1;
			NGUITools.SetActive(worldTreeFacility, worldTreeOpen, false);
			NGUITools.SetActive(worldTreeFacility2D, worldTreeOpen, false);
		}
	}

	protected override void Awake ()
	{
		base.Awake ();
		
		// This path must match the one unloaded in OnDestroy. If loading or cloning fails, no
		// facility is looked up and no click handler is attached.
		GameObject sceneByName = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetUI(TERRITORY_UI_NAME), true, false);
		if (sceneByName != null)
		{
			scene3D = DNMTools.ClonePrefabToParent(sceneByName, cachedGameObject);
			if (scene3D != null)
			{
				GameObject goldMine = Extension.FindInChild(scene3D, GOLD_MINE_NAME);
				if(goldMine != null)
				{
					// GetComponentInChildren also checks the named object itself, so the mesh may
					// sit on the facility root or on any descendant. Every facility below uses the
					// same lookup.
					MeshRenderer meshRender = goldMine.GetComponentInChildren<MeshRenderer>();
					if (meshRender != null)
					{
						goldMineView = meshRender.gameObject.AddComponent<GoldMineController>();
					}
				}
				
				GameObject fountain = Extension.FindInChild(scene3D, FOUTAIN_NAME);
				if(fountain != null)
				{
					MeshRenderer meshRender = fountain.GetComponentInChildren<MeshRenderer>();
					if (meshRender != null)
					{
						fountainView = meshRender.gameObject.AddComponent<FountainController>();
					}
				}
				
				GameObject worldtree = Extension.FindInChild(scene3D, WORLD_TREE_NAME);
				if(worldtree != null)
				{
					MeshRenderer meshRender = worldtree.GetComponentInChildren<MeshRenderer>();
					if (meshRender != null)
					{
						// The world tree mesh object is both the click target and the host of
						// FacilityWorldTree.
						worldTreeFacility = meshRender.gameObject;
						meshRender.gameObject.AddComponent<FacilityWorldTree>();
					}
				}
				
				// This local shadows the field of the same name, so the assignment below goes
				// through this. The blacksmith, lab and warehouse lookups follow the same pattern.
				GameObject castleFacility = Extension.FindInChild(scene3D, CASTLE_UI_NAME);
				if(castleFacility != null)
				{
					MeshRenderer meshRender = castleFacility.GetComponentInChildren<MeshRenderer>();
					if (meshRender != null)
					{
						this.castleFacility = meshRender.gameObject;
					}
				}
				
				GameObject blacksmithFacility = Extension.FindInChild(scene3D, BLACKSMITH_UI_NAME);
				if(blacksmithFacility != null)
				{
					MeshRenderer meshRender = blacksmithFacility.GetComponentInChildren<MeshRenderer>();
					if (meshRender != null)
					{
						this.blacksmithFacility = meshRender.gameObject;
					}
				}
				
				GameObject developLabFacility = Extension.FindInChild(scene3D, DEVELOPLAB_UI_NAME);
				if(developLabFacility != null)
				{
					MeshRenderer meshRender = developLabFacility.GetComponentInChildren<MeshRenderer>();
					if (meshRender != null)
					{
						this.developLabFacility = meshRender.gameObject;
					}
				}
				
				GameObject warehouseFacility = Extension.FindInChild(scene3D, WAREHOUSE_UI_NAME);
				if(warehouseFacility != null)
				{
					MeshRenderer meshRender = warehouseFacility.GetComponentInChildren<MeshRenderer>();
					if (meshRender != null)
					{
						this.warehouseFacility = meshRender.gameObject;
					}
				}

				// Handlers are attached only after all lookups, so each check reads the fields set
				// above.
				if(this.blacksmithFacility != null)
				{
					UIEventListener.Get(this.blacksmithFacility).onClick += OnBlacksmithClick;
				}
				if(this.castleFacility != null)
				{
					UIEventListener.Get(this.castleFacility).onClick += OnCastleClick;
				}
				if(this.developLabFacility != null)
				{
					UIEventListener.Get(this.developLabFacility).onClick += OnDevelopLabClick;
				}
				if(this.warehouseFacility != null)
				{
					UIEventListener.Get(this.warehouseFacility).onClick += OnTransactionClick;
				}
				if(this.worldTreeFacility != null)
				{
					UIEventListener.Get(this.worldTreeFacility).onClick += OnWorldTreeClick;
				}
				// Runs last, so a disabled facility is hidden even though its listener is already
				// attached.
				CheckFacilitiesAvaiable();
			}
		}
	}

	void OnDestroy()
	{
		// Guarded so nothing is unloaded when AssetManager reports it is not available.
		if (AssetManager.IsAvaiable)
		{
			Singleton<AssetManager>.Instance.UnloadAsset(AssetHelper.GetUI(TERRITORY_UI_NAME), true);
		}
	}

	private void OnWorldTreeClick(GameObject go)
	{
		Singleton<UIManager>.Instance.OpenNextPage(UIName.WorldTree, null);
	}

	private void OnTransactionClick (GameObject go)
	{
		// The page is not opened here; the server reply runs OnGetTransactableListHandler, which
		// decides.
		GetTransactableListReq req = new GetTransactableListReq ();
		Singleton<GameServerService>.Instance.SendCommand (req, OnGetTransactableListHandler);
	}
	
	private void OnDevelopLabClick(GameObject go)
	{
		Singleton<UIManager>.Instance.OpenNextPage(UIName.DevelopLab, null);
	}
	
	private void OnCastleClick(GameObject go)
	{
		Singleton<UIManager>.Instance.OpenNextPage(UIName.Talent, null);
	}
	
	private void OnBlacksmithClick(GameObject go)
	{
		Singleton<UIManager>.Instance.OpenNextPage(UIName.WorkshopList, null);
	}

	private void OnGetTransactableListHandler(ServerServiceEvent evt)
	{
		// The event contents are ignored, and the decision rests on the module's own check of its
		// transactable list. On failure a message is shown and the page stays closed.
		if (ModuleBase<TerritoryModule>.Instance.CheckTransactableList() == false)
		{
			DNMTools.ShowMessage (ConstDataUtil.GetUIText(911));
			return;
		}
		Singleton<UIManager>.Instance.OpenNextPage(UIName.Transaction, null);
	}	
}
