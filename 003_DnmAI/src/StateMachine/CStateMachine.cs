/*
 * Holds a name-keyed map of CState objects and one current state, and forwards each UpdateStatus
 * call to that current state. Init must run first because it creates the map; AddState, DelState,
 * ClearAllState and OnLoadCache all return early while the map is null. ToNextState swaps the
 * current state, keeps the old one in PrevState, and marks the new one for re-initialization.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using StateCreator;

namespace StateMachine
{
    /// <summary>
    /// 状态机  
    /// </summary>
    public class CStateMachine:MonoBehaviour
    {
        #region  字段
        /// <summary>
        /// Keys compare ordinally, so they are case-sensitive. Init replaces the map, discarding
        /// any states added before it.
        /// </summary>
        public Dictionary<string, CState> StateMap { get; private set; }   // 状态仓库

        public CState CurState = null;                  //当前状态
        public CState PrevState { get; set; }           //前一状态
        public CState NextState { get; set; }           //下一状态


        #endregion

        #region 接口定制
        
        public virtual int CurStateID
        {
            get;
            set;
        }

        public int StateCount
        {
            get { return StateMap.Count; }
        }

        /// <summary>
        /// 初始化状态机
        /// </summary>
        /// <param name="NewState">初始化状态</param>
        /// <param name="refMachine">初始化状态机（自身）</param>
        public void Init(CState NewState, CStateMachine refMachine)
        {
            StateMap = new Dictionary<string, CState>(StringComparer.Ordinal);

            PrevState = null;
            NextState = null;

            // The starting state is not put into StateMap, so GetState and OnLoadCache do not see
            // it unless it is also added with AddState.
            CurState = NewState;


            if (CurState != null)
            {
                CurState.Machine = this;
                // Init is called here directly and Status is left as it is. A fresh state still
                // holds e_INIT, so its first UpdateStatus calls Init again unless Init moved
                // Status on.
                CurState.Init();
            }
        }

        virtual public void UpdateStatus()
        {
            if (CurState == null)
            {
                return;
            }

            CurState.UpdateStatus();
        }

        public void End()
        {

            return;
        }

        public void ToNextState(CState refState, CStateMachine refMachine)
        {
            if (refState == null)
            {
                return;
            }

            // Only one previous state is remembered; a second switch overwrites it.
            PrevState = CurState;

            CurState = refState;
            CurState.Machine = this;
            // Resetting to e_INIT makes the next UpdateStatus run the new state's Init, even for a
            // state that has run before.
            CurState.Status = CState.StateStatus.e_INIT;

            return;
        }

        public void ToPrevState()
        {
            return;
        }

        public bool AddState(string sKey, CState NewState, string sNextState)
        {
            if (StateMap == null)
            {
                return false;
            }

            if (NewState == null)
            {
                return false;
            }

            // The name and next state are written before the duplicate check, so a NewState
            // rejected for an existing key still carries these values.
            NewState.StateName = sKey;
            NewState.m_sNextState = sNextState;

            bool bExistState = ExistState(sKey);

            if (bExistState)
            {
                return false;
            }

            StateMap.Add(sKey, NewState);

            return true;
        }

        public bool DelState(string sKey)
        {
            if (StateMap == null)
            {
                return false;
            }

            bool bExistState = ExistState(sKey);

            if (!bExistState)
            {
                return false;
            }

            bool bDeleted = StateMap.Remove(sKey);

            return bDeleted;
        }

        public void ClearAllState()
        {
            if (StateMap == null)
            {
                return;
            }

            StateMap.Clear();
        }

        /// <summary>
        /// Returns false for a null or empty key, a missing or empty map, or an absent key; it
        /// returns true only when the key is stored.
        /// </summary>
        public bool ExistState(string sKey)
        {
            if (sKey == null)
            {
                return false;
            }
            else if (sKey.Length <= 0)
            {
                return false;
            }
            else if (StateMap == null)
            {
                return false;
            }
            else if (StateMap.Count <= 0)
            {
                return false;
            }
            else if (!StateMap.ContainsKey(sKey))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool GetState(string sKey, out CState GetState)
        {
            // The out value is null on every false return.
            GetState = null;

            if (sKey == null)
            {
                return false;
            }
            else if (sKey.Length <= 0)
            {
                return false;
            }
            else if (StateMap == null)
            {
                return false;
            }
            else if (StateMap.Count <= 0)
            {
                return false;
            }
            else if (!StateMap.ContainsKey(sKey))
            {
                return false;
            }
            else
            {
                GetState = StateMap[sKey];
                return true;
            }
        }

        public virtual void OnNotify(int nNotifyType, int ParamX, int ParamY, float ParamF)
        {
            return;
        }

        public void SetCurState(ref CState refState)
        {
            // Unlike ToNextState, this sets neither Machine nor Status and leaves PrevState as it
            // was.
            CurState = refState;
        }

        public bool GetCurState(ref CState refState)
        {
            refState = CurState;
            return true;
        }

        public bool Pause
        {
            get { return m_bPause; }
            set { m_bPause = value; }
        }

        private bool m_bPause;

        public virtual void OnLoadCache()
        {
            if (StateMap == null)
            {
                return;
            }

            // Only states registered in the map get OnLoad; a current state set through Init alone
            // is skipped here.
            foreach (KeyValuePair<string, CState> pair in StateMap)
            {
                if (pair.Value == null)
                {
                    continue;
                }

                pair.Value.OnLoad();
            }

        }

        #endregion
    }
}
