/*
 * Holds the battle formulas and tuning values that the fight code shares through the
 * DnmFightModule singleton. Init copies constants from the const-data tables into public fields
 * and builds the fixed jump-path tables; it refuses to run until the data reader has loaded. The
 * static rolls (hit, critical, weak) and the multipliers (element and magic-area matchups, attack)
 * produce the numbers that RECOVER and HP_PH_DT turn into shown healing or damage. Those two then
 * call CheckAbilityTrigger, which fans out to DoTrgSkill and DoCoolDown to fire triggered Auto
 * skills through DnmAIModule. Voice playback is rate-limited by a flag that a delayed Invoke
 * resets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DivinaMProtocol;

using Creature;
using DnmAI;

public class DnmFightModule : Singleton<DnmFightModule> 
{
    //-- 主角SP上限 --
    public int   m_nSpCostMax;
    //-- 主角SP减少间隔时间 --毫秒
    public int   m_nSpAddTime;
    //-- 主角SP每次增加数量 --
    public int   m_nSpAddNumber;
    //-- 使用一次技能消耗的SP --
    public int   m_nSpCost;
    //-- 数据表是否已加载完 --
    protected bool m_bInitEnd = false;
    //-- 逃跑的位置 x --
    public float m_fEscapeX;
    //-- 支援中的位置 x --
    public float m_fSupportX;
    //-- 技能脚步坐标
    public List<Vector3> m_vPadFrontJump1;  //pad 前后左 跳跃
    public List<Vector3> m_vPadFrontJump2; //pad 前后 中 跳跃
    public List<Vector3> m_vPadFrontJump3;  //pad 前后右 跳跃
    
    public List<Vector3> m_vPhoneFrontJump1;
    public List<Vector3> m_vPhoneFrontJump2;
    public List<Vector3> m_vPhoneFrontJump3;

    public List<Vector3> m_vBackJump1; 
    public List<Vector3> m_vBackJump2; 
    public List<Vector3> m_vBackJump3; 

    /// <summary>
    /// Bounds for random X/Z placement, set in Init to X in [-20, 20] and Z in [-10, 20].
    /// </summary>
    public float m_fPosRandMaxX;
    public float m_fPosRandMinX;
    public float m_fPosRandMaxZ;
    public float m_fPosRandMinZ;

    //== 最大的技能使用次数
    public int m_nItemUseNumMax;

    //== 必杀技恒定伤害加成 ==
    //== 属性相克增幅1 ==
    public float m_fConstPowerUp1 = 1.25f;
    //== 魔法区域相克增幅2 ==
    public float m_fConstPowerUp2 = 1.5f;
    //== 属性相克减少定数 ==
    public float m_fConstPowerDown = 0.75f;
    //== 通常攻击必杀技点数增加 ==
    public int   m_nNA_ADD_ATTACK = 5;
    //== 受击必杀技点数增加 ==
    public int m_nNA_ADD_HURT = 1;
    //== 可变必杀技点数攻击 1 ==
    public int m_nATK_VARIABLE_1 = 40;
    //== 可变必杀技点数攻击 2 ==
    public int m_nATK_VARIABLE_2 = 160;
    //== 技能施放移动间隔 ==
    public int m_nMoveCD = 600012;

    //== 克隆体使用的AI ==
    public int m_nCloneActionAI = 6000091;

    //== 出战人数 ==
    public int m_nInGameActorMax = 4;

    //== 必杀则加速公式参数 ==
    public int m_nSpFastest = 1;
    //== 角色语音播放概率 ==
    public int m_nVOICE_PRO = 10000;

    //== 角色播放语音的间隔(S) ==
    public int m_nVOICE_INTERVAL = 10;
    //== 能否播放语音 ==
    public bool m_bCanPlayVoice = true;
    //== 角色濒死易弱的HP比 ==
    public float m_fLOWHP_WARNING = 10.0f;

    //== 角色行动速度上限 ==
    public float m_fActMaxSpeed = 1.9f;
    //== 角色移动速度上限 ==
    public float m_fMoveMaxSpeed = 28f;
    /// <summary>
    /// HP fraction at or below which CheckIfWeak may apply weakness. Init turns BLACKGOD_MOB_HP
    /// (default 30) into 0.3. Until Init succeeds it keeps the raw 30.
    /// </summary>
    protected float m_fPerWeak = 30;

    #region Instance Method
    public static bool ms_bCheatOpenWeak = false;
    #endregion
    void Awake()
    {
        // If the const data is not yet loaded, this first call returns false and leaves everything
        // at field defaults; Init must be called again later.
        Init();
    }
    /// <summary>
    /// Idempotent once it succeeds: m_bInitEnd short-circuits later calls. It returns false without
    /// touching any field while ConstDataReader has not read its data, so callers can retry until
    /// it reports true.
    /// </summary>
    public bool Init()
    {
        if (m_bInitEnd)
        {
            return true;
        }

        // Every GetIVariable/GetFVariable below reads the tables, so this guard must come before
        // them.
        if (!Galnevia.Common.ConstDataReader.Instance.HaveReadData)
        {
            return false;
        }

        //-- 攻击力的属性相克和有无利等 --
        m_fConstPowerUp1   = ConstDataUtil.GetFVariable("ATK_POWERUP_1", 1f);
        m_fConstPowerUp2   = ConstDataUtil.GetFVariable("ATK_POWERUP_2", 1f);
        m_fConstPowerDown  = ConstDataUtil.GetFVariable("ATK_POWERDOWN", 1f);

        //-- 通常攻击必杀技点数增加 --
        m_nNA_ADD_ATTACK = ConstDataUtil.GetIVariable("SKILLCOST_MAX", 5);
        //-- 受击必杀技点数增加 --
        m_nNA_ADD_HURT = ConstDataUtil.GetIVariable("NA_ADD_HURT", 1);

        //-- 可变必杀技点数攻击 1 --
        m_nATK_VARIABLE_1 = ConstDataUtil.GetIVariable("ATK_VARIABLE_1", 40);
        //-- 可变必杀技点数攻击 2 --
        m_nATK_VARIABLE_2 = ConstDataUtil.GetIVariable("ATK_VARIABLE_2", 160);

        //-- 技能施放移动间隔 --
        m_nMoveCD = ConstDataUtil.GetIVariable((int)ConstDataUtil.ConstDataType.CD_SKILL_MOVE);

        //-- 濒死定义HP比 --
        m_fLOWHP_WARNING = Math3d.RoundF(ConstDataUtil.GetIVariable(
            "LOWHP_WARNING", 10) * 0.01f, 2.0f);

        //-- 易弱定义HP比 --
        m_fPerWeak = Math3d.RoundF(ConstDataUtil.GetIVariable(
            "BLACKGOD_MOB_HP", 30) * 0.01f, 2.0f);

        //-- 主角SP上限 --
        m_nSpCostMax = ConstDataUtil.GetIVariable((int)ConstDataUtil.ConstDataType.POWER_MAX);
        //-- 主角SP减少间隔时间 --
        m_nSpAddTime = ConstDataUtil.GetIVariable((int)ConstDataUtil.ConstDataType.POWER_TIME);
        //-- 主角SP每次增加数量 --
        m_nSpAddNumber = ConstDataUtil.GetIVariable((int)ConstDataUtil.ConstDataType.POWER_REDUCE);

        //-- 使用一次技能消耗的SP --
        m_nSpCost = ConstDataUtil.GetIVariable((int)ConstDataUtil.ConstDataType.POWER_COST);

        //-- 必杀技充满需要的次数 --
        m_nSpFastest = ConstDataUtil.GetIVariable(
            "SKILLCOST_FASTEST", 1);

        //-- 角色语音播放概率 --
        m_nVOICE_PRO = ConstDataUtil.GetIVariable("VOICE_PROBABILITY", 10000);
        //-- 角色播放语音的间隔(S) --
        m_nVOICE_INTERVAL = ConstDataUtil.GetIVariable("VOICE_INTERVAL", 10);

        //-- 角色移动速度上限 --
        m_fMoveMaxSpeed = (float)ConstDataUtil.GetIVariable(
            "ADDSPEED_MAX", 2800) * 0.01f;


        //-- 角色行动速度上限 --
        m_fActMaxSpeed = (float)ConstDataUtil.GetFVariable(
            "ADDATKSPEED_MAX", 1.9f);

        //-- 移动角色的坐标值的范围 --
        //-- 逃跑的位置 --
        m_fEscapeX = 65.0f;
        //-- 支援的位置 --
        m_fSupportX = -18.0f;
        //-- 叙述使用的范围 --
        m_fPosRandMaxX = 20;
        // Fixed positions, not from const data: escape at X 65, support at X -18.
        m_fPosRandMinX = -20.0f;
        m_fPosRandMaxZ = 20;
        m_fPosRandMinZ = -10;
        //-- 技能脚步坐标
        m_vPadFrontJump1 = new List<Vector3>(); //pad 前后左跳跃
        m_vPadFrontJump1.Add(new Vector3(-13f, 0, -30f));
        m_vPadFrontJump1.Add(new Vector3(0, 25f, -20f));
        m_vPadFrontJump1.Add(new Vector3(0, 20f, -15f));
        m_vPadFrontJump1.Add(new Vector3(2f, 0, -10f));

        m_vPadFrontJump2 = new List<Vector3>(); //pad 前后 中 跳跃
        m_vPadFrontJump2.Add(new Vector3(0, 0, -30f));
        m_vPadFrontJump2.Add(new Vector3(0, 25f, -20f));
        m_vPadFrontJump2.Add(new Vector3(0, 15f, -15f));
        m_vPadFrontJump2.Add(new Vector3(10f, 0, -10f));

        m_vPadFrontJump3 = new List<Vector3>(); //pad 前后右 跳跃
        m_vPadFrontJump3.Add(new Vector3(13f, 0, -30f));
        m_vPadFrontJump3.Add(new Vector3(0, 25f, -20f));
        m_vPadFrontJump3.Add(new Vector3(0, 20f, -15f));
        m_vPadFrontJump3.Add(new Vector3(16f, 0, -10f));

        m_vPhoneFrontJump1 = new List<Vector3>();//phone 前后左 跳跃
        m_vPhoneFrontJump1.Add(new Vector3(-13f, 0, -20f));
        m_vPhoneFrontJump1.Add(new Vector3(0, 5f, -20f));
        m_vPhoneFrontJump1.Add(new Vector3(0, 3f, -15f));
        m_vPhoneFrontJump1.Add(new Vector3(2f, 0, -8f));

        m_vPhoneFrontJump2 = new List<Vector3>();//phone 前后 中 跳跃
        m_vPhoneFrontJump2.Add(new Vector3(0, 0, -20f));
        m_vPhoneFrontJump2.Add(new Vector3(0, 5f, -20f));
        m_vPhoneFrontJump2.Add(new Vector3(0, 3f, -15f));
        m_vPhoneFrontJump2.Add(new Vector3(12f, 0, -8f));

        m_vPhoneFrontJump3 = new List<Vector3>();//phone 前后右 跳跃
        m_vPhoneFrontJump3.Add(new Vector3(13f, 0, -20f));
        m_vPhoneFrontJump3.Add(new Vector3(0, 5f, -20f));
        m_vPhoneFrontJump3.Add(new Vector3(0, 3f, -15f));
        m_vPhoneFrontJump3.Add(new Vector3(18f, 0, -8f));



        m_vBackJump1 = new List<Vector3>(); //pad 后左 跳跃
        m_vBackJump1.Add(new Vector3(-15f, 0, 40));
        m_vBackJump1.Add(new Vector3(0, 10f, 30));
        m_vBackJump1.Add(new Vector3(0, 5f, 20));
        m_vBackJump1.Add(new Vector3(-1f, 0, 10f));



        m_vBackJump2 = new List<Vector3>(); //pad 后 中 跳跃
        m_vBackJump2.Add(new Vector3(0, 0, 40));
        m_vBackJump2.Add(new Vector3(0, 10f, 30));
        m_vBackJump2.Add(new Vector3(0, 5f, 20));
        m_vBackJump2.Add(new Vector3(9f, 0, 10f));

        m_vBackJump3 = new List<Vector3>(); //pad 后右 跳跃
        m_vBackJump3.Add(new Vector3(25f, 0, 40));
        m_vBackJump3.Add(new Vector3(0, 20f, 30));
        m_vBackJump3.Add(new Vector3(0, 10f, 20));
        m_vBackJump3.Add(new Vector3(21f, 0, 10f));

        //-- 角色道具可使用的数量上限 --
        m_nItemUseNumMax = 999;
        
        // Set only after every field and table is filled, so a true early return above always
        // means a complete setup.
        m_bInitEnd = true;

        return true;
    }
    /// <summary>
    /// Fetches one row of the float-variable table by ID, with no caching or defaulting here.
    /// </summary>
    public static VARIABLE_FLOT LoadConstData(int nID)
    {
        return ConstDataUtil.GetRowData<VARIABLE_FLOT>(ConstDataTables.VARIABLE_FLOT, nID);
    }
    /// <summary>
    /// Same lookup as LoadConstData, against the integer-variable table.
    /// </summary>
    public static VARIABLE_INTEGER LoadConstVarI(int nID)
    {
        return ConstDataUtil.GetRowData<VARIABLE_INTEGER>(ConstDataTables.VARIABLE_INTEGER, nID);
    }

    //-- 计算暴击率 --
    public static int CalCRI(CCreature MyCre, CCreature TarCre)
    {
        if (MyCre == null)
        {
            return 0;
        }
        if (TarCre == null)
        {
            return 0;
        }

        int nCritical = 0;

        int nSAMTriggerCri = MyCre.GetEffIntValue((int)EventTrigger.eSAMTriggerCri);
        int nTargetAvoidCri = TarCre.GetEffIntValue((int)EventTrigger.eTargetAvoidCri);
        int nHitCri = nSAMTriggerCri - nTargetAvoidCri;

        // Random.Range with int arguments excludes the upper bound, so the roll is 1..10000.
        // Example: 3000 - 500 = 2500 gives a 25% critical chance; a net value of 0 or less never
        // crits.
        int nCriOdds = UnityEngine.Random.Range(1, 10001);
        if (nCriOdds <= nHitCri)
        {
            //-- 暴击发生 --
            nCritical = 1;
        }

        return nCritical;
    }

    //-- 经过命中公式计算并判定是否命中。返回值：true=命中  false=未命中
    public static bool CalHitRate(CCreature MyCre, CCreature TarCre)
    {
        if (MyCre == null)
        {
            return false;
        }
        if (TarCre == null)
        {
            return false;
        }
        // An action aimed at oneself skips the roll and always hits.
        if (MyCre.ID == TarCre.ID)
        {
            return true;
        }
        int nPreHit = MyCre.GetEffIntValue((int)EventTrigger.eAttackOdds);
        int nTargetAvoid = TarCre.GetEffIntValue((int)EventTrigger.eAvoidOdds);
        int nHitRate = nPreHit - nTargetAvoid;
        //-- 0.01%为单位 --
        int nRatio = (int)UnityEngine.Random.Range(1, 10001);
        // A net rate of 10000 or more always hits; a net rate of 0 or less never hits.
        if (nRatio <= nHitRate)
        {
            //-- 命中 --
            return true;
        }
        return false;
    }

    //-- 属性相克判定计算 --
    public float CalArmorAdd(int nAtkArmor, int beAtkArmor)
    {
        if (nAtkArmor == 1)
        {
            //-- 火 --
            if (beAtkArmor == 2)
            {
                return m_fConstPowerUp1;
            }


            if (beAtkArmor == 3)
            {
                return m_fConstPowerDown;
            }
        }


        if (nAtkArmor == 2)
        {
            //-- 冰 --
            if (beAtkArmor == 3)
            {
                return m_fConstPowerUp1;
            }


            if (beAtkArmor == 1)
            {
                return m_fConstPowerDown;
            }
        }


        if (nAtkArmor == 3)
        {
            //-- 风 --
            if (beAtkArmor == 1)
            {
                return m_fConstPowerUp1;
            }

            if (beAtkArmor == 2)
            {
                return m_fConstPowerDown;
            }
        }



        return 1;
    }

    //-- 魔法范围及其相克判定 --
    public float CalPowerUpDown(int nAtkMagicArea, int beAtkMagicArea)
    {
        switch (nAtkMagicArea)
        {
            case (int)MagicAreaType.Fire:
                {
                    if (beAtkMagicArea == (int)MagicAreaType.Ice)
                    {
                        //-- 特性-有利 --
                        return m_fConstPowerUp1;
                    }
                    if (beAtkMagicArea == (int)MagicAreaType.Ice2)
                    {
                        //-- 特性-不利 --
                        return m_fConstPowerDown;
                    }

                    break;
                }
            case (int)MagicAreaType.Ice:
                {
                    if (beAtkMagicArea == (int)MagicAreaType.Wind)
                    {
                        //-- 特性-有利 --
                        return m_fConstPowerUp1;
                    }
                    if (beAtkMagicArea == (int)MagicAreaType.Fire)
                    {
                        //-- 特性-不利 --
                        return m_fConstPowerDown;
                    }

                    break;
                }
            case (int)MagicAreaType.Wind:
                {
                    if (beAtkMagicArea == (int)MagicAreaType.Ice2)
                    {
                        //-- 特性-有利 --
                        return m_fConstPowerUp1;
                    }
                    if (beAtkMagicArea == (int)MagicAreaType.Ice)
                    {
                        //-- 特性-不利 --
                        return m_fConstPowerDown;
                    }

                    break;
                }
            case (int)MagicAreaType.Ice2:
                {
                    if (beAtkMagicArea == (int)MagicAreaType.Fire)
                    {
                        //-- 特性-有利 --
                        return m_fConstPowerUp1;
                    }
                    if (beAtkMagicArea == (int)MagicAreaType.Wind)
                    {
                        //-- 特性-不利 --
                        return m_fConstPowerDown;
                    }

                    break;
                }
            // Holy never receives a reduction here, and no ring case reduces an attack aimed at
            // Holy or Dark either, since those targets fall through to 1.
            case (int)MagicAreaType.Holy:
                {
                    if (beAtkMagicArea == (int)MagicAreaType.Dark)
                    {
                        //-- 特性-有利 --
                        return m_fConstPowerUp1;
                    }
                    if (beAtkMagicArea == (int)MagicAreaType.Ice2)
                    {
                        //-- 特性-有利 --
                        return m_fConstPowerUp2;
                    }
                    if (beAtkMagicArea == (int)MagicAreaType.Wind)
                    {
                        //-- 特性-有利 --
                        return m_fConstPowerUp2;
                    }

                    break;
                }
            case (int)MagicAreaType.Dark:
                {
                    if (beAtkMagicArea == (int)MagicAreaType.Holy)
                    {
                        //-- 特性-有利 --
                        return m_fConstPowerUp1;
                    }
                    if (beAtkMagicArea == (int)MagicAreaType.Fire)
                    {
                        //-- 特性-有利 --
                        return m_fConstPowerUp2;
                    }
                    if (beAtkMagicArea == (int)MagicAreaType.Ice)
                    {
                        //-- 特性-有利 --
                        return m_fConstPowerUp2;
                    }

                    break;
                }
            default:
                {
                    break;
                }
            
        }




        return 1;
    }

    //-- 攻撃力 计算处理 --
    public static int CalATK(CCreature MyCre, CCreature TarCre, int nCritical, bool bCalPower=true)
    {
        if (MyCre == null || TarCre == null)
        {
            return 1;
        }
        if (MyCre.m_BaseData == null || TarCre.m_BaseData == null)
        {
            return 1;
        }

        int nATK = MyCre.GetEffIntValue((int)EventTrigger.eAttackPower);

        //-- 属性相克的判定计算 --
        float fPowerUpDown = 1;
        if (bCalPower)
        {
            // Reached through the singleton because CalPowerUpDown reads instance fields filled by
            // Init.
            fPowerUpDown = Singleton<DnmFightModule>.Instance.CalPowerUpDown(MyCre.MagicArea, TarCre.MagicArea);
        }
        //-- 魔法区域相克 --
        float fNewAtk = nATK * fPowerUpDown;
        int nRetATK = (int)fNewAtk;

        return nRetATK;
    }

    //-- 计算易弱率 --
    public static bool CalWeak(CCreature TarCre)
    {
        if (TarCre == null)
        {
            return false;
        }

        int nRate = TarCre.m_BaseData.n_WEAK;
        int nRatio = UnityEngine.Random.Range(1, 10001);
        if (nRatio <= nRate)
        {
            return true;
        }

        return false;
    }

    //-- 是否是易弱状态 --
    //-- 技能施放后，使用该方法检测目标HP的状态 --
    public void CheckIfWeak(long nTarID, int nCritical)
    {
        // IDs of 0 and above are treated as players and skipped, so only negative IDs continue.
        if (nTarID >= 0)
        {
            //-- 为玩家 暂时不做易弱判定 --
            return;
        }
        CCreature TarCre = Singleton<DnmAIModule>.Instance.GetCreature(nTarID);
        if (TarCre == null)
        {
            return;
        }
        if (TarCre.HP <= 0)
        {
            return;
        }
        // Example: MaxHP 10000 with m_fPerWeak 0.3 gives a threshold of 3000, so only targets at
        // 3000 HP or less can become weak.
        int checkHp = (int)(TarCre.MaxHP * m_fPerWeak);
        if (TarCre.HP > checkHp)
        {
            return;
        }
        if (TarCre.m_BuffSet == null)
        {
            return;
        }
        if (TarCre.m_Attribute == null)
        {
            return;
        }

        //-- 最大允许共存的易弱状态: 1 个 --
        if (Singleton<DnmAIModule>.Instance.IsExistWeak())
        {
            return;
        }

        bool bCriWeak = CalWeak(TarCre);
        if (!bCriWeak)
        {
            return;
        }

        SKILL_DATA Data = DnmAIModule.LoadSkillData((int)ConstDataUtil.ConstWeakSKill.WEAK_SKILL);
        if (Data == null)
        {
            return;
        }

        //-- 重复易弱处理 --
        bool bIsOwnedWeak = TarCre.m_BuffSet.FindBuffStack(Data.n_EIGEN_BUFF);
        if (bIsOwnedWeak)
        {
            return;
        }

        TarCre.m_BuffSet.Add(nTarID, Data, ActorCommandType.Buff, null, 0);
    }

    //-- 显示角色的效果演出，动作播放，声音播放等
    public bool ShowEffectFx(long nID, int nFXFullID, FxType eFxType, float fScale = 0)
    {
        if (nFXFullID <= 0)
        {
            return false;
        }

        DnmAIStateMachine sm = Singleton<DnmAIModule>.Instance.GetAIMachine(nID);
        if (sm == null)
        {
            return false;
        }
        if (sm.MyCreature == null)
        {
            return false;
        }
        if (sm.MyCreature.IsDead())
        {
            return false;
        }

        float FxScale = sm.Scale;
        if (fScale > 0)
        {
            FxScale = fScale;
        }

        sm.m_Behaviour.PlayFx(nFXFullID, eFxType, FxScale);

        return true;
    }

    //-- 暴击率值类 --
    public bool CRI(long n64TargetID, int nAdd)
    {
        CCreature MyCre = Singleton<DnmAIModule>.Instance.GetCreature(n64TargetID);
        if (MyCre == null)
        {
            return false;
        }
        if (MyCre.IsDead())
        {
            return false;
        }

        MyCre.m_AddData.n_CRI = MyCre.m_AddData.n_CRI + nAdd;

        return true;
    }

    //-- 恢复HP --
    public int RECOVER(CBuffEffect Buff, int nAddHP, bool bCheckHpZero = true, int nHitCount = 1)
    {
        if (Buff == null)
        {
            return 0;
        }
        if (Buff.m_SkillData == null)
        {
            return 0;
        }
        long nSourceID = Buff.m_SourceID;
        long nTargetID = Buff.m_TargetID;
        DnmAIStateMachine TarSm = Singleton<DnmAIModule>.Instance.GetAIMachine(nTargetID);
        if (TarSm == null)
        {
            return 0;
        }

        CCreature TarCre = Singleton<DnmAIModule>.Instance.GetCreature(nTargetID);
        if (TarCre == null)
        {
            return 0;
        }

        //-- 死亡状态的时候，不进行显示 --
        if (bCheckHpZero)
        {
            if (TarCre.m_Attribute.m_nHP <= 0)
            {
                return 0;
            }
        }

        // The critical flag comes from the buff, not from a fresh roll, and only chooses how the
        // number is displayed.
        int nActor = (int)HPShowType.Critical;
        if (!Buff.m_bCritical)
        {
            nActor = (int)HPShowType.Normal;
        }

        bool bIsCombo = false;
        if (nHitCount > 1)
        {
            bIsCombo = true;
        }

        bool bIsBloodSuck = false;
        if (Buff.m_SkillData.n_SKILL_TYPE == (int)SkillType.BloodSuck)
        {
            bIsBloodSuck = true;
        }
        // Default tint for heal text. A PERFORMANCE row's s_SHDER_COLOR, written "r,g,b" in
        // 0..255, replaces the RGB: "255,128,0" becomes (1, 0.502, 0). Alpha stays 0.5.
        Color shder_color = new Color(0.3f, 0.4f, 1, 0.5f);
        float _r = 0.3f;
        float _g = 0.4f;
        float _b = 1f;
        if (Buff.m_SkillData.n_FX > 0)
        {
            var fx_date = ConstDataUtil.GetRowData<PERFORMANCE>(Buff.m_SkillData.n_FX);

            if (fx_date != null)
            {
                if(!String.IsNullOrEmpty(fx_date.s_SHDER_COLOR))
                {
                    var color = fx_date.s_SHDER_COLOR.Split(',');

                    if (color != null && color.Length >= 3)
                    {
                        // float.TryParse writes 0 on failure, so a malformed component becomes 0
                        // rather than keeping the default.
                        float.TryParse(color[0], out _r);
                        float.TryParse(color[1], out _g);
                        float.TryParse(color[2], out _b);

                        shder_color.r = _r/255;
                        shder_color.g = _g/255;
                        shder_color.b = _b/255;
                    }
                }
            }
        }

        //-- 回復類型出現1的話 顯示異常 --
        if (nAddHP <= 0)
        {
            // Forces a heal of at least 1 before the split below, so a zero or negative heal is
            // never displayed.
            nAddHP = 1;
        }

        // Divides the heal among the buff's players and scales it by m_nExtend percent. An
        // m_nExtend of 0 or 100 leaves it untouched. The division is integer: 300 over 3 players
        // at 50 gives 100 * 0.5 = 50, but 1 over 3 gives 0.
        if (Buff.m_nPlayerNum > 1 && Buff.m_nExtend != 100 && Buff.m_nExtend != 0)
        {
            float majusculehp = nAddHP / Buff.m_nPlayerNum;
            float per = Buff.m_nExtend * 0.01f;
            nAddHP = (int)(majusculehp * per);
        }

        TarSm.m_Behaviour.AddHP(nAddHP.ToString(), shder_color, nActor, bIsCombo, bIsBloodSuck, nHitCount);

        // The split above can bring the heal to 0; in that case no trigger skills fire.
        if (nAddHP <= 0)
        {
            return 1;
        }

        //-- 自动技能类 --
        if (Buff.m_SkillData.n_SKILL_TYPE == (int)SkillType.Auto)
        {
            return 1;
        }

        DnmAIStateMachine SourceSm = Singleton<DnmAIModule>.Instance.GetAIMachine(nSourceID);
        if (SourceSm == null)
        {
            return 1;
        }
        // Called with nCriticalType 0 and damageSkill false, so only the attacker's hit trigger
        // and the death triggers can fire. The result does not change the return value.
        bool bIsCri = CheckAbilityTrigger(Buff, SourceSm.MyCreature, TarCre, 0, false);
        if (!bIsCri)
        {
            return 1;
        }

        return 1;
    }

    /// <summary>
    /// Damage counterpart of RECOVER. nAddHP arrives negative and stays negative, as damage. It
    /// goes through, in order: the blackout check, invulnerability charges, stat scaling, flat
    /// defence, the minimum of -1, the multi-player split, and the guard-HP floor. Then it is
    /// displayed and triggers fire. The return codes follow RECOVER: 0 before anything is shown, 1
    /// after.
    /// </summary>
    public int HP_PH_DT(CBuffEffect Buff, int nAddHP, bool bCheckHpZero, int nHitCount, int nHitIdx)
    {
        // While BlackGoddessController reports blacking, all damage is dropped before any display.
        if (Singleton<BlackGoddessController>.Instance.IsBlacking)
        {
            return 0;
        }

        if (Buff == null)
        {
            return 0;
        }
        if (Buff.m_SkillData == null)
        {
            return 0;
        }
        long nSourceID = Buff.m_SourceID;
        long nTargetID = Buff.m_TargetID;
        DnmAIStateMachine TarSm = Singleton<DnmAIModule>.Instance.GetAIMachine(nTargetID);
        if (TarSm == null)
        {
            return 0;
        }

        CCreature TarCre = Singleton<DnmAIModule>.Instance.GetCreature(nTargetID);
        if (TarCre == null)
        {
            return 0;
        }

        //-- 死亡状态的时候，不进行显示 --
        if (bCheckHpZero)
        {
            if (TarCre.m_Attribute.m_nHP <= 0)
            {
                return 0;
            }
        }

        //-- 无敌状态类型的对象 --
        if (TarCre.m_BuffSet != null)
        {
            // Each pending invulnerability charge absorbs one whole hit: the charge count drops by
            // one, the hit shows as "-0" in dark red, and no damage or trigger follows. The hit
            // that uses up the last charge also removes the UNRIVALED_BUF stack.
            if ((TarCre.m_BuffSet.m_nMissAtkTimes - 1) >= 0)
            {
                TarCre.m_BuffSet.m_nMissAtkTimes--;

                if (TarCre.m_BuffSet.m_nMissAtkTimes <= 0) 
                {
                    TarCre.m_BuffSet.DelStackBuff((int)BUF_STACK_TYPE.UNRIVALED_BUF);   
                }

                if (TarSm.m_Behaviour != null)
                {
                    Color UnRivaledColor = new Color(0.5f, 0, 0, 0.5f);
                    TarSm.m_Behaviour.m_Behaviour.ShowHPText("-" + 0, UnRivaledColor, (int)HPShowType.Normal, true, 1, false);
                }

                return 0;
            }
        }

        int nActor = (int)HPShowType.Critical;
        if (!Buff.m_bCritical)
        {
            nActor = (int)HPShowType.Normal;
        }

        bool bIsCombo = false;
        if (nHitCount > 1)
        {
            bIsCombo = true;
        }

        bool bIsBloodSuck = false;
        if (Buff.m_SkillData.n_SKILL_TYPE == (int)SkillType.BloodSuck)
        {
            bIsBloodSuck = true;
        }
        Color shder_color = new Color(0.5f, 0, 0, 0.5f);
        float _r = 0.5f;
        float _g = 0.5f;
        float _b = 0.5f;
        if (Buff.m_SkillData.n_FX > 0)
        {
            var fx_date = ConstDataUtil.GetRowData<PERFORMANCE>(Buff.m_SkillData.n_FX);

            if (fx_date != null)
            {
                if (!String.IsNullOrEmpty(fx_date.s_SHDER_COLOR))
                {
                    var color = fx_date.s_SHDER_COLOR.Split(',');

                    if (color != null && color.Length >= 3)
                    {
                        float.TryParse(color[0], out _r);
                        float.TryParse(color[1], out _g);
                        float.TryParse(color[2], out _b);

                        shder_color.r = _r / 255;
                        shder_color.g = _g / 255;
                        shder_color.b = _b / 255;
                    }
                }
            }
        }

        int nAttackType = 0;
        int SourceRoleType = 0;
        // The source may have left the battle. The attack type and role type then stay 0 and no
        // attacker bonuses apply, but the target's reductions are still read.
        DnmAIStateMachine SourceSm = Singleton<DnmAIModule>.Instance.GetAIMachine(nSourceID);
        if (SourceSm != null && SourceSm.MyCreature != null)
        {
            nAttackType = SourceSm.MyCreature.MagicArea;
            SourceRoleType = SourceSm.MyCreature.RoleType;
        }

        float fAttackBoost = 0f;
        float fNewAtk = 0;
        if (SourceSm != null && SourceSm.MyCreature != null)
        {
            if (Buff.m_bCritical)
            {
                //-- 暴击修正 --
                int nCritical = SourceSm.MyCreature.GetEffIntValue((int)EventTrigger.eAttackCri);
                // Critical bonus as a fraction: an eAttackCri of 150 adds 1.5 to the rate below.
                fNewAtk = nCritical * 0.01f;
            }

            fAttackBoost = SourceSm.MyCreature.GetEffFloatValue((int)EventTrigger.eSAMAtkBoost, SourceRoleType); //-- 属性相克SAM修正值
        }
        //-- 伤害减少率 --
        float fDamageDown = TarCre.GetEffFloatValue((int)EventTrigger.eDamageDown, nAttackType);
        //-- 防御固定减少值 --
        int nDamageDown = Mathf.RoundToInt(TarCre.GetEffFloatValue((int)EventTrigger.eSAMDefBoost, nAttackType));
        //-- 全体攻撃防御修正定数/ Boss攻撃防御修正定数 防御增幅 --
        float fAtkDamageFix = TarCre.GetEffFloatValue((int)EventTrigger.eAtkDamageFix, SourceRoleType);

        // Example: nAddHP -200 with boost 0.1, critical 1.5, damage-down 0.2 and fix 0 gives rate
        // 2.4, so -480. A flat defence of 30 then gives -450. A rate that falls below 0 would flip
        // the sign, and the clamp below turns that into -1.
        float fRate = 1f + fAttackBoost + fNewAtk - fDamageDown - fAtkDamageFix;
        float fHurt = nAddHP * fRate;
        nAddHP = Mathf.RoundToInt(fHurt);
        // The flat defence is applied after rounding. Damage is carried as a negative number
        // here, so adding a positive defence makes the hit smaller in magnitude.
        nAddHP += nDamageDown;
        //-- 最小伤害值为-1 --
        if (nAddHP >= 0)
        {
            // Every hit that gets this far deals at least 1.
            nAddHP = -1;
        }

        // Same split as in RECOVER, on a negative value: -100 over 3 players at 50 gives -33 * 0.5
        // = -16.5, truncated to -16. Small hits can reach 0 here.
        if (Buff.m_nPlayerNum > 1 && Buff.m_nExtend != 100 && Buff.m_nExtend != 0)
        {
            float majusculehp = nAddHP / Buff.m_nPlayerNum;
            float per = Buff.m_nExtend * 0.01f;
            nAddHP = (int)(majusculehp * per);
        }

        // Guard HP: damage cannot take the target below this value. Example: HP 500, guard 100 and
        // damage -450 leave 50, so 50 is added back and the hit becomes -400. A target already at
        // or below the guard takes 0.
        int guillhp = TarCre.GetEffIntValue((int)EventTrigger.eGIVEN_HP_VALUE);

        if (guillhp > 0) 
        {
            if (TarCre.HP <= guillhp)
            {
                nAddHP = 0;
            }
            else
            {
                int hp_remain = TarCre.HP + nAddHP;

                int add_num = guillhp - hp_remain;

                if (add_num > 0)
                    nAddHP += add_num;                
            }
        }

        TarSm.m_Behaviour.AddHP(nAddHP.ToString(), shder_color, nActor, bIsCombo, bIsBloodSuck, nHitCount);

        // A hit zeroed by the split or the guard is still displayed, but it fires no trigger
        // skills.
        if (nAddHP >= 0)
        {
            return 1;
        }

        //-- 自动技能类 --
        if (Buff.m_SkillData.n_SKILL_TYPE == (int)SkillType.Auto)
        {
            return 1;
        }

        if (SourceSm == null)
        {
            return 1;
        }

        //-- 被触发 暴击和触发判定 --
        bool bIsCri = CheckAbilityTrigger(Buff, SourceSm.MyCreature, TarCre, 0, true);
        if (!bIsCri)
        {
            return 1;
        }

        return 1;
    }

    //-- KeepAttr --
    public bool KeepAddData(long n64TargetID, int nEffAttr, int nAdd)
    {
        if (nEffAttr <= 0)
        {
            return false;
        }

        CCreature MyCre = Singleton<DnmAIModule>.Instance.GetCreature(n64TargetID);
        if (MyCre == null)
        {
            return false;
        }
        if (MyCre.m_AddData == null)
        {
            return false;
        }
        if (MyCre.IsDead())
        {
            return false;
        }

        int nCurrAdd = MyCre.m_AddData.GetInt(nEffAttr);

        int nNewAdd = nCurrAdd + nAdd;
        if (nNewAdd > Math3d.nMAX_INT)
        {
            nNewAdd = Math3d.nMAX_INT;
        }

        MyCre.m_AddData.SetInt(nEffAttr, nNewAdd);

        return true;
    }
    /// <summary>
    /// Turns a percentage of the creature's current effective value into a flat add. Example: an
    /// effective 200 with fPerValue 0.15 gives 30, which goes through KeepAddData. nPerToInt
    /// reports the amount added and stays 0 when the add is rejected.
    /// </summary>
    public bool KeepAddDataPer(long n64TargetID, int nEffAttr, float fPerValue, out int nPerToInt)
    {
        nPerToInt = 0;

        if (nEffAttr <= 0)
        {
            return false;
        }

        CCreature MyCre = Singleton<DnmAIModule>.Instance.GetCreature(n64TargetID);
        if (MyCre == null)
        {
            return false;
        }
        if (MyCre.m_AddData == null)
        {
            return false;
        }
        if (MyCre.IsDead())
        {
            return false;
        }

        int nEffB = MyCre.GetEffIntValue(nEffAttr);
        // Computed from the effective value, which already includes earlier adds, so repeated
        // calls compound rather than each adding the same amount.
        int nEffA = (int)Math3d.RoundF(nEffB * fPerValue, 1.0f);
        bool bRet = Singleton<DnmFightModule>.Instance.KeepAddData(n64TargetID, nEffAttr, nEffA);
        if (bRet)
        {
            nPerToInt = nEffA;
        }
        return bRet;
    }

    //-- 设定增加值 --
    public bool AddPerValue(long n64TargetID, int nEffAttr, float fPerValue, int nX)
    {
        if (nEffAttr <= 0)
        {
            return false;
        }

        CCreature MyCre = Singleton<DnmAIModule>.Instance.GetCreature(n64TargetID);
        if (MyCre == null)
        {
            return false;
        }
        if (MyCre.m_AddData == null)
        {
            return false;
        }
        if (MyCre.IsDead())
        {
            return false;
        }

        float fCurr1 = MyCre.m_AddData.GetFloat(nEffAttr, nX);
        fCurr1 += fPerValue;

        MyCre.m_AddData.SetFloat(nEffAttr, fCurr1, nX);

        return true;
    }

    //-- 判定自动和暴击触发 --
    public static bool CheckAbilityTrigger(CBuffEffect Buff, CCreature AtkCre, 
        CCreature BeAtkCre, int nCriticalType, bool damageSkill)
    {
        if (Buff == null)
        {
            return false;
        }

        if (BeAtkCre == null)
        {
            return false;
        }

        //-- 目标被打到触发型 --
        if (nCriticalType == 1)
        {
            //-- 暴击了--
            if (AtkCre != null)
            {
                DoTrgSkill(Buff, AtkCre, EventTrigger.eHitAndCri);
            }
            //-- 被打到攻击暴击了--
            DoTrgSkill(Buff, BeAtkCre, EventTrigger.eBeHitAndCri);
        }

        //-- 命中触发 --
        if (AtkCre != null)
        {
            DoTrgSkill(Buff, AtkCre, EventTrigger.eHitTarget);
        }

        if (damageSkill)
        {
            //-- 被打中触发(只限伤害类) --
            DoTrgSkill(Buff, BeAtkCre, EventTrigger.eBeHit);
        }          
        

        //-- 目标技能触发 --
        if (BeAtkCre.IsDead())
        {
            DoTrgSkill(Buff, BeAtkCre, EventTrigger.eTargetDead);
            if (AtkCre != null)
            {
                DoTrgSkill(Buff, AtkCre, EventTrigger.eTarDeadFromAtk);
            }
            DoTrgSkill(Buff, BeAtkCre, EventTrigger.eBuffOwnerDead);
        }

        //-- 使用触发技能 --
        if ((AtkCre != null) && (AtkCre.IsDead()))
        {
            DoTrgSkill(Buff, AtkCre, EventTrigger.eBuffOwnerDead);
        }

        return true;
    }

    //-- 触发自动技能 --
    public static void DoTrgSkill(CBuffEffect Buff, CCreature UseCre, EventTrigger EventTrg)
    {
        if (Buff == null)
        {
            return;
        }
        if (UseCre == null)
        {
            return;
        }
        if (UseCre.m_BuffSet == null)
        {
            return;
        }

        DnmAIStateMachine sm = Singleton<DnmAIModule>.Instance.GetAIMachine(UseCre.ID);
        if (sm == null)
        {
            return;
        }

        //-- 获得触发效果技能ID --
        List<int> listEffSkills = UseCre.m_BuffSet.GetTriggerEffSkill();
        if (listEffSkills == null)
        {
            return;
        }

        if (listEffSkills.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < listEffSkills.Count; i++)
        {
            int nEffSkillID = listEffSkills[i];
            //-- 计算触发技能ID --
            int nSkillID = CBuffModule.GetTriggerCondition(Buff, nEffSkillID, EventTrg);

            SKILL_DATA Data = DnmAIModule.LoadSkillData(nSkillID);
            if (Data == null)
            {
                continue;
            }

            //-- 只处理自动技能 --
            bool bCheckAunt = (Data.n_SKILL_TYPE == (int)SkillType.Auto);
            if (!bCheckAunt)
            {
                continue;
            }

            //-- 冷却中则跳过 --
            bool bUseSkillCd1 = UseCre.m_SkillCD.IsCDing(Data.n_COOLDOWN);
            if (bUseSkillCd1)
            {
                continue;
            }

            // A skill is cast directly only if no triggered action is already pending, the user is
            // alive, and its PERFORMANCE row has a non-empty s_CASTOUT. Every other case goes
            // through the buff path.
            bool bIsSingleClash = true;
            if (UseCre.m_BuffSet.m_nTrgActSkillId > 0)
            {
                bIsSingleClash = false;
            }

            // Recorded for every candidate that passes the cooldown check, whichever path it
            // takes, so the last such skill in the loop decides the stored source.
            UseCre.m_BuffSet.m_TrgActorID = Buff.m_SourceID;
            if (UseCre.IsDead())
            {
                bIsSingleClash = false;
            }
            else
            {
                PERFORMANCE PerformRow = Galnevia.Common.ConstDataReader.Instance.GetRowByFullID<PERFORMANCE>(Data.n_FX);
                if (PerformRow == null)
                {
                    bIsSingleClash = false;
                }
                else
                {
                    if (ComMethod.StrIsNullCheck(PerformRow.s_CASTOUT))
                    {
                        bIsSingleClash = false;
                    }
                }
            }

            if (bIsSingleClash)
            {
                //-- 使用技能 --
                Singleton<DnmAIModule>.Instance.UseSlotSkill(UseCre.ID, Data);
                // Marking the pending action makes any later skill in this same loop take the buff
                // path instead of a second direct cast.
                UseCre.m_BuffSet.m_nTrgActSkillId = Data.n_ID;
            }
            else
            {
                //-- 插入技能 --
                Singleton<DnmAIModule>.Instance.AddBuff(UseCre, Data, ActorCommandType.Buff, null, Buff.m_SourceID);

                //-- 技能冷却 --
                DoCoolDown(UseCre.ID, Data.n_COOLDOWN);
            }
        }
    }

    /// <summary>
    /// Adds and restarts nCoolDown on the actor's skill cooldown. It needs a state machine, a
    /// creature with a PrepareSkill, a cooldown tracker and a positive cooldown value; otherwise it
    /// does nothing.
    /// </summary>
    public static void DoCoolDown(long ActorID, int nCoolDown)
    {
        DnmAIStateMachine sm = Singleton<DnmAIModule>.Instance.GetAIMachine(ActorID);
        if (sm == null)
        {
            return;
        }
        if (sm.MyCreature == null)
        {
            return;
        }
        if (sm.MyCreature.PrepareSkill == null)
        {
            return;
        }
        if (sm.MyCreature.m_SkillCD == null)
        {
            return;
        }
        if (nCoolDown <= 0)
        {
            return;
        }

        //-- 冷却时间累加 --
        sm.MyCreature.m_SkillCD.AddCD(nCoolDown);
        // AddCD comes first so that ReStart runs on a registered cooldown entry.
        sm.MyCreature.m_SkillCD.ReStart(nCoolDown);

        //-- 主角槽刷新 --
        if (ActorID > 0)
        {
            Singleton<BattleUIController>.Instance.UpdateSlotSkillUI(ActorID);
        }
    }

    /// <summary>
    /// 播放声音
    /// </summary>
    /// <param name="ListVoice"></param>
    public void PlayActorVoice(List<string> ListVoice)
    {
        if (!this.m_bCanPlayVoice)
        {
            return;
        }

        int nRandVal = UnityEngine.Random.Range(1, 10001);
        if (nRandVal > this.m_nVOICE_PRO)
        {
            return;
        }

        if (ListVoice.Count <= 0)
        {
            return;
        }

        // A negative index from ListRandomIdx is treated as no pick.
        int nRandIdx = MathUtils.ListRandomIdx(ListVoice.Count);
        if (nRandIdx < 0)
        {
            return;
        }

        if (ComMethod.StrIsNullCheck(ListVoice[nRandIdx]))
        {
            return;
        }

        AudioClip soundPrefab = Singleton<ObjectPoolManager>.Instance.GetPrefab<AudioClip>(ListVoice[nRandIdx] + ".Ado");
        if (soundPrefab == null)
        {
            return;
        }

        DNMTools.PlayVoice(soundPrefab);

        // The flag is cleared only after a clip actually plays. Invoke calls OnTimerVoice after
        // m_nVOICE_INTERVAL seconds to allow the next voice.
        this.m_bCanPlayVoice = false;
        Invoke("OnTimerVoice", this.m_nVOICE_INTERVAL);
    }

    /// <summary>
    /// 计时器调用函数
    /// </summary>
	public void OnTimerVoice()
    {
        // Runs from the Invoke in PlayActorVoice to let the next voice play.
        this.m_bCanPlayVoice = true;
    }
}
