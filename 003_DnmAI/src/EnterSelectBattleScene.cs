/*
 * Stage-select screen that places one node per stage in a grid, marks the cleared stages and the
 * current one, and starts the next battle. Start loads the stage row (row 900001 if none was set)
 * and the background of its first scene. It then waits a frame, builds the nodes and shows the
 * group with the background. The static CurStage counts cleared stages: it decides which nodes are
 * cleared and which scene id goes into SelectScene for launch. On the first stage the start button
 * is hidden and a three-second timer, ticked in Update, launches the scene itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DivinaMProtocol.Battle;

public class EnterSelectBattleScene : Singleton<EnterSelectBattleScene> 
{
   public GameObject		 groupObject;

	public GameObject PanelAnchor;
	public GameObject GridObj;
	
	/// <summary>
	/// NextStage and LastStage are refreshed by CreateNode from CurStage and the stage count.
	/// </summary>
	public static int NextStage = 1;
	public static int LastStage = 1;
	
	protected GameObject loadedBackground;	
    
    public GameObject BackgroundPrefab;
    public GameObject backButton;
	public static STAGE StageData;
	public static int CurStage;
	
	protected CCountDownTimer	AutoStartTimer;
	protected SelectScene		ScpSelectScene;
	
	protected UIButton			BtnStart;
	

	// Use this for initialization
	IEnumerator Start ()
	{
		if(StageData == null)
		{
			StageData = ConstDataUtil.GetRowData<STAGE>(900001);
		}
		if(StageData == null)
		{
			Debug.Log("StageData = null");
			yield break;
		}
		
		SCENE SceneData = ConstDataUtil.GetRowData<SCENE>(StageData.n_SCENE_ID_1);
		if(SceneData == null)
		{
			yield break;
		}
		// An empty model id means there is no background to load, so no nodes are built either.
		if(SceneData.s_MODLE_ID.Length <= 0)
		{
			yield break;
		}
		
		BackgroundPrefab = Resources.Load("Background/" + SceneData.s_MODLE_ID) as GameObject;
        yield return new WaitForEndOfFrame();
        CreateNode();
		Show();
	}
	
	public void Show()
	{
      	NGUITools.SetActive(groupObject, true);
        LoadPrefab();
	}
	
	public void CreateNode()
	{
		int nStageCnt = StageData.n_STAGE_NUM;		//读STAGE表总共个数
		
		GameObject FirstNode = null;	//第一个节点
		GameObject LastNode = null;		//最后一个节点
		GameObject CurNode = null;		//当前节点
		List<GameObject> lstPassNode = new List<GameObject>();	//已打过关的节点容器
		
		// Example: with 5 stages and CurStage 2, NextStage becomes 3. With CurStage 5, NextStage
		// keeps its previous value.
		if(CurStage+1 <= nStageCnt)
		{
			NextStage = CurStage+1;
		}
		LastStage = nStageCnt;
		
        //  中间节点
		for(int i=0; i<nStageCnt; i++)
		{
			GameObject obj = Resources.Load("SelectScene/Panel - Node") as GameObject;
			if(obj == null)
			{
				continue;
			}
			
			GameObject node = NGUITools.AddChild(this.GridObj, obj);
			
			if(FirstNode == null)
			{
				FirstNode = node;
			}
			
			// Example: with CurStage 2, nodes 0 and 1 are marked cleared and node 2 is current. If
			// CurStage is at or past the stage count, no node is current.
			if(i < CurStage)	//之前打过的关卡节点
			{
				lstPassNode.Add(node);
			}
				
			if(i == CurStage)	//当前未打过的关卡节点｜最新的关卡节点
			{
				CurNode = node;
				
				// The current node's scene column is chosen by its one-based index; for example, i
				// = 2 reads n_SCENE_ID_3.
				string strSetField = string.Format("n_SCENE_ID_{0}",i+1);
				
				Galnevia.Common.DataRow DrStageRow = Galnevia.Common.ConstDataReader.Instance.GetRow("STAGE", StageData.n_ID);
				if(DrStageRow != null)
				{
					int nField= DrStageRow.Field<int>(strSetField);
					if(nField > 0)
					{
						BtnStart = DnmAI.DnmAIModule.GetComponent<UIButton>("Button - Start");
						if(BtnStart != null)
						{
							ScpSelectScene = BtnStart.GetComponent<SelectScene>();
							if(ScpSelectScene != null)
							{
								// The scene id is written to a static field, so it is shared with
								// every SelectScene, and DoCmd later launches from it.
								SelectScene.m_nSceneID = nField;
							}
						}
						
						UILabel LabelTitle = DnmAI.DnmAIModule.GetComponent<UILabel>("Panel - Title");
						if(LabelTitle != null)
						{
							// The title row id keeps the last five digits of the scene id. For
							// example, 1200042 gives 42, which gives 50300042.
							int ntemp = nField%100000;
							int MapID= 50300000 + ntemp;
							SCENE_NAME RowSceneName = ConstDataUtil.GetRowData<SCENE_NAME>(MapID);
							if(RowSceneName != null)
							{
								LabelTitle.text = RowSceneName.s_NAME;
							}
						}
					}
				}
			}
			
			LastNode = node;
		}
		
		UIGrid gridComponent = GridObj.GetComponent<UIGrid>();
		// The grid is repositioned before node positions are read, so the link line below uses the
		// laid-out x values.
		gridComponent.Reposition();
		
        //  当前头像节点 按钮节点
		if(CurNode != null)
		{
			GameObject objCurNode = Resources.Load("SelectScene/Panel - CurNode") as GameObject;
			GameObject node = NGUITools.AddChild(CurNode, objCurNode);
			Vector3 pos = node.transform.localPosition;
			node.transform.localPosition = new Vector3(pos.x, pos.y, pos.z - 5.0f);
			
			// On the first stage the player cannot press Start; Update fires the launch when this
			// timer ends.
			if(CurStage == 0)
			{
				AutoStartTimer = new CCountDownTimer(3.0f);
				AutoStartTimer.m_fSecOnce = 3.0f;
				
				if(BtnStart != null)
				{
					NGUITools.SetActive(BtnStart.gameObject, false);
				}
			}
		}
        
        //  过关节点
		foreach (GameObject node in lstPassNode)
		{
			if(node == null)
			{
				continue;
			}
			
			GameObject objCompleteNode = Resources.Load("SelectScene/Panel - CompleteNode") as GameObject;
			GameObject objCompleteNodeChild = NGUITools.AddChild(node, objCompleteNode);
			Vector3 posCompleteNodeChild = objCompleteNodeChild.transform.localPosition;
			objCompleteNodeChild.transform.localPosition = new Vector3(posCompleteNodeChild.x, posCompleteNodeChild.y, posCompleteNodeChild.z - 5.0f);
		}

        //  线段
		if(nStageCnt > 1)
		{
			// The link sprite is stretched to the x distance between the first and last nodes and
			// placed at the first node's x. For example, nodes at -200 and 200 give a width of 400
			// placed at -200.
			float fFirstNodeX = (FirstNode == null ? 0.0f : FirstNode.transform.localPosition.x);
			float fLastNodeX = (LastNode == null ? 0.0f : LastNode.transform.localPosition.x);
			
			float fDistance = Mathf.Abs(fLastNodeX - fFirstNodeX);
			
			GameObject objLinkSprite = Resources.Load("SelectScene/Sprite - Link") as GameObject;
			GameObject objLinkSpriteChild = NGUITools.AddChild(PanelAnchor, objLinkSprite);
			Vector3 posLinkSpriteChild = objLinkSpriteChild.transform.localPosition;
			objLinkSpriteChild.transform.localScale = new Vector3(fDistance, 14.0f, objLinkSpriteChild.transform.localScale.z);
			objLinkSpriteChild.transform.localPosition = new Vector3(fFirstNodeX, posLinkSpriteChild.y, posLinkSpriteChild.z);
		}
	}
	
	public void Hide()
	{
		NGUITools.SetActive(groupObject, false);
        if (loadedBackground != null)
        {
            Object.Destroy(loadedBackground);
        }
	}
	
	void LoadPrefab()
	{
		if(BackgroundPrefab)
		{
            loadedBackground = NGUITools.AddChild(groupObject, BackgroundPrefab) as GameObject;
            // The default layer panel is hidden whenever a background prefab is added.
            GameObject def = GameObject.Find( "Panel - Layer 1" );
            if (def) def.SetActive(false);
            if (loadedBackground != null) 
            {
                Vector3 vect = loadedBackground.transform.localPosition;
                // The loaded background is lowered by 135 units from where AddChild placed it.
                loadedBackground.transform.localPosition = new UnityEngine.Vector3(vect.x, vect.y - 135.0f, vect.z);
            }
            Debug.Log("Load Background Prefab Success");
		}
		else
		{
			Debug.Log("Load Background Prefab Fail");
		}
	}
	
	void Update()
	{
		if(AutoStartTimer != null)
		{
			// The timer is cleared once it ends, so DoCmd is called only once.
			AutoStartTimer.Update(-1.0f);
			if(AutoStartTimer.IsEnd)
			{
				// DoCmd is static; this check only confirms that a SelectScene was found on the
				// start button.
				if(ScpSelectScene != null)
				{
					SelectScene.DoCmd();
				}
				AutoStartTimer = null;
			}
		}
	}
	
	
	/// <summary>
	/// Processes the battle start result.
	/// </summary>
	/// <param name='evt'>
	/// Evt.
	/// </param>
    public static void OnBattleStartRes( ServerServiceEvent evt )
    {
		//Close Mask Start
        ScenearioListViewController.bIsSelect = false;
		//Close Mask End
		if (evt.data is BattleStartRes && (evt.data as BattleStartRes).iResultValue == DivinaMProtocol.Response_Result.success_EnterBattleScene)
        {
            // The response is cast again only to read its result code for the log.
            BattleStartRes res = evt.data as BattleStartRes;
            ModuleBase<WorldModule>.Instance.DoBattle(StageData);
            Debug.Log("OnBattleStartRes()...............OK");         
            UIWindowManager.ClearWindowStack();
			// This loads the scene with the next build index, so the battle scene must follow this
			// one in build order.
			Application.LoadLevel(Application.loadedLevel+1);
            Debug.Log(res.iResultValue.ToString());
        }
        else
        {
            Debug.Log("OnBattleStartRes()...............Error");
            BattleStartRes err = evt.data as BattleStartRes;
            // For result code 653, a daily stage record request is sent; any other failure is only
            // logged.
            if (err != null && (int)err.iResultValue == 653)
            ModuleBase<WorldModule>.Instance.SendCommand(new DailyStageRecordReq(), null);
        }

    }

    /// <summary>
    /// Same success path as OnBattleStartRes, for callers that already hold a successful response.
    /// </summary>
    public static void BattleStartSuccess(BattleStartRes res)
    {
        Debug.Log("Battle Start Success");
        //Close Mask Start
        ScenearioListViewController.bIsSelect = false;
        //Close Mask End
        ModuleBase<WorldModule>.Instance.DoBattle(StageData);
        Debug.Log("OnBattleStartRes()...............OK");
        UIWindowManager.ClearWindowStack();
        Application.LoadLevel(Application.loadedLevel + 1);
        Debug.Log(res.iResultValue.ToString());
    }
}
