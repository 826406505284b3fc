/*
 * Tracks which tutorials remain, decides when each may start, and exchanges start, skip and end
 * requests with the server. GetTutorialInfoHandler builds tutorialMap from the TEACH rows whose
 * completion flag is unset, grouped by condition type. It subscribes to level, UI-open and
 * progress events only for the types present. Those events call StartTutorial, which moves each
 * item whose condition now holds from the map into tutorialQueue. NextTutorial runs one item at a
 * time. currentTutorial stays set from dequeue until the end or skip response; that response sets
 * its flag, queues the Flag tutorials that depended on it, and dequeues the next item.
 */
namespace Galnevia.Tutorial
{
    using DivinaMProtocol;
    using DivinaMProtocol.Tutorial;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class TutorialModule : ModuleBase<TutorialModule>
    {
        /// <summary>
        /// Set from dequeue until CommandEndTutorialHandler clears it; while it is set,
        /// NextTutorial starts nothing.
        /// </summary>
        private TutorialItem currentTutorial;
        /// <summary>
        /// Completion bits from the server; flag numbers in TEACH data are 1-based, so the bit
        /// index is the number minus one.
        /// </summary>
        private FlagArray flags;
        public const int LAST_FIRST_TUTORIAL_FLAG = 13;
        public const string TutorialMarkPath = "Tutorial/ClickMark";
        public const string TutorialArrowPath = "Tutorial/TutorialArrow";
        public const string TutorialFingerPath = "Tutorial/TutorialFinger";
        /// <summary>
        /// Every server response handled here is compared with this result value.
        /// </summary>
        private const int RESULT_SUCCESS = 3400;
        /// <summary>
        /// Pending tutorials not yet queued, keyed by condition type. Items leave their list when
        /// queued, and a type's key leaves when its list is empty.
        /// </summary>
        private Dictionary<TutorialType, List<TutorialItem>> tutorialMap;
        private Queue<TutorialItem> tutorialQueue;
        /// <summary>
        /// Status per tutorial id, keyed by the id as a string; after Startup this is the same
        /// dictionary object as LocalData.TutorialStatus.
        /// </summary>
        private Dictionary<string, int> tutorialStatus;

        /// <summary>
        /// Handles responses to both EndTutorialReq and SkipTutorialReq. An error result shows a
        /// popup but still marks the tutorial complete. A null payload returns early and leaves
        /// currentTutorial set.
        /// </summary>
        private void CommandEndTutorialHandler(ServerServiceEvent evt)
        {
            GameServerRes data = evt.data as GameServerRes;
            if (data == null)
            {
                return;
            }
            if ((int)data.iResultValue != RESULT_SUCCESS)
            {
                base.PopupError(data.iResultValue);
            }
            if (this.currentTutorial != null)
            {
                // Example: n_FLAG 5 sets bit 4, then queues the Flag tutorials whose n_VALUE_1
                // prerequisite is flag 5.
                int index = this.currentTutorial.dataRef.n_FLAG;
                // Cleared before StartTutorial, because its closing NextTutorial only dequeues
                // when no tutorial is current.
                this.currentTutorial = null;
                this.flags.UpdateFlag(index - 1, true);
                this.StartTutorial(TutorialType.Flag, index);
            }
            // Needed when no Flag tutorials remain, since StartTutorial then returns without
            // calling NextTutorial; otherwise it does nothing.
            this.NextTutorial();
        }

        /// <summary>
        /// On success, subscribes to the end and fail events before starting the script named by
        /// s_TEACHBOARD, with the item as data. On failure, skips the item, which leads to the same
        /// end handling. A null payload leaves currentTutorial set.
        /// </summary>
        private void CommandStartTutorialHandler(ServerServiceEvent evt)
        {
            StartTutorialRes data = evt.data as StartTutorialRes;
            if (data != null)
            {
                if ((int)data.iResultValue == RESULT_SUCCESS)
                {
                    TutorialManager.Instance.TutorialEndEvent += new Action<string>(this.TutorialEndHandler);
                    TutorialManager.Instance.TutorialFailEvent += new Action<string>(this.TutorialFailHandler);
                    TutorialManager.Instance.StartTutorial(this.currentTutorial.dataRef.s_TEACHBOARD, this.currentTutorial);
                }
                else
                {
                    base.PopupError(data.iResultValue);
                    this.SkipTutorial();
                }
            }
        }

        /// <summary>
        /// Takes a 1-based flag number.
        /// </summary>
        public bool CheckTutorialIsComplete(int tutorialFlag)
        {
            return this.flags.CheckFlag(tutorialFlag - 1);
        }

        /// <summary>
        /// Every need must pass; the loop stops at the first failure, and an empty or null list
        /// passes. Example: needs gold 100 and two of an item, with 150 gold and one item owned,
        /// give false at the item need. Unknown types always fail.
        /// </summary>
        public bool CheckTutorialNeed(TutorialItem item)
        {
            if ((item.needList == null) || (item.needList.Count == 0))
            {
                return true;
            }
            bool needMet = false;
            foreach (NeedData data in item.needList)
            {
                switch (data.type)
                {
                    case 1:
                        needMet = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold >= data.value1;
                        if (!needMet)
                        {
                            Debug.LogWarning(string.Format("無法起始教學, 金額不足, needGold={0}", data.value1));
                        }
                        break;

                    case 2:
                        needMet = ModuleBase<PlayerDataModule>.Instance.TotalDiamond >= data.value1;
                        if (!needMet)
                        {
                            Debug.LogWarning(string.Format("無法起始教學, 鑽石不足, needDiamond={0}", data.value1));
                        }
                        break;

                    case 3:
                    {
                        int itemID = ConstDataUtil.FullToHalf(data.value1);
                        needMet = ModuleBase<ItemModule>.Instance.GetItemOwnNum(itemID, -1) >= data.value2;
                        if (!needMet)
                        {
                            Debug.LogWarning(string.Format("無法起始教學, 道具數量不足, itemID={0}, needNum={1}", data.value1, data.value2));
                        }
                        break;
                    }
                    case 4:
                    {
                        int cardID = ConstDataUtil.FullToHalf(data.value1);
                        // An empty CardState array is passed as the state filter.
                        needMet = ModuleBase<CardModule>.Instance.GetCardOwnNum(cardID, new CardState[0]) >= data.value2;
                        if (!needMet)
                        {
                            Debug.LogWarning(string.Format("無法起始教學, 卡片數量不足, cardID={0}, needNum={1}", data.value1, data.value2));
                        }
                        break;
                    }
                    default:
                        needMet = false;
                        Debug.LogWarning("無法起始教學, 不支援的類型, type=" + data.type);
                        break;
                }
                if (!needMet)
                {
                    break;
                }
            }
            return needMet;
        }

        /// <summary>
        /// Searches only tutorialMap, so queued or current items are not found; the first id match
        /// in dictionary order wins.
        /// </summary>
        public TutorialItem FindTutorial(int id)
        {
            if (this.tutorialMap == null)
            {
                return null;
            }
            foreach (KeyValuePair<TutorialType, List<TutorialItem>> pair in this.tutorialMap)
            {
                if (pair.Value == null)
                {
                    continue;
                }
                foreach (TutorialItem item in pair.Value)
                {
                    if (item.id == id)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Stops any tutorial TutorialManager is running. On success, it replaces the queue, the
        /// flags and the map with fresh ones from the response and the TEACH table.
        /// </summary>
        public void GetTutorialInfoHandler(object data)
        {
            if (TutorialManager.Instance.IsRunning)
            {
                TutorialManager.Instance.StopTutorial();
            }
            GetTutorialInfoRes res = (GetTutorialInfoRes) data;
            if ((int)res.iResultValue == RESULT_SUCCESS)
            {
                this.tutorialQueue = new Queue<TutorialItem>();
                this.flags = new FlagArray(res.info.flags);
                this.tutorialMap = new Dictionary<TutorialType, List<TutorialItem>>();
                List<TEACH> list = ConstDataUtil.DataReader.GetTable(0x52).ListRows<TEACH>();
                foreach (TEACH teach in list)
                {
                    // Tutorials whose completion flag is already set are not loaded.
                    if (!this.flags.CheckFlag(teach.n_FLAG - 1))
                    {
                        TutorialType key = (TutorialType) teach.n_CONDITION_TYPE;
                        if (!this.tutorialMap.ContainsKey(key))
                        {
                            this.tutorialMap.Add(key, new List<TutorialItem>());
                        }
                        TutorialItem item = TutorialItem.Create(teach);
                        item.Status = this.GetTutorialStatus(item.id);
                        if (item != null)
                        {
                            this.tutorialMap[key].Add(item);
                        }
                    }
                }
                // Flag tutorials have no event; they are driven by the end handler and the scan
                // below.
                if (this.tutorialMap.Count != 0)
                {
                    if (this.tutorialMap.ContainsKey(TutorialType.Level))
                    {
                        ModuleBase<PlayerDataModule>.Instance.PlayerLevelChangedEvent += new Action<int, int>(this.LevelChangedHandler);
                    }
                    if (this.tutorialMap.ContainsKey(TutorialType.OpenUI))
                    {
                        Singleton<UIManager>.Instance.ShowEvent += new Action<UIView>(this.ShowUIHandler);
                    }
                    if (this.tutorialMap.ContainsKey(TutorialType.Stage))
                    {
                        ModuleBase<PlayerDataModule>.Instance.ProgressChangedEvent += new Action<int>(this.ProgressChangedHandler);
                    }
                    // When the server reports a tutorial in progress, that item is moved from the
                    // map to the queue and started; the rest wait for events.
                    if (res.info.executingID > 0)
                    {
                        foreach (KeyValuePair<TutorialType, List<TutorialItem>> pair in this.tutorialMap)
                        {
                            TutorialItem item2 = pair.Value.Find(x => x.id == res.info.executingID);
                            if (item2 != null)
                            {
                                pair.Value.Remove(item2);
                                this.tutorialQueue.Enqueue(item2);
                                this.NextTutorial();
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Scans flags 13 down to 1 and stops at the first set one. value ends just
                        // past the highest set flag. Example: flags 1 to 4 set gives value 5, and
                        // no flags set gives 1. If flag 13 is set, value stays -1 and nothing
                        // starts.
                        int value = -1;
                        for (int i = 13; i > 0; i--)
                        {
                            if (this.flags.CheckFlag(i - 1))
                            {
                                break;
                            }
                            value = i;
                        }
                        if (value > 0)
                        {
                            this.StartTutorial(TutorialType.Flag, value);
                        }
                    }
                }
            }
            else
            {
                base.PopupError(res.iResultValue);
            }
        }

        /// <summary>
        /// Reads from player local data directly; returns -1 when there is no dictionary or no
        /// entry.
        /// </summary>
        public int GetTutorialStatus(int tutorialID)
        {
            string key = tutorialID.ToString();
            Dictionary<string, int> tutorialStatus = ModuleBase<PlayerDataModule>.Instance.LocalData.TutorialStatus;
            if ((tutorialStatus == null) || !tutorialStatus.ContainsKey(key))
            {
                return -1;
            }
            return tutorialStatus[key];
        }

        public override void Initialize()
        {
            // Gives tutorialStatus a dictionary until Startup binds it to local data.
            this.tutorialStatus = new Dictionary<string, int>();
            this.RegisterCommandHandler<GetTutorialInfoReq>(new Action<object>(this.GetTutorialInfoHandler));
        }

        private void LevelChangedHandler(int old, int now)
        {
            this.StartTutorial(TutorialType.Level, now);
        }

        /// <summary>
        /// Starts nothing while a tutorial is current or the queue is empty.
        /// </summary>
        private void NextTutorial()
        {
            if ((this.currentTutorial == null) && (this.tutorialQueue.Count != 0))
            {
                this.currentTutorial = this.tutorialQueue.Dequeue();
                // A tutorial whose needs fail is not retried later: it is sent as skipped, and its
                // flag is then set like a completed one.
                if (this.CheckTutorialNeed(this.currentTutorial))
                {
                    Debug.Log("開始教學, id=" + this.currentTutorial.id);
                    base.SendCommand(new StartTutorialReq { id = this.currentTutorial.id }, new Action<ServerServiceEvent>(this.CommandStartTutorialHandler));
                }
                else
                {
                    this.SkipTutorial();
                }
            }
        }

        private void OnApplicationPause(bool isPause)
        {
            // On pause, stores the current tutorial's Status in tutorialStatus.
            if (isPause && (this.currentTutorial != null))
            {
                this.SaveTutorialStatus(this.currentTutorial.id, this.currentTutorial.Status);
            }
        }

        private void ProgressChangedHandler(int progress)
        {
            this.StartTutorial(TutorialType.Stage, progress);
        }

        /// <summary>
        /// Adds the entry or overwrites an existing one.
        /// </summary>
        public void SaveTutorialStatus(int tutorialID, int status)
        {
            string key = tutorialID.ToString();
            if (!this.tutorialStatus.ContainsKey(key))
            {
                this.tutorialStatus.Add(key, status);
            }
            else
            {
                this.tutorialStatus[key] = status;
            }
        }

        private void ShowUIHandler(UIView view)
        {
            // Views without registered info are ignored; otherwise the UIName value is passed on.
            UIManager.UIViewInfo info = Singleton<UIManager>.Instance.FindViewInfo(view);
            if (info != null)
            {
                this.StartTutorial(TutorialType.OpenUI, (int) info.Name);
            }
        }

        /// <summary>
        /// currentTutorial stays set until the skip response reaches CommandEndTutorialHandler.
        /// </summary>
        private void SkipTutorial()
        {
            if (this.currentTutorial != null)
            {
                Debug.LogWarning("略過教學, id=" + this.currentTutorial.id + ", name=" + this.currentTutorial.dataRef.s_TEACHBOARD);
                SkipTutorialReq data = new SkipTutorialReq {
                    tutorialID = this.currentTutorial.id
                };
                base.SendCommand(data, new Action<ServerServiceEvent>(this.CommandEndTutorialHandler));
            }
        }

        /// <summary>
        /// Each case checks items against live state: flags, player level, open UIs, or stage
        /// progress. Example: Level items needing 5 and 10 at player level 7 queue only the first.
        /// The second stays in the map, and the level event stays subscribed.
        /// </summary>
        public void StartTutorial(TutorialType type, int value)
        {
            if ((this.tutorialMap != null) && this.tutorialMap.ContainsKey(type))
            {
                List<TutorialItem> list = this.tutorialMap[type];
                List<TutorialItem> list2 = null;
                switch (type)
                {
                    case TutorialType.Flag:
                        foreach (TutorialItem item in list)
                        {
                            // A Flag item is eligible once the 1-based flag in n_VALUE_1 is set.
                            if (this.flags.CheckFlag(item.dataRef.n_VALUE_1 - 1))
                            {
                                if (list2 == null)
                                {
                                    list2 = new List<TutorialItem>();
                                }
                                list2.Add(item);
                                // The Contains check keeps an item from being queued twice.
                                if (!this.tutorialQueue.Contains(item))
                                {
                                    this.tutorialQueue.Enqueue(item);
                                }
                            }
                        }
                        break;

                    case TutorialType.Level:
                    {
                        int playerLevel = ModuleBase<PlayerDataModule>.Instance.Level;
                        foreach (TutorialItem item2 in this.tutorialMap[type])
                        {
                            if (playerLevel >= item2.dataRef.n_VALUE_1)
                            {
                                if (list2 == null)
                                {
                                    list2 = new List<TutorialItem>();
                                }
                                list2.Add(item2);
                                if (!this.tutorialQueue.Contains(item2))
                                {
                                    this.tutorialQueue.Enqueue(item2);
                                }
                            }
                        }
                        break;
                    }
                    case TutorialType.OpenUI:
                        foreach (TutorialItem item3 in this.tutorialMap[type])
                        {
                            // An OpenUI item is eligible while the UI named by n_VALUE_1 is open.
                            if (Singleton<UIManager>.Instance.CheckIsOpened((UIName) item3.dataRef.n_VALUE_1, false))
                            {
                                if (list2 == null)
                                {
                                    list2 = new List<TutorialItem>();
                                }
                                list2.Add(item3);
                                if (!this.tutorialQueue.Contains(item3))
                                {
                                    this.tutorialQueue.Enqueue(item3);
                                }
                            }
                        }
                        break;

                    case TutorialType.Stage:
                    {
                        int progress = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Progress;
                        foreach (TutorialItem item4 in this.tutorialMap[type])
                        {
                            if (progress >= item4.dataRef.n_VALUE_1)
                            {
                                if (list2 == null)
                                {
                                    list2 = new List<TutorialItem>();
                                }
                                list2.Add(item4);
                                if (!this.tutorialQueue.Contains(item4))
                                {
                                    this.tutorialQueue.Enqueue(item4);
                                }
                            }
                        }
                        break;
                    }
                    default:
                        break;
                }
                // Queued items are removed from the map. When a type's list empties, its key is
                // dropped and its event unsubscribed, so the handler stops firing.
                if (list2 != null)
                {
                    foreach (TutorialItem item5 in list2)
                    {
                        list.Remove(item5);
                    }
                    if (list.Count == 0)
                    {
                        this.tutorialMap.Remove(type);
                        switch (type)
                        {
                            case TutorialType.Level:
                                ModuleBase<PlayerDataModule>.Instance.PlayerLevelChangedEvent -= new Action<int, int>(this.LevelChangedHandler);
                                break;

                            case TutorialType.OpenUI:
                                Singleton<UIManager>.Instance.ShowEvent -= new Action<UIView>(this.ShowUIHandler);
                                break;

                            case TutorialType.Stage:
                                ModuleBase<PlayerDataModule>.Instance.ProgressChangedEvent -= new Action<int>(this.ProgressChangedHandler);
                                break;
                        }
                    }
                }
                // Runs even when nothing new was queued, so items already waiting can start.
                this.NextTutorial();
            }
        }

        public override void Startup()
        {
            // Binds to the player's local data, creating the dictionary there if it is missing.
            this.tutorialStatus = ModuleBase<PlayerDataModule>.Instance.LocalData.TutorialStatus;
            if (this.tutorialStatus == null)
            {
                this.tutorialStatus = ModuleBase<PlayerDataModule>.Instance.LocalData.TutorialStatus = new Dictionary<string, int>();
            }
        }

        /// <summary>
        /// Unsubscribes both events, so each run answers only once, then sends EndTutorialReq.
        /// </summary>
        private void TutorialEndHandler(string scriptName)
        {
            Debug.Log("教學完成, id=" + this.currentTutorial.id);
            TutorialManager.Instance.TutorialEndEvent -= new Action<string>(this.TutorialEndHandler);
            TutorialManager.Instance.TutorialFailEvent -= new Action<string>(this.TutorialFailHandler);
            base.SendCommand(new EndTutorialReq(), new Action<ServerServiceEvent>(this.CommandEndTutorialHandler));
        }

        /// <summary>
        /// A failed script is ended the same way as a finished one, so its flag still gets set.
        /// </summary>
        private void TutorialFailHandler(string scriptName)
        {
            Debug.LogWarning("教學失敗，強制結束, id=" + this.currentTutorial.id);
            TutorialManager.Instance.TutorialEndEvent -= new Action<string>(this.TutorialEndHandler);
            TutorialManager.Instance.TutorialFailEvent -= new Action<string>(this.TutorialFailHandler);
            base.SendCommand(new EndTutorialReq(), new Action<ServerServiceEvent>(this.CommandEndTutorialHandler));
        }

        /// <summary>
        /// Also true while a start, skip or end request is pending.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return (this.currentTutorial != null);
            }
        }

        public TutorialItem CurrentTutorial
        {
            get
            {
                return this.currentTutorial;
            }
        }
    }
}
