/*
 * Base class for states driven by a CStateMachine. Each UpdateStatus call runs the one lifecycle
 * hook that matches the current Status, and subclasses move Status on themselves. A state knows
 * its machine through Machine and switches by name with ToNextState, which resolves the name in
 * the machine's state map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using StateMachine;

namespace StateCreator
{
    /// <summary>
    /// 状态基类  
    /// </summary>
    public abstract class CState
    {
        #region 字段定义
        private List<Module_Syntax.CSyntaxItem> m_vConditions { get; set; }  //条件集
        private List<Module_Syntax.CSyntaxItem> m_vOpenActions { get; set; } // enter action 集

        private StateStatus m_nStatus;   //状态
        private string m_sStateName = "unKnow";    //名称

        private StateMachine.CStateMachine m_Machine;

        public string m_sNextState = String.Empty; //下一状态

        /// <summary>
        /// Declaration order matters here: e_INIT is the default value, so a new state runs Init on
        /// its first update.
        /// </summary>
        public enum StateStatus
        {
            e_INIT,     //初始化
            e_PREPARE,  //准备进入
            e_START,    //开始状态  
            e_RUN,      //执行状态  
            e_END,      //结束状态 
            e_DELETE,   //删除状态 
        };

        #endregion
        #region 接口

        public CState.StateStatus Status
        {
            get { return m_nStatus; }
            set { m_nStatus = value; }
        }

        public string StateName
        {
            get { return m_sStateName; }
            set { m_sStateName = value; }
        }

        public int m_nStateID;

        virtual public int StateID
        {
            get { return m_nStateID; }
            set { m_nStateID = value; }
        }

        public StateMachine.CStateMachine Machine
        {
            get { return m_Machine; }
            set { m_Machine = value; }
        }

        virtual public bool Init() { return true; }
        virtual public bool Prepare() { return true; }
        virtual public void Start() { }
        virtual public void Run() { }
        virtual public void End() { }
        virtual public void Delete() { }

        public virtual void AddCondition(Module_Syntax.CSyntaxItem Item) { }
        public virtual void AddAction(Module_Syntax.CSyntaxItem Item) { }
        public virtual void OnNotify(int nNotifyType, int ParamX, int ParamY, float ParamF) { }
        public virtual void OnLoad() { }
        
        #endregion

        #region 接口定制

        virtual public void UpdateStatus()
        {
            // The base class never advances Status, so a state whose hook leaves Status unchanged
            // repeats that hook on every update. GodBoxEvent, for example, sets e_RUN at the end
            // of a successful Init.
            switch (m_nStatus)
            {
                case StateStatus.e_INIT:
                    Init();
                    break;

                case StateStatus.e_PREPARE:
                    Prepare();
                    break;

                case StateStatus.e_START:
                    Start();
                    break;

                case StateStatus.e_RUN:
                    Run();
                    break;

                case StateStatus.e_END:
                    End();
                    break;

                case StateStatus.e_DELETE:
                    Delete();
                    break;

                default:
                    break;
            }
        }

        public virtual void ToNextState(string sStateName)
        {
            if (string.IsNullOrEmpty(sStateName))
            {
                return;
            }

            if (Machine == null)
            {
                return;
            }

            CState ChangeState = null;
            // An unknown name leaves ChangeState null; the machine's ToNextState then returns and
            // the current state stays in place.
            bool bChange = Machine.GetState(sStateName, out ChangeState);

            // There the target's Status is reset to e_INIT, so its Init runs on the next update;
            // End is not called on the state being left.
            Machine.ToNextState(ChangeState, Machine);
        }

        #endregion
    }
}
