/*
 * Drives a boss on top of the join-mob machine. MakeUpAI picks the opening state from the boss
 * type and join type, and turns the boss's escape data into a list of conditions and actions.
 * OnNotifyUpdate runs in one of three modes: a pre-view update until the boss's position enters
 * the viewport, an escape-only update while m_bRunEscUpdate is set, or the base update followed by
 * an escape check. When every condition passes, the action list runs once. The condition classes
 * compare game seconds, HP percent or the alive mob count through Calculate and the operator set
 * by SetEquation, and ActEscape switches a boss's machine to the escape state.
 */
using DnmAI;
using Module_Syntax;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Boss的狀態機
/// </summary>
public class DnmMachineBoss : DnmMachineJoinMob
{
    /// <summary>
    /// Set once CheckEscape passes. From then on the escape check is skipped, so the actions run a
    /// single time.
    /// </summary>
    public bool m_bPassChkEsc = false;
    public bool m_bRunEscUpdate = false;

    //-----Boss們不同於MOB的東西-----
    public CBoss m_BossData;
    public BossEscData m_EscData;
    public List<CSyntax_Condition> m_ListCondEsc;
    public List<CSyntax_Action> m_ListAct;


    public DnmMachineBoss()
    {
        m_ListCondEsc = new List<CSyntax_Condition>();
        m_ListAct = new List<CSyntax_Action>();
    }


    //狀態機
    public override void Start()
    {
        base.Start();
    }

    //--初始化內容--
    public override void MakeUpAI()
    {
        // Boss types other than 0, eEscVariable and eSudden leave these null and empty when they
        // reach Init and AddState.
        StateCreator.CState nextFirstState = null;
        string strNextFirstState = string.Empty;

        // MyCreature must be a CBoss; otherwise this is null and the next line dereferences it.
        m_BossData = MyCreature as CBoss;

        //---Boss類型是戰場分類的判斷---
        if (m_BossData.m_nBossType == 0 || m_BossData.m_nBossType == (int)emBossType.eEscVariable)
        {
            //---設定逃蹺運題---
            m_EscData = m_BossData.GetEscNext();
            // Only the entry GetEscNext returns is turned into conditions here.
            if (m_EscData != null)
            {
                //---盡快設定條件---
                SetUpCondition(m_EscData);
            }


            // eFalling opens with the falling entry. eMoving and any other join type open with the
            // moving entry.
            switch (m_BossData.m_nJoinType)
            {
                case (int)emJoinType.eMoving:
                    {
                        nextFirstState = new AIStateStartMoveBoss();
                        strNextFirstState = "AIStateStartMoveBoss";
                        break;
                    }
                case (int)emJoinType.eFalling:
                    {
                        nextFirstState = new AIStateStartFallBoss();
                        strNextFirstState = "AIStateStartFallBoss";
                        break;
                    }
                default:
                    {
                        nextFirstState = new AIStateStartMoveBoss();
                        strNextFirstState = "AIStateStartMoveBoss";
                        break;
                    }
            }

        }
        else if (m_BossData.m_nBossType == (int)emBossType.eSudden)
        {
            //-衝鋒模式
            nextFirstState = new AIStateStartMoveSudden();
            strNextFirstState = "AIStateStartMoveSudden";
        }

        //delegate the control to sm
        Init(nextFirstState, this);
        // Whichever opening state was chosen leads to finding a target. The escape state is
        // registered with no follow-up.
        AddState(strNextFirstState, nextFirstState, "AIStateFindTarget");

        AddState("AIStateFindTarget", new AIStateFindTarget(), "AIStateFight");
        AddState("AIStateFight", new AIStateFight(), "AIStateFindTarget");
        AddState("AIStateWeak", new AIStateWeak(), string.Empty);
        AddState("AIStateEscape", new AIStateEscape(), string.Empty);
        AddState("AIStateBeatBack", new AIStateBeatBack(), "AIStateFindTarget");
        AddState("AIStateEnd", new AIStateEnd(), string.Empty);

        CCountDownTimer IdleTimer = new CCountDownTimer(3);
        IdleTimer.IsStop = true;
        AttachTimer((int)AIDefine.eTIMER.eIDLE_TIMER, IdleTimer);

        //AI的時間, 會去判斷目前的狀態該做什麼
        CCountDownTimer AITimer = new CCountDownTimer(m_fConstAISec);
        AITimer.IsStop = true;
        AttachTimer((int)AIDefine.eTIMER.eAITIME, AITimer);


        //理論上怪物的AI只吃第一個特殊攻擊優先設定
        //search for the 1st step AI Setting
        m_CurAI = AIStateBaseFindTarget.Get_AICOMBAT(MyCreature.AIAction);
        if (m_CurAI != null)
        {
            m_nAICmd = m_CurAI.n_ACTION;
        }

        AICHANGE Temp = AIStateBaseFindTarget.Get_AICHANGE(MyCreature.AIChange);
        if (Temp != null)
        {
            m_CurAIAdapter = new AICmdAdapter(Temp);
            m_CurAIAdapter.m_AICombat = m_CurAIAdapter.Get_AICOMBAT();

            m_nAIChangeId = m_CurAIAdapter.nID;
        }
    }


    /// <summary>
    /// 代表戰場可看到了 才會開始戰鬥
    /// </summary>
    public override void OnNotifyUpdate()
    {
        // Until the base flag is set, the boss only runs the pre-view update.
        if (!m_bRunBaseUpdate)
        {
            OverrideUpdate();
            return;
        }

        if (m_bRunEscUpdate)
        {
            // In escape mode only timers and the state advance. The life check, cooldowns, buffs
            // and hate are skipped.
            EscUpdate();
            return;
        }
        
        //AI的暫停
        base.OnNotifyUpdate();

        //---Boss在Update被逃跑條件檢查過就不能再進行檢查---
        if (!m_bPassChkEsc)
        {
            // All conditions are checked after the normal update; the escape actions fire on the
            // first update where they all pass.
            m_bPassChkEsc = CheckEscape();
            if (m_bPassChkEsc)
            {

                //---執行逃跑的動作---
                RunActionEsc();
            }
        }
    }



    /// <summary>
    /// 在戰場被觀查到前的行為
    /// </summary>
    public void OverrideUpdate()
    {
        //AI的暫停
        if (Pause)
            return;
        if (m_Behaviour == null)
            return;
        if (MyCreature == null)         //還沒有有設定值
            return;
        if (!MyCreature.JoinGame)       //怪還沒有加入戰局
            return;

        //---生命檢查--- 
        CheckLife();

        //死後就不處理	
        UpdateTimer();
        UpdateStatus();


        //---畫面的Boss視野判斷---
        bool IsInViewPort = Actor3DBehaviour.CheckInViewPort(CurPos);
        // Once the boss's position is on screen, the base update takes over and the boss UI is
        // refreshed. Nothing here switches back.
        if (IsInViewPort)
        {
            //---可以開始更新狀態---
            MyCreature.JoinGame = true;

            //---將覆寫換成一般的Update---
            m_bRunBaseUpdate = true;

            //---通知戰鬥場UI開啟怪物生命毒提示UI---
            NotifyUpdateUI();
        }
    }


    /// <summary>
    /// 這裡在怪物逃走之後才會更新--
    /// </summary>
    public void EscUpdate()
    {
        //死後就不處理	
        UpdateTimer();

        //死後就把AI送到最後解除
        UpdateStatus();
    }


    /// <summary>
    /// 設定條件 - CONST_BOSS_AI
    /// </summary>
    /// <param name="EscData"></param>
    public void SetUpCondition(BossEscData EscData)
    {
        if (EscData == null)
            return;

        // VALUE3 is the seconds threshold. VALUE1 is the HP percent or the mob count. VALUE2 goes
        // to ActChangeAvatar. Example: eEsc with VALUE3 30 and VALUE1 20 escapes once game seconds
        // exceed 30 and HP is under 20%. Unknown run types add nothing, so CheckEscape stays
        // false.
        switch (EscData.m_n_RUN_TYPE)
        {
            //---生命+時間就是脫跑---
            case (int)emRunType.eEsc:
                {
                    CSyntax_Condition TempCond = new EscCondStartSec();
                    TempCond.SetEquation(">", EscData.m_n_RUN_VALUE3);     ///大於出怪的秒數

                    CSyntax_Condition TempCond2 = new EscCondHP(m_BossData);
                    TempCond2.SetEquation("<", EscData.m_n_RUN_VALUE1);	  ///低於出怪/生命%

                    //----敘述----
                    m_ListCondEsc.Add(TempCond);
                    m_ListCondEsc.Add(TempCond2);

                    //---動作---
                    ActEscape TempAct = new ActEscape(m_BossData.ID);
                    m_ListAct.Add(TempAct);
                    break;
                }


            //---生命+時間就變態--
            case (int)emRunType.eEscVariable:
                {
                    CSyntax_Condition TempCond = new EscCondStartSec();
                    TempCond.SetEquation(">", EscData.m_n_RUN_VALUE3);     ///大於出怪的秒數

                    CSyntax_Condition TempCond2 = new EscCondHP(m_BossData);
                    TempCond2.SetEquation("<", EscData.m_n_RUN_VALUE1);	  ///低於出怪/生命%

                    //----敘述----
                    m_ListCondEsc.Add(TempCond);
                    m_ListCondEsc.Add(TempCond2);

                    //---動作---
                    ActChangeAvatar TempAct = new ActChangeAvatar(m_BossData.ID, EscData.m_n_RUN_VALUE2);
                    m_ListAct.Add(TempAct);
                    break;
                }


            //---死光才脫跑---
            case (int)emRunType.eDieEsc:
                {
                    CSyntax_Condition TempCond = new EscCondMobNum();
                    TempCond.SetEquation("<", EscData.m_n_RUN_VALUE1);		  ///少於X隻怪


                    CSyntax_Condition TempCond2 = new EscCondStartSec();
                    TempCond2.SetEquation(">", EscData.m_n_RUN_VALUE3);     ///大於出怪的秒數

                    //----敘述----
                    m_ListCondEsc.Add(TempCond);
                    m_ListCondEsc.Add(TempCond2);

                    //---動作---
                    ActEscape TempAct = new ActEscape(m_BossData.ID);
                    m_ListAct.Add(TempAct);
                    break;
                }

            //---時間過了就脫跑---
            case (int)emRunType.eTimeEsc:
                {
                    CSyntax_Condition TempCond = new EscCondStartSec();
                    TempCond.SetEquation(">", EscData.m_n_RUN_VALUE3);     ///大於出怪的秒數

                    //----敘述----
                    m_ListCondEsc.Add(TempCond);

                    //---動作---
                    ActEscape TempAct = new ActEscape(m_BossData.ID);
                    m_ListAct.Add(TempAct);
                    break;
                }
        }

    }


    /// <summary>
    /// 判斷怪是否要逃跑
    /// </summary>
    /// <returns></returns>
    public bool CheckEscape()
    {

        if (m_BossData == null)
            return false;

        // All conditions must pass: any result of 0 or less fails the check at once. An empty list
        // fails, and null entries are skipped.
        int nCounts = m_ListCondEsc.Count;
        if (nCounts <= 0)
            return false;

        for (int i = 0; i < nCounts; i++)
        {
            CSyntax_Condition Cond = m_ListCondEsc[i];
            if (Cond == null)
                continue;

            int Res = Cond.Action(System.IntPtr.Zero, 0);
            if( Res <= 0) {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// 執行逃跑
    /// </summary>
    public void RunActionEsc()
    {

        // Runs every non-null action in list order and ignores their results.
        int nCounts = m_ListAct.Count;
        for (int i = 0; i < nCounts; i++)
        {
            CSyntax_Action Act = m_ListAct[i];
            if (Act == null)
                continue;

            Act.Action(System.IntPtr.Zero, 0);
        }
    }


    //通知戰鬥介面更新
    public override void NotifyUpdateUI()
    {
        //---更新戰鬥生命版---
        if (m_BossData.JoinGame)
        {
            // The ratio is computed from m_Attribute.m_nHP; example: 250 of 1000 gives 0.25.
            float fHPRate = (float)(MyCreature.m_Attribute.m_nHP) / (float)(MyCreature.MaxHP);
            Singleton<BattleUIController>.Instance.UpdateBossUI(true, fHPRate);
        }
        else
        {
            Singleton<BattleUIController>.Instance.UpdateBossUI(false, 1);
        }



        //---如果怪死亡了---
        if (m_BossData.IsDead())
        {
            // A dead boss overrides the earlier call, hiding the UI with a rate of 0.
            Singleton<BattleUIController>.Instance.UpdateBossUI(false, 0);
        }
    }

    public void CallChgAvatar()
    {
        // DontRequireReceiver means no error is raised when nothing on the object handles
        // SetActorGrade.
        m_Behaviour.m_Behaviour.SendMessage("SetActorGrade", m_BossData.m_Avatar.m_nGrade, SendMessageOptions.DontRequireReceiver);
    }
}








//-----------------敘述-----------------



public class EscCondStartSec : CSyntax_Condition
{

    public EscCondStartSec()
    {
    }


    public override CSyntaxItem CreateObject()
    {
        CSyntaxItem c = new EscCondStartSec();
        return c;
    }

    public override int Action(IntPtr Ptr, long nExtraID)
    {
        int nVal = 0;
        // Running seconds are cut to an int, so 30.9 is compared as 30.
        int nCurRunTimeIntS = (int)(Singleton<DnmAIModule>.Instance.m_fRunGameSec);
        nVal = Calculate(nCurRunTimeIntS);
        if( nVal > 0) {
            return nVal;
        }
        return nVal;
    }                                            
}



public class EscCondHP : CSyntax_Condition
{
    protected Creature.CCreature m_MyCre = null;

    public EscCondHP(Creature.CCreature MyCre)
    {
        m_MyCre = MyCre;
    }


    public override CSyntaxItem CreateObject()
    {
        // The copy shares the same creature reference.
        CSyntaxItem c = new EscCondHP(m_MyCre);
        return c;
    }

    public override int Action(IntPtr Ptr, long nExtraID)
    {
        int nVal = 0;

        if( m_MyCre == null)
            return nVal;

        // HP percent is cut to an int: 199 of 1000 gives 19.9, which becomes 19.
        float HPRate = (float)(m_MyCre.HP) / (float)(m_MyCre.MaxHP);
        HPRate *= 100f;
        int nHPRate = (int)HPRate;
        nVal = Calculate(nHPRate);
        return nVal;
    }
}



public class EscCondMobNum : CSyntax_Condition
{

    public EscCondMobNum()
    {
    }


    public override CSyntaxItem CreateObject()
    {
        CSyntaxItem c = new EscCondMobNum();
        return c;
    }

    public override int Action(IntPtr Ptr, long nExtraID)
    {
        int nVal = 0;
        //---得到怪物的活存數目----
        int nMobNum = Singleton<DnmAIModule>.Instance.AliveMobNum;
        // Compares the module's AliveMobNum against the threshold set by SetEquation.
        nVal = Calculate(nMobNum);
        return nVal;
    }
}                                                       



//------------------------

public class ActEscape : CSyntax_Action
{
    private long m_nCreId = 0;

    public ActEscape(long nCreId)
    {
        m_nCreId = nCreId;
    }

    public override CSyntaxItem CreateObject()
    {
        CSyntaxItem c = new ActEscape(m_nCreId);
        return c;
    }

    /// <summary>
    /// The machine is looked up by the stored ID at action time. The result is 0 when it or its
    /// creature is missing or dead, and 1 after switching to the escape state.
    /// </summary>
    public override int Action(IntPtr Ptr, long nExtraID)
    {
        //---讓怪直接進入撤退戰鬥模式---
        DnmAIStateMachine AIMachine = Singleton<DnmAIModule>.Instance.GetAIMachine(m_nCreId);
        if (AIMachine == null)
            return 0;
        if (AIMachine.MyCreature == null)
            return 0;
        if (AIMachine.MyCreature.IsDead())    //也有可能怪死亡導致沒有逃走 就錯過這個跑的時機
        {
            return 0;
        }

        AIMachine.SwitchState(DnmAISTATE.e_STATE_ESCAPE);
        return 1;
    }
}
