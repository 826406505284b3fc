using UnityEngine;
using System;

/// <summary>
/// 下載Token
/// </summary>
public class AssetToken : IAssetToken
{
	/// <summary>
	/// 下載完成事件
	/// </summary>
	public event Action<IAssetToken> OnComplete;

	/// <summary>
	/// 下載進度訊息
	/// </summary>
	public event Action<IAssetToken, float> OnProgress;

	/// <summary>
	/// 下載發生錯誤
	/// </summary>
	public event Action<IAssetToken, string> OnError;

	/// <summary>
	/// 暫存的物件
	/// </summary>
	public object extra {get;set;}

	/// <summary>
	/// 下載相關物件
	/// </summary>
	public WWW www;
	public float timeLeft;

    public ThreadPriority Priority;

	/// <summary>
	/// 資源相對路徑名稱
	/// </summary>
	private string path;

	/// <summary>
	/// 內部用於記錄進度，讓Progress事件不要過度頻繁發生
	/// </summary>
	private float prevProgress;

	/// <summary>
	/// 資料讀取進度
	/// </summary>
	private float progress;

	/// <summary>
	/// 下載後要回傳的物件
	/// </summary>
	private object content;

	/// <summary>
	/// 原始檔案大小
	/// </summary>
	private int size;

	/// <summary>
	/// 重試次數
	/// </summary>
	public int retryCount;

	/// <summary>
	/// 讀取檔案類型
	/// </summary>
	private AssetType type;

	/// <summary>
	/// 資料型態
	/// </summary>
	private Type unityAssetType;

	/// <summary>
	/// 是否回傳的檔於要儲存起來
	/// </summary>
	public bool isSaveToLocal;

	/// <summary>
	/// 是否儲存到快取裡
	/// </summary>
	public bool isSaveToCache;

	/// <summary>
	/// 是否已完成下載
	/// </summary>
	private bool isDone;

	/// <summary>
	/// 是否已取消下載
	/// </summary>
	private bool isCancel;

	/// <summary>
	/// 被其他物件參考的次數
	/// </summary>
	public int referenceCount;

	/// <summary>
	/// 錯誤訊息
	/// </summary>
	private string error;

	/// <summary>
	/// 下載進度
	/// </summary>
	public float Progress
	{
		get{
			return progress;
		}
	}

	/// <summary>
	/// 資源路徑
	/// </summary>
	public string Path
	{
		get{
			return path;
		}
	}

	/// <summary>
	/// 檢查是否下載已完成
	/// </summary>
	public bool IsDone
	{
		get{
			return isDone;
		}
	}

	/// <summary>
	/// 檢查是否已經被取消
	/// </summary>
	public bool IsCancel
	{
		get{
			return isCancel;
		}
	}

	/// <summary>
	/// 下載後的結果
	/// </summary>
	public object Content
	{
		get{
			return content;
		}
		set{
			content = value;
		}
	}

	/// <summary>
	/// 原始檔案大小
	/// </summary>
	public int Size
	{
		get{
			return size;
		}
	}

	/// <summary>
	/// 讀取檔案類型
	/// </summary>
	public AssetType Type
	{
		get{
			return type;
		}
	}

	/// <summary>
	/// 特定型態的物件型態
	/// </summary>
	public Type UnityAssetType
	{
		get{
			return unityAssetType;
		}
	}

	/// <summary>
	/// 下載或轉換中的錯誤訊息
	/// </summary>
	public string Error
	{
		get{
			return error;
		}
		set{
			error = value;
		}
	}

	/// <summary>
	/// 建構子
	/// </summary>
	/// <param name="path">資源路徑</param>
	/// <param name="type">讀取檔案類型</param>
	/// <param name="size">原始檔案大小</param>
	/// <param name="unityAssetType">要資料型態(預設為空)</param>
	public AssetToken(string path, AssetType type, int size, Type unityAssetType = null)
	{
		this.path = path;
		this.type = type;
		this.size = size;
		this.unityAssetType = unityAssetType;
	}

	/// <summary>
	/// 設定下載進度
	/// </summary>
	/// <param name="progress">Progress.</param>
	public void ProgressHandler(float progress)
	{
		// Repeated values are dropped so listeners hear each progress value only once in a row.
		if(progress.Equals(prevProgress)){
			return;
		}

		this.progress = progress;
		if(OnProgress != null){
			OnProgress(this, Progress);
		}
		prevProgress = progress;
	}

	/// <summary>
	/// 下載完成事件處理
	/// </summary>
	public void CompleteHandler()
	{
		isDone = true;

		if(string.IsNullOrEmpty(error))
		{
			// 直接回呼並清除資料 (CompleteHandler)
			Action<IAssetToken> action = this.OnComplete;
			this.Clean();

			if(action != null)
			{
				action(this);
			}
		}
		else
		{
			Action<IAssetToken, string> action = OnError;
			Clean();
			if(action != null){
				action(this, error);
			}
		}
	}

	/// <summary>
	/// 停止下載
	/// </summary>
	public void Stop()
	{
		isCancel = true;
		Clean();
	}

	/// <summary>
	/// 清除資訊
	/// </summary>
	public void Clean()
	{
		OnComplete = null;
		OnError = null;
		OnProgress = null;

		if(www != null){
			www.Dispose();
			www = null;
		}
	}

	/// <summary>
	/// 移除指定物件註冊的回呼
	/// </summary>
	/// <param name="target"></param>
	public void RemoveCallback(System.Object target) {

		// 移除 complete 訊息
		Delegate[] delegateCompleteCallbackList = this.OnComplete != null ? this.OnComplete.GetInvocationList() : null;
        
        if(delegateCompleteCallbackList != null)
        {
           foreach (Delegate item_callback in delegateCompleteCallbackList )
           {
               // Only delegates whose target is this exact object are removed; static handlers
               // have a null Target and match a null target.
               if(item_callback.Target == target)
               {
               this.OnComplete -= (Action<IAssetToken>)item_callback;
               }
           }
        }

        // 移除 Error 訊息
        Delegate[] delegateErrorCallbackList = this.OnError != null ? this.OnError.GetInvocationList() : null;

        if(delegateErrorCallbackList != null)
        {
            foreach(Delegate item_callback in delegateErrorCallbackList)
            {
                if(item_callback.Target == target)
                {
                    this.OnError -= (Action<IAssetToken, string>)item_callback;
                }
            }
        }

        // 移除 Progress 訊息
        Delegate[] delegateProgressCallbackList = this.OnProgress != null ? this.OnProgress.GetInvocationList() : null;

        if(delegateProgressCallbackList != null)
        {
            foreach(Delegate item_callback in delegateProgressCallbackList)
            {
                if(item_callback.Target == target)
                {
                    this.OnProgress -= (Action<IAssetToken, float>)item_callback;
                }
            }
        }       
	}
}
