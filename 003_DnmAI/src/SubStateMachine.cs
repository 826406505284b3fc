/*
 * Runs a MonoBehaviour-hosted state machine whose states are plain objects registered under int
 * keys; each frame only the current state's Update is called. ChangeState ends the current state
 * before beginning the new one, and OnDestroy ends whichever state is current. States reach back
 * to their machine to switch state and to run coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract  class BaseStateMechine: MonoBehaviour
{
    private BaseSubState m_currentState;    
    private Dictionary<int, BaseSubState> states = new Dictionary<int, BaseSubState>();

    public  void Awake()
    {
        Begin();
    }

    public void Update()
    {
        if (m_currentState!=null)
        {
            m_currentState.Update();
        }
    }

    public void OnDestroy()
    {
        End();
    }

    public virtual void Begin()
    {

    }

    public virtual  void End()
    {
        if (m_currentState != null)
            m_currentState.End();
    }
    
    
    public void ChangeState(int stateKey)
    {
        // The old state is ended even when the key is unknown; it then stays current and keeps
        // receiving Update.
        if (m_currentState!=null)
            m_currentState.End();
        if (states.ContainsKey(stateKey))
        {
            BaseSubState newKey = states[stateKey];
            m_currentState= newKey;
            m_currentState.Begin();
        }
    }

    public BaseSubState GetState(int stateKey)
    {
        // Throws KeyNotFoundException for an unregistered key; AddState likewise throws on a
        // duplicate key.
        return states[stateKey];
    }

    public void AddState(int stateKey,BaseSubState baseState)
    {
        states.Add(stateKey, baseState);
    }

    public void RemoveState(int stateKey)
    {
        states.Remove(stateKey);
    }

    public void RemoveAllStates()
    {
        states.Clear();
    }

    

   
}


public abstract class BaseSubState
{
    protected BaseStateMechine m_StateMachine;
   

    public abstract void Begin();


    public abstract void Update();


    public abstract void End();


    public BaseSubState(BaseStateMechine stateMechine)
    {
        m_StateMachine = stateMechine;
    }

    public void ChangeState(int stateKey)
    {
        m_StateMachine.ChangeState(stateKey);
    }

    public BaseSubState GetState(int stateKey)
    {
       return m_StateMachine.GetState(stateKey);
    }

    public Coroutine StartCoroutine(IEnumerator coroutine)
    {
       return m_StateMachine.StartCoroutine(coroutine);        
    }

    /// <summary>
    /// Stops every coroutine on the machine, including those started by other states.
    /// </summary>
    public void StopAllCorountines()
    {
        m_StateMachine.StopAllCoroutines();
    }

}
