/*
 * Runs a sudden event as a single-state machine. The controller reads event row 3 from
 * SaveDataMgr, wraps it in GodBoxEventEx and installs it as the current state. GodBoxEvent plays
 * the event in phases chained by countdown timers built with 1.5, 3 and 0.75: a dialogue panel,
 * the actor's flight along a Bezier path, then boxes dropping. The boxes then stay for the
 * configured lifetime and are destroyed. Init sets positions, timers and the panel reference, and
 * OnLoad builds the panel's character model and the boxes. Run advances whichever phases are
 * active once the module's run time reaches the start value.
 */
using UnityEngine;
using System.Collections.Generic;
using StateCreator;
using StateMachine;
using Galnevia.Common;

public class SuddenEventCtrller : DnmAI.DnmAIStateMachine
{
    SuddenEvent m_Event;
    /// <summary>
    /// This field is static and shared by every event instance. GodBoxEvent.Init reads it, so it
    /// must be assigned before the state initializes.
    /// </summary>
    public static GameObject m_PanelEventObj;

    public void Init()  // 废用
    {
    }

    public static void OnClear()
    {
        if (m_PanelEventObj != null)
        {
            m_PanelEventObj = null;
        }
    }

    /// <summary>
    /// 配置AI
    /// </summary>
    public override void MakeUpAI()
    {
        // With no row for 3, no state is installed, and UpdateStatus and OnLoadCache then return
        // at their null checks.
        SUDDEN DropBoxEvent = ModuleBase<SaveDataMgr>.Instance.GetSuddenData(3);
        if ( DropBoxEvent == null )
        {
            return;
        }
        m_Event = new GodBoxEventEx(DropBoxEvent);

        Init(m_Event, this);
    }

    /// <summary>
    /// 更新状态集
    /// </summary>  
    public override void OnNotifyUpdate()
    {
        UpdateStatus();
    }

    public override void UpdateStatus()
    {
        if (CurState == null)
        {
            return;
        }

        CurState.UpdateStatus();
    }
    public override void OnLoadCache()
    {
        if (CurState == null)
        {
            return;
        }

        // Loads only the current state, which is where GodBoxEvent builds its model and boxes.
        CurState.OnLoad();
    }
}

/// <summary>
/// Base type of the event states; GodBoxEvent replaces Run entirely.
/// </summary>
public class SuddenEvent : CState
{
    private int m_nEventStatus;

    public override void Run()
    {
        if ( m_nEventStatus == 2)
        {
            return;
        }
    }
}

public class GodBoxEvent : SuddenEvent
{
    private SuddenEventCtrller m_EventCtrller;

    private GameObject m_PrefabFly;
    private GameObject m_PrefabBox;
    private GameObject m_GodObj;
    private GameObject m_PanelEvent;
    private Transform m_GodTrans;
    private Bezier m_Bezier;

    private string m_sText;

    private List<DropBox> m_ListDropBox;

    private CCountDownTimer m_FlyTimer;
    private CCountDownTimer m_DropTimer;
    private CCountDownTimer m_BoxTimer;
    private CCountDownTimer m_UITimer;

    private float m_fRealTimeDelta;
    private float m_fLastSec;
    private float m_fMoveSec;
    private float m_fWaitSec;

    private int m_nEventStartSec;
    private int m_nItemID;
    private int m_nDropNum;
    private int m_nBoxLifeSec;

    private Vector3 m_vDropPos;

    private bool m_bEnableUpdate;

    private string m_sAct = "RDY";

    private static GameObject m_PrefabUIModel;
    public UILabel m_LabText;
    public GameObject m_CharObj;
    private Actor3DBehaviour m_Behaviour3D;
    private Animation m_AnimationFly;
    private Animation m_Animation;
    private Transform m_UIModleTrans;

    public GodBoxEvent(SUDDEN EventData)
    {
        // The row's three values become the reward table ID, the number of boxes to draw, and the
        // lifetime later handed to m_BoxTimer.
        m_nItemID = EventData.n_VALUE_1;
        m_nDropNum = EventData.n_VALUE_2;
        m_nBoxLifeSec = EventData.n_VALUE_3;
    }

    public override bool Init()    // 初始化
    {

        // The cast throws InvalidCastException unless this state runs on a SuddenEventCtrller.
        m_EventCtrller = (SuddenEventCtrller)Machine;
        m_bEnableUpdate = false;
        m_fMoveSec = 0;
        m_fWaitSec = 0;

        float fHeight = 5;      //飞行高度
        m_GodObj = m_EventCtrller.m_ActorObj;
        m_GodTrans = m_GodObj.transform;                          // 坐标点
        m_GodTrans.localPosition = new Vector3(60f, 5, 20);       // 坐标位置
        m_GodTrans.localEulerAngles = new Vector3(0, 250, 0);      // 位移后的角度
        m_GodTrans.localScale = new Vector3(1.35f, 1.35f, 1.35f);      // 3D模型的大小

        m_AnimationFly = m_GodObj.animation;


        m_ListDropBox = new List<DropBox>();
        // All four control points sit at height 5 and z 20, running from x 60 to x -50, so the
        // flight crosses x 0, where DoFly starts the drop.
        m_Bezier = new Bezier(new Vector3(60, fHeight, 20), new Vector3(-50, fHeight, 20), new Vector3(-50, fHeight, 20), new Vector3(-50, fHeight, 20));

        m_FlyTimer = new CCountDownTimer(3);
        m_FlyTimer.IsStop = true;

        m_DropTimer = new CCountDownTimer(0.75f);
        m_DropTimer.IsStop = true;

        m_BoxTimer = new CCountDownTimer(m_nBoxLifeSec);
        m_BoxTimer.IsStop = true;


        m_UITimer = new CCountDownTimer(1.5f);
        // Only the UI timer starts running; each later phase is switched on when the one before it
        // ends.
        m_UITimer.IsStop = false;


        m_fLastSec = Time.realtimeSinceStartup;
        m_fRealTimeDelta = -1;
        // Run stays idle until the module's m_fRunGameSec reaches this value.
        m_nEventStartSec = ConstDataUtil.GetIVariable("SHOWGIRL_START_TIME", 15);


        m_PanelEvent = SuddenEventCtrller.m_PanelEventObj;
        if (m_PanelEvent == null)
        {
            // Returning before Status is set to e_RUN keeps the state in e_INIT, so Init runs
            // again on every update until the panel exists.
            return false;
        }

        m_sText = ConstDataUtil.GetUIText(27); // 对话

        GameObject LabText = m_PanelEvent.FindInChild("Label - message");
        if (LabText != null)
        {
            m_LabText = LabText.GetComponent<UILabel>();
        }

        NGUITools.SetActive(m_PanelEvent, false);

        Status = CState.StateStatus.e_RUN;

        return true;
    }

    public override void OnLoad()
    {
        //预先加载模型
        if (m_PrefabUIModel == null)
        {
            // The prefab is stored in a static field, so it is fetched once and shared by every
            // GodBoxEvent.
            m_PrefabUIModel = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>("PM007");
        }

        if (m_PrefabUIModel == null)
        {
            // Without the prefab, neither the boxes nor the model are created.
            return;
        }


        DropBox.Init();
        CreateBox(m_nItemID);

        // m_PanelEvent comes from Init, so Init must run before OnLoad. The panel stays active
        // only while the model is built and is hidden again at the end.
        NGUITools.SetActive(m_PanelEvent, true);    // 打开这个panel

        GameObject character = m_PanelEvent.FindInChild("Character");    //先找character 
        if (character != null)
        {
            m_CharObj = NGUITools.AddChild(character, m_PrefabUIModel);   // 产生模型
        }


        // m_CharObj is set only when character was found, so character is non-null wherever this
        // block uses its layer.
        if (m_CharObj != null)
        {
            Collider c = m_CharObj.collider;

            if (c != null)
            {
                c.enabled = false;                                        //初始化
            }

            Shader newShader = Shader.Find("Unlit/Texture");             //降低模型画质
            if (newShader != null)
            {
                Renderer[] rs = m_CharObj.GetComponentsInChildren<Renderer>();

                if (rs != null)
                {
                    for (int i = 0; i < rs.Length; ++i)
                    {
                        Renderer r = rs[i];

                        if (r == null)
                        {
                            continue;
                        }

                        if (r.material == null)
                        {
                            continue;
                        }

                        // Renderer.material gives this renderer its own material copy, so swapping
                        // the shader leaves the prefab's shared material alone.
                        r.material.shader = newShader;
                    }
                }
            }

            NGUITools.SetLayer(m_CharObj, character.layer);
            m_UIModleTrans = m_CharObj.transform;

            Vector3 vUIPos = m_UIModleTrans.localPosition;
            vUIPos.x = 5f;  // 左右
            vUIPos.y = -4f; // 上下
            m_UIModleTrans.localPosition = vUIPos;

            m_UIModleTrans.localEulerAngles = new Vector3(0, 180, 0);

            m_Behaviour3D = m_CharObj.AddComponent<Actor3DBehaviour>();
            if (m_Behaviour3D != null)
            {
                int nAvatarID = 1;

                m_Behaviour3D.SendMessage("SetModelName", m_PrefabUIModel.name, SendMessageOptions.DontRequireReceiver);
                m_Behaviour3D.InitAvatar(nAvatarID, "PM007", (int)UIModelTag.UMT_ID, 0);

                m_Animation = m_Behaviour3D.animation;
            }
        }
        NGUITools.SetActive(m_PanelEvent, false);
    }


    public void CreateBox(int nConstID)   // 抓表格资料
    {
        if ( nConstID <= 0 )
        {
            return;
        }

        DataRow TableData = ConstDataUtil.GetRowData(nConstID);

        if ( TableData == null )
        {
            return;
        }

        // Scans up to 10 pairs of gift and chance columns, from n_GIFT_1/n_CHANCE_1 through
        // n_GIFT_10/n_CHANCE_10.
        int nDropCount = 10;

        int nStartRange = 0;
        int nEndRange = 0;

        CListRange DropIDList = new CListRange();

        for ( int i = 0; i < nDropCount; ++i )
        {
            int nIndex = i + 1;

            int nGiftID = ConstDataUtil.ParseCol<int>(TableData, string.Format("n_GIFT_{0}", nIndex));

            if ( nGiftID <= 0 )
            {
                continue;
            }

            int nChance = ConstDataUtil.ParseCol<int>(TableData, string.Format("n_CHANCE_{0}", nIndex));

            if ( nChance <= 0 )
            {
                continue;
            }

            // Chances stack into consecutive ranges. For example, chances 30, 0 and 20 give slot 1
            // the range 1-30, skip slot 2, and give slot 3 the range 31-50.
            nStartRange = nEndRange + 1;

            nEndRange += nChance;
           
            // A running total that overflows past int.MaxValue turns negative, and such slots are
            // dropped here.
            if ( nStartRange < 0 || nEndRange <= 0 )
            {
                continue;
            }

            if ( nStartRange > nEndRange )
            {
                continue;
            }

            CRange<int> DropIDRange = new CRange<int>(nIndex, nGiftID, nStartRange, nEndRange);

            DropIDList.Add(DropIDRange);
        }

        int nCreateIndex = 0;
        for (int i = 0; i < m_nDropNum; ++i)
        {
            // Each of the m_nDropNum draws takes one range from GetRand, and m_iVal is read back
            // as the gift ID. A null range or a non-positive gift skips that draw.
            CRange<int> HitRange = DropIDList.GetRand();
            if (HitRange == null)
            {
                continue;
            }

            int nGiftID = HitRange.m_iVal;
            if (nGiftID <= 0)
            {
                continue;
            }

            // The gift ID is added to the module's precache list once per box, duplicates
            // included.
            Singleton<DnmAI.DnmAIModule>.Instance.m_ListPreCacheSkID.Add(nGiftID);

            DropBox Box = new DropBox();
            Box.Create();
            Box.AddGift(nGiftID);
            m_ListDropBox.Add(Box);

            if (Box.m_BoxObj != null)
            {
                Box.m_BoxObj.name = string.Format("Box{0}", nCreateIndex);
            }

            nCreateIndex += 1;
        }

        // m_nDropNum now holds the number of boxes actually created, which can be lower than the
        // requested count.
        m_nDropNum = nCreateIndex;
    }

    public override void Run()
    {
        // For example, with a start value of 15, nothing happens while m_fRunGameSec is below 15.
        // The cast truncates, so 14.9 counts as 14.
        if (m_nEventStartSec > (int)Singleton<DnmAI.DnmAIModule>.Instance.m_fRunGameSec)
        {
            return;
        }


        // Each phase checks its own timer and returns when that timer is stopped, so all five can
        // be called every tick. CheckBoxLife runs before CheckMoveOnBox, so boxes destroyed this
        // tick are not checked.
        DoShowUI();

        DoFly();

        DoDropBox();

        CheckBoxLife();

        CheckMoveOnBox();
    }

    public void DoShowUI()
    {
        if (m_UITimer.IsStop)
        {
            return;
        }

        m_UITimer.Update(m_fRealTimeDelta);

        bool bBlacking = Singleton<BlackGoddessController>.Instance.IsBlacking;

        if (bBlacking)
        {
            NGUITools.SetActive(m_PanelEvent, false);
        }
        else
        {
            if ( !NGUITools.GetActive(m_PanelEvent))
            {
                NGUITools.SetActive(m_PanelEvent, true);


                if ( m_Behaviour3D != null )
                {
                    m_Behaviour3D.ShowWeapon(false);
                }

                if ( m_Animation != null )
                {
                    // Time 0.1 with speed 0 holds the m_sAct clip on a single still frame.
                    m_Animation[m_sAct].time = 0.1f;
                    m_Animation[m_sAct].speed = 0;
                    m_Animation.Play(m_sAct);
                }

                // The dialogue text is written only into an empty label, so any text already there
                // is kept.
                if (m_LabText.text.Length <= 0)
                {
                    m_LabText.text = m_sText;
                }
            }
        }

        if ( m_UITimer.IsEnd )
        {
            m_FlyTimer.IsStop = false;
            m_UITimer.IsStop = true;

            // Dividing by Time.timeScale offsets the global time scale: at a scale of 0.5 the
            // speed doubles, so the flight clip keeps its real-time pace.
            m_AnimationFly["RDY"].speed /= Time.timeScale;

            NGUITools.SetActive(m_PanelEvent, false);
        }
    }


    public void DoFly()
    {
        if (m_FlyTimer.IsStop)
        {
            return;
        }

        m_FlyTimer.Update(m_fRealTimeDelta);

        if (!m_FlyTimer.IsEnd)
        {
            // Progress is m_fSecExe divided by m_fSecTotal; for example, 1.5 and 3 give 0.5 along
            // the path.
            float fTime = (1.0f / m_FlyTimer.m_fSecTotal) * m_FlyTimer.m_fSecExe;

            Vector3 vPoint = m_Bezier.GetLinePointAtTime(fTime);

            m_EventCtrller.CurPos = vPoint;
            m_GodTrans.localPosition = vPoint;

            // Boxes begin dropping once the actor passes x 0, mid-flight.
            if ( vPoint.x <= 0f) // x <= 0 
            {
                m_DropTimer.IsStop = false; // 掉宝箱
            }
        }
        else
        {
            // If the flight ends without reaching x 0, the drop starts here, so the drop always
            // begins by the end of the flight.
            if (m_DropTimer.IsStop) // 掉宝箱
            {
                m_DropTimer.IsStop = false;
            }

           m_FlyTimer.IsStop = true;
        }
    }

    public void DoDropBox()
    {
        if (m_DropTimer.IsStop)
        {
            return;
        }

        m_DropTimer.Update(m_fRealTimeDelta);

        if (!m_DropTimer.IsEnd)
        {
            for (int i = 0; i < m_ListDropBox.Count; ++i)
            {
                // Every box gets the same fraction, m_fSecExe over m_fSecTotal of the drop timer.
                float fLifeTime = (1.0f / m_DropTimer.m_fSecTotal) * m_DropTimer.m_fSecExe;
                m_ListDropBox[i].DoDrop(fLifeTime);   // 对象
            }
        }
        else
        {
            m_BoxTimer.IsStop = false;  //宝箱消失时间
        }
    }

    public void CheckBoxLife()
    {
        if (m_BoxTimer.IsStop)
        {
            return;
        }

        m_BoxTimer.Update(m_fRealTimeDelta);

        if (m_BoxTimer.IsEnd)
        {
            for (int i = 0; i < m_ListDropBox.Count; ++i)
            {
                if (m_ListDropBox[i].m_BoxObj == null)
                {
                    continue;
                }

                NGUITools.Destroy(m_ListDropBox[i].m_BoxObj);
            }

            // Clearing the list and stopping the timer end the event. From then on CheckMoveOnBox
            // returns at once, and the controller's GameObject is deactivated below.
            m_ListDropBox.Clear();
            m_BoxTimer.IsStop = true;


            Actor3DBehaviour.OnRevertSelect(null);

            if (m_EventCtrller != null && m_EventCtrller.gameObject != null)
            {
                NGUITools.SetActive(m_EventCtrller.gameObject, false);
            }
        }
    }

    public void CheckMoveOnBox()
    {
        // Boxes are checked only while their lifetime runs, which is after the drop has finished.
        if (m_BoxTimer.IsStop)
        {
            return;
        }

        for (int i = 0; i < m_ListDropBox.Count; ++i)
        {
            if (m_ListDropBox[i] == null)
            {
                continue;
            }

            if (m_ListDropBox[i].m_BoxObj == null)
            {
                continue;
            }

            m_ListDropBox[i].CheckMoveOn();
        }
    }
}
