/*
 * The shared contract for operation-style effects; subclasses read IsReverse in Execute to choose
 * the direction.
 */
using System;
using UnityEngine;

public abstract class UIEffect : MonoBehaviour, IOperation
{
    public bool IsReverse = false;
    public abstract bool IsRunning { get; }
    public abstract void Execute(Action<IOperation> callback = null);
    public abstract void Stop();
    public abstract void ToEnd();
}
