/*
 * Brings a joining mob in by a jump along a cubic Bezier curve chosen from its BornArea. Init
 * picks the curve, loads three prefabs into static fields and hides the real actor. Notify 2 for a
 * join-type-1 creature registers it in the shared creature pool and calls DoBorn. DoBorn spawns an
 * MS001 jump actor at the curve start, playing its ready animation and start effect. When that
 * animation stops, AnimateUpdate calls DoJump to start the one-second fly timer. Run then moves
 * the creature and the jump actor along the curve; at the end it adds smoke, swaps the jump actor
 * for the real one and ends the state, and End destroys the jump actor.
 */
using UnityEngine;
using DnmAI;

namespace DnmAI
{
    class AIStateStartJumpJoin : AIStateStart
    {
        /// <summary>
        /// Name of the ready animation played on the jump actor; AnimateUpdate starts the jump once
        /// it stops playing.
        /// </summary>
        private string m_sActName = "RDY";

        private CCountDownTimer m_BornTimer = null;                 //creature出生倒计时
        /// <summary>
        /// Created stopped in Init and started by DoJump; the share of its one-second total that
        /// has elapsed is the curve parameter.
        /// </summary>
        private CCountDownTimer m_FlyTimer = null;                  //起跳飞行倒计时

        private DnmMachineJoinMob m_DnmMachineJoinMob = null;

        private bool m_bEnableUpdate = false;

        private Bezier m_Bezier = null;

        /// <summary>
        /// Static, so the three prefabs are loaded once and shared by every instance until OnClear
        /// drops them.
        /// </summary>
        private static GameObject m_ActorPrefab = null;
        private static GameObject m_JoinSmokePrefab = null;
        private static GameObject m_JoinStartPrefab = null;

        private GameObject m_ActorObj;
        private Transform m_TransBlack;

        /// <summary>
        /// Null until DoScare runs, so AnimateUpdate does nothing before the jump actor exists.
        /// </summary>
        Animation m_Animation = null;

        public override bool Init()
        {
            Status = StateStatus.e_PREPARE;
            m_sNextState = "AIStateFindTarget";

            m_bEnableUpdate = false;

            m_DnmMachineJoinMob = (DnmMachineJoinMob)Machine;
            if (m_DnmMachineJoinMob == null)
            {
                return false;
            }
            if (m_DnmMachineJoinMob.MyCreature == null)
            {
                return false;
            }
            float fWaitBornSec = m_DnmMachineJoinMob.MyCreature.WaitBornSec;
            m_BornTimer = new CCountDownTimer(fWaitBornSec);

            m_FlyTimer = new CCountDownTimer(1);            // 起跳飞行1.0秒
            m_FlyTimer.m_bStop = true;

            // An inactive 3D camera is treated as PC mode, which picks the m_vPad* front curves;
            // the m_vPhone* curves are used otherwise.
            bool isActive = NGUITools.GetActive(Singleton<DnmAIModule>.Instance.m_3DCamera.gameObject);
            bool isPC = false;
            if (isActive == false)  // 切到pc模式
            {
                isPC = true;
            }

            int nBornArea = m_DnmMachineJoinMob.MyCreature.BornArea;
            // Front areas 16 to 18 choose between two curve sets by mode, back areas 13 to 15 each
            // have one curve, and any other BornArea leaves m_Bezier null.
            switch (nBornArea)
            { 
                case 16: //前场1号位
                    if (isPC)
                    {
                        m_Bezier = new Bezier(
                       Singleton<DnmFightModule>.Instance.m_vPadFrontJump1[0],
                       Singleton<DnmFightModule>.Instance.m_vPadFrontJump1[1],
                       Singleton<DnmFightModule>.Instance.m_vPadFrontJump1[2],
                       Singleton<DnmFightModule>.Instance.m_vPadFrontJump1[3]);
                    }
                    else
                    {
                        m_Bezier = new Bezier(
                       Singleton<DnmFightModule>.Instance.m_vPhoneFrontJump1[0],
                       Singleton<DnmFightModule>.Instance.m_vPhoneFrontJump1[1],
                       Singleton<DnmFightModule>.Instance.m_vPhoneFrontJump1[2],
                       Singleton<DnmFightModule>.Instance.m_vPhoneFrontJump1[3]);
                    }
                    break;
                case 17: //前场2号位
                    if (isPC)
                    {
                        m_Bezier = new Bezier(
                       Singleton<DnmFightModule>.Instance.m_vPadFrontJump2[0],
                       Singleton<DnmFightModule>.Instance.m_vPadFrontJump2[1],
                       Singleton<DnmFightModule>.Instance.m_vPadFrontJump2[2],
                       Singleton<DnmFightModule>.Instance.m_vPadFrontJump2[3]);
                    }
                    else
                    {
                        m_Bezier = new Bezier(
                       Singleton<DnmFightModule>.Instance.m_vPhoneFrontJump2[0],
                       Singleton<DnmFightModule>.Instance.m_vPhoneFrontJump2[1],
                       Singleton<DnmFightModule>.Instance.m_vPhoneFrontJump2[2],
                       Singleton<DnmFightModule>.Instance.m_vPhoneFrontJump2[3]);
                    }
                    break;
                case 18: //前场3号位
                    // 设定生物位置
                    if (isPC)
                    {
                        m_Bezier = new Bezier(
                       Singleton<DnmFightModule>.Instance.m_vPadFrontJump3[0],
                       Singleton<DnmFightModule>.Instance.m_vPadFrontJump3[1],
                       Singleton<DnmFightModule>.Instance.m_vPadFrontJump3[2],
                       Singleton<DnmFightModule>.Instance.m_vPadFrontJump3[3]);
                    }
                    else
                    {
                        m_Bezier = new Bezier(
                       Singleton<DnmFightModule>.Instance.m_vPhoneFrontJump3[0],
                       Singleton<DnmFightModule>.Instance.m_vPhoneFrontJump3[1],
                       Singleton<DnmFightModule>.Instance.m_vPhoneFrontJump3[2],
                       Singleton<DnmFightModule>.Instance.m_vPhoneFrontJump3[3]);
                    }
                    break;
                case 13: //后场1号位
                    m_Bezier = new Bezier(
                   Singleton<DnmFightModule>.Instance.m_vBackJump1[0],
                   Singleton<DnmFightModule>.Instance.m_vBackJump1[1],
                   Singleton<DnmFightModule>.Instance.m_vBackJump1[2],
                   Singleton<DnmFightModule>.Instance.m_vBackJump1[3]);
                    break;
                case 14: //后场2号位
                    m_Bezier = new Bezier(
                   Singleton<DnmFightModule>.Instance.m_vBackJump2[0],
                   Singleton<DnmFightModule>.Instance.m_vBackJump2[1],
                   Singleton<DnmFightModule>.Instance.m_vBackJump2[2],
                   Singleton<DnmFightModule>.Instance.m_vBackJump2[3]);
                    break;
                case 15: //后场3号位
                    m_Bezier = new Bezier(
                   Singleton<DnmFightModule>.Instance.m_vBackJump3[0],
                   Singleton<DnmFightModule>.Instance.m_vBackJump3[1],
                   Singleton<DnmFightModule>.Instance.m_vBackJump3[2],
                   Singleton<DnmFightModule>.Instance.m_vBackJump3[3]);
                    break;
            }

            if (null == m_ActorPrefab)
            {
                m_ActorPrefab = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>("MS001");
            }
            if (null == m_JoinSmokePrefab)
            {
                m_JoinSmokePrefab = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>("FX_JOYIN_SMOKE");
            }
            if (null == m_JoinStartPrefab)
            {
                m_JoinStartPrefab = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>("FX_JOYIN_START");
            }
            // The real actor stays hidden until the jump lands, when Run shows it again.
            NGUITools.SetActive(m_DnmMachineJoinMob.m_ActorObj, false);
            return true;
        }

        /// <summary>
        /// Only nulls the static references, so the next Init loads the prefabs again.
        /// </summary>
        public static void OnClear()
        {
            if (null != m_ActorPrefab)
            {
                m_ActorPrefab = null;
            }

            if (null != m_JoinSmokePrefab)
            {
                m_JoinSmokePrefab = null;
            }

            if (null != m_JoinStartPrefab)
            {
                m_JoinStartPrefab = null;
            }
        }
        // run inplace    
        public override bool Prepare()
        {
            bool bReady = base.Prepare();
            if (bReady)
            {
                Status = StateStatus.e_RUN;
            }
            return bReady;
        }

        public override void Start()
        {

        }

        public override void Run()
        {
            // 生物进入入场倒计时
            if (m_bEnableUpdate)
            {
                // The born countdown only advances after notify type 1 for this creature's team.
                m_BornTimer.Update(-1);
            }

            AnimateUpdate();
            
            if (m_FlyTimer.IsStop == false)
            {
                m_FlyTimer.Update(-1);

                if (m_FlyTimer.IsEnd == false)
                {
                    // Elapsed time over total time gives the curve parameter: 0.5 s into the
                    // one-second flight gives t = 0.5.
                    float t = (1.0f / m_FlyTimer.m_fSecTotal) * m_FlyTimer.m_fSecExe;
                    Vector3 pos = m_Bezier.GetPointAtTime(t);

                    m_DnmMachineJoinMob.CurPos = pos;
                    // Both the creature's logical position and the visible jump actor follow the
                    // curve.
                    m_TransBlack.localPosition = pos;

                    AIStateBaseFindTarget.SetFaceDir(m_DnmMachineJoinMob.MyCreatureID, m_DnmMachineJoinMob.MyCreatureID);
                }
                else    // 截断，结束动画
                {
                    // 飞行结束，增加烟尘光效  
                    if (null != m_JoinSmokePrefab)
                    {
                        NGUITools.AddChild(m_DnmMachineJoinMob.m_ActorObj, m_JoinSmokePrefab);
                    }
                    // If the current position falls outside the viewport, the creature is moved to
                    // the curve's end point at t = 1.
                    bool validpoint = Actor3DBehaviour.CheckInViewPort(m_DnmMachineJoinMob.CurPos);
                    if (!validpoint)
                    {
                        float t = 1f;    // 跳至终点
                        Vector3 pos = m_Bezier.GetPointAtTime(t);
                        m_DnmMachineJoinMob.CurPos = pos;
                    }

                    NGUITools.SetActive(m_ActorObj, false);
                    NGUITools.SetActive(m_DnmMachineJoinMob.m_ActorObj, true);
                    // Forcing the born timer to end makes the check below end the state on this
                    // same call.
                    m_BornTimer.IsEnd = true;
                }

                // This check sits inside the flight block, so the state ends only while the fly
                // timer runs; it also ends mid-flight if the born countdown reports IsEnd first.
                if (m_BornTimer.IsEnd)
                {    
                    Status = StateStatus.e_END;
                }
            }
        }

        public void AnimateUpdate()
        {
            if (null == m_Animation)
            {
                return;
            }

            // Nothing happens while the ready animation plays; once it stops, DoJump starts the
            // flight.
            bool bCheck = m_Animation.IsPlaying(m_sActName);
            if (bCheck)
            {
                return;
            }
            DoJump();
        }

        public override void OnNotify(int nNotifyType, int nParamX, int nParamY, float ParamF)
        {
            int dwTeam = nParamX;
            // Notifies for other teams are dropped before any type is looked at.
            int nTeam = (int)m_DnmMachineJoinMob.MyCreature.Team;
            if (nTeam != dwTeam)
            {
                return;
            }
            long uTick = m_DnmMachineJoinMob.MyCreatureID;

            switch (nNotifyType)
            {
                case 1:
                    {
                        m_bEnableUpdate = true;
                        break;
                    }
                case 2:
                    {
                        int nJoinType = m_DnmMachineJoinMob.MyCreature.JoinType;
                        // Only join type 1 reacts to notify 2: the creature enters the shared pool
                        // under its ID once, its wait is zeroed and the jump actor spawns.
                        if (nJoinType == 1)         // 进场生物
                        {
                            if (!DnmAIStateMachine.m_CreaturePool.ContainsKey(uTick))
                            {
                                DnmAIStateMachine.m_CreaturePool.Add(uTick, m_DnmMachineJoinMob.MyCreature);
                            }
                            m_DnmMachineJoinMob.MyCreature.WaitBornSec = 0;
                            DoBorn();
                        }
                        break;
                    }
                default:
                    {
                        //nothing to do
                        break;
                    }
            }
        }

        public void DoBorn()
        {
            // The null check keeps repeated notify 2 calls from spawning a second jump actor.
            if (null == m_ActorObj)
            {
                // The jump actor is parented under the AI module's object, scaled by 3, and
                // started on its ready animation before it is placed.
                m_ActorObj = NGUITools.AddChild(Singleton<DnmAIModule>.Instance.gameObject, m_ActorPrefab);

                m_TransBlack = m_ActorObj.transform;
                m_TransBlack.localScale = new Vector3(3f, 3f, 3f);
                DoScare();            
                
                Vector3 p0 = m_Bezier.p0;
                Vector3 p3 = m_Bezier.p3;

                // Rotation comes from the curve's end and start points through Math3d.LookAtDir,
                // then the actor is placed at the start point p0.
                m_TransBlack.localRotation = Math3d.LookAtDir(p3, p0);
                m_TransBlack.localPosition = p0;        // 生物出生
            }
        }

        /// <summary>
        /// Instantiates the effect under the effect root and scales it. A prefab whose FxFollowNode
        /// names a node is attached to that node, found under BindNode; otherwise the effect is
        /// only placed at BindNode's position.
        /// </summary>
        public void ShowFX(GameObject fxPrefab, GameObject BindNode, float fxScale = 1f,bool isProjectile = false)
        {
            if (null == fxPrefab)
            {
                return;
            }
            if (null == BindNode)
            {
                return;
            }

            GameObject parent = null;

            GameObject FxInstance = NGUITools.AddChild(NcEffectBehaviour.GetRootInstanceEffect(), fxPrefab);
            FxFollowNode followNode = fxPrefab.GetComponent<FxFollowNode>();

            Vector3 posOffset = Vector3.zero;
            // Without a follow node name the offset stays zero and the effect is left unparented.
            if (followNode == null || string.IsNullOrEmpty(followNode.nodeName))     
                parent = null;
            else
            {
                if (null == parent || parent.name != followNode.nodeName)
                {
                    parent = BindNode.FindInChild(followNode.nodeName);
                }
                posOffset = followNode.offsetPosition;
            }

            Vector3 scale = FxInstance.transform.localScale;
            // The instance's own scale is multiplied, so a (1, 1, 1) prefab with an fxScale of 2
            // becomes (2, 2, 2).
            scale *= fxScale;
            FxInstance.transform.localScale = scale;

            if (null == parent)
            {                
                FxInstance.transform.position = BindNode.transform.position + posOffset;
            }
            else
            {
                FxInstance.transform.parent = parent.transform;
                // The effect is snapped onto the node first, then moved by the offset in world
                // space.
                FxInstance.transform.localPosition = Vector3.zero;
                FxInstance.transform.position += posOffset;
            }
        }

        public void DoScare()
        {
            // The Animation is cached so AnimateUpdate can poll whether the ready animation is
            // still playing.
            m_Animation = m_ActorObj.animation;
            m_Animation.Play(m_sActName);

            FxPlayer.ShowFX(m_JoinStartPrefab, m_ActorObj, 1f, false);
        }

        public void DoJump()
        {
            m_ActorObj.animation.Play("MS001@RUN");
            // Clearing the cached Animation makes AnimateUpdate return early from now on, so the
            // jump starts only once.
            m_Animation = null;
            // Unstopping the fly timer lets Run advance the flight from its next call.
            m_FlyTimer.IsStop = false;
        }

        public override void End()
        {
            m_fSec = 0;

            if (null != m_ActorObj)
            {
                // The jump actor is destroyed on leaving; the real actor was already shown when
                // the flight ended.
                ComMethod.SafeDestory(m_ActorObj);
            }

            if (!string.IsNullOrEmpty(m_sNextState))
            {
                ToNextState(m_sNextState);
            }
        }
    }
}
