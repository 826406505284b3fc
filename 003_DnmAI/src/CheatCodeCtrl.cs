/*
 * Runs typed developer commands from the cheat code input. OnSendCommand splits the text on spaces
 * and matches the first token, ignoring case, against a chain of known commands. A matched command
 * changes static flags, save data, AI creatures or UI directly. Any other command except Range and
 * SwitchAcc is sent to the game server as the raw input text. Close shuts this view and can also
 * collapse the menu of a GMToolCtrl in the scene, which playTutorial does before starting a
 * tutorial.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CheatCodeCtrl : UIView {
    public GameObject sendCommandButton;
    public GameObject closeButton;
    public UIInput cheatCodeInput;

    /// <summary>
    /// The close button goes through a lambda, so Close keeps its default includeGMTool of false.
    /// </summary>
    protected override void Start() {

        UIEventListener.Get(sendCommandButton).onClick += OnSendCommand;
        UIEventListener.Get(closeButton).onClick += go => Close(go);

        base.Start();

    }

    /// <summary>
    /// Always closes this view through UIManager. With includeGMTool set, it also searches the
    /// scene for a GMToolCtrl and hides its menu if one exists.
    /// </summary>
    private void Close(GameObject go, bool includeGMTool = false) {
        UIManager.Instance.Close(this);
        if (includeGMTool) {
            var gmToolCtrl = FindObjectOfType<GMToolCtrl>();
            if (gmToolCtrl != null) {
                gmToolCtrl.CloseMenu();
            }
        }
    }

    private void OnSendCommand(GameObject button)
    {
        // RemoveEmptyEntries drops repeated spaces, so "setbat   3" yields the two tokens setbat
        // and 3. Input made only of spaces yields no tokens and returns at once.
        string[] cheatStrs = cheatCodeInput.value.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);

        if (cheatStrs.Length == 0)
            return;
        else if (string.Compare(cheatStrs[0], "playDrama", true) == 0)
        {
            // Commands that read cheatStrs[1] expect a second token that Convert.ToInt32 can
            // parse; without one, the indexing or the conversion throws.
            int dramaID = System.Convert.ToInt32(cheatStrs[1]);
            UIManager.Instance.Popup(UIName.Drama, dramaID, false, false, false); 
        }
        else if (string.Compare(cheatStrs[0], "ResetAllDrama", true) == 0)
        {
            // Clearing DramaPlayedStatus forgets every played drama, while ResetDrama below
            // removes one entry, keyed by the ID as a string.
            ModuleBase<PlayerDataModule>.Instance.LocalData.DramaPlayedStatus.Clear();
        }
        else if (string.Compare(cheatStrs[0], "ResetDrama", true) == 0)
        {
            int resetDramaID = System.Convert.ToInt32(cheatStrs[1]);
            
            if(ModuleBase<PlayerDataModule>.Instance.LocalData.DramaPlayedStatus.ContainsKey(resetDramaID.ToString()))
            {
                ModuleBase<PlayerDataModule>.Instance.LocalData.DramaPlayedStatus.Remove(resetDramaID.ToString());
            }
        }
        else if (string.Compare(cheatStrs[0], "AddEvent", true) == 0)
        {
            int eventID = System.Convert.ToInt32(cheatStrs[1]);
            // The Contains check keeps each cheat event ID in the list at most once.
            if (!ModuleBase<SaveDataMgr>.Instance.m_ListCheatEventID.Contains(eventID))
            {
                ModuleBase<SaveDataMgr>.Instance.m_ListCheatEventID.Add(eventID);
            }
        }
        else if (string.Compare(cheatStrs[0], "ClearEvent", true) == 0)
        {
            ModuleBase<SaveDataMgr>.Instance.m_ListCheatEventID.Clear();
        }
        else if (string.Compare(cheatStrs[0], "popupui", true) == 0)
        {
            int fieldID = System.Convert.ToInt32(cheatStrs[1]);
            // The number is cast straight to UIName with no range check.
            UIManager.Instance.Popup((UIName)fieldID, null, false, false, false); 
        }
        else if (string.Compare(cheatStrs[0], "cutin", true) == 0)
        {
            int fieldID = System.Convert.ToInt32(cheatStrs[1]);
            // Any value above zero turns the flag on, and zero or a negative value turns it off.
            // The other on/off commands below use the same rule.
            CutInController.CutInON = (fieldID > 0) ? true : false;
        }
        else if (string.Compare(cheatStrs[0], "showskill", true) == 0)
        {
            int fieldID = System.Convert.ToInt32(cheatStrs[1]);
            BattleUIController.ms_bShowSkillUI = (fieldID > 0) ? true : false;
        }
        else if (string.Compare(cheatStrs[0], "setbat", true) == 0)
        {
            int fieldID = System.Convert.ToInt32(cheatStrs[1]);
            // Only positive values replace ms_nConstBatch; zero or a negative value leaves it
            // unchanged.
            if (fieldID > 0)
            {
                DnmAI.DnmAIModule.ms_nConstBatch = fieldID;
                Debug.Log(string.Format("---------> Now !!! ConstBatch = {0}", DnmAI.DnmAIModule.ms_nConstBatch));
            }
        }
        else if( string.Compare(cheatStrs[0], "SkipSkill", true) == 0)
        {
            int fieldID = System.Convert.ToInt32(cheatStrs[1]);
            DnmAI.DnmAIModule.ms_nSkipSkillRes = fieldID;
            Debug.Log(string.Format("---------> Now !!! SkipSkillRes = {0}", DnmAI.DnmAIModule.ms_nSkipSkillRes)); 
        }
        else if (string.Compare(cheatStrs[0], "showhp", true) == 0)
        {
            int fieldID = System.Convert.ToInt32(cheatStrs[1]);
            ModuleBase<SaveDataMgr>.Instance.m_bShowLabelHP = (fieldID > 0) ? true : false;
            // The raw number is saved under the SetShowHP preference key, while the in-memory flag
            // keeps only whether it was above zero. So "showhp 5" stores 5 and sets the flag true.
            PlayerPrefs.SetInt("SetShowHP", fieldID);
            Debug.Log(string.Format("---------> Now !!! ShowHP = {0}", ModuleBase<SaveDataMgr>.Instance.m_bShowLabelHP));
        }
        else if (string.Compare(cheatStrs[0], "IdleNow", true) == 0)
        {
            int fieldID = System.Convert.ToInt32(cheatStrs[1]);
            DnmAI.AIStateFindTarget.ms_bIdleNow = (fieldID > 0) ? true : false;
            Debug.Log(string.Format("---------> Now !!! IdleNow = {0}", DnmAI.AIStateFindTarget.ms_bIdleNow));
        }
        else if (string.Compare(cheatStrs[0], "SetHP", true) == 0)
        {
            int fieldID = System.Convert.ToInt32(cheatStrs[1]);
            foreach (var pair in Singleton<DnmAI.DnmAIModule>.Instance.m_dicAIMap)
            {
                // Entries with keys of zero or below, null state machines and machines without a
                // creature are skipped. Every other creature gets the new value and writes one log
                // line.
                if (pair.Key <= 0)
                    continue;
                DnmAI.DnmAIStateMachine aiMachine = pair.Value;
                if (aiMachine == null)
                    continue;
                if (aiMachine.MyCreature == null)
                    continue;
                aiMachine.MyCreature.HP = fieldID;
                // HP is written both to the creature and to its base data, through SetInt with
                // index 1.
                aiMachine.MyCreature.m_BaseData.SetInt(1, fieldID);
                Debug.Log(string.Format("---------> Now !!! SetHP = {0}", fieldID));
            }
        }
        else if (string.Compare(cheatStrs[0], "SetAtk", true) == 0)
        {
            int fieldID = System.Convert.ToInt32(cheatStrs[1]);
            foreach (var pair in Singleton<DnmAI.DnmAIModule>.Instance.m_dicAIMap)
            {
                if (pair.Key <= 0)
                    continue;
                DnmAI.DnmAIStateMachine aiMachine = pair.Value;
                if (aiMachine == null)
                    continue;
                if (aiMachine.MyCreature == null)
                    continue;
                aiMachine.MyCreature.m_BaseData.n_ATK = fieldID;
                Debug.Log(string.Format("---------> Now !!! SetAtk = {0}", fieldID));
            }
        }
        else if (string.Compare(cheatStrs[0], "OpenWeak", true) == 0)
        {
            int fieldID = System.Convert.ToInt32(cheatStrs[1]);
            DnmFightModule.ms_bCheatOpenWeak = (fieldID > 0) ? true : false;
            Debug.Log(string.Format("---------> Now !!! OpenWeak = {0}", DnmFightModule.ms_bCheatOpenWeak));
        }
        else if (string.Compare(cheatStrs[0], "SetItemCount", true) == 0)
        {
            int fieldID = Convert.ToInt32(cheatStrs[1]);
            // Negative counts are clamped to 0. For example, "SetItemCount -5" sets item 0 to
            // zero, skips the tween and cooldown reset, still updates the UI and logs 0.
            if (fieldID <= 0)
                fieldID = 0;
            ModuleBase<BattleItemManager>.Instance.SetItemAmount(0, fieldID);
            // The amount is read back after setting it, and the log reports this read value rather
            // than the typed one.
            int nI = ModuleBase<BattleItemManager>.Instance.GetItemAmount(0);
            if (nI > 0)
            {
                TweenFill cf = Singleton<BattleUIController>.Instance.itemFillTweener1;
                if (cf != null)
                {
                    // Restarting the fill tween with zero duration and from/to of 0 snaps the item
                    // fill to 0 at once, alongside removing the item cooldown.
                    cf.ResetToBeginning();
                    cf.duration = 0.0f;
                    cf.from = 0.0f;
                    cf.to = 0.0f;
                    cf.PlayForward();
                }
                ModuleBase<BattleItemManager>.Instance.RemoveItemCD(0);
            }
            Singleton<BattleUIController>.Instance.UpdateItemUI(Singleton<BattleUIController>.Instance.FocusActorID);
            Debug.Log(string.Format("---------> Now !!! GetItemAmount = {0}", nI));
        }
        else if (string.Compare(cheatStrs[0], "ModelS", true) == 0)
        {
            int fieldID = Convert.ToInt32(cheatStrs[1]);
            Singleton<DnmAI.DnmAIModule>.Instance.ModelS(fieldID);
        }
        else if (string.Compare(cheatStrs[0], "CameraTest", true) == 0)
        {
            // Both arguments are optional. "CameraTest" calls CameraTest(0, 17), "CameraTest 2"
            // calls (2, 17) and "CameraTest 2 9" calls (2, 9).
            int fieldID = 0;
            if (cheatStrs.Length > 1)
            {
                fieldID = Convert.ToInt32(cheatStrs[1]);
            }
            int nLayer = 17;
            if (cheatStrs.Length > 2)
            {
                string sLayer = cheatStrs[2];
                if (!string.IsNullOrEmpty(sLayer))
                {
                    nLayer = Convert.ToInt32(sLayer);
                }
            }

            Singleton<DnmAI.DnmAIModule>.Instance.CameraTest(fieldID, nLayer);
        }
        else if(string.Compare(cheatStrs[0], "Console", true) == 0)
        {
            int fieldID = Convert.ToInt32(cheatStrs[1]); 
            DebugConsole.ms_bShowUI = (fieldID > 0) ? true : false; 
        }
        else if (string.Compare(cheatStrs[0], "DragSelect", true) == 0)
        {
            // With no argument the value defaults to 0, which turns drag selection off. The log
            // prints the number, not the resulting flag.
            int fieldID = 0;
            if (cheatStrs.Length > 1)
            {
                fieldID = Convert.ToInt32(cheatStrs[1]);
            }
            BattleUIController.ms_bDragSelect = (fieldID > 0) ? true : false; 
            Debug.Log(string.Format("---------> Now !!! ms_bDragSelect = {0}", fieldID));
        }
        else if (string.Compare(cheatStrs[0], "EmptyScene", true) == 0)
        {
            Resources.UnloadUnusedAssets();
            Application.LoadLevel("Empty"); 
            Debug.Log(string.Format("---------> Now To EmptyScene!!! "));
        }
        else if (!(string.Compare(cheatStrs[0], "Range", true) == 0 || string.Compare(cheatStrs[0], "SwitchAcc", true) == 0))
        {
            // Range and SwitchAcc fail the enclosing test, so they are neither handled here nor
            // forwarded to the server.
            if (string.Compare(cheatStrs[0], "playTutorial", true) == 0)
            {
                int eventID = System.Convert.ToInt32(cheatStrs[1]);
                var item = Galnevia.Tutorial.TutorialItem.Create(eventID);
                // The tutorial starts only when an item is created for the ID and the tutorial
                // module reports it is needed. It first closes this view and the GM tool menu.
                if (item != null && ModuleBase<Galnevia.Tutorial.TutorialModule>.Instance.CheckTutorialNeed(item))
                {
                    Close(gameObject, true);
                    Galnevia.Tutorial.TutorialManager.Instance.StartTutorial(item.dataRef.s_TEACHBOARD, item);
                }
            }
            else if (string.Compare(cheatStrs[0], "showABFound", true) == 0)
            {
                UIManager.Instance.Popup(UIName.AssistBattle_Found, null, false, false, false);
            } else if (string.Compare(cheatStrs[0], "showMessage", true) == 0) {
                int msgId = System.Convert.ToInt32(cheatStrs[1]);
                // An optional third token repeats the call: "showMessage 12 3" shows message 12
                // three times, and a count of zero or less shows nothing.
                int loops = cheatStrs.Length >= 3 ? System.Convert.ToInt32(cheatStrs[2]) : 1;
                for (int i = 0; i < loops; ++i) {
                    DNMTools.ShowMessage(msgId);
                }
            } else if (string.Compare(cheatStrs[0], "showItemTip", true) == 0) {
                int itemId = System.Convert.ToInt32(cheatStrs[1]);

                var itemDataList = new List<GetItemTipData>();
                // The same single-entry list, marked with the Card icon type, is passed to every
                // popup in the loop.
                itemDataList.Add(new GetItemTipData() { itemID = itemId, iconType = REWARD_ICON_TYPE.Card });

                
                int loops = cheatStrs.Length >= 3 ? System.Convert.ToInt32(cheatStrs[2]) : 1;
                for (int i = 0; i < loops; ++i) {
                    UIManager.Instance.Popup(UIName.GetItemTip, itemDataList, false, false, true);
                }
            }
            else if (string.Compare(cheatStrs[0], "openStore", true) == 0)
            {
                Application.OpenURL(Config.StorePage);

            } else if (string.Compare(cheatStrs[0], "changeFont", true) == 0) {
                if (cheatStrs.Length >= 2) {
                    // The second token is a comma-separated list of font names given to the
                    // built-in Arial font, but only if that font is dynamic. NGUIText.Update runs
                    // either way. With no second token, nothing happens.
                    string[] fontNames = cheatStrs[1].Split(',');
                    Font defaultFont = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
                    if (defaultFont != null && defaultFont.dynamic) {
                        defaultFont.fontNames = fontNames;
                    }
                    NGUIText.Update(true);
                }
            } else {

                DivinaMProtocol.Common.CheatCodeReq req = new DivinaMProtocol.Common.CheatCodeReq();
                // The server receives the whole raw input, including the command word and the
                // original spacing, not the split tokens.
                req.m_sContent = cheatCodeInput.value;

                Singleton<GameServerService>.Instance.SendCommand(req, null);
            }
        }
    }
}
