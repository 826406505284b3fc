/*
 * Defines a gallery entry, a notify type for gallery changes, and a generic container that groups
 * NotifyInfo objects by an Int64 identifier. Add creates the dictionary on first use. It then
 * either adds to the existing entry for the identifier or builds a new entry.
 */
using System;
using System.ComponentModel;
using JsonFx.Json;
using System.Collections.Generic;

namespace DivinaMProtocol.Common
{
	//每個圖鑑的結構
	[Serializable]
	public class GalleryData
	{
		[JsonName("a")]
        [DefaultValue(0)]
		public int m_iGalleryID;
		[JsonName("b")]
        [DefaultValue(0)]
		public Int16 m_iFragment;			//圖鑑碎片
	}

	//負責發送那些服務器端在響應客戶端前要額外發送的非響應通知消息
	[Serializable]
	public class NotifyGalleryInfo : NotifyInfo<Int32>
	{
		public enum NotifyType : Int16
		{
			Stack = 0, 
		};
	}
	
	//方便處裡同一時間大量數值, 選用Dictionary類型
	[Serializable]
	public class MutipleNotifyInfo<T, U> : System.IDisposable where T : NotifyInfo<U>
	{		
		[JsonName("_b")]
		[DefaultValue(null)]
		public Dictionary<string, T> dicMultipleNotifyInfo;
		
		/// <summary>
		/// Keys by identify.ToString(), so 42 is stored as "42". A new T comes from
		/// Activator.CreateInstance, which needs a public parameterless constructor; the generic
		/// constraint does not require one, so a missing constructor only fails at run time.
		/// </summary>
		public void Add(Int64 identify, object type, U value)
		{
			if (dicMultipleNotifyInfo == null)
			{
				dicMultipleNotifyInfo = new Dictionary<string, T>();
			}
			
			if (dicMultipleNotifyInfo.ContainsKey(identify.ToString()))
			{
				T info = dicMultipleNotifyInfo[identify.ToString()];
				info.Add(type, value);
			}
			else
			{
				T info = (T)Activator.CreateInstance(typeof(T));
				info.Add(type, value);
				dicMultipleNotifyInfo.Add(identify.ToString(), info);
			}
		}
		
		/// <summary>
		/// Does nothing if Add was never called, because the dictionary is still
		/// null.
		/// </summary>
		public void Dispose()
		{
			if (dicMultipleNotifyInfo != null)
				dicMultipleNotifyInfo.Clear();
		}
	}
}
