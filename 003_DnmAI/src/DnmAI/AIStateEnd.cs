/*
 * Runs a creature's death inside the AI state machine. Init resets the per-death flags and caches
 * the machine, and Prepare and Start move Status on to running. Run does the death bookkeeping
 * once: it clears buffs, releases the player's move focus, advances the shared enemy or player
 * death counters on DnmAIModule, and sends an ActorDeadCommand whose OnFinish is OnDeadFinish.
 * OnDeadFinish ends the state, adjusts battle UI selection, shows the death through the
 * special-skill flag or the die effect and actor removal, marks the creature dead, and, for IDs
 * not above zero, pops up drops. The die prefab is a static cache that OnLoad fills and OnClear
 * empties.
 */
using UnityEngine;
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Common;

namespace DnmAI
{
    class AIStateEnd : StateCreator.CState
    {
        /// <summary>
        /// Set by Run when it sends the dead command and cleared by OnDeadFinish; while set, Run
        /// returns at once, so counters are not advanced twice.
        /// </summary>
        protected bool m_bSendCommand = false;
        /// <summary>
        /// Chooses the path in OnDeadFinish: when true, BattleModule's SpecialSkillKill flag is set
        /// and the die effect, HUD cleanup and actor hiding are all skipped.
        /// </summary>
        protected bool m_bScreenShow = false;
        protected DnmAIStateMachine m_MyAI = null;
        /// <summary>
        /// Static, so one loaded prefab is shared by every AIStateEnd instance until OnClear drops
        /// it.
        /// </summary>
        static GameObject ms_PrefabDie = null;

        public AIStateEnd()
        {
        }

        override public int StateID
        {
            // The getter ignores m_nStateID and always reports e_Dead; the setter's value is not
            // read here.
            get { return (int)EAI_STATE.e_Dead; }
            set { m_nStateID = value; }
        }

        // =================================================================================
        public override void OnLoad()
        {
            if (ms_PrefabDie == null)
            {
                // Loaded only while the cache is empty, so repeated OnLoad calls fetch the prefab
                // once.
                ms_PrefabDie = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>("FX_DIE");
            }
        }

        public static void OnClear()
        {
            if (ms_PrefabDie != null)
            {
                ms_PrefabDie = null;
            }
        }
        // =================================================================================

        public override bool Init()
        {
            Status = StateStatus.e_PREPARE;
            m_bSendCommand = false;
            m_bScreenShow = false;
            // A direct cast throws on a machine of another type, so this null check only catches a
            // missing machine.
            m_MyAI = (DnmAIStateMachine)Machine;
            if (m_MyAI == null)
            {
                return false;
            }

            return true;
        }

        public override bool Prepare()
        {
            //Runnable時才會執行 Run()
            Status = StateStatus.e_START;
            return true;
        }

        public override void Start()
        {
            Status = StateStatus.e_RUN;
        }
        public override void Run()
        {
            // Run sets this flag when it issues the dead command, so later ticks do nothing until
            // the command finishes.
            if (m_bSendCommand)
                return;

            if (m_MyAI == null)
            {
                Status = StateStatus.e_END;
                Debug.Log(string.Format("AIStateEnd) DnmMachine == null"));
                return;
            }

            if (m_MyAI.MyCreature == null)
            {
                Status = StateStatus.e_END;
                Debug.Log(string.Format("AIStateEnd() DnmMachine.MyCreature == null"));
                return;
            }

            if (m_MyAI.MyCreature.m_BuffSet != null)
            {
                // Buffs are removed before any counting or UI work, so none stay on a dead
                // creature.
                m_MyAI.MyCreature.m_BuffSet.DelAllBuff();
            }

            // 玩家視角
            if (Singleton<PlayCtrller>.Instance.m_n64MoveID == m_MyAI.MyCreatureID)
            {
                // If the player is steering this creature, the move target is reset to 0 and the
                // move object is turned off.
                Singleton<PlayCtrller>.Instance.m_n64MoveID = 0;
                Singleton<DnmAIModule>.Instance.SetActiveMoveObj(false);
            }

            // (0:躲藏隊伍 1:松鼠)
            if ((m_MyAI.MyCreature.Faction & 1) == 0)
            {
                // Faction bit 0 clear counts as an enemy death. Example with 3 enemies: 1 dead
                // gives 1+1 < 3, so the count becomes 2; the next death gives 2+1 >= 3, so the
                // count is clamped to 3, this creature is marked as the final kill and TimeToWin
                // is invoked after one second.
                int nEnemyNum = Singleton<DnmAIModule>.Instance.m_EnemyNum;
                int nDeadEnemy = Singleton<DnmAIModule>.Instance.m_nDeadEnemy;
                if (nDeadEnemy+1 >= nEnemyNum)
                {
                    Singleton<DnmAIModule>.Instance.m_nDeadEnemy = nEnemyNum;
                    m_MyAI.MyCreature.m_Attribute.m_bFinalKill = true;
                    Singleton<DnmAIModule>.Instance.Invoke("TimeToWin", 1f);
                }
                else
                {
                    Singleton<DnmAIModule>.Instance.m_nDeadEnemy = nDeadEnemy+1;
                }
                Debug.Log(string.Format("Kill Enemy  {0} / {1}", Singleton<DnmAIModule>.Instance.m_nDeadEnemy, nEnemyNum));
            }
            else
            {
                // 召喚單位不算自己
                if (m_MyAI.MyCreature.IsCloneModel)
                {
                    /* skip */
                }
                else
                {
                    // Only player-side creatures that are not clones reach here. Example with 4
                    // players: the first death (count 0) sends the wiped notification and sets the
                    // count to 1; a death at count 3 clamps it to 4. With a single player, the
                    // first death takes the clamp branch and sends no notification.
                    int nPlayerNum = Singleton<DnmAIModule>.Instance.m_PlayerNum;
                    int nDeadPlayer = Singleton<DnmAIModule>.Instance.m_nDeadPlayer;
                    if (nDeadPlayer+1 >= nPlayerNum)
                    {
                        Singleton<DnmAIModule>.Instance.m_nDeadPlayer = nPlayerNum;
                    }
                    else
                    {
                        if (nDeadPlayer <= 0)
                        {
                            Singleton<DnmAIModule>.Instance.NotifyMachine((int)ASCommand.e_ThePartyIsWiped, (int)SELECTOR_WIPED.e_TPIW, 0, 0);
                        }
                        Singleton<DnmAIModule>.Instance.m_nDeadPlayer = nDeadPlayer+1;
                    }

                    // 灰階
                    Singleton<BattleUIController>.Instance.TwAlphaActorUI(m_MyAI.MyCreatureID, false);
                }
            }

            // 大絕最後一刀
            if(m_MyAI.MyCreature.IsFinalKill() && m_MyAI.MyCreature.IsCutKill())
            {
                // Only a kill that is both final and a cut kill takes the full-screen path.
                m_bScreenShow = true;
            }

            // Set before DoCmd, so a finish callback that runs during DoCmd still leaves the flag
            // cleared.
            m_bSendCommand = true;
            ActorDeadCommand kCmd = new ActorDeadCommand();
            kCmd.commandType = ActorCommandType.Dead;
            kCmd.ScreenShow = m_bScreenShow;
            kCmd.OnFinish = OnDeadFinish;
            m_MyAI.m_Behaviour.DoCmd(kCmd);        
        }

        public void OnDeadFinish()
        {
            m_bSendCommand = false;
            Status = StateStatus.e_END;
            // Reads Machine again instead of using m_MyAI; both null checks only skip the rest of
            // the cleanup.
            DnmAIStateMachine oAIMachine = (DnmAIStateMachine)Machine;
            if (oAIMachine == null)
                return;
            if (oAIMachine.MyCreature == null)
                return;

            //死光準備結束戰鬥
            if(Singleton<DnmAIModule>.Instance.m_nDeadPlayer >= Singleton<DnmAIModule>.Instance.m_PlayerNum)
            {
                // Once every player is dead, this actor is deselected. Otherwise, if the dead
                // creature held UI focus, selection moves to the next actor.
                Singleton<BattleUIController>.Instance.ActorSelected(oAIMachine.MyCreatureID, false);
            }
            // 死掉的英雄
            else if(oAIMachine.MyCreature.ID == Singleton<BattleUIController>.Instance.FocusActorID)
            {
                Singleton<BattleUIController>.Instance.ActorSeclectNext();
            }

            // 大絕全螢幕秀技能
            if(m_bScreenShow)
            {
                ModuleBase<BattleModule>.Instance.SpecialSkillKill = true;
            }
            else
            {
                // 死光光
                if (ms_PrefabDie != null && oAIMachine.m_bShowDieFx == true)
                {
                    // The effect is parented to the module object and placed at the machine's
                    // current position, and only when the machine allows the die effect.
                    GameObject oSelfParticle = NGUITools.AddChild(Singleton<DnmAIModule>.Instance.gameObject, ms_PrefabDie);
                    if (oSelfParticle != null)
                    {
                        oSelfParticle.transform.localPosition = oAIMachine.CurPos;
                    }
                }

                // 清除HUD飄字
                HpTextObjMoveToPool();

                // 刪除怪物
                if(oAIMachine.MyCreature.ID < 0)
                {
                    // Creatures with a negative ID are removed for good. The first entry in
                    // m_ListInitCre that matches takes its ID out of m_ListDebugMobID. Then
                    // ShowText children are moved under the module transform, so they outlive the
                    // actor, and the other children and the actor itself are queued for
                    // destruction.
                    for (int i = 0; i < Singleton<DnmAIModule>.Instance.m_ListInitCre.Count; ++i)
                    {
                        Creature.CCreature oCre = (Creature.CCreature)Singleton<DnmAIModule>.Instance.m_ListInitCre[i];
                        if (oCre == null)
                        {
                            continue;
                        }

                        if (oCre.ID == oAIMachine.MyCreatureID)
                        {
                            Singleton<DnmAIModule>.Instance.m_ListDebugMobID.Remove(oCre.ID);
                            break;
                        }
                    }

                    for (int i = 0; i < oAIMachine.m_ActorObj.transform.childCount; ++i)
                    {
                        Transform oChild = oAIMachine.m_ActorObj.transform.GetChild(i);
                        if (oChild == null)
                        {
                            continue;
                        }

                        if (oChild.gameObject.name == "ShowText")
                        {
                            oChild.parent = Singleton<DnmAIModule>.Instance.transform;
                        }
                        else
                        {
                            Singleton<ObjectPoolManager>.Instance.AddInDestoryList(oChild.gameObject);
                        }
                    }
                    Singleton<ObjectPoolManager>.Instance.AddInDestoryList(oAIMachine.m_ActorObj);
                }

                // Hidden in every non-screen-show case, including creatures that are not
                // destroyed.
                NGUITools.SetActive(oAIMachine.m_ActorObj, false);
            }

            // While a boss cut-in is awaited, a dying boss of type 1 sets the enemy total equal to
            // the dead count.
            if (Singleton<DnmAIModule>.Instance.m_bWaitBossCutIn)
            {
                if (oAIMachine is DnmMachineBoss)
                {
                    DnmMachineBoss oMach = oAIMachine as DnmMachineBoss;
                    if (oMach != null && oMach.m_BossData != null)
                    {
                        if (oMach.m_BossData.m_nBossType == 1)
                        {
                            Singleton<DnmAIModule>.Instance.m_EnemyNum = Singleton<DnmAIModule>.Instance.m_nDeadEnemy;
                        }
                    }
                }
            }

            // 清除此物件flag
            m_MyAI.MyCreature.m_Attribute.m_bDead = true;

            // Uses m_MyAI here, while the surrounding code uses oAIMachine.
            m_MyAI.MyCreature.JoinGame = false;

            // Creatures with a positive ID stop here, so drops, survival points and the assist box
            // only come from IDs of zero or below.
            if (oAIMachine.MyCreature.ID > 0)
                return;

            // 怪物掉落
            if (oAIMachine.MyCreature.IsBoss)
            {
                // A boss also carries the drop cards and fragments of the scenes after the current
                // one. Example: 3 scenes at index 0 give Num 1 and 2; each scene with a valid ID
                // and pack adds its list counts.
                int nCount = ModuleBase<SaveDataMgr>.Instance.CurrentStageSceneListIndex;
                //V1.2.1 所有掉落卡由該怪物負責， 如果是連戰的話+下一戰掉落卡數量
                for (int i = 0; i < ModuleBase<SaveDataMgr>.Instance.SceneListCount; ++i)
                {
                    int Num = i - nCount;
                    if (Num <= 0) continue;
                    int SceneID = ModuleBase<SaveDataMgr>.Instance.NextStageSceneID(Num);
                    if (SceneID <= 0) continue;
                    SceneDisplayPack data = ModuleBase<SaveDataMgr>.Instance.GetScenePack(SceneID); 
                    if(null == data) continue;
                    oAIMachine.MyCreature.m_DropAttr.m_nDropCardNumber += data.listDropCard.Count;
                    oAIMachine.MyCreature.m_DropAttr.m_nDropFragmentNumber += data.listDropFragment.Count;
                }
            }
            Transform pGroupTransform = oAIMachine.transform.parent;

            GameObject oParent = pGroupTransform.gameObject;
            // Gold is one popup carrying the whole amount. Items, cards and fragments below are
            // one popup per unit, each with num 1.
            if (oAIMachine.MyCreature.DropMoney() > 0)
            {
                BattleDropData kDropData = new BattleDropData();
                kDropData.type = DropType.Gold;
                kDropData.num = (int)oAIMachine.MyCreature.DropMoney();
                DropItemManager.Instance.PopupDropItem(kDropData, oAIMachine.m_Behaviour.CachedTransform);                
            }

            if (oAIMachine.MyCreature.m_DropAttr.m_nDropItemNumber > 0)
            {
                BattleDropData kDropData = new BattleDropData();
                kDropData.type = DropType.Item;
                kDropData.num = 1;
                for (int i = 0; i < oAIMachine.MyCreature.m_DropAttr.m_nDropItemNumber; i++)
                {
                    DropItemManager.Instance.PopupDropItem(kDropData, oAIMachine.m_Behaviour.CachedTransform);
                }
            }

            if (oAIMachine.MyCreature.m_DropAttr.m_nDropCardNumber > 0)
            {
                BattleDropData kDropData = new BattleDropData();
                kDropData.type = DropType.Card;
                kDropData.num = 1;
                //掉落可掉落卡片數量的卡片
                for (int i = 0; i < oAIMachine.MyCreature.m_DropAttr.m_nDropCardNumber; ++i)
                {
                    DropItemManager.Instance.PopupDropItem(kDropData, oAIMachine.m_Behaviour.CachedTransform);
                }
            }

            if (oAIMachine.MyCreature.m_DropAttr.m_nDropFragmentNumber > 0)
            {
                BattleDropData kDropData = new BattleDropData();
                kDropData.type = DropType.Fragment;
                kDropData.num = 1;
                //掉落可掉落 碎片 數量的 卡片 
                for (int i = 0; i < oAIMachine.MyCreature.m_DropAttr.m_nDropFragmentNumber; ++i)
                {
                    DropItemManager.Instance.PopupDropItem(kDropData, oAIMachine.m_Behaviour.CachedTransform);
                }
            }

            // Living battles add this creature's DropPoint to the survival score. In ASSIST
            // battles, a boss sets GetItem to 1 and pops a treasure box.
            if (ModuleBase<BattleModule>.Instance.GetBattleType() == BattleType.Living)
            {
                int nRulesPoint = oAIMachine.MyCreature.DropPoint;
                Singleton<BattleUIController>.Instance.AddSurvivalPoints(nRulesPoint);
            }

            if (ModuleBase<BattleModule>.Instance.GetBattleType() == BattleType.ASSIST)
            {
                if (oAIMachine.MyCreature.IsBoss)
                {
                    ModuleBase<SaveDataMgr>.Instance.GetItem = 1;

                    BattleDropData kDropData = new BattleDropData();
                    kDropData.type = DropType.AssistTreasureBox;
                    kDropData.num = 1;
                    DropItemManager.Instance.PopupDropItem(kDropData, oAIMachine.m_Behaviour.CachedTransform);
                }
            }
        }
        public override void End()
        {
        }

        public void TwCurveEnd(UITweener GetTw)
        {
            // Does nothing for a TweenZ; any other tweener type is only logged.
            if (GetTw == null)
                return;

            if(GetTw is TweenZ)
            {
            }
            else
            {
                Debug.Log("TwCurveEnd = null");
                return;
            }
        }

        public static void TwFinish()
        {
            // Static, so it can run as an NGUI callback; it acts on the tweener currently firing,
            // hides its object and refreshes the top UI.
            UITweener oTweener = UITweener.current;
            if (oTweener == null)
                return;

            oTweener.gameObject.SetActive(false);

            Singleton<BattleUIController>.Instance.UpdateTopUI();
        }

        public void HpTextObjMoveToPool()
        {
            // Each link of the chain to the hurt-text object is checked before the object goes
            // back to the pool.
            if (m_MyAI == null)
                return;
            if (m_MyAI.m_Behaviour == null)
                return;
            if (m_MyAI.m_Behaviour.m_Behaviour == null)
                return;
            if (m_MyAI.m_Behaviour.m_Behaviour.m_HurtTextObj == null)
                return;

            Singleton<ObjectPoolManager>.Instance.RetrieveObject(m_MyAI.m_Behaviour.m_Behaviour.m_HurtTextObj);
        }
    }
}
