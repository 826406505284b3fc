using UnityEngine;
using System;
using StateCreator;
using Module_Syntax;
using Creature;

namespace DnmAI
{
	internal class AIStateFindTarget : AIStateBaseFindTarget
	{
		/// <summary>
		/// Static, so one value is shared by every instance of this state.
		/// </summary>
		public static bool ms_bIdleNow = false;
		/// <summary>
		/// Seconds added up from Time.deltaTime while e_ResetToEscPos runs; set back to 0 when an
		/// escape starts and when it times out.
		/// </summary>
		protected float m_fEscSec = 0;
		/// <summary>
		/// True while an e_ResetToEscPos countdown is running; the first tick sets it and zeroes
		/// m_fEscSec instead of adding delta time.
		/// </summary>
		protected bool m_bEsc = false;
		protected AI_COMBAT m_AIChangeToCombat = null;
		/// <summary>
		/// The creature's current position with y forced to 0, refreshed at the top of each Run.
		/// </summary>
		protected Vector3 m_vO;
		/// <summary>
		/// Destination for adjustment moves; world x goes in x and world z goes in y, because the
		/// move command takes a 2D target.
		/// </summary>
		protected Vector2 m_vAdjustXZ;
		
		/// <summary>
		/// Created once in Init and reused by DoHateTargetScan whenever no target is set.
		/// </summary>
		protected AI_Act_FirstHateTarget m_CmdFirstHate;
		
		/// <summary>
		/// With no current AI entry the action list is cleared, so it is rebuilt holding only a
		/// radius scan; DoRadiusScan relies on element 0 being an AI_Act_RadiusScan. Returns the
		/// result of base.Init unchanged.
		/// </summary>
		public override bool Init()
        {
			bool bResult = base.Init();
			
			if ( m_MyAI.m_CurAI == null )
			{
				m_ListAct.Clear();
			}
			
			if ( m_ListAct.Count <= 0 )
			{
				m_ListAct.Add(new AI_Act_RadiusScan());
			}
			
			// The combat-check timer is restarted only if it was stopped; a running timer keeps
			// its remaining time.
			CCountDownTimer xTimer = m_MyAI.GetTimer((int)DnmAIStateMachine.EAITimer.e_COMBAT_CHECK);
			if ( xTimer != null && xTimer.IsStop == true )
			{
				xTimer.IsStop = false;
			}
			
			if ( m_CmdFirstHate == null )
			{
				m_CmdFirstHate = new AI_Act_FirstHateTarget();
			}
			return bResult;
        }
		
		/// <summary>
		/// Prepare and Start only advance Status, first to e_START and then to e_RUN.
		/// </summary>
		public override bool Prepare()
		{
			Status = CState.StateStatus.e_START;	// first status
			
			return true;
		}
		
		public override void Start()
		{
			Status = CState.StateStatus.e_RUN;
		}
		
		public override void Run()
		{
			if ( m_MyAI == null ||
				m_MyAI.MyCreature == null )
				return;
			
			// Height is dropped so distance checks work on the XZ plane only.
			m_vO.x = m_MyAI.CurPosX; m_vO.y = 0; m_vO.z = m_MyAI.CurPosZ;
			
			if ( m_MyAI.m_bAdjusting == true )
			{
				// While adjusting, move orders are issued only while the move cooldown counts
				// down; once it has elapsed, control falls through to normal action selection,
				// which clears m_bAdjusting.
				if ( m_MyAI.MyCreature.m_SkillCD.IsCDing(Singleton<DnmFightModule>.Instance.m_nMoveCD) == true )
				{
					// The squared distance is truncated to int, so adjustment stops once the
					// creature is less than 1 unit from m_vAtkPos (0.8 squared is 0.64, which
					// truncates to 0). A move order is still sent on that tick.
					int nDist = (int)Vector3.SqrMagnitude(m_MyAI.m_vAtkPos - m_vO);
					if ( nDist <= 0 )
					{
						m_MyAI.m_bAdjusting = false;
					}
					SetFaceDir(m_MyAI.MyCreatureID, TargetID);
					m_vAdjustXZ.x = m_MyAI.m_vAtkPos.x;
					m_vAdjustXZ.y = m_MyAI.m_vAtkPos.z;
					ActorMoveCommand xMoveCmd = new ActorMoveCommand{ commandType = ActorCommandType.Move,
																		targetPosition = m_vAdjustXZ };
					m_MyAI.m_Behaviour.DoCmd(xMoveCmd);
					return;
				}
			}
			else if ( m_MyAI.IsMoving == false )
			{
				// Checked only while standing still. CheckDoublePic reports whether another
				// creature overlaps this one's model radius, and may return that creature's ID.
				long TargetID = 0;
				bool IsDoublePic = DnmAIModule.CheckDoublePic(m_vO, m_MyAI.ModelR, m_MyAI.MyCreatureID, out TargetID);
				if ( IsDoublePic == true )
				{
					// A boss that overlaps something with no identified creature ignores the
					// overlap and goes on to normal actions.
					if ( TargetID <= 0 &&
						m_MyAI.MyCreature.IsBoss == true )
					{
						IsDoublePic = false;
					}
				}
				if ( IsDoublePic == true )
				{
					// When no overlapping ID came back, the current target is the reference point
					// for AdjustPos.
					if ( TargetID == 0 )
					{
						TargetID = m_MyAI.TrgCreatureID;
					}
					// A successful adjustment arms the move cooldown, and the adjusting branch
					// above sends move orders only while that cooldown runs.
					bool bAdjust = AdjustPos(m_vO, TargetID);
					if ( bAdjust == true )
					{
						m_MyAI.MyCreature.m_SkillCD.AddCD(Singleton<DnmFightModule>.Instance.m_nMoveCD);
						m_MyAI.MyCreature.m_SkillCD.ReStart(Singleton<DnmFightModule>.Instance.m_nMoveCD);
					}
					// Returns whether or not AdjustPos succeeded, so an overlapping creature skips
					// action selection for this tick.
					return;
				}
			}
			
			int nTodo = TodoAction();
			// A negative code means there is no usable entry or an AI link was just followed;
			// clearing m_nAICmd makes the next command start fresh.
			if ( nTodo < 0 )
			{
				m_MyAI.m_nAICmd = 0;
				return;
			}
			// Once action selection runs, adjustment is over; the idle and escape codes are
			// replaced by 0 for this tick only.
			if ( m_MyAI.m_bAdjusting == true )
			{
				if ( nTodo == 6 ||	// idle
					nTodo == 5 )	// escape
				{
					nTodo = 0;
				}
				m_MyAI.m_bAdjusting = false;
			}
			m_AIChangeToCombat = m_MyAI.m_CurAI;
			// 1. æ¯¿å¾´ç¼ æ¾ç
			if ( m_MyAI.IsLockTar == true )
			{
				// DoLockTarCmd handles most target-picking codes itself while a target is locked;
				// the switch runs only for codes it returns false for.
				bool bDo = DoLockTarCmd(nTodo);
				if ( bDo == true )
				{
					return;
				}
			}
			
			// Most cases read parameters from m_CurAI. n_X is either a 1-based skill slot (slot
			// n_X - 1, falling back to LoadSkillData(n_X)) or a duration in tenths of a second.
			// n_LINK is followed on failure and n_LINK_FINISH on completion.
			switch (nTodo)
            {
				case (int)EN_ACTION_CMD.e_End:
					// The link is reduced modulo 100000, so 6000123 becomes 123.
					m_MyAI.ChangeAI((int)(m_MyAI.m_CurAI.n_LINK_FINISH%100000), AI_LINK.e_Finish);
					break;
				case (int)EN_ACTION_CMD.e_FindNear:	// ç¼ æ¾ç¦»ayåé¨éæäººç©è¿å¼·
				{
					// Picks the nearest creature, reads its position into TarPos, and clears the
					// target if that read fails. The state ends if the target is in range;
					// otherwise the creature moves toward it.
					AI_Act_FindNear cmd = new AI_Act_FindNear();
					IntPtr ptr = System.IntPtr.Zero;
					nTodo = cmd.Action(ptr, m_MyAI.MyCreatureID);
					
					int nRet = GetTarPos(m_MyAI.TargetCreature);
					if ( nRet <= 0 )
					{
						m_MyAI.TargetCreature = null;
					}
					
					if ( CheckAtkRange(m_MyAI.MyCreatureID, TargetID) > 0 )
					{
						Status = CState.StateStatus.e_END;
					}
					else
					{
						MoveToTarget(TarPos);
					}
					break;
				}
				case (int)EN_ACTION_CMD.e_FindHighHate:	// ç¼ æ¾casting çµéæç¶æè¿æªæä»æ¸æäººç©
				{
					if ( m_MyAI.m_CurAI == null )
					{
						break;
					}
					
					// This guard repeats across most cases: when this command is already running
					// and its target is still alive, nothing new is picked this tick.
					if ( m_MyAI.m_nAICmd == (int)EN_ACTION_CMD.e_FindHighHate &&
						m_MyAI.TargetCreature != null &&
						m_MyAI.TargetCreature.IsDead() == false )
					{
						break;
					}
					
					AI_Act_FindNear cmd = new AI_Act_FindNear();	// ç¼ æ¾ç¦»ayåé¨éæäººç©è¿å¼·
					IntPtr ptr = System.IntPtr.Zero;
					int nRet = cmd.Action(ptr, m_MyAI.MyCreatureID);
					// A failed search follows the failure link; a successful one moves toward the
					// target and tries the slot skill through DoAtkToTar.
					if ( nRet <= 0 )
					{
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
						break;
					}
					
					DoAtkToTar(nRet);
					break;
				}
				case (int)EN_ACTION_CMD.e_FindHate:	// ç¼ æ¾æä»æ¸åé¨æäººç©
					if ( m_MyAI.m_CurAI == null )
					{
						break;
					}
					
					if ( m_MyAI.m_nAICmd == (int)EN_ACTION_CMD.e_FindHate &&
						m_MyAI.TargetCreature != null &&
						m_MyAI.TargetCreature.IsDead() == false )
					{
						break;
					}
					
					AI_Act_RandHateTarget cmdRand = new AI_Act_RandHateTarget();
					IntPtr ptrRnad = System.IntPtr.Zero;
					// Picks a random creature from the hate list; a result of 0 or less means none
					// was found.
					int nRand = cmdRand.Action(ptrRnad, m_MyAI.MyCreatureID);
					if ( nRand <= 0 )
					{
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
						break;
					}
					
					int nRandRot = GetTarPos(m_MyAI.TargetCreature);
					if ( nRandRot <= 0 )
					{
						m_MyAI.TargetCreature = null;
					}
					MoveToTarget(TarPos);
					
					// The skill comes from slot n_X - 1, so n_X = 3 uses slot 2;
					// LoadSkillData(n_X) is the fallback when that slot is empty.
					SKILL_DATA sdRand = m_MyAI.MyCreature.GetSlotSkill(m_MyAI.m_CurAI.n_X - 1);
					if ( sdRand == null )
					{
						sdRand = DnmAIModule.LoadSkillData(m_MyAI.m_CurAI.n_X);
					}
					if ( sdRand == null )
						break;
					DoAtk(sdRand, (int)EN_ACTION_CMD.e_FindHate);
					break;
		
				case (int)EN_ACTION_CMD.e_FromFindHate:	// ä´¿¢æä»æ¸åé¨æäººç©
					if ( m_MyAI.m_CurAI == null )
					{
						break;
					}
					
					if ( m_MyAI.m_nAICmd == (int)EN_ACTION_CMD.e_FromFindHate &&
						m_MyAI.TargetCreature != null &&
						m_MyAI.TargetCreature.IsDead() == false )
					{
						break;
					}
					
					// Same flow as the other hate-list cases; they differ only in the m_nComp
					// passed to AI_Act_FromHateTarget (1 here, 3 and 4 in the next two cases).
					AI_Act_FromHateTarget cmdRandHate = new AI_Act_FromHateTarget{m_nKind = 1, m_nComp = 1};	// ä¾çaä¸ä½ä¾ç¼¨
					IntPtr ptrRandHate = System.IntPtr.Zero;
					int nRandHate = cmdRandHate.Action(ptrRandHate, m_MyAI.MyCreatureID);
					if ( nRandHate <= 0 )
					{
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
						break;
					}
					DoAtkToTar(nTodo);
					break;
				
				case (int)EN_ACTION_CMD.e_FromFindLowHate_1:	// ä´¿¢æä»æ¸åé¨HPæ¯é«ç使ç¨èæ¯
					if ( m_MyAI.m_CurAI == null )
					{
						break;
					}
					
					if ( m_MyAI.m_nAICmd == (int)EN_ACTION_CMD.e_FromFindLowHate_1 &&
						m_MyAI.TargetCreature != null &&
						m_MyAI.TargetCreature.IsDead() == false )
					{
						break;
					}
					
					// m_nComp = 3 variant of the hate-list search.
					AI_Act_FromHateTarget cmdLowHpHate = new AI_Act_FromHateTarget{m_nKind = 1, m_nComp = 3};
					IntPtr ptrLowHpHate = System.IntPtr.Zero;
					int nLowHpHate = cmdLowHpHate.Action(ptrLowHpHate, m_MyAI.MyCreatureID);
					if ( nLowHpHate <= 0 )
					{
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
						break;
					}
					DoAtkToTar(nTodo);
					break;
				case (int)EN_ACTION_CMD.e_FromFindLowHate_2:	// ä´¿¢æä»æ¸åé¨HPæ¯ä½ç使ç¨èæ¯
					if ( m_MyAI.m_CurAI == null )
					{
						break;
					}
					
					if ( m_MyAI.m_nAICmd == (int)EN_ACTION_CMD.e_FromFindLowHate_1 &&
						m_MyAI.TargetCreature != null &&
						m_MyAI.TargetCreature.IsDead() == false )
					{
						break;
					}
					
					// m_nComp = 4 variant of the hate-list search.
					AI_Act_FromHateTarget cmdHighHpHate = new AI_Act_FromHateTarget{m_nKind = 1, m_nComp = 4};
					IntPtr ptrHighHpHate = System.IntPtr.Zero;
					int nHighHpHate = cmdHighHpHate.Action(ptrHighHpHate, m_MyAI.MyCreatureID);
					if ( nHighHpHate <= 0 )
					{
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
						break;
					}
					DoAtkToTar(nTodo);
					break;
				case (int)EN_ACTION_CMD.e_FromFindRand:	// äµææä»æ¸åé¨äººç©
					if ( m_MyAI.m_CurAI == null )
					{
						break;
					}
					
					if ( m_MyAI.m_nAICmd == (int)EN_ACTION_CMD.e_FromFindRand &&
						m_MyAI.TargetCreature != null &&
						m_MyAI.TargetCreature.IsDead() == false )
					{
						break;
					}
					
					AI_Act_RandomCre cmdRandCre = new AI_Act_RandomCre();
					IntPtr ptrRandCre = System.IntPtr.Zero;
					// Picks a random creature; its position is read here, and again inside
					// DoAtkToTar.
					int nRandCre = cmdRandCre.Action(ptrRandCre, m_MyAI.MyCreatureID);
					if ( nRandCre <= 0 )
					{
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
						break;
					}
					int nToRot = GetTarPos(m_MyAI.TargetCreature);
					if ( nToRot <= 0 )
					{
						m_MyAI.TargetCreature = null;
					}
					DoAtkToTar(nTodo);
					break;
				
				case (int)EN_ACTION_CMD.e_FindLowHp:		// ç¼ æ¾HPè¼ä½äººç©
					{
						if ( m_MyAI.m_CurAI == null )
						{
							break;
						}
						
						if ( m_MyAI.m_nAICmd == (int)EN_ACTION_CMD.e_FindLowHp &&
							m_MyAI.TargetCreature != null &&
							m_MyAI.TargetCreature.IsDead() == false )
						{
							break;
						}
						
						// The search is configured with m_bLessHP = true and m_nResFaciton = 2; a
						// result of 0 or less follows the failure link.
						AI_Act_FindHP cmdHP = new AI_Act_FindHP{m_bLessHP = true, m_nResFaciton = 2};
						IntPtr ptrHP = System.IntPtr.Zero;
						int result = cmdHP.Action(ptrHP, m_MyAI.MyCreatureID);
						
						if ( result <= 0 )
						{
							m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
							break;
						}
						DoAtkToTar(nTodo);
					}
					break;
				
				case (int)EN_ACTION_CMD.e_FindBoss:			// ç¼ æ¾boss
					if ( m_MyAI.m_CurAI == null )
					{
						break;
					}
					
					if ( m_MyAI.m_nAICmd == (int)EN_ACTION_CMD.e_FindBoss &&
						m_MyAI.TargetCreature != null &&
						m_MyAI.TargetCreature.IsDead() == false )
					{
						break;
					}
					
					// The boss comes from a global lookup in DnmAIModule, not from distance or
					// hate.
					Creature.CCreature cBoss = Singleton<DnmAIModule>.Instance.GetBoss();
					if ( cBoss == null )
					{
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
						break;
					}
					m_MyAI.TargetCreature = cBoss;
					DoAtkToTar(nTodo);
					break;
					
				case (int)EN_ACTION_CMD.e_Adjust:	// èª¿ææç½®
					// Resets the creature's values and follows n_LINK as finished. With no current
					// entry, the entry named by the creature's AIAction is loaded instead.
					m_MyAI.MyCreature.ResetAllValue(0);
					if(m_MyAI.m_CurAI != null)
					{
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Finish);
					}
					else
					{
						m_MyAI.m_CurAI = Get_AICOMBAT(m_MyAI.MyCreature.AIAction);
					}
					break;
				case (int)EN_ACTION_CMD.e_ResetToIdlePos:	// èª¿æå°æ éæéå®
					if ( m_MyAI.m_CurAI == null )
					{
						break;
					}
					// n_X is in tenths of a second, so n_X = 25 idles for 2.5 s. m_CurAI is then
					// replaced directly by the entry at 6000000 + n_LINK_FINISH, without ChangeAI,
					// and stays as it was when that lookup fails.
					float fIdlePos_Sec = m_MyAI.m_CurAI.n_X * 0.1f;
					IdleSec(fIdlePos_Sec);
					AI_COMBAT itIdlePos = Get_AICOMBAT(6000000 + m_MyAI.m_CurAI.n_LINK_FINISH);
					if ( itIdlePos != null )
					{
						m_MyAI.m_CurAI = itIdlePos;
					}
					break;
				case (int)EN_ACTION_CMD.e_ResetToEscPos:	// èª¿æé½éæéå®
					if ( m_MyAI.m_CurAI == null )
					{
						break;
					}
					
					// The first tick starts the timer at 0 and later ticks add delta time. With
					// n_X = 30 the creature wanders for 3 s, then follows n_LINK_FINISH.
					if ( m_bEsc == false )
					{
						m_bEsc = true;
						m_fEscSec = 0;
					}
					else
					{
						m_fEscSec += Time.deltaTime;
					}
					float fEscPos_Sec = m_MyAI.m_CurAI.n_X * 0.1f;
					if ( m_fEscSec >= fEscPos_Sec )
					{
						m_bEsc = false;
						m_fEscSec = 0;
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK_FINISH, AI_LINK.e_Finish);
						break;
					}
					
					// A new random point inside the DnmFightModule bounds is chosen only when the
					// creature has stopped, so each trip finishes before the next begins.
					if ( m_MyAI.IsMoving == false )
					{
						float fRandPosX = UnityEngine.Random.Range(Singleton<DnmFightModule>.Instance.m_fPosRandMinX, Singleton<DnmFightModule>.Instance.m_fPosRandMaxX);
						float fRandPosZ = UnityEngine.Random.Range(Singleton<DnmFightModule>.Instance.m_fPosRandMinZ, Singleton<DnmFightModule>.Instance.m_fPosRandMaxZ);

						MoveToTarget(new Vector3(fRandPosX, 0, fRandPosZ));
					}
						
					break;
				case (int)EN_ACTION_CMD.e_ToSelfTar:	// å°ä¸åææ
					if ( m_MyAI.m_CurAI == null )
					{
						break;
					}
					// A missing skill follows the failure link. Otherwise the target is cleared so
					// DoHateTargetScan picks one from the hate list, and a radius scan runs if the
					// attack fails and no target was found.
					SKILL_DATA sdSelfTar = m_MyAI.MyCreature.GetSlotSkill(m_MyAI.m_CurAI.n_X - 1);
					if ( sdSelfTar == null )
					{
						sdSelfTar = DnmAIModule.LoadSkillData(m_MyAI.m_CurAI.n_X);
					}
					if ( sdSelfTar == null )
					{
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
						break;
					}
					
					m_MyAI.TargetCreature = null;
					DoHateTargetScan();
					int nTarRet = DoAtk(sdSelfTar, (int)EN_ACTION_CMD.e_ToNormalTar);
					if ( nTarRet <= 0 )
					{
						if ( m_MyAI.TargetCreature == null )
						{
							DoRadiusScan();
						}
					}
					break;
				case (int)EN_ACTION_CMD.e_ToSelfNoMove:
					if ( m_MyAI.m_CurAI == null )
					{
						break;
					}
					SKILL_DATA sdSelfTarNoMove = m_MyAI.MyCreature.GetSlotSkill(m_MyAI.m_CurAI.n_X - 1);
					if ( sdSelfTarNoMove == null )
					{
						sdSelfTarNoMove = DnmAIModule.LoadSkillData(m_MyAI.m_CurAI.n_X);
					}
					if ( sdSelfTarNoMove == null )
					{
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
						break;
					}
					// The creature targets itself; if the skill cannot be used yet, a hate scan
					// picks a target instead.
					m_MyAI.TargetCreature = m_MyAI.MyCreature;
					int nResult2 = DoAtk(sdSelfTarNoMove, (int)EN_ACTION_CMD.e_ToNormalTar);
					if ( nResult2 <= 0 )
					{
						DoHateTargetScan();
					}
					break;
				case (int)EN_ACTION_CMD.e_LockTarget:
					if ( m_MyAI.m_CurAI == null )
					{
						break;
					}
					// Locking happens once; while IsLockTar is set this case does nothing.
					if ( m_MyAI.IsLockTar == true )
					{
						break;
					}
					Creature.CCreature CreRand = m_MyAI.RandHateCre();
					if ( CreRand == null )
					{
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
						break;
					}
					// A lock that succeeds sets IsLockTar and follows the finish link; any other
					// outcome follows the failure link.
					bool bLock = m_MyAI.MyCreature.SetLockTargetTo1st(CreRand.ID);
					if (bLock == true)
					{
						m_MyAI.IsLockTar = true;
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK_FINISH, AI_LINK.e_Finish);
					}
					else
					{
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
					}
					break;
				case (int)EN_ACTION_CMD.e_LockMaxHate:	// éå®çææä»æ¸ææå¤§æäºº
					if ( m_MyAI.m_CurAI == null )
					{
						break;
					}
					if ( m_MyAI.IsLockTar == true )
					{
						break;
					}
					// Same as e_LockTarget, but locks the top of the creature's own hate list
					// instead of a random hate creature.
					HateData Hate = m_MyAI.MyCreature.GetHateTarget();
					if( Hate == null )
					{
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
						break;
					}
					bool bHateLock = m_MyAI.MyCreature.SetLockTargetTo1st(Hate.m_nIdentify);
					if (bHateLock == true)
					{
						m_MyAI.IsLockTar = true;
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK_FINISH, AI_LINK.e_Finish);
					}
					else
					{
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
					}
					break;
					
				case (int)EN_ACTION_CMD.e_ToNullTar:	// å°ä¸åæéæILAYER
					// On the first tick the creature picks a random point, stores the skill as
					// PrepareSkill, puts m_vAtkPos at that point and sets TargetID to 0. Later
					// ticks skip this block and only check range or keep moving to TarPos.
					if ( m_MyAI.m_nAICmd != (int)EN_ACTION_CMD.e_ToNullTar )
					{
						float fRandNullPosX = UnityEngine.Random.Range(Singleton<DnmFightModule>.Instance.m_fPosRandMinX, Singleton<DnmFightModule>.Instance.m_fPosRandMaxX);
						float fRandNullPosZ = UnityEngine.Random.Range(Singleton<DnmFightModule>.Instance.m_fPosRandMinZ, Singleton<DnmFightModule>.Instance.m_fPosRandMaxZ);

						MoveToTarget(new Vector3(fRandNullPosX, 0, fRandNullPosZ));
						
						m_MyAI.m_nAICmd = (int)EN_ACTION_CMD.e_ToNullTar;
						TarPos = new Vector3(m_MyAI.m_vAtkPos.x, m_MyAI.m_vAtkPos.y, m_MyAI.m_vAtkPos.z);
						SKILL_DATA sdNullTar = m_MyAI.MyCreature.GetSlotSkill(m_MyAI.m_CurAI.n_X - 1);
						if ( sdNullTar == null )
						{
							sdNullTar = DnmAIModule.LoadSkillData(m_MyAI.m_CurAI.n_X);
						}
						if ( sdNullTar == null )
						{
							m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
							break;
						}
						m_MyAI.MyCreature.PrepareSkill = sdNullTar;
						m_MyAI.m_vAtkPos = new Vector3(fRandNullPosX, 0, fRandNullPosZ);
						TargetID = 0;
					}
					
					// A positive range check ends the state, and End moves on to the next state.
					if ( CheckAtkRange(m_MyAI.MyCreatureID, TargetID) > 0 )
					{
						Status = CState.StateStatus.e_END;
					}
					else
					{
						MoveToTarget(TarPos);
					}
					break;
				case (int)EN_ACTION_CMD.e_ToRandCreTar:	// å°ä¸åæéãyæææ¹åé¨äººç©
				{
					if ( m_MyAI.m_nAICmd != (int)EN_ACTION_CMD.e_ToRandCreTar )
					{
						// The random hate creature's position is read from its own AI state
						// machine; if it has none, the case fails.
						Creature.CCreature CreRandTar = m_MyAI.RandHateCre();
						if ( CreRandTar == null )
						{
							m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
							break;
						}
						
						DnmAIStateMachine MachineTar = Singleton<DnmAIModule>.Instance.GetAIMachine(CreRandTar.ID);
						if ( MachineTar == null )
						{
							m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
							break;
						}
						
						float fAtkPosX = MachineTar.CurPosX;
						float fAtkPosZ = MachineTar.CurPosZ;

						MoveToTarget(new Vector3(fAtkPosX, 0, fAtkPosZ));
						
						// Marks the command as started, so the guard above skips picking a new
						// random target on later ticks.
						m_MyAI.m_nAICmd = (int)EN_ACTION_CMD.e_ToRandCreTar;
						TarPos = new Vector3(m_MyAI.m_vAtkPos.x, m_MyAI.m_vAtkPos.y, m_MyAI.m_vAtkPos.z);
						SKILL_DATA sdRandCre = m_MyAI.MyCreature.GetSlotSkill(m_MyAI.m_CurAI.n_X - 1);
						if ( sdRandCre == null )
						{
							sdRandCre = DnmAIModule.LoadSkillData(m_MyAI.m_CurAI.n_X);
						}
						if ( sdRandCre == null )
						{
							m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
							break;
						}
						m_MyAI.MyCreature.PrepareSkill = sdRandCre;
						m_MyAI.m_vAtkPos = new Vector3(fAtkPosX, 0, fAtkPosZ);
						// Remembered so that later ticks range-check against the same creature.
						TargetID = CreRandTar.ID;
					}
					
					if ( CheckAtkRange(m_MyAI.MyCreatureID, TargetID) > 0 )
					{
						Status = CState.StateStatus.e_END;
					}
					else
					{
						MoveToTarget(TarPos);
					}
					break;
				}
					
				case (int)EN_ACTION_CMD.e_ToMaxHateTar:	// å°ä¸åæéãyæææ¹ææå¤§æäººç©
				{
					if ( m_MyAI.m_nAICmd != (int)EN_ACTION_CMD.e_ToMaxHateTar )
					{
						// Uses the top hate entry; a creature that has no AI machine, no creature
						// or is dead fails the case.
						HateData hate = m_MyAI.GetHateTarget();
						if ( hate == null )
						{
							m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
							break;
						}
						DnmAIStateMachine MachineTar = Singleton<DnmAIModule>.Instance.GetAIMachine(hate.m_nIdentify);
						if ( MachineTar == null || MachineTar.MyCreature == null || MachineTar.MyCreature.IsDead() == true )
						{
							hate = null;
							m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
							break;
						}
						
						float fAtkPosX = MachineTar.CurPosX;
						float fAtkPosZ = MachineTar.CurPosZ;

						MoveToTarget(new Vector3(fAtkPosX, 0, fAtkPosZ));
						
						m_MyAI.m_nAICmd = (int)EN_ACTION_CMD.e_ToMaxHateTar;
						TarPos = new Vector3(m_MyAI.m_vAtkPos.x, m_MyAI.m_vAtkPos.y, m_MyAI.m_vAtkPos.z);
						SKILL_DATA sdMaxHate = m_MyAI.MyCreature.GetSlotSkill(m_MyAI.m_CurAI.n_X - 1);
						if ( sdMaxHate == null )
						{
							sdMaxHate = DnmAIModule.LoadSkillData(m_MyAI.m_CurAI.n_X);
						}
						if ( sdMaxHate == null )
						{
							m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
							break;
						}
						m_MyAI.MyCreature.PrepareSkill = sdMaxHate;
						m_MyAI.m_vAtkPos = new Vector3(fAtkPosX, 0, fAtkPosZ);
						TargetID = hate.m_nIdentify;
					}
					
					if ( CheckAtkRange(m_MyAI.MyCreatureID, TargetID) > 0 )
					{
						Status = CState.StateStatus.e_END;
					}
					else
					{
						MoveToTarget(TarPos);
					}
					break;
				}
					
				case (int)EN_ACTION_CMD.e_ToFindHp:	// æefindå°åé¨çHP
					if ( m_MyAI.m_nAICmd != (int)EN_ACTION_CMD.e_ToFindHp )
					{
						// Same flow as e_ToRandCreTar but recorded under e_ToFindHp.
						Creature.CCreature Cre = m_MyAI.RandHateCre();
						if ( Cre == null )
						{
							m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
							break;
						}
						
						DnmAIStateMachine MachineTar = Singleton<DnmAIModule>.Instance.GetAIMachine(Cre.ID);
						if ( MachineTar == null )
						{
							m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
							break;
						}
						
						float fAtkPosX = MachineTar.CurPosX;
						float fAtkPosZ = MachineTar.CurPosZ;

						MoveToTarget(new Vector3(fAtkPosX, 0, fAtkPosZ));
						
						m_MyAI.m_nAICmd = (int)EN_ACTION_CMD.e_ToFindHp;
						TarPos = new Vector3(m_MyAI.m_vAtkPos.x, m_MyAI.m_vAtkPos.y, m_MyAI.m_vAtkPos.z);
						SKILL_DATA sdRange = m_MyAI.MyCreature.GetSlotSkill(m_MyAI.m_CurAI.n_X - 1);
						if ( sdRange == null )
						{
							sdRange = DnmAIModule.LoadSkillData(m_MyAI.m_CurAI.n_X);
						}
						if ( sdRange == null )
						{
							m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
							break;
						}
						m_MyAI.MyCreature.PrepareSkill = sdRange;
						m_MyAI.m_vAtkPos = new Vector3(fAtkPosX, 0, fAtkPosZ);
						TargetID = Cre.ID;
					}
					
					if ( CheckAtkRange(m_MyAI.MyCreatureID, TargetID) > 0 )
					{
						Status = CState.StateStatus.e_END;
					}
					else
					{
						MoveToTarget(TarPos);
					}
					break;

				case (int)EN_ACTION_CMD.e_SetLowHP:
					// With no target, m_nAICmd is reset so the role-type search below runs again.
					if ( m_MyAI.TargetCreature == null )
					{
						m_MyAI.m_nAICmd = 0;
					}
					if ( m_MyAI.m_nAICmd != (int)EN_ACTION_CMD.e_SetLowHP )
					{
						// éäºäºå¾ä½æä»æ¸
						AI_Act_FindNearRoleType Near = new AI_Act_FindNearRoleType{ m_nFindRoleType = m_MyAI.m_CurAI.n_Y };
						IntPtr ptrNear = System.IntPtr.Zero;
						// Searches for the nearest creature whose role type is given by n_Y;
						// either the search or the position read failing follows the failure link.
						nTodo = Near.Action(ptrNear, m_MyAI.MyCreatureID);
						if ( nTodo <= 0 )
						{
							m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
							break;
						}
						
						int nRneTarPos = GetTarPos(m_MyAI.TargetCreature);
						if( nRneTarPos <= 0 )
						{
							m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
							break;
						}
					}
					
					SKILL_DATA sdSetLowHP = m_MyAI.MyCreature.GetSlotSkill(m_MyAI.m_CurAI.n_X - 1);
					if ( sdSetLowHP == null )
					{
						sdSetLowHP = DnmAIModule.LoadSkillData(m_MyAI.m_CurAI.n_X);
					}
					if ( sdSetLowHP == null )
					{
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
						break;
					}

					// PrepareSkill is set on every tick, not only when a target is first chosen.
					m_MyAI.MyCreature.PrepareSkill = sdSetLowHP;
					
					if ( CheckAtkRange(m_MyAI.MyCreatureID, TargetID) > 0 )
					{
						Status = CState.StateStatus.e_END;
					}
					else
					{
						MoveToTarget(TarPos);
					}
				
					// Set only once a skill was found, so later ticks skip the search while a
					// target remains.
					m_MyAI.m_nAICmd = (int)EN_ACTION_CMD.e_SetLowHP;
					break;
				case (int)EN_ACTION_CMD.e_EnterMelee:
					if ( m_MyAI.m_CurAI == null )
					{
						break;
					}
					
					if ( m_MyAI.m_nAICmd != (int)EN_ACTION_CMD.e_EnterMelee )
					{
						m_MyAI.m_nAICmd = (int)EN_ACTION_CMD.e_EnterMelee;
					}
					
					// Clears the target so DoHateTargetScan picks a fresh one, then attacks with
					// the normal skill; a radius scan runs if that fails and no target was found.
					m_MyAI.TargetCreature = null;
					DoHateTargetScan();
					SKILL_DATA sdNormalTar = m_MyAI.MyCreature.GetNormalSkill();
					
					int nResultNormalTar = DoAtk(sdNormalTar, (int)EN_ACTION_CMD.e_ToNormalTar);
					if ( nResultNormalTar <= 0 )
					{
						if ( m_MyAI.TargetCreature == null )
						{
							DoRadiusScan();
						}
					}
					break;
				
				case (int)EN_ACTION_CMD.e_CallMobs:
					if ( m_MyAI.m_CurAI == null )
					{
						break;
					}
					
					// n_X and n_Y go to CallMob. Both outcomes follow n_LINK, with e_Finish on
					// success and e_Fail otherwise.
					bool bCall = Singleton<DnmAIModule>.Instance.CallMob(m_MyAI.MyCreatureID, m_MyAI.m_CurAI.n_X, m_MyAI.m_CurAI.n_Y);
					
					if ( bCall == true )
					{
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Finish);
					}
					else
					{
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
					}
					break;

				// An action error code follows the failure link when there is an entry.
				case AISystem_Fixed.AI_ACT_CMD_ERROR:
					if ( m_MyAI.m_CurAI == null ) 
						break;
					m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
					break;
				default:
					break;
			}
		}

		#region check
		/// <summary>
		/// Returns -1 when the list is empty (which also resets Status to e_INIT) or when there is
		/// no current entry. If CheckAIChange swapped entries, the new entry's action is returned.
		/// If the entry is the same as at the last dispatch, its condition is not re-checked; a
		/// changed entry clears m_nAICmd first. A failed condition follows n_LINK: if that link
		/// does not change the AI, e_FindNear is returned; if it does, the snapshot is cleared and
		/// -1 is returned.
		/// </summary>
		public override int TodoAction()
        {
			int nTodo = -1;
			
			if ( m_ListAct == null )
				return nTodo;
			
			if ( m_ListAct.Count <= 0 )
			{
				Debug.Log(String.Format("Error AIStateFindTarget - TodoAction m_ListAct.Count <= 0", ""));
				Status = CState.StateStatus.e_INIT;
				return nTodo;
			}
			
			if ( m_MyAI.m_CurAI == null )
			{
				Debug.Log(String.Format("Error AIStateFindTarget - m_MyAI({0}).m_CurAI == null", m_MyAI.MyCreatureID));
				return nTodo;
			}
			
			bool bCheckAI = CheckAIChange();
			if ( bCheckAI == false )
			{
				bool bComCheck = true;
				if ( m_AIChangeToCombat != null )
				{
					if ( m_MyAI.m_CurAI.n_ID == m_AIChangeToCombat.n_ID )
					{
						bComCheck = false;
					}
					else
					{
						m_MyAI.m_nAICmd = 0;
					}
				}
				if ( bComCheck == true )
				{
					bool bCheckCondition = CheckAICondition(m_MyAI.m_CurAI);
					if ( bCheckCondition == false )
					{
						bool bChange = m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
						if ( bChange == false )
						{
							return (int)EN_ACTION_CMD.e_FindNear;
						}
						else 
						{
							m_AIChangeToCombat = null;
							return nTodo;
						}
					}
				}
			}
			return m_MyAI.m_CurAI.n_ACTION;
        }
		
		/// <summary>
		/// Applies a pending AI change. When the cached adapter's ID differs from m_nAIChangeId, a
		/// new adapter is built from the AICHANGE entry at 6100000 + m_nAIChangeId, and it is
		/// dropped if it has no combat entry. Returns whether the adapter's condition held and its
		/// entry was installed.
		/// </summary>
		public bool CheckAIChange()
		{
			if ( m_MyAI.m_CurAIAdapter == null ) return false;
			if ( m_MyAI.m_nAIChangeId <= 0 ) return false;
			
			if ( m_MyAI.m_CurAIAdapter.nID != m_MyAI.m_nAIChangeId )
			{
				AICHANGE tAIChange = Get_AICHANGE(6100000 + m_MyAI.m_nAIChangeId);		
				AICmdAdapter Cmd = new AICmdAdapter(tAIChange);
				AI_COMBAT CurAI = Cmd.Get_AICOMBAT();
				if ( CurAI == null )
				{
					m_MyAI.m_CurAIAdapter = null;
					return false;
				}
				Cmd.m_AICombat = CurAI;
				m_MyAI.m_CurAIAdapter = Cmd;
			}
			
			bool bCheck = CheckAICondition(m_MyAI.m_CurAIAdapter.m_AICombat);
			if ( bCheck == true )
			{
				// The new entry's links point back to the running entry's ID, else its n_LINK,
				// else AIAction % 100000; for example, AIAction 3100042 gives 42.
				int nLink = m_MyAI.m_CurAI.n_ID;
				if ( nLink <= 0 )
				{
					nLink = m_MyAI.m_CurAI.n_LINK;
					if ( nLink <= 0 )
					{
						nLink = m_MyAI.MyCreature.AIAction%100000;
					}
				}
				// A finish link the entry already defines is kept; only a value of 0 or less is
				// replaced.
				if ( m_MyAI.m_CurAIAdapter.m_AICombat.n_LINK_FINISH <= 0 )
				{	// AI_CHANGE m_AICHANGE['MODE']=3ä¼è¨å®å°ååç使AI
					m_MyAI.m_CurAIAdapter.m_AICombat.n_LINK_FINISH = nLink;
				}
				m_MyAI.m_CurAIAdapter.m_AICombat.n_LINK = nLink;
				m_MyAI.m_CurAIAdapter.m_AICombat.n_LINK_HUNT = nLink;
				m_MyAI.m_CurAI = m_MyAI.m_CurAIAdapter.m_AICombat;
				// The new entry starts with no command in progress, and the next pending change ID
				// comes from the adapter's nNext.
				m_MyAI.m_nAICmd = 0;
				m_MyAI.m_nAIChangeId = m_MyAI.m_CurAIAdapter.nNext;
				
				// åæ¢AIå¾åé 10s åæ¢åä¸å¤
				m_MyAI.SetTimer((int)DnmAIStateMachine.EAITimer.e_COMBAT_CHECK, DnmAIStateMachine.m_fConstAISec);
			}
			return bCheck;
		}

		/// <summary>
		/// Returns false for a null entry or an unknown n_CONDITION_OUT.
		/// </summary>
		public bool CheckAICondition(AI_COMBAT CurAI)
		{
			if ( CurAI == null )
			{
				return false;
			}
			
			switch (CurAI.n_CONDITION_OUT)
			{
				case 0:	// æ é æ¢ä»¶è½ç¶æ
					return true;
				case 1:	// æ©çè½ç¶æ
					// Random.Range(1, 10001) yields 1 to 10000, so the check passes when the roll
					// is at most n_CONDITION_X; n_CONDITION_X = 2500 gives a 25% chance.
					int nTodo = UnityEngine.Random.Range(1, 10001) - CurAI.n_CONDITION_X;
					if ( nTodo <= 0 )
					{
						return true;
					}
					break;
				case 2:	// èªæ HP æ¯ä¾å°æ¼
					{
						float fSelfHP = CurAI.n_CONDITION_X * 0.01f;
						// The HP ratio is rounded to 2 places and compared with n_CONDITION_X
						// percent. HP 450 of 1000 gives 0.45; with X = 50 the limit is 0.50, so
						// case 2 passes and case 3 fails. An exactly equal ratio passes both
						// cases.
						float fSelfCurHP = Math3d.RoundF((float)m_MyAI.MyCreature.HP / (float)m_MyAI.MyCreature.MaxHP, 2);
						if ( fSelfCurHP <= fSelfHP )
						{
							return true;
						}
					}
					break;
				case 3:	// èªæ HP æ¯ä¾å¤§æ¼
					{
						float fSelfHP = CurAI.n_CONDITION_X * 0.01f;
						float fSelfCurHP = Math3d.RoundF((float)m_MyAI.MyCreature.HP / (float)m_MyAI.MyCreature.MaxHP, 2);
						if ( fSelfCurHP >= fSelfHP )
						{
							return true;
						}
					}
					break;
				case 4:	// ææ¹ HP æ¯ä¾å°æ¼
				{
					// Target-based conditions fail when there is no target.
					if ( m_MyAI.TargetCreature == null )
					{
						return false;
					}
					
					float fTarHP = CurAI.n_CONDITION_X * 0.01f;
					float fTarCurHP = Math3d.RoundF((float)m_MyAI.TargetCreature.HP / (float)m_MyAI.TargetCreature.MaxHP, 2);
					if ( fTarCurHP <= fTarHP )
					{
						return true;
					}
				}
				break;
				
				case 5:	// ææ¹ HP æ¯ä¾å¤§æ¼
				{
					if ( m_MyAI.TargetCreature == null )
					{
						return false;
					}
					
					float fTarHP = CurAI.n_CONDITION_X * 0.01f;
					float fTarCurHP = Math3d.RoundF((float)m_MyAI.TargetCreature.HP / (float)m_MyAI.TargetCreature.MaxHP, 2);
					if ( fTarCurHP >= fTarHP )
					{
						return true;
					}
				}
				break;
			}
			
			return false;
		}
		#endregion
		
		#region common func
		/// <summary>
		/// Without a target, the first-hate action chooses one; an existing target is kept (nCmd
		/// stays 1). Then the target's position is read, and the state either ends in range or
		/// moves toward it.
		/// </summary>
		public void DoHateTargetScan()
		{
			if ( m_MyAI == null )
			{
				return;
			}
			
			int nCmd = 1;
			if ( m_MyAI.TargetCreature == null )
			{	// é¦æ¬¡ä»æ¸
				if ( m_CmdFirstHate == null )
				{
					return;
				}
				IntPtr ptr = System.IntPtr.Zero;
				nCmd = m_CmdFirstHate.Action(ptr, m_MyAI.MyCreatureID);
			}
			
			if ( nCmd <= 0 )
			{
				return;
			}
			
			int nRet = GetTarPos(m_MyAI.TargetCreature);
			if ( nRet <= 0 )
			{
				m_MyAI.TargetCreature = null;
			}
			
			if ( CheckAtkRange(m_MyAI.MyCreatureID, TargetID) > 0 )
			{
				Status = CState.StateStatus.e_END;
			}
			else
			{
				MoveToTarget(TarPos);
			}
		}
		
		/// <summary>
		/// When the target is missing, dead or not in the game, the radius scan at m_ListAct[0]
		/// runs; the method stops if that entry is not a radius scan or the scan fails.
		/// </summary>
		public void DoRadiusScan()
		{
			if ( m_MyAI == null )
				return;
			
			if ( m_ListAct == null || m_ListAct.Count <= 0 )
				return;
			
			int nScanRet = 1;
			if ( m_MyAI.TargetCreature == null || m_MyAI.TargetCreature.IsDead() || m_MyAI.TargetCreature.JoinGame == false )
			{	// æåæ¯æå¨ç¼ æ¾ æ¸åé¨äººç©
				AI_Act_RadiusScan cmdScan = m_ListAct[0] as AI_Act_RadiusScan;
				if ( cmdScan == null )
				{
					return;
				}
				IntPtr ptr = System.IntPtr.Zero;
				nScanRet = cmdScan.Action(ptr, m_MyAI.MyCreatureID);
			}
			
			if ( nScanRet <= 0 )
			{
				return;
			}
			
			// Flags a hate-list update when the top hate entry is missing, unknown to DnmAIModule,
			// dead or not in the game; the dead and joined checks both run.
			bool bNeedUpdataHateList = false;
			HateData itrHate = m_MyAI.MyCreature.GetHateTarget();
			if ( itrHate == null )
			{
				bNeedUpdataHateList = true;
			}
			else
			{
				Creature.CCreature cHateCre = Singleton<DnmAIModule>.Instance.GetCreature(itrHate.m_nIdentify);
				if ( cHateCre == null )
				{
					bNeedUpdataHateList = true;
				}
				else
				{
					if ( cHateCre.IsDead() == true )
					{
						bNeedUpdataHateList = true;
					}

					if ( cHateCre.JoinGame == false )
					{
						bNeedUpdataHateList = true;
					}
				}
			}
			if ( bNeedUpdataHateList == true && m_MyAI.TargetCreature != null )
			{
				// Feeds the current target into the hate list with these fixed arguments; nothing
				// happens when there is no target.
				m_MyAI.MyCreature.UpdateHateList(m_MyAI.TargetCreature.ID, 1, 0, 0);
			}
			
			int nRet = GetTarPos(m_MyAI.TargetCreature);
			if ( nRet <= 0 )
			{
				m_MyAI.TargetCreature = null;
			}
			
			if ( CheckAtkRange(m_MyAI.MyCreatureID, TargetID) > 0 )
			{
				Status = CState.StateStatus.e_END;
			}
			else
			{
				MoveToTarget(TarPos);
			}
		}
		
		/// <summary>
		/// Stores the skill as PrepareSkill. A skill with the enemy flag ends the state at once,
		/// without a range check, and returns 1. For other skills, a target the skill's flags do
		/// not accept is replaced by the top hate creature, or by null if there is none. Returns 1
		/// when in range (state ended) and 0 otherwise, without moving.
		/// </summary>
		public int DoAtk(SKILL_DATA GetSkill, int nAICmd)
		{
			if ( GetSkill == null )
			{
				return 0;
			}
			
			m_MyAI.MyCreature.PrepareSkill = GetSkill;
			
			bool bRngAtkCheck = false;
			if( ( GetSkill.n_VALIDTARGET_FLAG & (int)EValidTargetTypeFlag.VALIDTARGET_TYPE_ENEMY ) > 0 )
			{
				bRngAtkCheck = true;
			}
            else if (!CBuffModule.CheckValidTargetFlag(m_MyAI.MyCreature, m_MyAI.TargetCreature, (int)GetSkill.n_VALIDTARGET_FLAG))
            {
				m_MyAI.TargetCreature = null;
				HateData itrHate = m_MyAI.MyCreature.GetHateTarget();
				if ( itrHate != null )
				{
					m_MyAI.TargetCreature = Singleton<DnmAIModule>.Instance.GetCreature(itrHate.m_nIdentify);
				}
			}
			
			if( bRngAtkCheck == false )
			{
				int nRet = GetTarPos(m_MyAI.TargetCreature);
				if ( nRet <= 0 )
				{
					// When no position can be read, a new target is looked up through ReFindTarget
					// and the attack is skipped for this tick.
					m_MyAI.TargetCreature = ReFindTarget(m_MyAI, 0);
					return 0;
				}
				if ( CheckAtkRange(m_MyAI.MyCreatureID, TargetID) > 0 )
				{
					bRngAtkCheck = true;
				}
			}
			
			if ( bRngAtkCheck == true )
			{
				Status = CState.StateStatus.e_END;
			}
			else
			{
				return 0;
			}

			return 1;
		}
		
		/// <summary>
		/// Moves toward the target's position, then tries the slot skill (n_X = 3 uses slot 2,
		/// falling back to LoadSkillData(n_X)); with no skill it returns without attacking. m_CurAI
		/// must be set, because n_X is read without a check.
		/// </summary>
		public void DoAtkToTar(int nAICmd)
		{
				int nRet = GetTarPos(m_MyAI.TargetCreature);
				if( nRet <= 0 )
				{
					m_MyAI.TargetCreature = null;
				}
			MoveToTarget(TarPos);
			SKILL_DATA sdRand = m_MyAI.MyCreature.GetSlotSkill(m_MyAI.m_CurAI.n_X - 1);
			if ( sdRand == null )
			{
				sdRand = DnmAIModule.LoadSkillData(m_MyAI.m_CurAI.n_X);
			}
			if ( sdRand == null )
				return;
			DoAtk(sdRand, nAICmd);
		}
		
		/// <summary>
		/// Returns true when it handled the command, so Run skips its switch; returns false for
		/// codes it leaves to the switch, and when there is no current entry.
		/// </summary>
		public bool DoLockTarCmd(int nCmd)
		{
			if ( m_MyAI.m_CurAI == null )
			{
				return false;
			}
			switch (nCmd)
			{
				case (int)EN_ACTION_CMD.e_ToSelfTar:			// å°ä¸åææ
				case (int)EN_ACTION_CMD.e_ToSelfNoMove:
				case (int)EN_ACTION_CMD.e_FindHate:		// ç¼ æ¾æä»æ¸åé¨æäººç©
				case (int)EN_ACTION_CMD.e_ToFindHp:				// æefindå°åé¨çHP
				case (int)EN_ACTION_CMD.e_FindHighHate:		// ç¼ æ¾casting çµéæç¶æè¿æªæä»æ¸æäººç©
				case (int)EN_ACTION_CMD.e_ToNullTar:			// å°ä¸åæéæILAYER
				case (int)EN_ACTION_CMD.e_SetLowHP:
				case (int)EN_ACTION_CMD.e_FindBoss:				// ç¼ æ¾boss
				case (int)EN_ACTION_CMD.e_ToRandCreTar:			// å°ä¸åæéãyæææ¹åé¨äººç©
				case (int)EN_ACTION_CMD.e_FromFindHate:		// ä´¿¢æä»æ¸åé¨æäººç©
				case (int)EN_ACTION_CMD.e_FindLowHp:			// ç¼ æ¾HPè¼ä½äººç©
				case (int)EN_ACTION_CMD.e_FromFindLowHate_1:	// ä´¿¢æä»æ¸åé¨HPæ¯é«ç使ç¨èæ¯
				case (int)EN_ACTION_CMD.e_FromFindLowHate_2:		// ä´¿¢æä»æ¸åé¨HPæ¯ä½ç使ç¨èæ¯
				case (int)EN_ACTION_CMD.e_ToMaxHateTar:		// å°ä¸åæéãyæææ¹ææå¤§æäººç©
				case (int)EN_ACTION_CMD.e_ToNormalTar:
				case (int)EN_ACTION_CMD.e_ThrowWeapon:		// æ¬¡åæç»
					// For target-picking codes, a command that is already running needs nothing
					// more this tick.
					if ( m_MyAI.m_nAICmd == nCmd )
					{	// å¨ç¶ææç¹»çºå°è¦æ³¨ææå°±
						return true;
					}
					if ( m_MyAI.TargetCreature != null )
					{
						if ( m_MyAI.TargetCreature.IsDead() == true )
						{
							// A dead or missing target releases the lock, and the code continues
							// with the top of the hate list instead.
							m_MyAI.IsLockTar = false;
						}
						else
						{
							DoAtkToTar(nCmd);
							return true;
						}
					}
					else
					{
						m_MyAI.IsLockTar = false;
					}
					HateData CmdHate = m_MyAI.MyCreature.GetHateTarget();
					if( CmdHate == null )
					{
						// With an empty hate list, the failure link is followed and true is still
						// returned.
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
						return true;
					}
					// The target is replaced only when the top hate entry's ID differs from the
					// current target ID.
					if ( m_MyAI.TrgCreatureID != CmdHate.m_nIdentify )
					{
						m_MyAI.TargetCreature = Singleton<DnmAIModule>.Instance.GetCreature(CmdHate.m_nIdentify);
					}
					
					DoAtkToTar(nCmd);
						
					return true;

				case (int)EN_ACTION_CMD.e_FindNear:	
				
					if ( m_MyAI.m_nAICmd == nCmd )
					{
						return true;
					}
				
					// A live target is kept as it is; only a missing or dead one makes the code
					// fall back to the hate list and the normal skill.
					if ( m_MyAI.TargetCreature != null && m_MyAI.TargetCreature.IsDead() == false )
					{
						return true;
					}
				
					HateData normalTar = m_MyAI.MyCreature.GetHateTarget();
				
					if( normalTar == null )
					{
						m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
						return true;
					}
				
					if ( m_MyAI.TrgCreatureID != normalTar.m_nIdentify )
					{
						m_MyAI.TargetCreature = Singleton<DnmAIModule>.Instance.GetCreature(normalTar.m_nIdentify);
					}
					
					DoAtk(m_MyAI.MyCreature.GetNormalSkill(), nCmd);
				
					return true;
					
				case (int)EN_ACTION_CMD.e_FromFindRand:
				case (int)EN_ACTION_CMD.e_Adjust:
					// While a target is locked, these commands always follow the failure link.
					m_MyAI.ChangeAI(m_MyAI.m_CurAI.n_LINK, AI_LINK.e_Fail);
					return true;
				default:
					break;
			}
			return false;
		}
		#endregion
		
		/// <summary>
		/// Resets fSec, switches to m_sNextState, then clears m_bMovePoint.
		/// </summary>
		public override void End()
        {
			fSec = 0;
            ToNextState(m_sNextState);
			m_bMovePoint = false;
        }
	}
}
