/*
 * Provides small IOperation building blocks that can be combined. Two wrappers run a plain or
 * one-argument delegate synchronously. A looper runs one operation again each time it completes. A
 * parallel group finishes when its last member reports back, and a sequence starts each member
 * from the previous member's completion. Each composite passes a private handler to its children
 * as their onComplete, so control comes back through those handlers rather than through polling.
 * Members can be added only while the composite is idle, and each composite clears its stored
 * callback before invoking it so that the callback can start it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 呼叫一個回呼函式
/// </summary>
public class CallbackOperation : IOperation
{
	private Action callback;
	public CallbackOperation(Action callback)
	{
		this.callback = callback;
	}
	public bool IsRunning{
		get{
			return true;
		}
	}
	/// <summary>
	/// Runs the delegate and reports completion within the same call, so a sequence holding this
	/// operation moves to its next member before Execute returns.
	/// </summary>
	public void Execute(Action<IOperation> onComplete = null){
		callback();
		if(onComplete != null)
			onComplete(this);
	}
	public void Stop()
	{ }
}

/// <summary>
/// 呼叫一個帶有一個參數的回呼函式
/// </summary>
public class CallbackWithParamOperation<T> : IOperation
{
	private Action<T> callback;
	private T param;
	public CallbackWithParamOperation(Action<T> callback, T param)
	{
		this.callback = callback;
		this.param = param;
	}
	public bool IsRunning{
		get{
			return true;
		}
	}
	public void Execute(Action<IOperation> onComplete = null){
		callback(param);
		if(onComplete != null)
			onComplete(this);
	}
	public void Stop()
	{ }
}

/// <summary>
/// 循環執行某Operation
/// </summary>
public class LoopOperation : IOperation
{
	private IOperation op;
	public LoopOperation(IOperation op)
	{
		this.op = op;
	}
	public bool IsRunning{
		get{
			return op != null && op.IsRunning;
		}
	}
	public void Execute(Action<IOperation> onComplete = null){
		if(op != null)
			LoopHandler(op);
	}
	public void Stop()
	{
		if(op != null)
			op.Stop();
	}

	/// <summary>
	/// Passes itself as the completion handler, so each time the wrapped operation finishes it is
	/// executed again; the chain continues for as long as the wrapped operation keeps calling back.
	/// </summary>
	private void LoopHandler(IOperation target)
	{
		target.Execute(LoopHandler);
	}
}

/// <summary>
/// 同時執行多組IOperation
/// </summary>
public class ParallelOperation : IOperation
{
	private List<IOperation> operationList;
	private int playingNum;

	private Action<IOperation> callback;

	public ParallelOperation(params IOperation[] operations)
	{
		operationList = new List<IOperation>(operations);
	}

	public bool IsRunning{
		get{
			return playingNum != 0;
		}
	}
	/// <summary>
	/// 開始執行
	/// </summary>
	/// <param name="onComplete">完成時的呼叫函式</param>
	public void Execute(Action<IOperation> onComplete = null){
		// The counter is set before any child starts, so children that complete synchronously
		// inside the loop still count down correctly. With three children it goes 3, 2, 1, 0, and
		// the last decrement fires AllComplete; an empty list completes at once.
		callback = onComplete;
		playingNum = operationList.Count;
		if(playingNum != 0)
		{
			foreach(var op in operationList)
				op.Execute(OperationCompleteHandler);
		}
		else
			AllComplete();
	}

	/// <summary>
	/// 加入一次性的Operation
	/// </summary>
	/// <param name="operation"></param>
	public void Add(IOperation operation)
	{
		// Rejects additions while running and ignores an operation that is already listed;
		// AddRange below checks only the running state, so it can add the same operation twice.
		if(IsRunning || operationList.Contains(operation))
			return;
		operationList.Add(operation);
	}
	public void AddRange(IEnumerable<IOperation> list)
	{
		if(IsRunning)
			return;
		operationList.AddRange(list);
	}
	
	/// <summary>
	/// 單一Operation完成時呼叫
	/// </summary>
	/// <param name="operation"></param>
	private void OperationCompleteHandler(IOperation operation)
	{
		// Every child reports through this handler once per run, and only the report that brings
		// the count to zero finishes the group.
		playingNum--;
		if(playingNum == 0)
			AllComplete();
	}

	/// <summary>
	/// 執行完成
	/// </summary>
	private void AllComplete()
	{
		if(callback != null){
			var temp = callback;	//這樣的話，callback再callback中被賦值，不會在此被清空
			callback = null;
			temp(this);
		}
	}

	public void Stop(){
		if(!IsRunning)
			return;
		foreach(var op in operationList)
			op.Stop();
	}
}

/// <summary>
/// Loop through a series of TweenOperations
/// </summary>
public class SequenceOperation : IOperation
{

	public object extra;

	private List<IOperation> operationList;
	private Action<IOperation> callback;
	private bool isPlaying = false;
	private int playingIndex = -1;

	public SequenceOperation(params IOperation[] operations)
	{
		operationList = new List<IOperation>(operations);
	}

	public bool IsRunning{
		get{
			return isPlaying;
		}
	}

	/// <summary>
	/// 開始執行
	/// </summary>
	/// <param name="onComplete">完成時的呼叫函式</param>
	public void Execute(Action<IOperation> onComplete = null){
		callback = onComplete;
		// The index starts at -1 because Next increments before indexing, so index 0 runs first;
		// an empty list goes straight to AllComplete.
		playingIndex = -1;
		isPlaying = true;
		Next();
	}

	/// <summary>
	/// 加入一次性的Operation
	/// </summary>
	/// <param name="operation"></param>
	public void Add(IOperation operation)
	{
		if(IsRunning)
			return;
		operationList.Add(operation);
	}
	public void AddRange(IEnumerable<IOperation> list)
	{
		if(IsRunning)
			return;
		operationList.AddRange(list);
	}

	/// <summary>
	/// 執行下個動作
	/// </summary>
	private void Next()
	{
		playingIndex++;
		if(playingIndex < operationList.Count)
		{
			IOperation op = operationList[playingIndex];
			op.Execute(OperationCompleteHandler);
		}
		else
			AllComplete();
	}
	
	/// <summary>
	/// 單一Operation完成時呼叫
	/// </summary>
	/// <param name="operation"></param>
	private void OperationCompleteHandler(IOperation operation)
	{
		Next();
	}

	/// <summary>
	/// 執行完成
	/// </summary>
	private void AllComplete()
	{
		// Captures the callback and marks the sequence idle before invoking it, so the callback
		// sees IsRunning as false and can call Execute again without its new state being wiped.
		var temp = callback;
		Clean();
		isPlaying = false;
		if(temp != null){
			temp(this);
		}
	}
	
	public void Stop(){
		if(!IsRunning)
			return;
		foreach(var op in operationList)
			op.Stop();
		Clean();
		isPlaying = false;
	}

	private void Clean()
	{
		callback = null;
		playingIndex = -1;
	}
}
