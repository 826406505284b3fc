/*
 * Builds AI targeting commands and runs them, each choosing a target for one unit. AICmdFactory
 * maps integer command ids to template actions and hands out new instances through CreateObject.
 * Each action's Action(Ptr, nExtraID) treats nExtraID as the acting unit's identify. It finds that
 * unit's state machine through the DnmAIModule singleton and scans the module's m_CreaturePool,
 * m_dicAIMap or the unit's hate list. On success it writes the pick to TargetCreature and returns
 * 1, otherwise 0. AICmdAdapter copies one AICHANGE record into a new AI_COMBAT.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Module_Syntax;

/// <summary>
/// Holds one template action per auto-command id and never hands a template out directly. Init must
/// run before CreateAutoCmd, which otherwise returns null for every id.
/// </summary>
public class AICmdFactory
{
	// 记录自动智能行为
	private Dictionary<int, CSyntaxItem> m_DicAutoCmd = null;

	public AICmdFactory()
	{
	}

	/// <summary>
	/// Replaces any previous table with a new dictionary, so calling Init again is harmless. Ids
	/// are sparse: an unregistered id such as 2 or 5 makes CreateAutoCmd return null. Several ids
	/// share a behaviour; for example 4 and 11 both hold a default AI_Act_FindHP.
	/// </summary>
	public void Init()
	{
		m_DicAutoCmd = new Dictionary<int, CSyntaxItem>();

		// 寻找附近的敌人
		m_DicAutoCmd.Add(1, new AI_Act_FindNear());

		// 随机寻找附近的敌人
		m_DicAutoCmd.Add(3, new AI_Act_RandomEnemy());

		// 找最低生命值敌人
		m_DicAutoCmd.Add(4, new AI_Act_FindHP());

		// 攻击最近的战士
		m_DicAutoCmd.Add(6, new AI_Act_FindNearRoleType(){
			m_nFindRoleType = 1});

		// 攻击最近的法师
		m_DicAutoCmd.Add(7, new AI_Act_FindNearRoleType(){
			m_nFindRoleType = 2});

		// 攻击最近的射手
		m_DicAutoCmd.Add(8, new AI_Act_FindNearRoleType(){
			m_nFindRoleType = 4});

		// 攻击最近的支援
		m_DicAutoCmd.Add(9, new AI_Act_FindNearRoleType(){
			m_nFindRoleType = 8});
		
		// 找最低血量敌人
		m_DicAutoCmd.Add(11, new AI_Act_FindHP());

		// 攻击最近的战士
		m_DicAutoCmd.Add(13, new AI_Act_FindNearRoleType(){
			m_nFindRoleType = 1});

		// 攻击最近的法师
		m_DicAutoCmd.Add(14, new AI_Act_FindNearRoleType(){
			m_nFindRoleType = 2});

		// 攻击最近的射手
		m_DicAutoCmd.Add(15, new AI_Act_FindNearRoleType(){
			m_nFindRoleType = 4});
		
		// 随机寻找附近的敌人
		m_DicAutoCmd.Add(16, new AI_Act_RandomEnemy());

		// 找最低血量的己方单位
		m_DicAutoCmd.Add(17, new AI_Act_FindHP(){
			m_bLessHP = true, m_nResFaciton = 2});

		// 随机寻找附近的敌人
		m_DicAutoCmd.Add(19, new AI_Act_RandomEnemy());

		// 找等级目标
		m_DicAutoCmd.Add(20, new AI_Act_FindLV());
	}

	/// <summary>
	/// Yields null when Init has not run, when the id is unknown, or when the stored template is
	/// null. Otherwise the caller gets its own object and never the shared template.
	/// </summary>
	public CSyntaxItem CreateAutoCmd(int nAutoCmdID)
	{
		if (m_DicAutoCmd == null)
			return null;

		if (!m_DicAutoCmd.ContainsKey(nAutoCmdID))
			return null;

		CSyntaxItem cItem = m_DicAutoCmd[nAutoCmdID];
		if (cItem == null)
			return null;

		// CreateObject builds a new instance that carries settings given in Init such as
		// m_nFindRoleType, m_bLessHP or m_nResFaciton.
		return cItem.CreateObject();
	}
}

// AI radius scan
public class AI_Act_RadiusScan : CSyntax_Action
{
	public AI_Act_RadiusScan()
	{
		ClassName = "RadiusScan";
	}

	public override CSyntaxItem CreateObject()
	{
		CSyntaxItem cItem = new AI_Act_RadiusScan();
		return cItem;
	}

	/// <summary>
	/// Picks a random enemy within this unit's RadiusScan. It walks m_dicAIMap, so only units that
	/// have a state machine and an active actor object can be chosen. Ptr is not read.
	/// </summary>
	public override int Action(IntPtr Ptr, long nExtraID)
	{
		int nOK = 0;

		long nMyIdentify = nExtraID;
		DnmAI.DnmAIStateMachine AIMachine = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(nMyIdentify);
		if (AIMachine == null)
			return 0;

		DnmAI.DnmAIStateMachine MyMachine = AIMachine;
		Creature.CCreature MyCre = MyMachine.MyCreature;
		if (MyCre == null)
			return 0;

		if (MyCre.m_BaseData == null)
			return 0;

		Creature.CCreature TargetCre = null;
		float fRadiusScan = MyCre.RadiusScan;

		List<Creature.CCreature> ListCreature = new List<Creature.CCreature> ();
		foreach (KeyValuePair<long, DnmAI.DnmAIStateMachine> kVP in Singleton<DnmAI.DnmAIModule>.Instance.m_dicAIMap) 
		{
			if (kVP.Value == null)
				continue;
			
			DnmAI.DnmAIStateMachine SMTarget = kVP.Value;
			Creature.CCreature CreTarget = SMTarget.MyCreature;
			
			if (CreTarget == null) 
			{
				continue;
			}
			
			if (CreTarget.m_Attribute == null) 
			{
				continue;
			}
			
			if (CreTarget.m_BaseData == null) 
			{
				continue;
			}
			
			if (CreTarget.m_Attribute.m_nIdentify == nMyIdentify)
			{
				continue;
			}
			
			if (CreTarget.IsDead()) 
			{
				continue;
			}
			
			if (CreTarget.m_Attribute.m_bJoinGame == false)
			{
				continue;
			}
			
			if (NGUITools.GetActive(SMTarget.m_ActorObj) == false) 
			{
				continue;
			}

			// 同阵营不算
			int nCre1 = CreTarget.Faction;
			int nCre2 = MyCre.Faction;
			// Factions are bit masks, and any shared bit means the same side. Factions 3 and 2
			// give 2, so that unit is skipped; 1 and 2 give 0, so it counts as an enemy.
			int nSame = nCre1 & nCre2;
			if (nSame > 0) 
			{
				continue;
			}

			// Distance is measured on the X/Z plane only, so height differences do not affect the
			// radius check.
			Vector2 Pos1 = new Vector2(SMTarget.CurPosX, SMTarget.CurPosZ);
			Vector2 Pos2 = new Vector2(AIMachine.CurPosX, AIMachine.CurPosZ);
			float fDis = Vector2.Distance(Pos1, Pos2);
			if (fDis > fRadiusScan) {
				continue;
			}

			ListCreature.Add(CreTarget);
		}

		// A negative index is treated as nothing to pick, and the action then returns 0 without
		// changing TargetCreature.
		int nRandIdx = MathUtils.ListRandomIdx(ListCreature.Count);
		if (nRandIdx < 0)
			return 0;

		TargetCre = ListCreature[nRandIdx];
		if (TargetCre == null)
			return 0;
        
		AIMachine.TargetCreature = TargetCre;

		nOK = 1;
		return nOK;
	}
}

// 随机敌人
public class AI_Act_RandomEnemy : CSyntax_Action
{
	public AI_Act_RandomEnemy()
	{
		ClassName = "ActRandomEnemy";
	}
	
	public override CSyntaxItem CreateObject()
	{
		CSyntaxItem cItem = new AI_Act_RandomEnemy();
		return cItem;
	}
	
	/// <summary>
	/// Requires this unit in m_CreaturePool as well as a state machine. It keeps the current target
	/// until that target is dead. A living target stays chosen even if it has left the game,
	/// because only IsDead triggers a new roll.
	/// </summary>
	public override int Action(IntPtr Ptr, long nExtraID)
	{
		int nOK = 0;
		
		long nMyIdentify = nExtraID;
		if (Singleton<DnmAI.DnmAIModule>.Instance.m_CreaturePool == null) {
			return 0;
		}

		bool bFind = Singleton<DnmAI.DnmAIModule>.Instance.m_CreaturePool.ContainsKey(nMyIdentify);
		if (bFind == false) {
			return 0;
		}

		DnmAI.DnmAIStateMachine AIMachine = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(nMyIdentify);
		if (AIMachine == null)
			return 0;

		if (AIMachine.MyCreature == null) {
			return 0;
		}

		Creature.CCreature TargetCre = null;
		
		bool bNewRand = false;
		if (AIMachine.TargetCreature == null) {
			bNewRand = true;
		}
		if (AIMachine.TargetCreature != null) {
			if (AIMachine.TargetCreature.IsDead()) {
				bNewRand = true;
			}
		}

		if (bNewRand) {
			TargetCre = RandomEnemy(nMyIdentify);
		}
		else {
			TargetCre = AIMachine.TargetCreature;
		}
		if (TargetCre == null)
			return 0;
		
		AIMachine.TargetCreature = TargetCre;
		nOK = 1;
        
		return nOK;
	}

	/// <summary>
	/// Gathers every other living, joined unit that shares no faction bit with this one, then rolls
	/// a random index. The current hate target wins over the roll whenever it is in that list.
	/// </summary>
	public Creature.CCreature RandomEnemy(long nMyId)
	{
		if (Singleton<DnmAI.DnmAIModule>.Instance.m_CreaturePool == null) {
			return null;
		}

		DnmAI.DnmAIStateMachine Mine = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(nMyId);
		if (Mine == null) {
			return null;
		}
		
		Creature.CCreature CreMine = Singleton<DnmAI.DnmAIModule>.Instance.GetCreature(nMyId);
		if (CreMine == null) {
			return null;
		}
		
		// nHateCount becomes 1 only when the hate list is non-empty and its GetTarget entry
		// resolves to a living creature. An id of 0 is looked up when GetTarget returns null.
		int nHateCount = 0;
		int nHateCountRand = CreMine.GetHateCount();
		if (nHateCountRand > 0) {
			long nHateTarID = 0;
			HateData TarHate = CreMine.m_Attribute.m_ListHate.GetTarget();
			if (TarHate != null) {
				nHateTarID = TarHate.m_nIdentify;
			}
			
			Creature.CCreature CreHate = Singleton<DnmAI.DnmAIModule>.Instance.GetCreature(nHateTarID);
			if (CreHate == null) {
				nHateCount = 0;
			}
			else if (CreHate.IsDead()) {
				nHateCount = 0;
			}
			else {
				nHateCount = 1;
			}
		}
		
		List<Creature.CCreature> ListCreature = new List<Creature.CCreature> ();
		foreach (KeyValuePair<long, Creature.CCreature> kv in Singleton<DnmAI.DnmAIModule>.Instance.m_CreaturePool) {
			if (kv.Value == null) continue;
			
			Creature.CCreature TarCre = kv.Value;

			if (TarCre.m_Attribute.m_nIdentify == nMyId)
			{
				continue;
			}
			
			if (TarCre.IsDead()) 
			{
				continue;
			}
			
			if (TarCre.m_Attribute.m_bJoinGame == false)
			{
				continue;
			}
			
			// 同阵营不算
			int nCre1 = TarCre.Faction;
			int nCre2 = CreMine.Faction;
			int nSame = nCre1 & nCre2;
			if (nSame > 0) 
			{
				continue;
			}

			ListCreature.Add(TarCre);
		}
		
		int nRandCount = ListCreature.Count;
		int nRandIdx = MathUtils.ListRandomIdx(nRandCount);
		if (nRandIdx < 0) {
			return null;
		}
		
		// The list is scanned in pool order for the hate target's identify. If it is found, its
		// index replaces the random one; if not, the random pick stands.
		if (nHateCount >= 1) {
			long nHateTarID = 0;
			HateData TarHate = CreMine.m_Attribute.m_ListHate.GetTarget();
			if (TarHate != null) {
				nHateTarID = TarHate.m_nIdentify;
			}
			
			for (int nRandInd = 0; nRandInd < nRandCount; ++nRandInd) {
				long nPosID = ListCreature[nRandInd].m_Attribute.m_nIdentify;
				if (nPosID == nHateTarID) {
					nRandIdx = nRandInd;
					break;
				}
			}
		}
		
		Creature.CCreature RetCre = ListCreature[nRandIdx];
		if (RetCre == null) {
			return null;
		}
		
		return RetCre;
	}
}

// 随机对象
public class AI_Act_RandomCre : CSyntax_Action
{
	/// <summary>
	/// Selects which side counts: eEnemy keeps units with no shared faction bit, eOwn keeps units
	/// with a shared bit, and any other value keeps both.
	/// </summary>
	public int m_nResFaciton = (int)ResFaction.eOwn;
	
	public AI_Act_RandomCre()
	{
		ClassName = "AI_Act_RandomCre";
	}
	
	public override CSyntaxItem CreateObject()
	{
		CSyntaxItem cItem = new AI_Act_RandomCre();
		return cItem;
	}

	public override int Action(IntPtr Ptr, long nExtraID)
	{
		long nMyIdentify = nExtraID;
		DnmAI.DnmAIStateMachine AIMachine = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(nMyIdentify);
		if (AIMachine == null)
			return 0;

		DnmAI.DnmAIStateMachine MyMachine = AIMachine;
		Creature.CCreature MyCre = MyMachine.MyCreature;
		if (MyCre == null)
			return 0;

		if (MyCre.m_BaseData == null)
			return 0;

		Creature.CCreature TargetCre = null;

		// Candidates are collected as IDs and resolved again through GetCreature after the roll. A
		// resolve that fails returns 0.
		List<long> ListCreature = new List<long> ();
		foreach (KeyValuePair<long, Creature.CCreature> kVP in Singleton<DnmAI.DnmAIModule>.Instance.m_CreaturePool) 
		{
			Creature.CCreature CreTarget = kVP.Value;
			if (CreTarget == null) {
				continue;
			}
			
			if (CreTarget.JoinGame == false) {
				continue;
			}
			
			if (CreTarget.IsDead()) {
				continue;
			}
			
			if (nMyIdentify == CreTarget.ID)
			{
				continue;
			}
			
			int nCre1 = CreTarget.Faction;
			int nCre2 = MyCre.Faction;
			int nSame = nCre1 & nCre2;
			if (m_nResFaciton == (int)ResFaction.eEnemy) {
				if (nSame > 0) 
				{
					continue;
				}
			}
			else if (m_nResFaciton == (int)ResFaction.eOwn) {
				if (nSame <= 0) 
				{
					continue;
				}
			}
			
			ListCreature.Add(CreTarget.ID);
		}

		int nRandCount = ListCreature.Count;
		int nRandIdx = MathUtils.ListRandomIdx(nRandCount);
		if (nRandIdx < 0)
			return 0;

		TargetCre = Singleton<DnmAI.DnmAIModule>.Instance.GetCreature(ListCreature[nRandIdx]);
		if (TargetCre == null)
			return 0;
		
		AIMachine.TargetCreature = TargetCre;

        return 1;
	}
}

// 自动优先攻击仇恨最高
public class AI_Act_FirstHateTarget : CSyntax_Action
{
	public AI_Act_FirstHateTarget()
	{
	}
	
	public override CSyntaxItem CreateObject()
	{
		CSyntaxItem cItem = new AI_Act_FirstHateTarget();
		return cItem;
	}

	public override int Action(IntPtr Ptr, long nExtraID)
	{
		long nMyIdentify = nExtraID;
		DnmAI.DnmAIStateMachine AIMachine = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(nMyIdentify);
		if (AIMachine == null)
			return 0;

		DnmAI.DnmAIStateMachine MyMachine = AIMachine;
		Creature.CCreature MyCre = MyMachine.MyCreature;
		if (MyCre == null)
			return 0;

		// Takes entry 0 from GetTarFromList for this machine. Unlike the scanning actions, it does
		// no dead, join or faction check before storing the creature.
		long nTarID = DnmAI.AIStateBaseFindTarget.GetTarFromList(AIMachine, 0);
		
		Creature.CCreature TargetCre = Singleton<DnmAI.DnmAIModule>.Instance.GetCreature(nTarID);
		if (TargetCre == null)
			return 0;
		
		AIMachine.TargetCreature = TargetCre;
		
		return 1;
	}
}

// 随机攻击仇恨列表中的目标
public class AI_Act_RandHateTarget : CSyntax_Action
{
	public AI_Act_RandHateTarget()
	{
	}
	
	public override CSyntaxItem CreateObject()
	{
		CSyntaxItem cItem = new AI_Act_RandHateTarget();
		return cItem;
	}
	
	public override int Action(IntPtr Ptr, long nExtraID)
	{
		long nMyIdentify = nExtraID;
		DnmAI.DnmAIStateMachine AIMachine = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(nMyIdentify);
		if (AIMachine == null)
			return 0;

		DnmAI.DnmAIStateMachine MyMachine = AIMachine;
		Creature.CCreature MyCre = MyMachine.MyCreature;
		if (MyCre == null)
			return 0;

		// Chooses through the state machine's own RandHateCre, and stores the result only when it
		// is not null.
		Creature.CCreature TargetCre = AIMachine.RandHateCre();
		if (TargetCre == null)
			return 0;
		
		AIMachine.TargetCreature = TargetCre;
		
		return 1;
	}
}

// 从仇恨列表找目标
public class AI_Act_FromHateTarget : CSyntax_Action
{
	public enum CheckKind
	{
		eHP = 1,
	};

	public enum CompCond
	{
		eMin = 1,
		eMax = 2,
		eRandLessEQ = 3,
		eRandGreatEQ = 4,
	};

	// 检查
	public int m_nKind = (int)CheckKind.eHP;
	// 比较
	public int m_nComp = (int)CompCond.eMin;
	// 比较百分比
	public float m_fCheckPer;

	public AI_Act_FromHateTarget()
	{
	}

	public override CSyntaxItem CreateObject()
	{
		CSyntaxItem cItem = new AI_Act_FromHateTarget();
		return cItem;
	}

	public override int Action(IntPtr Ptr, long nExtraID)
	{
		long nMyIdentify = nExtraID;
		DnmAI.DnmAIStateMachine AIMachine = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(nMyIdentify);
		if (AIMachine == null)
			return 0;

		DnmAI.DnmAIStateMachine MyMachine = AIMachine;
		Creature.CCreature MyCre = MyMachine.MyCreature;
		if (MyCre == null)
			return 0;
		if (MyCre.m_Attribute == null)
			return 0;

		Creature.CCreature TargetCre = null;
		// Only eHP with eMin, eRandLessEQ or eRandGreatEQ produces a search. eMax or any other
		// m_nKind leaves TargetCre null, and Action returns 0.
		if (m_nKind == (int)CheckKind.eHP) {
			if (m_nComp == (int)CompCond.eMin) {
				TargetCre = FindHPLess(MyCre);
			}
			else if (m_nComp == (int)CompCond.eRandLessEQ) {
				TargetCre = RandCondPerHP(MyCre, m_fCheckPer, m_nComp);
			}
			else if (m_nComp == (int)CompCond.eRandGreatEQ) {
				TargetCre = RandCondPerHP(MyCre, m_fCheckPer, m_nComp);
			}
		}

		if (TargetCre == null)
			return 0;
		
		AIMachine.TargetCreature = TargetCre;
		
		return 1;
	}

	public Creature.CCreature FindHPLess(Creature.CCreature FromCre)
	{
		if (FromCre == null)
			return null;

		// 仇恨列表
		HateList hateList = FromCre.m_Attribute.m_ListHate;
		if (hateList == null)
			return null;
		
		if (hateList.m_List == null)
			return null;

		Creature.CCreature RetCre = null;

		// Lowest HP wins; on equal HP the earlier hate entry stays. Dead units are skipped; units
		// out of the game are not filtered here.
		for (int i = 0; i < hateList.GetCount(); ++i)
		{
			HateData hateAsk = hateList.m_List[i];
			Creature.CCreature AskCre = Singleton<DnmAI.DnmAIModule>.Instance.GetCreature(hateAsk.m_nIdentify);
			if (AskCre == null)
			{
				continue;
			}
			
			if (AskCre.ID == FromCre.ID) 
			{
				continue;
			}
			
			if (AskCre.IsDead())
			{
				continue;
			}
			
			if (RetCre == null) {
				RetCre = AskCre;
			}
			else if (RetCre.HP > AskCre.HP) {
				RetCre = AskCre;
			}
		}
		
		return RetCre;
	}

	public Creature.CCreature RandCondPerHP(Creature.CCreature FromCre, float fPer, int nComp)
	{
		if (FromCre == null)
			return null;
		
		// 仇恨列表
		HateList hateList = FromCre.m_Attribute.m_ListHate;
		if (hateList == null)
			return null;
		
		if (hateList.m_List == null)
			return null;

		List<Creature.CCreature> ListFind = new List<Creature.CCreature> ();

		// Walks the raw hate list and skips null entries, unknown IDs, this unit and dead units.
		// Join state is not checked.
		for (int i = 0; i < hateList.m_List.Count; ++i)
		{
			HateData hateAsk = hateList.m_List[i];
			if (hateAsk == null)
				continue;

			Creature.CCreature AskCre = Singleton<DnmAI.DnmAIModule>.Instance.GetCreature(hateAsk.m_nIdentify);
			if (AskCre == null)
			{
				continue;
			}
			
			if (AskCre.ID == FromCre.ID) 
			{
				continue;
			}

			if (AskCre.IsDead())
			{
				continue;
			}

			// Both comparisons are inclusive. With fPer at 50, a unit whose PerHP is exactly 50
			// qualifies under eRandLessEQ and under eRandGreatEQ.
			if (nComp == (int)CompCond.eRandLessEQ) {
				if (AskCre.PerHP <= fPer) {
					ListFind.Add(AskCre);
				}
			}
			else if (nComp == (int)CompCond.eRandGreatEQ) {
				if (AskCre.PerHP >= fPer) {
					ListFind.Add(AskCre);
				}
			}
		}

		if (ListFind.Count <= 0)
			return null;
		
		int nRandIdx = MathUtils.ListRandomIdx(ListFind.Count);
		if (nRandIdx < 0)
			return null;

		return ListFind[nRandIdx];
	}
}

// 攻击指定单位
public class AI_Act_FocusAtk : CSyntax_Action
{
	// 攻击者ID
	public long m_nFocusID = 0;

	public AI_Act_FocusAtk()
	{
	}

	public override CSyntaxItem CreateObject()
	{
		CSyntaxItem cItem = new AI_Act_FocusAtk();
		return cItem;
	}
	
	/// <summary>
	/// Stores m_nFocusID as the target only if that creature exists, is alive, has joined the game
	/// and has its own state machine. Any failed check returns 0 and leaves the old target in
	/// place.
	/// </summary>
	public override int Action(IntPtr Ptr, long nExtraID)
	{
		int nOK = 0;
		
		long nMyIdentify = nExtraID;
		long nFocusID = m_nFocusID;
		
		DnmAI.DnmAIStateMachine MyMachine = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(nMyIdentify);
		if (MyMachine == null)
			return 0;
		
		if (MyMachine.MyCreature == null)
			return 0;
		
		// 检查攻击对象
		Creature.CCreature TriggerCre = Singleton<DnmAI.DnmAIModule>.Instance.GetCreature(nFocusID);
		if (TriggerCre == null)
			return 0;

		if (TriggerCre.IsDead())
		{
			return 0;
		}
		
		if (TriggerCre.JoinGame == false)
		{
			return 0;
		}

		DnmAI.DnmAIStateMachine TriggerMachine = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(nFocusID);
		if (TriggerMachine == null)
			return 0;
		
		// m_bFighting is cleared only when the focus id differs from TrgCreatureID. Re-focusing
		// the current id leaves the fighting flag as it is.
		if (MyMachine.TrgCreatureID != nFocusID) {
			// 要"解除战斗状态"
			MyMachine.MyCreature.m_Attribute.m_bFighting = false;
		}
		
		MyMachine.TargetCreature = TriggerCre;
		
		nOK = 1;
		return nOK;
	}
}

// AI 找附近目标
public class AI_Act_FindNear : CSyntax_Action
{
	public AI_Act_FindNear()
	{
		ClassName = "ActFindNear";
	}

	public override CSyntaxItem CreateObject()
	{
		CSyntaxItem cItem = new AI_Act_FindNear();
		return cItem;
	}

	/// <summary>
	/// Filter hook called for every candidate's RoleType; the base version accepts all role types.
	/// </summary>
	public virtual bool FindRoleType(int nGetRoleType)
	{
		return true;
	}

	public override int Action(IntPtr Ptr, long nExtraID)
	{
		int nOK = 0;

		long nMyIdentify = nExtraID;

		DnmAI.DnmAIStateMachine AIMachine = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(nMyIdentify);
		if (AIMachine == null)
			return 0;

		DnmAI.DnmAIStateMachine MyMachine = AIMachine;
		Creature.CCreature MyCre = MyMachine.MyCreature;
		if (MyCre == null)
			return 0;

		if (MyCre.m_BaseData == null)
			return 0;

		float fFindDis = 0.0f;
		Creature.CCreature TargetCre = null;

		foreach (KeyValuePair<long, DnmAI.DnmAIStateMachine> kVP in Singleton<DnmAI.DnmAIModule>.Instance.m_dicAIMap) 
		{
			if (kVP.Value == null)
				continue;

			DnmAI.DnmAIStateMachine SMTarget = kVP.Value;
			Creature.CCreature CreTarget = SMTarget.MyCreature;

			if (CreTarget == null) 
			{
				continue;
			}

			if (CreTarget.m_Attribute == null) 
			{
				continue;
			}

			if (CreTarget.m_BaseData == null) 
			{
				continue;
			}

			if (CreTarget.m_Attribute.m_nIdentify == nMyIdentify)
			{
				continue;
			}

			if (CreTarget.IsDead()) 
			{
				continue;
			}

			if (CreTarget.m_Attribute.m_bJoinGame == false)
			{
				continue;
			}

			if (NGUITools.GetActive(SMTarget.m_ActorObj) == false) 
			{
				continue;
			}

			bool bFindRole = FindRoleType(CreTarget.RoleType);
			if (bFindRole == false) 
			{
				continue;
			}
			
			// 同阵营不算
			int nCre1 = CreTarget.Faction;
			int nCre2 = MyCre.Faction;
			int nSame = nCre1 & nCre2;
			if (nSame > 0) 
			{
				continue;
			}

			// Compares squared lengths of the full CurPos difference, so the square root is not
			// taken. The ordering stays the same as with true distance, and the Y axis counts.
			Vector3 vDISXZ = SMTarget.CurPos - AIMachine.CurPos;
			float fCurDis = Vector3.SqrMagnitude(vDISXZ);
			if (TargetCre == null)
			{
				TargetCre = CreTarget;
				fFindDis = fCurDis;
				continue;
			}

			// Equal distances do not replace the current pick, so the first unit found at that
			// distance in m_dicAIMap order wins.
			if (fCurDis >= fFindDis)
			{
				continue;
			}

			TargetCre = CreTarget;
			fFindDis = fCurDis;
		}

		if (TargetCre == null)
			return 0;

		AIMachine.TargetCreature = TargetCre;

		nOK = 1;
		return nOK;
	}
}

// AI 找附近指定角色类型
public class AI_Act_FindNearRoleType : AI_Act_FindNear
{
	public int m_nFindRoleType = 0;

	public AI_Act_FindNearRoleType()
	{
		ClassName = "ActFindNearRoleType";
	}

	public override CSyntaxItem CreateObject()
	{
		CSyntaxItem cItem = new AI_Act_FindNearRoleType() { m_nFindRoleType = m_nFindRoleType };
		return cItem;
	}

	/// <summary>
	/// Matches by bit overlap. A mask of 1 accepts RoleType 1 or 3 but not 2, and a mask of 0 or
	/// less rejects every unit, so Action returns 0.
	/// </summary>
	public override bool FindRoleType(int nGetRoleType)
	{
		if (m_nFindRoleType <= 0)
			return false;

		if ((m_nFindRoleType & nGetRoleType) > 0)
		{
			return true;
		}

		return false;
	}
}

// AI 找血量最少
public class AI_Act_FindHP : CSyntax_Action
{
	// 是否最少
	public bool m_bLessHP = false;

	// 找敌人还是找自己人
	public int m_nResFaciton = (int)ResFaction.eEnemy;

	public AI_Act_FindHP()
	{
		ClassName = "ActFindLessHP";
	}
	
	public override CSyntaxItem CreateObject()
	{
		CSyntaxItem cItem = new AI_Act_FindHP() { m_bLessHP = m_bLessHP, m_nResFaciton = m_nResFaciton };
		return cItem;
	}

	/// <summary>
	/// Walks m_CreaturePool for the lowest HP among units that pass the faction mode. m_bLessHP is
	/// not read here.
	/// </summary>
	public override int Action(IntPtr Ptr, long nExtraID)
	{
		long nMyIdentify = nExtraID;
		
		DnmAI.DnmAIStateMachine MyMachine = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(nMyIdentify);
		if (MyMachine == null)
			return 0;

		Creature.CCreature MyCre = MyMachine.MyCreature;
		if (MyCre == null)
			return 0;

		if (MyCre.m_BaseData == null)
			return 0;

		int nFindHP = 0;
		Creature.CCreature TargetCre = null;
		DnmAI.DnmAIStateMachine TargetMachine = null;
		foreach (KeyValuePair<long, Creature.CCreature> kVP in Singleton<DnmAI.DnmAIModule>.Instance.m_CreaturePool) 
		{
			Creature.CCreature CreTarget = kVP.Value;
			if (CreTarget == null) {
				continue;
			}

			if (CreTarget.JoinGame == false) {
				continue;
			}
			
			if (CreTarget.IsDead()) {
				continue;
			}
			
			if (nMyIdentify == CreTarget.ID)
			{
				continue;
			}

			int nCre1 = CreTarget.Faction;
			int nCre2 = MyCre.Faction;
			int nSame = nCre1 & nCre2;
			if (m_nResFaciton == (int)ResFaction.eEnemy) {
				if (nSame > 0) 
				{
					continue;
				}
			}
			else if (m_nResFaciton == (int)ResFaction.eOwn) {
				if (nSame <= 0) 
				{
					continue;
				}
			}

			// While nFindHP is 0 or less, any candidate is taken outright; after that, a higher HP
			// is skipped. Trace: HP 80, then 50, then 90 leaves the 50 unit picked.
			if (nFindHP <= 0)
			{
				nFindHP = CreTarget.HP;
			}
			else
			{
				if (CreTarget.HP > nFindHP)
				{
					continue;
				}

				// On equal HP, the candidate takes over unless it is farther from this unit than
				// TargetMachine is. Ties are skipped when the candidate or TargetMachine has no
				// state machine.
				if (CreTarget.HP == nFindHP)
				{
					DnmAI.DnmAIStateMachine SMTarget = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(CreTarget.ID);
					if (SMTarget == null)
						continue;

					if (TargetMachine == null)
						continue;

					float fDisThis = Vector3.Distance(TargetMachine.CurPos, MyMachine.CurPos);
					float fDisTarg = Vector3.Distance(SMTarget.CurPos, MyMachine.CurPos);
					if (fDisTarg > fDisThis) {
						continue;
					}
					
					TargetMachine = SMTarget;
				}
			}

			nFindHP = CreTarget.HP;
			TargetCre = CreTarget;

			if (TargetMachine == null) {
				TargetMachine = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(TargetCre.ID);
			}
		}

		if (TargetCre == null)
		{
			return 0;
		}

		MyMachine.TargetCreature = TargetCre;

		return 1;
	}
}

// AI 找 LV
public class AI_Act_FindLV : CSyntax_Action
{
	// 判定条件(最大或最小)
	public int m_nCond = 1;

	// 找敌人还是找自己人
	public int m_nResFaciton = (int)ResFaction.eOwn;

	public AI_Act_FindLV()
	{
		ClassName = "AI_Act_FindLV";
	}

	public override CSyntaxItem CreateObject()
	{
		CSyntaxItem cItem = new AI_Act_FindLV();
		return cItem;
	}

	/// <summary>
	/// Picks by Level over m_CreaturePool, filtered by the same faction modes as AI_Act_FindHP. If
	/// m_nCond is neither 1 nor 2, nothing is skipped after the first candidate, so the last
	/// qualifying unit wins.
	/// </summary>
	public override int Action(IntPtr Ptr, long nExtraID)
	{
		long nMyIdentify = nExtraID;

		DnmAI.DnmAIStateMachine MyMachine = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(nMyIdentify);
		if (MyMachine == null)
			return 0;

		Creature.CCreature MyCre = MyMachine.MyCreature;
		if (MyCre == null)
			return 0;
		
		int nFindPoint = 0;
		Creature.CCreature TargetCre = null;

		foreach (KeyValuePair<long, Creature.CCreature> kVP in Singleton<DnmAI.DnmAIModule>.Instance.m_CreaturePool) 
		{
			Creature.CCreature CreTarget = kVP.Value;
			if (CreTarget == null) {
				continue;
			}

			if (CreTarget.JoinGame == false) {
				continue;
			}
			
			if (CreTarget.IsDead()) {
				continue;
			}
			
			if (nMyIdentify == CreTarget.ID)
			{
				continue;
			}
			
			int nCre1 = CreTarget.Faction;
			int nCre2 = MyCre.Faction;
			int nSame = nCre1 & nCre2;
			if (m_nResFaciton == (int)ResFaction.eEnemy) {
				if (nSame > 0) 
				{
					continue;
				}
			}
			else if (m_nResFaciton == (int)ResFaction.eOwn) {
				if (nSame <= 0) 
				{
					continue;
				}
			}

			// Trace for m_nCond 1: levels 3, 5, 5 with HP 40, 70, 20 take the 3, then the first 5
			// (HP 70), then the second 5 because 20 is not above 70.
			if (nFindPoint <= 0)
			{
				nFindPoint = CreTarget.Level;
				TargetCre = CreTarget;
			}
			else
			{
				if (TargetCre == null) {
					continue;
				}

				if (m_nCond == 1) {
					// For m_nCond 1 a candidate is skipped when its level is lower, or equal with
					// greater HP, so the pick is the highest level and, among those, the lowest HP.
					if (CreTarget.Level < nFindPoint || (CreTarget.Level == nFindPoint && CreTarget.HP > TargetCre.HP)) {
						continue;
					}
				}
				else if (m_nCond == 2) {
					// For m_nCond 2 a candidate is skipped when its level is higher, or equal with
					// smaller HP, so the pick is the lowest level and, among those, the highest HP.
					if (CreTarget.Level > nFindPoint || (CreTarget.Level == nFindPoint && CreTarget.HP < TargetCre.HP)) {
						continue;
					}
				}

				nFindPoint = CreTarget.Level;
				TargetCre = CreTarget;
			}
		}
		
		if (TargetCre == null)
		{
			return 0;
		}
		
		MyMachine.TargetCreature = TargetCre;
		
		return 1;
	}
}

// AI 找最多装甲
public class AI_Act_FindArmor : CSyntax_Action
{
	public AI_Act_FindArmor()
	{
		ClassName = "ActFindArmor";
	}
	
	public override CSyntaxItem CreateObject()
	{
		CSyntaxItem cItem = new AI_Act_FindArmor();
		return cItem;
	}

	/// <summary>
	/// Candidates must be another living, joined unit with attribute and base data that shares no
	/// faction bit with this one.
	/// </summary>
	public override int Action(IntPtr Ptr, long nExtraID)
	{
		int nOK = 0;
		
		long nMyIdentify = nExtraID;
		
		DnmAI.DnmAIStateMachine AIMachine = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(nMyIdentify);
		if (AIMachine == null)
			return 0;
		
		DnmAI.DnmAIStateMachine MyMachine = AIMachine;
		Creature.CCreature MyCre = MyMachine.MyCreature;
		if (MyCre == null)
			return 0;
		
		if (MyCre.m_BaseData == null)
			return 0;
		
		Creature.CCreature TargetCre = null;
		int nFindArmor = 0;
		
		List<Creature.CCreature> ListDamA = new List<Creature.CCreature> ();
		List<Creature.CCreature> ListDamB = new List<Creature.CCreature> ();
		List<Creature.CCreature> ListDamN = new List<Creature.CCreature> ();
		foreach (KeyValuePair<long, Creature.CCreature> kVP in Singleton<DnmAI.DnmAIModule>.Instance.m_CreaturePool) 
		{
			if (kVP.Value == null)
				continue;
			
			Creature.CCreature CreTarget = kVP.Value;
			
			if (CreTarget.m_Attribute == null) 
			{
				continue;
			}
			
			if (CreTarget.m_BaseData == null) 
			{
				continue;
			}
			
			if (CreTarget.m_Attribute.m_nIdentify == nMyIdentify)
			{
				continue;
			}
			
			if (CreTarget.IsDead()) 
			{
				continue;
			}
			
			if (CreTarget.m_Attribute.m_bJoinGame == false)
			{
				continue;
			}
			
			// 同阵营不算
			int nCre1 = CreTarget.Faction;
			int nCre2 = MyCre.Faction;
			int nSame = nCre1 & nCre2;
			if (nSame > 0) 
			{
				continue;
			}
		}

		// ListDamA is tried first, then ListDamB, then ListDamN, and the first element of the
		// first non-empty list becomes the target.
		if (ListDamA.Count > 0) {
			TargetCre = ListDamA[0];
		}
		else if (ListDamB.Count > 0) {
			TargetCre = ListDamB[0];
		}
		else if (ListDamN.Count > 0) {
			TargetCre = ListDamN[0];
		}

		if (TargetCre == null)
			return 0;
		
		AIMachine.TargetCreature = TargetCre;
		
		nOK = 1;
		return nOK;
	}
}

// 状态相关
namespace DnmAI
{
	// 血量条件
	class AI_Cond_HP : CSyntax_Condition
	{
		public AI_Cond_HP()
		{
		}
		
		public override CSyntaxItem CreateObject()
		{
			CSyntaxItem cItem = new AI_Cond_HP();
			return cItem;
		}

		/// <summary>
		/// Returns 0 for any Ptr and nExtraID, as do the job and faction conditions below.
		/// </summary>
		public override int Action(IntPtr Ptr, long nExtraID)
		{
			int nOK = 0;

			return nOK;
		}
	}

	// 所属职业条件
	class AI_Cond_Job : CSyntax_Condition
	{
		public AI_Cond_Job()
		{
		}
		
		public override CSyntaxItem CreateObject()
		{
			CSyntaxItem cItem = new AI_Cond_Job();
			return cItem;
		}

		public override int Action(IntPtr Ptr, long nExtraID)
		{
			int nOK = 0;
			
			return nOK;
		}
	}

	// 阵营条件
	class AI_Cond_Faction : CSyntax_Condition
	{
		public AI_Cond_Faction()
		{
		}
		
		public override CSyntaxItem CreateObject()
		{
			CSyntaxItem cItem = new AI_Cond_Faction();
			return cItem;
		}

		public override int Action(IntPtr Ptr, long nExtraID)
		{
			int nOK = 0;
			
			return nOK;
		}
	}
}

/// <summary>
/// Wraps one AICHANGE record. Each accessor reports 0 or null when that record is null instead of
/// throwing.
/// </summary>
public class AICmdAdapter
{
	protected AICHANGE m_AIChange;
	
	public AI_COMBAT m_AICombat;

	public AICmdAdapter(AICHANGE AIChange)
	{
		m_AIChange = AIChange;
	}
	
	/// <summary>
	/// Exposes the record's n_ID and n_NCHANGE as nID and nNext; both read 0 for a null record.
	/// </summary>
	public int nID
	{
		get {
			if (m_AIChange == null) {
				return 0;
			}
			
			return m_AIChange.n_ID;
		}
	}
	
	public int nNext
	{
		get {
			if (m_AIChange == null) {
				return 0;
			}
			
			return m_AIChange.n_NCHANGE;
		}
	}

	/// <summary>
	/// Builds a new AI_COMBAT on every call, so callers may change the result freely. n_LINK_FINISH
	/// keeps the last five decimal digits of n_AI, so 1200345 becomes 345; a negative n_AI gives a
	/// negative remainder.
	/// </summary>
	public AI_COMBAT Get_AICOMBAT()
	{
		if (m_AIChange == null) {
			return null;
		}

		AI_COMBAT AICombat = new AI_COMBAT
		{
			// 条件
			n_CONDITION_OUT = m_AIChange.n_CONDITION_OUT,
			
			// 条件参数
			n_CONDITION_X = m_AIChange.n_CONDITION_X,
			n_CONDITION_Y = m_AIChange.n_CONDITION_Y,
			
			// 命令
			n_ACTION = m_AIChange.n_ACTION,
			
			// 命令参数
			n_X = m_AIChange.n_X,
			n_Y = m_AIChange.n_Y,
			
			// 结束战斗
			n_LINK_FINISH = m_AIChange.n_AI % 100000
		};

		return AICombat;
	}
}
