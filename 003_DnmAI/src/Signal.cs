using System;
using System.Collections.Generic;

/// <summary>
/// Handlers are kept in descending priority order, and each handler can be registered only once.
/// </summary>
public class Signal<T> : IDisposable
{
	private List<SignalData<T>> dataList;
	
	public Signal ()
	{
		dataList = new List<SignalData<T>>();
	}
	
	private bool isExecuting;
	private List<SignalData<T>> removeList;
	public int Count	{ get {return dataList.Count;}	}
	
	/// <summary>
	/// 加入事件
	/// </summary>
	/// <param name="handler">
	/// 處理方法
	/// </param>
	/// <param name="priority">
	/// 優先級：愈高的愈先處理
	/// </param>
	/// <param name="isOnce">
	/// 是否只作用一次
	/// </param>
	public void AddHandler(Action<T> handler,int priority = 0,bool isOnce = false)
	{
		if(Contains(handler))
		{
			return;
		}
		
		var newData = new SignalData<T>(handler,priority,isOnce);
		int length = dataList.Count;
		if(length!=0)
		{
			bool isInserted = false;
			for(int i = 0;i<length;i++)
			{
				SignalData<T> data = dataList[i];
				// Using >= puts a new handler before existing ones of equal priority; e.g. adding
				// priority 0 to [5, 0] gives [5, new 0, old 0].
				if(newData.priority>=data.priority)
				{
					dataList.Insert(i,newData);
					isInserted = true;
					break;
				}
			}
			if(!isInserted)
			{
				dataList.Add(newData);
			}
		}
		else
		{
			dataList.Add(newData);
		}
	}
	
	/// <summary>
	/// 移除事件
	/// </summary>	
	public void RemoveHandler(Action<T> handler)
	{
		if(dataList==null)
		{
			return;
		}
		
		int length = dataList.Count;
		for(int i = 0;i<length;i++)
		{
			SignalData<T> data = dataList[i];
			if(data.handler.Equals(handler))
			{
				// During Dispatch removal is queued until all handlers have run, so a removed
				// handler later in the list still runs this pass.
				if(isExecuting)
				{
					if(removeList==null)
					{
						removeList = new List<SignalData<T>>();
					}
					removeList.Add(data);
				}
				else
				{
					dataList.RemoveAt(i);
				}
				break;
			}
		}
	}
	
	public void Dispatch(T param)
	{
		if(dataList.Count==0)
		{
			return;
		}
		
		isExecuting = true;
		
		// 當發送事件的程式內又add/remove事件時
		// 為避免引發foreach錯誤，所以作出一個副本
		var args = new List<SignalData<T>>(dataList);
		// Handlers added during this pass are not in the copy and wait for the next Dispatch.
		int length = args.Count;
		for(int i = 0;i<length;i++)
		{
			SignalData<T> data = args[i];
			data.handler(param);
			
			// 判斷觸發一次
			if(data.isOnce)
			{
				if(removeList==null)
				{
					removeList = new List<SignalData<T>>();
				}
				removeList.Add(data);
			}
		}
		
		// One-shot handlers and removals queued during the pass are taken out here.
		if(removeList!=null)
		{
			int removeSize = removeList.Count;
			for(int i = 0;i<removeSize;i++)
			{
				dataList.Remove(removeList[i]);
			}
			
			removeList = null;
		}
		
		isExecuting = false;
	}
	
	/// <summary>
	/// 檢查是否已註冊事件
	/// </summary>
	public bool Contains(Action<T> handler)
	{
		foreach(var item in dataList)
		{
			if(item.handler.Equals(handler))
			{
				return true;
			}
		}		
		return false;
	}
	
	public void Dispose ()
	{
		dataList = null;
	}
}

/// <summary>
/// Event data.
/// </summary>
class SignalData<T>
{
	/// <summary>
	/// Initializes a new instance of the <see cref="SignalData{T}"/> class.
	/// </summary>
	/// <param name="handler">Handler.</param>
	/// <param name="priority">Priority.</param>
	/// <param name="isOnce">If set to <c>true</c> is once.</param>
	public SignalData(Action<T> handler,int priority,bool isOnce)
	{
		this.handler = handler;
		this.priority = priority;
		this.isOnce = isOnce;
	}
	
	/// <summary>
	/// 事件委派方法
	/// </summary>
	public Action<T> handler;
	
	/// <summary>
	/// 優先度
	/// </summary>
	public int priority;
	
	/// <summary>
	/// 只觸發一次
	/// </summary>
	public bool isOnce;
}
