namespace DnmAI
{
using System;
using Creature;

using Module_Syntax;
using StateCreator;

internal class AIStateFindEnemy : AIStateBaseFindTarget
{
    public AIStateFindEnemy()
    {
    }

    public override bool Init()
    {
        Status = CState.StateStatus.e_PREPARE;
        fSec = 0;

        // The cast throws if Machine is some other type; Init returns false only when the machine
        // is null.
        m_MyAI = (DnmAIStateMachine)Machine;
        if (m_MyAI == null)
        {
            return false;
        }
        // Clears any attack position left from an earlier pass, so Run's same-destination check
        // starts from zero.
        m_MyAI.m_vAtkPos = UnityEngine.Vector3.zero;
        m_MyAI.m_bAdjusting = false;
        if (m_SpSkillValue == null && m_MyAI.MyCreatureID > 0)
        {
            var ui = BattleUIController.Instance.GetActorUIObj(m_MyAI.MyCreatureID);
            if(ui != null)
            {
                m_SpSkillValue = ui.m_SpSkillData;
            }
        }

        if (m_MyAI.MyCreature != null)
        {
            m_n64FocusID = m_MyAI.MyCreature.FocusID;

        }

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
        fSec += UnityEngine.Time.deltaTime;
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

        // A new search runs when a focus ID is set, or when the current target is null, dead or
        // not in the game. In the second case the target is cleared first.
        bool bFindNew = false;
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
            // This branch is reached only when a focus ID is set and the current target is still
            // valid, so that target is kept.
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
                    // When the creature is not using its normal skill, the list is ignored: Long
                    // role types search with AI_Act_FindNear and every other role with
                    // AI_Act_FindHP.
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
                // Otherwise the head of the list decides between a focus attack and a radius scan.
                // Any other head type leaves the result at 0.
                AI_Act_FocusAtk tempAI = m_ListAct[0] as AI_Act_FocusAtk;
                result = tempAI.Action(IntPtr.Zero, myID);
            }
            else if (m_ListAct[0] is AI_Act_RadiusScan)
            {
                AI_Act_RadiusScan tempAct = m_ListAct[0] as AI_Act_RadiusScan;
                result = tempAct.Action(IntPtr.Zero, myID);
            }


            // A failed search resets the list to a single RadiusScan, so a focus action that finds
            // nothing is dropped until the next Init.
            if (result <= 0)
            {
                m_ListAct.Clear();
                m_ListAct.Add(new AI_Act_RadiusScan());
            }
        }

        PreCheckSkill();


        if (m_MyAI.TargetCreature != null)
        {
            // The target machine is looked up by TrgCreatureID. If it is missing the tick returns
            // 0, even though a target exists.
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

            // Having a target is what sets the result to 1. A kept target with no new search
            // reaches this point with the result still 0.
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

        //執行偵查行為
        int act_result = TodoAction();
        if (act_result <= 0)
        {
            return;
        }

        var TarPosXZ = new UnityEngine.Vector3(TarPos.x, 0, TarPos.z);
        var MyPosXZ = new UnityEngine.Vector3(m_MyAI.CurPosX, 0, m_MyAI.CurPosZ);
        // Squared XZ distance, truncated to int, is compared with squared AtkDis. Example: AtkDis
        // 4 gives 16, so offsets of 3 and 2.6 (15.76, truncated to 15) are in range.
        var Dint = (int)(UnityEngine.Vector3.SqrMagnitude(TarPosXZ - MyPosXZ));
        var ATKDistance = m_MyAI.MyCreature.AtkDis;
        var ATKD = ATKDistance * ATKDistance;

        if (ATKD >= Dint)
        {
            SetFaceDir(m_MyAI.MyCreatureID, TargetID);

            if (m_MyAI.TargetCreature == null)
            {
                UnityEngine. Debug.Log(string.Format("({0}) DnmMachine.TargetCreature == null", m_MyAI.MyCreatureID));
                return;
            }
            else if (m_MyAI.TargetCreature.IsDead() == true)
            {
                var n64ID = m_MyAI.TargetCreature.ID;
                UnityEngine.Debug.Log(string.Format("({0}) DnmMachine.TargetCreature({1}).IsDead()", m_MyAI.MyCreature.ID, m_MyAI.TargetCreature.ID));

                m_MyAI.TargetCreature = null;

                // A dead target is replaced from GetTarFromList and the tick ends. The
                // replacement's range is checked on the next tick.
                n64ID = GetTarFromList(m_MyAI, n64ID);
                Creature.CCreature tempCreature = DnmAIModule.Instance.GetCreature(n64ID);
                if (tempCreature != null)
                {
                    m_MyAI.TargetCreature = tempCreature;
                }
                return;
            }

            m_MyAI.m_vAtkPos = TarPosXZ;
            // In range, the attack position is recorded and End moves to the next state.
            Status = CState.StateStatus.e_END;
        }
        else
        {
            // No new move is issued while already walking to within one truncated unit of this
            // target position on both axes.
            if (m_MyAI.IsMoving == true &&
                (System.Math.Abs((int)m_MyAI.m_vAtkPos.x - (int)TarPosXZ.x) <= 1 &&
                System.Math.Abs((int)m_MyAI.m_vAtkPos.z - (int)TarPosXZ.z) <= 1) )
            {
                return;
            }

            {
                // When the behaviour's m_bUpdateDir is false, the tick ends before moving.
                // m_vAtkPos, facing and the fighting flag are left unchanged.
                if( m_MyAI.m_Behaviour.m_Behaviour.m_bUpdateDir == false)
                {
                    return;
                }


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
                // Marks the creature as not fighting while it closes the distance.
                m_MyAI.MyCreature.m_Attribute.m_bFighting = false;
            }
        }
    }


    public override void End()
    {
        // Resets the timer and the adjusting flag, switches to m_sNextState, then clears
        // m_bMovePoint.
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
