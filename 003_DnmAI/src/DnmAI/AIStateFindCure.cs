namespace DnmAI
{
using System;
using Creature;

using Module_Syntax;
using StateCreator;

internal class AIStateFindCure : AIStateBaseFindTarget
{
    public AIStateFindCure()
    {
    }

    /// <summary>
    /// Builds on base.Init, then clears the adjusting flag and caches the special-skill data from
    /// the creature's battle UI object. A creature ID of zero or less, or a missing UI object,
    /// leaves m_SpSkillValue null, so the lookup is tried again on the next Init.
    /// </summary>
    public override bool Init()
    {
        var res = base.Init();
        if(m_MyAI != null)
        {
            m_MyAI.m_bAdjusting = false;
            if(m_SpSkillValue == null && m_MyAI.MyCreatureID > 0)
            {
                var ui = BattleUIController.Instance.GetActorUIObj(m_MyAI.MyCreatureID);
                if(ui != null)
                {
                    m_SpSkillValue = ui.m_SpSkillData;
                }
            }
        }
        return res;
    }

    public override bool Prepare()
    {
        // Prepare has no checks and always advances to e_START.
        Status = CState.StateStatus.e_START;
        return true;
    }

    public override void Start()
    {
        // fSec collects frame time. The status moves to e_RUN once at least 0.1 seconds have
        // passed and the machine is set, and fSec is reset so Run starts timing from zero.
        fSec = fSec + UnityEngine.Time.deltaTime;
        if (fSec >= 0.1f && Machine != null)
        {
            fSec = 0f;
            Status = CState.StateStatus.e_RUN;
        }
        else if (Machine == null)
        {
            UnityEngine.Debug.Log("Machine({0}) == null");
        }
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
		if(m_MyAI.MyCreature.AutoAI) { return; }
        var TarPosXZ = new UnityEngine.Vector3(TarPos.x, 0, TarPos.z);
        var MyPosXZ = new UnityEngine.Vector3(m_MyAI.CurPosX, 0, m_MyAI.CurPosZ);
        // Range is checked on squared XZ distance, with height dropped and the value truncated to
        // int. Example: AtkDis 3 gives 9; offsets of 2 and 2 give 8, which is in range; offsets of
        // 2.5 and 2 give 10.25, truncated to 10, which is out of range.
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

                // A dead target is dropped and a replacement is taken from GetTarFromList. The
                // state keeps running, so the next tick re-checks range with the new target, or
                // with none.
                n64ID = GetTarFromList(m_MyAI, n64ID);
                Creature.CCreature tempCreature = DnmAIModule.Instance.GetCreature(n64ID);
                if(tempCreature != null)
                {
                    m_MyAI.TargetCreature = tempCreature;
                }
                return;
            }

            // In range, the attack position is recorded for the next state and End follows.
            m_MyAI.m_vAtkPos = TarPosXZ;
            Status = CState.StateStatus.e_END;
        }
        else
        {
            // No new move is issued while already walking toward a point that matches this target
            // to within one unit on each axis after int truncation. For example, a stored x of 4.9
            // and a target x of 5.6 become 4 and 5, which still match.
            if (m_MyAI.IsMoving == true &&
                (System.Math.Abs((int)m_MyAI.m_vAtkPos.x - (int)TarPosXZ.x) <= 1 &&
                System.Math.Abs((int)m_MyAI.m_vAtkPos.z - (int)TarPosXZ.z) <= 1) )
            {
                return;
            }

            {//追蹤目標執行行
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
                m_MyAI.MyCreature.m_Attribute.m_bFighting = false;
            }
        }
    }

    public override int TodoAction()
    {
        int result = 0;
        if (m_MyAI == null)
        {
            return result;
        }

        // This block runs only when there is no target. A non-AutoAI creature that has a
        // behaviour, is standing still, and has a normal skill that exists and is off cooldown
        // gets itself as target and that skill as PrepareSkill. Any failed check returns 0.
        if (m_MyAI.TargetCreature == null)
        {
            if (m_MyAI.m_Behaviour == null)
            {
                return result;
            }
            if (m_MyAI.IsMoving == true)
            {
                return result;
            }
			if(m_MyAI.MyCreature.AutoAI == false)
			{
	            var FindSkill = m_MyAI.MyCreature.GetNormalSkill();
	            if (FindSkill == null)
	            {
	                return result;
	            }

	            if (m_MyAI.MyCreature.m_SkillCD == null)
	            {
	                return result;
	            }

	            int CoolDownID = FindSkill.n_COOLDOWN;
	            //現在有沒有在使用這個技能,沒有在用才能看得出來
	            bool bCDing = m_MyAI.MyCreature.m_SkillCD.IsCDing(CoolDownID);
	            if (bCDing == true)
	            {
	                return result;
	            }

	            m_MyAI.TargetCreature = m_MyAI.MyCreature;
	            m_MyAI.MyCreature.PrepareSkill = FindSkill;
            }
        }

        PreCheckSkill();

        FollowTarget();

        // Whatever happened above, the target is set to the creature itself before its position is
        // read.
        m_MyAI.TargetCreature = m_MyAI.MyCreature;

        long myID = m_MyAI.MyCreatureID;

        if (m_MyAI.TargetCreature != null)
        {
            long n64ID = m_MyAI.TargetCreature.ID;


            // The position comes from the state machine registered under the target's ID. Without
            // such a machine the method returns 0, so Run does nothing this tick.
            DnmAIStateMachine tmpDnmMachine = DnmAIModule.Instance.GetAIMachine(n64ID);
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

        // Every path past the early exits returns 1, including when MyCreature is null and no
        // position was read.
        return 1;
    }

    public override void End()
    {
        // Resets the timer and the adjusting flag before switching to m_sNextState. m_bMovePoint
        // is cleared after the switch.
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
