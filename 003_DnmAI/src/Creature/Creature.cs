/*
 * Defines the abstract creature base and its holders for combat state and drop limits. CCreature
 * creates a CFightAttr, an avatar, cooldown and buff modules, two BaseAttr sets and a DropAttr in
 * its constructor, and most of its properties read or write CFightAttr fields directly. Subclasses
 * supply Faction, AIAction and AIChange and may override the virtual defaults, which return 0,
 * false or an empty string. An effective stat is the base set plus the added set for an effect
 * code, and MaxHP and PerHP are built on that sum. Hate-list calls forward to the HateList inside
 * CFightAttr, and the ID setter keeps that list's owner ID equal to the creature's ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Creature
{
    public abstract class CCreature
    {
        /// <summary>
        /// Scan radius returned by the base RadiusScan and used as the starting radius of a CMob.
        /// </summary>
        public const float DEFAULT_RADIUS_SCAN = 1000f;

        public abstract int Faction { get; }

        /// <summary>
        /// Every component is created here, but each has a public setter, so the null checks below
        /// cover a caller replacing one with null.
        /// </summary>
        public CCreature()
        {
            m_Attribute = new CFightAttr();
            m_Avatar = new CAvatar();
            m_SkillCD = new CCDModule();
            m_BuffSet = new CBuffModule();
            m_BaseData = new BaseAttr();
            m_AddData = new BaseAttr();
            m_DropAttr = new DropAttr();
        }

        public CFightAttr m_Attribute { get; set; }
        public CAvatar m_Avatar { get; set; }
        public CCDModule m_SkillCD { get; set; }
        public CBuffModule m_BuffSet { get; set; }
        public BaseAttr m_BaseData { get; set; }
        public BaseAttr m_AddData { get; set; }
        public DropAttr m_DropAttr { get; set; }

        /// <summary>
        /// Reads 0 when there is no attribute object. Setting it also writes the hate list's owner
        /// ID, so a new ID must go through this setter to keep the two equal.
        /// </summary>
        public long ID
        {
            get
            {
                if (m_Attribute != null)
                {
                    return m_Attribute.m_nIdentify;
                }
                return 0;
            }
            set
            {
                if (m_Attribute != null)
                {
                    m_Attribute.m_nIdentify = value;
                    if (m_Attribute.m_ListHate != null)
                    {
                        m_Attribute.m_ListHate.m_OwnerID = value;
                    }
                }
            }
        }
        public string Name
        {
            get
            {
                return m_Attribute.m_sName;
            }
        }
        public int FullID
        {
            get
            {
                return m_Avatar.m_nFullID;
            }
            set
            {
                m_Avatar.m_nFullID = value;
            }
        }

        public int Level
        {
            get
            {
                return m_Attribute.m_nLevel;
            }
        }

        public virtual int INTENSITY
        {
            get
            {
                return 0;
            }
        }
        public abstract int AIAction { get; set; }
        public abstract int AIChange { get; set; }

        public int RoleType
        {
            get
            {
                return m_BaseData.n_ROLE_TYPE;
            }
        }

        public int MagicArea
        {
            get
            {
                return m_BaseData.n_MAGICAREA;
            }
        }

        public int WeaponFullID
        {
            get
            {
                if (m_Avatar == null)
                {
                    return 0;
                }
                return m_Avatar.m_nWeaponID;
            }
        }

        /// <summary>
        /// Range of the prepared skill, or of the normal attack when no skill is prepared. A skill
        /// with n_TARGETING 1 and a positive n_EFFECT_AREA_RADIUS uses that radius, and any other
        /// skill uses n_MODIFY_RANGE. Example: targeting 1, radius 0 and modify range 6 give 6.
        /// </summary>
        public int AtkDis
        {
            get
            {
                if (this.PrepareSkill != null)
                {
                    if (PrepareSkill.n_TARGETING == 1 && PrepareSkill.n_EFFECT_AREA_RADIUS > 0)
                    {
                        return PrepareSkill.n_EFFECT_AREA_RADIUS;
                    }
                    return PrepareSkill.n_MODIFY_RANGE;
                }
                else if (m_Attribute.m_NormalAtk != null)
                {
                    if (m_Attribute.m_NormalAtk.n_TARGETING == 1 && m_Attribute.m_NormalAtk.n_EFFECT_AREA_RADIUS > 0)
                    {
                        return m_Attribute.m_NormalAtk.n_EFFECT_AREA_RADIUS;
                    }
                    return m_Attribute.m_NormalAtk.n_MODIFY_RANGE;
                }
                return 0;
            }
        }

        public bool JoinGame
        {
            get
            {
                if (m_Attribute == null)
                {
                    return false;
                }
                return m_Attribute.m_bJoinGame;
            }
            set
            {
                if (m_Attribute != null)
                {
                    m_Attribute.m_bJoinGame = value;
                }
            }
        }

        public virtual int JoinType
        {
            get
            {
                return m_Attribute.m_nJoinType;
            }
            set
            {
                m_Attribute.m_nJoinType = value;
            }
        }

        /// <summary>
        /// The base creature has no wait time, team or birth area: these getters read 0 and the
        /// setters keep nothing until a subclass such as CMob overrides them.
        /// </summary>
        public virtual int WaitBornSec
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public virtual int Team
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }



        public virtual int BornArea
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public virtual string MoveEffect
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Assigning to value inside the setter stores nothing, so the base drop rule and drop
        /// point always read 0.
        /// </summary>
        public virtual int DropRule
        {
            get
            {
                return 0;
            }
            set
            {
                value = 0;
            }
        }

        public virtual int DropPoint
        {
            get
            {
                return 0;
            }
            set
            {
                value = 0;
            }
        }

        /// <summary>
        /// Base creatures drop no money and have no recover time; CMob overrides both from its
        /// table row.
        /// </summary>
        public virtual int DropMoney()
        {
            return 0;
        }

        public virtual int RecoverSec()
        {
            return 0;
        }

        public virtual bool IsBoss
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsCloneModel
        {
            get
            {
                return m_Attribute.m_bIsCloneModel;
            }
            set
            {
                m_Attribute.m_bIsCloneModel = value;
            }
        }

        public virtual CardItem ServerData { get; set; }

        /// <summary>
        /// CMob and CActor replace this default with their own radius.
        /// </summary>
        public virtual float RadiusScan
        {
            get
            {
                return DEFAULT_RADIUS_SCAN;
            }
        }
        /// <summary>
        /// CActor's RadiusScan switches on this flag.
        /// </summary>
        public virtual bool AutoAI
        {
            get
            {
                return m_Attribute.m_bAutoAI;
            }
            set
            {
                m_Attribute.m_bAutoAI = value;
            }
        }

        /// <summary>
        /// Raw HP; this setter does not clamp it to 0 or to MaxHP.
        /// </summary>
        public int HP
        {
            get
            {
                return m_Attribute.m_nHP;
            }
            set
            {
                m_Attribute.m_nHP = value;
            }
        }
        public int LastHP
        {
            get
            {
                return m_Attribute.m_nLastHP;
            }
            set
            {
                m_Attribute.m_nLastHP = value;
            }
        }

        /// <summary>
        /// Sum of the base and added n_MaxHP through effect code 1: a base of 1000 plus an added
        /// 200 gives 1200.
        /// </summary>
        public int MaxHP
        {
            get
            {
                int n_MaxHP = GetEffIntValue(1);
                return n_MaxHP;
            }
        }

        /// <summary>
        /// Divides HP by MaxHP and passes the result to Math3d.RoundF with 2. The MaxHP &lt;= 0
        /// guard returns 0 instead of dividing by zero. HP is not clamped, so HP 1500 over MaxHP
        /// 1200 gives a value above 1.
        /// </summary>
        public float PerHP
        {
            get
            {
                if (MaxHP <= 0)
                {
                    return 0;
                }
                float fValue = Math3d.RoundF((float)HP / (float)MaxHP, 2);
                return fValue;
            }
        }

        /// <summary>
        /// Setting this changes AtkDis and IsUseNormalSkill, which both read the prepared skill
        /// first.
        /// </summary>
        public SKILL_DATA PrepareSkill
        {
            get
            {
                return m_Attribute.m_PrepareSkill;
            }
            set
            {
                m_Attribute.m_PrepareSkill = value;
            }
        }

        public long FocusID
        {
            get
            {
                return m_Attribute.m_n64FocusID;
            }
            set
            {
                m_Attribute.m_n64FocusID = value;
            }
        }

        public bool Casting
        {
            get
            {
                return m_Attribute.m_bCasting;
            }
            set
            {
                m_Attribute.m_bCasting = value;
            }
        }

        public List<int> PassiveSkillList
        {
            get
            {
                return m_Attribute.m_listPassiveSkill;
            }
            set
            {
                m_Attribute.m_listPassiveSkill = value;
            }
        }

        public List<string> VoiceList
        {
            get
            {
                return m_Attribute.m_listVoice;
            }
        }

        /// <summary>
        /// Runs the auto actions in list order, each with a zero script pointer and this creature's
        /// ID. It stops at the first action that returns a positive result and gives true. Null
        /// entries are skipped, and a null list or one with no positive result gives false.
        /// </summary>
        public bool AutoCmdAction()
        {
            if (m_Attribute == null)
            {
                return false;
            }

            if (m_Attribute.m_listAutoAction == null)
            {
                return false;
            }
            IntPtr pScript = IntPtr.Zero;

            for (int i = 0; i < m_Attribute.m_listAutoAction.Count; i++)
            {
                Module_Syntax.CSyntax_Action curActor = m_Attribute.m_listAutoAction[i];
                if (curActor == null)
                {
                    continue;
                }

                int nReq = curActor.Action(pScript, ID);
                if (nReq > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing when no buff module is set.
        /// </summary>
        public void SetBuffTimer(float fSec, int nBuffStack)
        {
            if (m_BuffSet == null)
            {
                return;
            }
            m_BuffSet.SetBuffTimer(fSec, nBuffStack);
        }

        /// <summary>
        /// A missing attribute object counts as dead, while the other state checks below treat it
        /// as not being in that state.
        /// </summary>
        public bool IsDead()
        {
            if (m_Attribute == null)
            {
                return true;
            }
            if (m_Attribute.m_bDead)
            {
                return true;
            }
            return false;
        }

        public bool IsCutKill()
        {
            if (m_Attribute == null)
            {
                return false;
            }
            if (m_Attribute.m_bCutInKill)
            {
                return true;
            }
            return false;
        }

        public bool IsFinalKill()
        {
            if (m_Attribute == null)
            {
                return false;
            }
            if (m_Attribute.m_bFinalKill)
            {
                return true;
            }
            return false;
        }

        public bool IsWeak()
        {
            if (m_Attribute == null)
            {
                return false;
            }
            if (m_Attribute.m_bWeakBuff)
            {
                return true;
            }
            return false;
        }

        public bool IsDizzy()
        {
            if (m_Attribute == null)
            {
                return false;
            }
            if (m_Attribute.m_bDizzy)
            {
                return true;
            }
            return false;
        }

        public bool IsIdle()
        {
            if (m_Attribute == null)
            {
                return false;
            }
            if (m_Attribute.m_bIdle)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Dizziness blocks every skill. An m_nSilence of 0 or less silences nothing; otherwise
        /// Math3d.IsContainsBitX on the silence value and nSkillType decides whether this skill
        /// type is blocked.
        /// </summary>
        public bool CanUseSkill(int nSkillType)
        {
            if (m_Attribute == null)
            {
                return false;
            }
            if (m_Attribute.m_bDizzy)
            {
                return false;
            }
            if (m_Attribute.m_nSilence <= 0)
            {
                return true;
            }

            if (Math3d.IsContainsBitX(m_Attribute.m_nSilence, nSkillType))
            {
                return false;
            }

            return true;
        }

        public bool CanUseItem()
        {
            if (m_Attribute == null)
            {
                return false;
            }
            if (m_Attribute.m_bDizzy)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only this hate method guards against a null attribute object or hate list; the hate
        /// methods below need both set.
        /// </summary>
        public int GetHateCount()
        {
            if (m_Attribute == null)
            {
                return 0;
            }
            if (m_Attribute.m_ListHate == null)
            {
                return 0;
            }
            return m_Attribute.m_ListHate.GetCount();
        }
        public HateData GetHateTarget()
        {
            return m_Attribute.m_ListHate.GetTarget();
        }

        public HateData GetRandHateTarget()
        {
            return m_Attribute.m_ListHate.GetRandTarget();
        }

        public List<int> GetRandHateIdxList()
        {
            return m_Attribute.m_ListHate.GetRandIdxList();
        }

        /// <summary>
        /// An update with both amounts at 0 is skipped, so a call that only supplies fTempSec has
        /// no effect.
        /// </summary>
        public void UpdateHateList(long nHateID, int nAddBase, int nAddTemp, float fTempSec)
        {
            if ((nAddBase == 0) && (nAddTemp == 0))
            {
                return;
            }
            m_Attribute.m_ListHate.AddData(nHateID, nAddBase, nAddTemp, fTempSec);
        }

        public void RefreshHateList()
        {
            m_Attribute.m_ListHate.Update();
        }

        public void ClearHateList()
        {
            m_Attribute.m_ListHate.Clear();
        }

        public bool RemoveHateData(long nID)
        {
            return m_Attribute.m_ListHate.RemoveData(nID);
        }



		public void ResetAllValue(int nValue)
		{
			m_Attribute.m_ListHate.ResetAllValue(nValue);
		}

		public bool SetLockTargetTo1st(long nID)
        {
			return m_Attribute.m_ListHate.LockTargetTo1st(nID);
        }

        /// <summary>
        /// Unknown codes read 0 from both sets. Example for code 2: a base n_ATK of 50 plus an
        /// added n_ATK of 10 gives 60.
        /// </summary>
        public int GetEffIntValue(int nEffAttr)
        {
            int nBaseValue = m_BaseData.GetInt(nEffAttr);
            int nAddValue = m_AddData.GetInt(nEffAttr);
            int nValye = nBaseValue + nAddValue;
            return nValye;
        }

        /// <summary>
        /// Same sum for float codes. nX selects the table key for the bit-keyed codes, and both
        /// sets are read with the same key.
        /// </summary>
        public float GetEffFloatValue(int nEffAttr, int nX = 0)
        {
            float fBaseValue = m_BaseData.GetFloat(nEffAttr, nX);
            float fAddValue = m_AddData.GetFloat(nEffAttr, nX);
            float fValye = fBaseValue + fAddValue;
            return fValye;
        }

        /// <summary>
        /// Returns null instead of throwing for a negative index, an index at or past the end, or a
        /// missing list.
        /// </summary>
        public SKILL_DATA GetSlotSkill(int nIdx)
        {
            if (nIdx < 0)
            {
                return null;
            }

            if (m_Attribute == null)
            {
                return null;
            }

            if (m_Attribute.m_listSkillData == null)
            {
                return null;
            }

            int listCount = m_Attribute.m_listSkillData.Count;

            if (listCount <= nIdx)
            {
                return null;
            }
            return m_Attribute.m_listSkillData[nIdx];
        }

        /// <summary>
        /// With a freshly constructed CFightAttr the normal and special attacks are non-null and
        /// the leader attack is null.
        /// </summary>
        public SKILL_DATA GetNormalSkill()
        {
            if (m_Attribute == null)
            {
                return null;
            }
            return m_Attribute.m_NormalAtk;
        }

        public SKILL_DATA GetSpSkill()
        {
            if (m_Attribute == null)
            {
                return null;
            }

            return m_Attribute.m_SpecialAtk;
        }

        public SKILL_DATA GetLeaderSkill()
        {
            if (m_Attribute == null)
            {
                return null;
            }
            return m_Attribute.m_LeadAtk;
        }

        /// <summary>
        /// True when nothing is prepared, or when the prepared skill's ID equals the normal
        /// attack's ID. Without a normal attack the compared ID is 0, so a prepared skill with ID 0
        /// also counts as normal.
        /// </summary>
        public bool IsUseNormalSkill()
        {
            if (m_Attribute == null)
            {
                return true;
            }

            int nCurSkillID = 0;
            int nDefID = 0;

            if (m_Attribute.m_PrepareSkill != null)
            {
                nCurSkillID = m_Attribute.m_PrepareSkill.n_ID;
            }
            else
            {
                return true;
            }

            if (m_Attribute.m_NormalAtk != null)
            {
                nDefID = m_Attribute.m_NormalAtk.n_ID;
            }

            if (nCurSkillID == nDefID)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Combat state of one creature; CCreature's properties read and write these members directly.
    /// </summary>
    public class CFightAttr
    {
        public long m_nIdentify { get; set; }                 //非玩家類時的編號  兩個ID區別上要注意
        public int m_nJoinType;             //七天挑戰類型
        public int m_nIndex { get; set; }                   //甚麼等級   隨機用
        public int m_nLevel { get; set; }					//目前的等級
        public string m_sName { get; set; }					//名字
        public bool m_bDead { get; set; }					//是否已經死了
        public bool m_bFighting { get; set; }
        public int m_nHP { get; set; }						//目前的HP
        public int m_nLastHP { get; set; }					//最後的HP
        public bool m_bWeakBuff { get; set; }				//是否已紅色的狀態顯示
        public bool m_bDizzy { get; set; }					//是否處在暈眩中
        public bool m_bIdle { get; set; }					//處於待機中
        public bool m_bCasting { get; set; }
        /// <summary>
        /// Bit mask read by CanUseSkill; a value of 0 or below means nothing is silenced.
        /// </summary>
        public long m_nSilence { get; set; }				//沈默
        public bool m_bAutoAI { get; set; }					//是不是自動AI專屬角色
        public bool m_bCutInKill { get; set; }
        public bool m_bFinalKill { get; set; }				//最後一擊
        public bool m_bJoinGame { get; set; }				//佇伍中的角色是否已經參與比賽
        public bool m_bIsCloneModel { get; set; }			//如果為true時，由於生物logic在update時採用pause型，不用Destory，故健康狀態需重置
        public int m_nAtkDistance { get; set; }             //平常攻撃都用同一個值
        /// <summary>
        /// Its owner ID is kept equal to m_nIdentify by the CCreature ID setter.
        /// </summary>
        public HateList m_ListHate;                         //仇恨度的關聯陣列 
        public SKILL_DATA m_PrepareSkill;                   //準備施放的技能
        public SKILL_DATA m_NormalAtk;                      //普通攻撃
        public SKILL_DATA m_LeadAtk;                        //隊伍技
        public SKILL_DATA m_SpecialAtk;                     //特殊攻撃
        public List<SKILL_DATA> m_listSkillData;            //卡片技能列表
        public List<int> m_listCacheSkillID;                //可以施放技能ID的快取
        public List<int> m_listPassiveSkill;                //被動技
        public List<Module_Syntax.CSyntax_Action> m_listAutoAction; //多核技AI動作
        public List<string> m_listVoice;                    //語音列       
        public long m_n64FocusID {get; set; }				//目標
        public Vector3 m_vCurPos { get; set; }              //目前的位置

        /// <summary>
        /// Creates the skill list, the normal and special attack objects, the hate list and the ID
        /// lists. m_PrepareSkill, m_LeadAtk, m_listAutoAction and m_listVoice stay null until
        /// assigned, which AutoCmdAction and callers of VoiceList must allow for.
        /// </summary>
        public CFightAttr()
        {
            m_listSkillData = new List<SKILL_DATA>();
            m_NormalAtk = new SKILL_DATA();
            m_SpecialAtk = new SKILL_DATA();
            m_ListHate = new HateList();
            m_listCacheSkillID = new List<int>();
            m_listPassiveSkill = new List<int>();
            m_bDead = false;
            m_bFighting = false;
            m_bAutoAI = false;
            m_bCutInKill = false;
            m_bFinalKill = false;
            m_bJoinGame = false;
            m_bIsCloneModel = false;
            m_nSilence = 0;
        }
    }

    //掉落道具                                                               
    public class DropAttr
    {
        /// <summary>
        /// Caps on dropped items, cards and item fragments, all starting at 0.
        /// </summary>
        public int m_nDropItemNumber;                                          //道具掉落上限  
        public int m_nDropCardNumber;                                          //卡片掉落上限  
        public int m_nDropFragmentNumber;                                      //道具碎片掉落上限  

        public DropAttr()
        {
            m_nDropItemNumber = 0;                                          //道具掉落上限  
            m_nDropCardNumber = 0;                                          //卡片掉落上限  
            m_nDropFragmentNumber = 0;                                      //道具碎片掉落上限  
        }
    }                                                                        
}
