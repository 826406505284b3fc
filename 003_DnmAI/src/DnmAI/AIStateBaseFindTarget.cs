using System;
using System.Collections.Generic;
using UnityEngine;
using StateCreator;
using Module_Syntax;

namespace DnmAI
{
	/// <summary>
	/// Notify types the states handle (the numbers of DnmAIModule.NotifyMachine).
	/// </summary>
	public enum AI_NOTIFY
	{
		e_INIT_CREATURE = 1,				// 開始戰鬥 (ParamX: 生物的位置)
		e_SUPPORT_COUNTDOWN_RESUME = 2,		// 暫停結束: 支援者不再等倒數
		e_SUDDEN = 3,						// 秀boss (ParamY: 速度)
		e_BEAT_BACK = 5,					// 擊退 (ParamX/Y: 方向 XZ, ParamF: 距離)
	}

	/// <summary>
	/// Timer keys of the join-mob machine; the AI action timer is the machine's AI timer.
	/// </summary>
	public enum DnmCountDown
	{
		e_Count_AIAction = AIDefine.eTIMER.eAITIME,
		e_Count_WeakTime = 4,
	}

	/// <summary>
	/// Base of the target-finding states: the AI table look-ups, the action list, the current
	/// target position and the moves and turns toward it.
	/// </summary>
	public class AIStateBaseFindTarget : CState
	{
		protected DnmAIStateMachine m_MyAI = null;
		/// <summary>Actions tried in order; [0] is the current search (radius scan, focus...).</summary>
		protected List<CSyntax_Action> m_ListAct = new List<CSyntax_Action>();
		protected SpSkillValue m_SpSkillValue = null;	// 這個角色的技能點數
		public long m_n64FocusID = 0;					// 玩家指定的攻擊目標
		protected bool m_bMovePoint = false;			// 已下移動命令
		protected float fSec = 0f;

		/// <summary>Position of the current target (or point) in battle space.</summary>
		public Vector3 TarPos { get; set; }
		/// <summary>ID of the current target, 0 for none.</summary>
		public long TargetID { get; set; }

		public override bool Init()
		{
			Status = StateStatus.e_PREPARE;
			fSec = 0;
			m_bMovePoint = false;
			m_MyAI = Machine as DnmAIStateMachine;
			return m_MyAI != null;
		}

		/// <summary>
		/// What to do this tick; &lt;= 0 means nothing.
		/// </summary>
		public virtual int TodoAction()
		{
			return 0;
		}

		public void InsertAction(int nIdx, CSyntax_Action Act)
		{
			if (Act == null)
				return;
			if (nIdx < 0 || nIdx > m_ListAct.Count)
				nIdx = m_ListAct.Count;
			m_ListAct.Insert(nIdx, Act);
		}

		#region AI table
		/// <summary>
		/// AI_COMBAT row by full ID; a bare ID gets the AI_COMBAT prefix.
		/// </summary>
		public static AI_COMBAT Get_AICOMBAT(int nID)
		{
			if (nID <= 0)
				return null;
			return ConstDataUtil.GetRowData<AI_COMBAT>(ConstDataUtil.HalfToFull(nID, (int)ConstDataTables.AI_COMBAT));
		}

		/// <summary>
		/// AICHANGE row by full ID; a bare ID gets the AICHANGE prefix.
		/// </summary>
		public static AICHANGE Get_AICHANGE(int nID)
		{
			if (nID <= 0)
				return null;
			return ConstDataUtil.GetRowData<AICHANGE>(ConstDataUtil.HalfToFull(nID, (int)ConstDataTables.AICHANGE));
		}
		#endregion

		#region targets
		/// <summary>
		/// The highest-hate target of the machine that is alive and in the game, other than
		/// nSkipID; 0 when there is none.
		/// </summary>
		public static long GetTarFromList(DnmAIStateMachine AI, long nSkipID)
		{
			if (AI == null || AI.MyCreature == null || AI.MyCreature.m_Attribute == null)
				return 0;
			HateList Hate = AI.MyCreature.m_Attribute.m_ListHate;
			if (Hate == null || Hate.m_List == null)
				return 0;
			Hate.Sort();
			for (int i = 0; i < Hate.m_List.Count; i++)
			{
				HateData Data = Hate.m_List[i];
				if (Data == null || Data.m_nIdentify == nSkipID)
					continue;
				Creature.CCreature Cre = AI.GetCreature(Data.m_nIdentify);
				if (Cre == null || Cre.IsDead() || !Cre.JoinGame)
					continue;
				return Data.m_nIdentify;
			}
			return 0;
		}

		/// <summary>
		/// A new target after the current one was lost: the hate list's first (skipping nSkipID);
		/// null leaves the radius scan to the caller (DoRadiusScan, which also adds the hate).
		/// </summary>
		public static Creature.CCreature ReFindTarget(DnmAIStateMachine AI, long nSkipID)
		{
			if (AI == null)
				return null;
			return AI.GetCreature(GetTarFromList(AI, nSkipID));
		}

		/// <summary>
		/// Takes the creature's position as TarPos and its ID as TargetID; 0 when it has no live
		/// machine.
		/// </summary>
		public int GetTarPos(Creature.CCreature Cre)
		{
			if (Cre == null || Cre.IsDead())
				return 0;
			DnmAIStateMachine TarAI = Singleton<DnmAIModule>.Instance.GetAIMachine(Cre.ID);
			if (TarAI == null || TarAI.m_Behaviour == null)
				return 0;
			TarPos = TarAI.CurPos;
			TargetID = Cre.ID;
			return 1;
		}

		/// <summary>
		/// 1 when the target (its machine's position, else TarPos) is within the attack distance
		/// on the XZ plane, else 0.
		/// </summary>
		public int CheckAtkRange(long nMyID, long nTarID)
		{
			DnmAIStateMachine MyAI = Singleton<DnmAIModule>.Instance.GetAIMachine(nMyID);
			if (MyAI == null || MyAI.MyCreature == null)
				return 0;
			Vector3 vTar = TarPos;
			DnmAIStateMachine TarAI = nTarID != 0 ? Singleton<DnmAIModule>.Instance.GetAIMachine(nTarID) : null;
			if (TarAI != null && TarAI.MyCreature != null && !TarAI.MyCreature.IsDead())
				vTar = TarAI.CurPos;
			Vector3 vTarXZ = new Vector3(vTar.x, 0, vTar.z);
			Vector3 vMyXZ = new Vector3(MyAI.CurPosX, 0, MyAI.CurPosZ);
			int nDis = (int)Vector3.SqrMagnitude(vTarXZ - vMyXZ);
			int nAtkDis = MyAI.MyCreature.AtkDis;
			if (nAtkDis * nAtkDis < nDis)
				return 0;
			MyAI.m_vAtkPos = vTarXZ;
			SetFaceDir(nMyID, nTarID);
			return 1;
		}

		/// <summary>
		/// Turns the actor toward the target; nothing when either is missing, they are the same
		/// actor, or the actor's direction is held (a dash).
		/// </summary>
		public static void SetFaceDir(long nMyID, long nTarID)
		{
			if (nMyID == nTarID)
				return;
			DnmAIStateMachine MyAI = Singleton<DnmAIModule>.Instance.GetAIMachine(nMyID);
			DnmAIStateMachine TarAI = Singleton<DnmAIModule>.Instance.GetAIMachine(nTarID);
			if (MyAI == null || TarAI == null || MyAI.m_Behaviour == null || TarAI.m_Behaviour == null)
				return;
			Actor3DBehaviour Behaviour = MyAI.Behaviour;
			if (Behaviour == null || !Behaviour.m_bUpdateDir)
				return;
			Transform MyTrans = MyAI.m_Behaviour.CachedTransform;
			Vector3 vTar = TarAI.m_Behaviour.CachedTransform.position;
			vTar.y = MyTrans.position.y;
			// Within 1 unit there is no heading to take.
			if ((vTar - MyTrans.position).sqrMagnitude <= 1f)
				return;
			MyTrans.rotation = Math3d.LookAtDir(vTar, MyTrans.position);
		}
		#endregion

		#region moves
		/// <summary>
		/// Walks toward the point (XZ); a walk already heading within 1 unit of it is not re-sent.
		/// </summary>
		public void MoveToTarget(Vector3 vPos)
		{
			if (m_MyAI == null || m_MyAI.m_Behaviour == null)
				return;
			Vector3 vPosXZ = new Vector3(vPos.x, 0, vPos.z);
			if (m_MyAI.IsMoving &&
				Math.Abs((int)m_MyAI.m_vAtkPos.x - (int)vPosXZ.x) <= 1 &&
				Math.Abs((int)m_MyAI.m_vAtkPos.z - (int)vPosXZ.z) <= 1)
				return;
			// Moves wait while the behaviour holds its direction (a dash or knock-back).
			if (m_MyAI.Behaviour != null && !m_MyAI.Behaviour.m_bUpdateDir)
				return;
			m_MyAI.m_vAtkPos = vPosXZ;
			ActorMoveCommand MoveCmd = new ActorMoveCommand();
			MoveCmd.commandType = ActorCommandType.Move;
			MoveCmd.targetPosition = new Vector2(vPosXZ.x, vPosXZ.z);
			m_MyAI.m_Behaviour.DoCmd(MoveCmd);
			m_bMovePoint = true;
			if (m_MyAI.MyCreature != null && m_MyAI.MyCreature.m_Attribute != null)
				m_MyAI.MyCreature.m_Attribute.m_bFighting = false;
		}

		/// <summary>
		/// Steps aside from an overlap: the free slot around this unit nearest to nTarID. True when
		/// a step was ordered (m_bAdjusting is then set until the point is reached).
		/// </summary>
		public bool AdjustPos(Vector3 vO, long nTarID)
		{
			if (m_MyAI == null || m_MyAI.m_Behaviour == null || nTarID == 0)
				return false;
			Vector3 vPos = m_MyAI.FlockPos(nTarID);
			vPos.y = 0;
			if ((int)Vector3.SqrMagnitude(vPos - vO) <= 0)
				return false;
			m_MyAI.m_vAtkPos = vPos;
			m_MyAI.m_bAdjusting = true;
			ActorMoveCommand MoveCmd = new ActorMoveCommand();
			MoveCmd.commandType = ActorCommandType.Move;
			MoveCmd.targetPosition = new Vector2(vPos.x, vPos.z);
			m_MyAI.m_Behaviour.DoCmd(MoveCmd);
			SetFaceDir(m_MyAI.MyCreatureID, nTarID);
			return true;
		}

		/// <summary>
		/// Holds the unit idle (its state machine paused) for fSec seconds.
		/// </summary>
		public void IdleSec(float fIdleSec)
		{
			if (m_MyAI == null || m_MyAI.MyCreature == null || fIdleSec <= 0f)
				return;
			if (m_MyAI.SetTimer((int)AIDefine.eTIMER.eIDLE_TIMER, fIdleSec))
				m_MyAI.MyCreature.m_Attribute.m_bIdle = true;
		}
		#endregion

		#region skills
		/// <summary>
		/// For units the AI plays itself: readies the special skill when the skill points cover
		/// it, else the first slot skill that is usable and off cooldown. A skill already readied
		/// is kept.
		/// </summary>
		public void PreCheckSkill()
		{
			if (m_MyAI == null || m_MyAI.MyCreature == null)
				return;
			Creature.CCreature Cre = m_MyAI.MyCreature;
			if (!Cre.AutoAI || !Cre.IsUseNormalSkill() || Cre.m_SkillCD == null)
				return;
			SKILL_DATA Sp = Cre.GetSpSkill();
			if (Sp != null && m_SpSkillValue != null && m_SpSkillValue.m_nCurSPPoints >= m_SpSkillValue.m_nCurActorSPCost &&
				Cre.CanUseSkill(Sp.n_SKILL_TYPE) && !Cre.m_SkillCD.IsCDing(Sp.n_COOLDOWN))
			{
				Cre.PrepareSkill = Sp;
				return;
			}
			for (int i = 0; ; i++)
			{
				SKILL_DATA Skill = Cre.GetSlotSkill(i);
				if (Skill == null)
					break;
				if (!Cre.CanUseSkill(Skill.n_SKILL_TYPE) || Cre.m_SkillCD.IsCDing(Skill.n_COOLDOWN))
					continue;
				Cre.PrepareSkill = Skill;
				return;
			}
		}

		/// <summary>
		/// Fits the target to the readied skill: itself for a self skill, the weakest ally for a
		/// skill on its own side; a target the skill may take is kept.
		/// </summary>
		public void FollowTarget()
		{
			if (m_MyAI == null || m_MyAI.MyCreature == null)
				return;
			Creature.CCreature Cre = m_MyAI.MyCreature;
			SKILL_DATA Skill = Cre.PrepareSkill;
			if (Skill == null)
				return;
			if (Skill.n_TARGETING == (int)TARGETINGTYPE.MYSELFTARGETTING)
			{
				m_MyAI.TargetCreature = Cre;
				return;
			}
			Creature.CCreature Tar = m_MyAI.TargetCreature;
			if (Tar != null && !Tar.IsDead() && Tar.JoinGame && CBuffModule.CheckValidTargetFlag(Cre, Tar, Skill.n_VALIDTARGET_FLAG))
				return;
			if ((Skill.n_VALIDTARGET_FLAG & (int)EFFECT_TARGETTYPE.SELFTEAM) > 0)
			{
				AI_Act_FindHP FindAlly = new AI_Act_FindHP { m_bLessHP = true, m_nResFaciton = (int)ResFaction.eOwn };
				FindAlly.Action(IntPtr.Zero, m_MyAI.MyCreatureID);
			}
		}
		#endregion

		public override void End()
		{
			fSec = 0;
			ToNextState(m_sNextState);
			m_bMovePoint = false;
		}
	}

	/// <summary>
	/// Knock-back: the hit unit slides fParam units along the hit direction (kept on screen),
	/// then goes back to its next state.
	/// </summary>
	public class AIStateBeatBack : CState
	{
		private const float BEAT_BACK_SEC = 0.2f;	// 擊退時間
		private DnmAIStateMachine m_DnmMachine = null;
		private Vector3 m_vFrom;
		private Vector3 m_vTo;
		private float m_fSec = 0f;

		public override int StateID
		{
			get { return (int)DnmAISTATE.e_STATE_BEATBACK; }
			set { m_nStateID = value; }
		}

		public override bool Init()
		{
			Status = StateStatus.e_PREPARE;
			m_fSec = 0f;
			m_DnmMachine = Machine as DnmAIStateMachine;
			if (m_DnmMachine == null || m_DnmMachine.m_Behaviour == null)
			{
				Status = StateStatus.e_END;
				return false;
			}
			m_vFrom = m_DnmMachine.CurPos;
			m_vTo = m_vFrom;
			return true;
		}

		/// <summary>
		/// Waits here for the knock-back notify; if none comes within the knock-back time, the
		/// state ends in place.
		/// </summary>
		public override bool Prepare()
		{
			m_fSec += Time.deltaTime;
			if (m_fSec >= BEAT_BACK_SEC)
				Status = StateStatus.e_END;
			return true;
		}

		public override void OnNotify(int nNotifyType, int ParamX, int ParamY, float ParamF)
		{
			if (nNotifyType != (int)AI_NOTIFY.e_BEAT_BACK || m_DnmMachine == null || m_DnmMachine.m_Behaviour == null)
				return;
			Vector3 vDir = new Vector3(ParamX, 0, ParamY);
			if (vDir.sqrMagnitude <= 0f || ParamF <= 0f)
			{
				Status = StateStatus.e_END;
				return;
			}
			m_vFrom = m_DnmMachine.CurPos;
			m_vTo = m_vFrom + vDir.normalized * ParamF;
			m_vTo.y = m_vFrom.y;
			// The slide stops at the edge of the battle field, and stays put if still off screen.
			Vector3 vCross;
			if (Actor3DBehaviour.CalGameSideCrossPt(m_vFrom, m_vTo, out vCross))
				m_vTo = vCross;
			if (!Actor3DBehaviour.CheckInViewPort(m_vTo))
				m_vTo = m_vFrom;
			ActorAICommand StopCmd = new ActorAICommand();
			StopCmd.commandType = ActorCommandType.Stop;
			m_DnmMachine.m_Behaviour.DoCmd(StopCmd);
			m_fSec = 0f;
			Status = StateStatus.e_RUN;
		}

		public override void Run()
		{
			m_fSec += Time.deltaTime;
			float fRate = Mathf.Clamp01(m_fSec / BEAT_BACK_SEC);
			m_DnmMachine.CurPos = Vector3.Lerp(m_vFrom, m_vTo, fRate);
			if (fRate >= 1f)
				Status = StateStatus.e_END;
		}

		public override void End()
		{
			m_fSec = 0f;
			ToNextState(m_sNextState);
		}
	}
}
