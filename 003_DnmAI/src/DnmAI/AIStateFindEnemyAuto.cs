/*
 * Runs an automatic variant of enemy seeking. Target selection uses the same focus-attack,
 * radius-scan and role-based search as the list-driven state, with FollowTarget called after
 * PreCheckSkill. Run adds a position-adjust phase first: a still creature for which CheckDoublePic
 * returns true tries AdjustPos, and on success starts cooldown m_nFullCD as a timer. While
 * m_bAdjusting is set and that cooldown is running, each tick moves toward m_vAtkPos instead of
 * searching. After that phase, Run ends the state inside attack range or moves toward the target.
 */
namespace DnmAI
{
using System;
using Creature;

using Module_Syntax;
using StateCreator;

internal class AIStateFindEnemyAuto : AIStateBaseFindTarget
{
    /// <summary>
    /// Scratch vector reused on each Run for the creature's own XZ position, with height fixed at
    /// 0.
    /// </summary>
    protected UnityEngine.Vector3 m_vO = new UnityEngine.Vector3(0, 0, 0);
    /// <summary>
    /// Reused move target for the adjust phase, holding the x and z of m_vAtkPos.
    /// </summary>
    protected UnityEngine.Vector2 m_vAdjustXZ = new UnityEngine.Vector2(0, 0);
    /// <summary>
    /// Cooldown ID used only as the adjust-phase timer in m_SkillCD.
    /// </summary>
    protected int m_nFullCD = 600100;

    public AIStateFindEnemyAuto()
    {
    }

    public override bool Init()
    {
        Status = CState.StateStatus.e_PREPARE;
        fSec = 0;

        m_MyAI = (DnmAIStateMachine)Machine;
        if (m_MyAI == null)
        {
            return false;
        }

        // Special-skill data is cached once. Positive creature IDs read it from the battle UI
        // object and all other IDs from GetPvPDValue.
        if(m_SpSkillValue == null)
        {
            if(m_MyAI.MyCreatureID > 0)
            {
                var ui = BattleUIController.Instance.GetActorUIObj(m_MyAI.MyCreatureID);
                if(ui != null)
                {
                    m_SpSkillValue = ui.m_SpSkillData;
                }
            }
            else
            {
                m_SpSkillValue = BattleUIController.Instance.GetPvPDValue(m_MyAI.MyCreatureID);
            }
        }

        m_MyAI.m_vAtkPos = UnityEngine.Vector3.zero;
        m_MyAI.m_bAdjusting = false;
        if (m_MyAI.MyCreature != null)
        {
            m_n64FocusID = m_MyAI.MyCreature.FocusID;

        }

        // A nonzero FocusID rebuilds the list. An invalid focus creature resets the ID and leaves
        // the list empty for the RadiusScan fallback, and a valid one puts FocusAtk first and
        // clears the target.
        if (m_n64FocusID != 0)
        {
            m_ListAct.Clear();
            var tempCreature = m_MyAI.GetCreature(m_n64FocusID);
            if (tempCreature == null || tempCreature.IsDead() == true || tempCreature.JoinGame == false)
            {
                m_n64FocusID = 0;
                UnityEngine.Debug.Log(string.Format(" m_n64FocusID Dead = {0}", m_n64FocusID));
            }
            else
            {
                AI_Act_FocusAtk tempAI = new AI_Act_FocusAtk();
                tempAI.m_nFocusID = m_n64FocusID;

                InsertAction(0, tempAI);

                m_MyAI.TargetCreature = null;
            }
        }
        else if (m_ListAct.Count > 0 && m_ListAct[0] is AI_Act_FocusAtk)
        {
            m_ListAct.Clear();
        }

        if (m_ListAct.Count <= 0)
        {
            m_ListAct.Add(new AI_Act_RadiusScan() );
        }

        return true;
    }

    public override bool Prepare()
    {
        Status = CState.StateStatus.e_START;
        return true;
    }

    public override void Start()
    {
        fSec = fSec + UnityEngine.Time.deltaTime;
        if (fSec >= 0.1f && Machine != null)
        {
            fSec = 0;
            Status = CState.StateStatus.e_RUN;
        }
        else if (Machine == null)
        {
            UnityEngine.Debug.Log("Machine({0}) == null");
        }
    }

    public override int TodoAction()
    {
        int result = 0;
        if (m_ListAct == null)
        {
            return result;
        }
        if (m_ListAct.Count <= 0)
        {
            UnityEngine.Debug.Log(string.Format("Error TodoAction m_ListAct.Count <= 0"));
            return result;
        }

        long myID = m_MyAI.MyCreatureID;
        //執行偵查行為

        if (m_ListAct[0] == null)
        {
            return result;
        }

        bool bFindNew = false;
        // A search is forced when a focus ID is set, or when the current target is null, dead or
        // out of the game; in the second case the target is cleared.
        if (m_n64FocusID != 0)
        {
            bFindNew = true;
        }

        Creature.CCreature tempCreature = m_MyAI.TargetCreature;
        if (tempCreature == null || tempCreature.IsDead() == true || tempCreature.JoinGame == false)
        {
            m_MyAI.TargetCreature = null;
            bFindNew = true;
        }

        if (bFindNew == true)
        {
            // Reached only with a focus ID set and a target that is still valid, which is then
            // kept.
            if (m_MyAI.TargetCreature != null)
            {
                tempCreature = m_MyAI.TargetCreature;
                result = 1;
            }
            else if (m_MyAI.MyCreature != null && m_MyAI.MyCreature.IsUseNormalSkill() == false)
            {
                //如果這次的技能不是主動式技能,那會找最近距離的單位
                if (m_MyAI.MyCreature.RoleType == (int)eRoleMode.Long)
                {
                    // When the normal skill is not in use, Long role types pick with
                    // AI_Act_FindNear and other roles with AI_Act_FindHP.
                    AI_Act_FindNear tempAct = new AI_Act_FindNear();
                    result = tempAct.Action(IntPtr.Zero, myID);
                }
                else
                {
                    AI_Act_FindHP tempAct = new AI_Act_FindHP();
                    result = tempAct.Action(IntPtr.Zero, myID);
                }
            }
            else if (m_ListAct[0] is AI_Act_FocusAtk)
            {
                AI_Act_FocusAtk tempAI = m_ListAct[0] as AI_Act_FocusAtk;
                result = tempAI.Action(IntPtr.Zero, myID);
            }
            else if (m_ListAct[0] is AI_Act_RadiusScan)
            {
                AI_Act_RadiusScan tempAct = m_ListAct[0] as AI_Act_RadiusScan;
                result = tempAct.Action(IntPtr.Zero, myID);
            }


            // A failed search falls back to a list holding only RadiusScan.
            if (result <= 0)
            {
                m_ListAct.Clear();
                m_ListAct.Add(new AI_Act_RadiusScan());
            }
        }

        // FollowTarget runs after PreCheckSkill and before the target's position is read.
        PreCheckSkill();
        FollowTarget();

        if (m_MyAI.TargetCreature != null)
        {
            // The position is read from the machine under TrgCreatureID. A missing machine makes
            // the tick return 0.
            DnmAIStateMachine tmpDnmMachine = DnmAIModule.Instance.GetAIMachine(m_MyAI.TrgCreatureID);
            if (tmpDnmMachine == null)
            {
                return 0;
            }
            float fcurposx = tmpDnmMachine.CurPosX;
            float fcurposy = tmpDnmMachine.CurPosY;
            float fcurposz = tmpDnmMachine.CurPosZ;
            TarPos = new UnityEngine.Vector3(fcurposx, fcurposy, fcurposz);

            TargetID = tmpDnmMachine.m_Behaviour.ActorID;

            result = 1;

        }

        return result;
    }

    public override void Run()
    {
        fSec = fSec + UnityEngine.Time.deltaTime;

        if (m_MyAI.MyCreature == null)
        {
            return;
        }

        m_vO.x = m_MyAI.CurPosX;
        m_vO.y = 0f;
        m_vO.z = m_MyAI.CurPosZ;
        // The adjust phase runs only while m_bAdjusting is set and the m_nFullCD cooldown is still
        // running. If the cooldown has expired, the flag stays set and the tick falls through to
        // the normal search.
        if (m_MyAI.m_bAdjusting)
        {
            if (m_MyAI.MyCreature.m_SkillCD.IsCDing(m_nFullCD))
            {
                // Adjusting ends once the truncated squared distance to m_vAtkPos reaches 0,
                // meaning less than one unit away. For example, offsets of 0.6 and 0.7 give 0.85,
                // truncated to 0. The move below is still issued on that tick.
                var Dint2 = (int)UnityEngine.Vector3.SqrMagnitude(m_MyAI.m_vAtkPos - m_vO);
                if (Dint2 <= 0)
                {
                    m_MyAI.m_bAdjusting = false;
                }

                SetFaceDir(m_MyAI.MyCreatureID, TargetID);

                m_vAdjustXZ.x = m_MyAI.m_vAtkPos.x;
                m_vAdjustXZ.y = m_MyAI.m_vAtkPos.z;

                ActorMoveCommand t_MoveCmd = new ActorMoveCommand();
                t_MoveCmd.commandType = ActorCommandType.Move;
                t_MoveCmd.targetPosition = m_vAdjustXZ;

                m_MyAI.m_Behaviour.DoCmd(t_MoveCmd);
                return;
            }
        }
        else if (m_MyAI.IsMoving == false)
        {
            // Only a creature standing still calls CheckDoublePic with its position and ModelR. A
            // true result ends the tick whether or not AdjustPos succeeds.
            long nPickTarID = 0;
            var res = DnmAIModule.CheckDoublePic(m_vO, m_MyAI.ModelR, m_MyAI.MyCreatureID, out nPickTarID);
            if (res)
            {
                // A zero picked ID falls back to the current target's ID.
                if(nPickTarID == 0)
                {
                    nPickTarID = m_MyAI.TrgCreatureID;
                }
                var bIsFind = AdjustPos(m_vO, nPickTarID);
                if (bIsFind)
                {
                    // Adding and restarting m_nFullCD opens the window in which the adjust branch
                    // above keeps moving.
                    m_MyAI.MyCreature.m_SkillCD.AddCD(m_nFullCD);
                    m_MyAI.MyCreature.m_SkillCD.ReStart(m_nFullCD);
                }

                return;
            }
        }

        //執行偵查行為
        int act_result = TodoAction();
        if (act_result <= 0)
        {
            return;
        }

        var TarPosXZ = new UnityEngine.Vector3(TarPos.x, 0, TarPos.z);
        var MyPosXZ = new UnityEngine.Vector3(m_MyAI.CurPosX, 0, m_MyAI.CurPosZ);
        // Squared XZ distance, truncated to int, is compared with squared AtkDis. Example: AtkDis
        // 2 gives 4; offsets of 1.5 and 1.4 give 4.21, truncated to 4, which is in range.
        var Dint = (int)(UnityEngine.Vector3.SqrMagnitude(TarPosXZ - MyPosXZ));
        var ATKDistance = m_MyAI.MyCreature.AtkDis;
        var ATKD = ATKDistance * ATKDistance;

        if (ATKD >= Dint)
        {
            SetFaceDir(m_MyAI.MyCreatureID, TargetID);

            if (m_MyAI.TargetCreature == null)
            {
                UnityEngine.Debug.Log(string.Format("({0}) DnmMachine.TargetCreature == null", m_MyAI.MyCreatureID));
                return;
            }
            else if (m_MyAI.TargetCreature.IsDead() == true)
            {
                var n64ID = m_MyAI.TargetCreature.ID;
                UnityEngine.Debug.Log(string.Format("({0}) DnmMachine.TargetCreature({1}).IsDead()", m_MyAI.MyCreature.ID, m_MyAI.TargetCreature.ID));

                m_MyAI.TargetCreature = null;

                // A dead target is replaced from GetTarFromList and the tick ends, so the new
                // target is checked next tick.
                n64ID = GetTarFromList(m_MyAI, n64ID);
                Creature.CCreature tempCreature = DnmAIModule.Instance.GetCreature(n64ID);
                if (tempCreature != null)
                {
                    m_MyAI.TargetCreature = tempCreature;
                }
                return;
            }

            m_MyAI.m_vAtkPos = TarPosXZ;
            // In range, the attack position is recorded and the status goes to e_END.
            Status = CState.StateStatus.e_END;
        }
        else
        {
            // No new move is issued while already heading to within one truncated unit of this
            // target on both axes.
            if (m_MyAI.IsMoving == true &&
                (System.Math.Abs((int)m_MyAI.m_vAtkPos.x - (int)TarPosXZ.x) <= 1 &&
                System.Math.Abs((int)m_MyAI.m_vAtkPos.z - (int)TarPosXZ.z) <= 1) )
            {
                return;
            }

            {
                // The timer is reset each time a new move command is issued.
                fSec = 0;

                UnityEngine.Vector2 vMdir = new UnityEngine.Vector2(TarPosXZ.x, TarPosXZ.z);

                ActorMoveCommand t_MoveCmd = new ActorMoveCommand();
                t_MoveCmd.commandType = ActorCommandType.Move;
                t_MoveCmd.targetPosition = vMdir;

                m_MyAI.m_Behaviour.DoCmd(t_MoveCmd);
            }

            m_MyAI.m_vAtkPos = TarPosXZ;
            SetFaceDir(m_MyAI.MyCreatureID, TargetID);
            if (m_MyAI.MyCreature != null)
            {
                // The creature is marked as not fighting while it approaches.
                m_MyAI.MyCreature.m_Attribute.m_bFighting = false;
            }
        }
    }


    public override void End()
    {
        // Resets the timer and the adjusting flag, so a later Run does not resume an old adjust
        // phase, then switches to m_sNextState.
        fSec = 0;
        if (m_MyAI != null)
        {
            m_MyAI.m_bAdjusting = false;
        }
        ToNextState(m_sNextState);
        m_bMovePoint = false;
    }
}
}
