/*
 * Runs a loading scene that downloads the pending patch files, plus a fixed set of battle-model
 * assets and the default background music, and then loads the "4Main" level. Start fades out a
 * black mask and queues StartPatch, then WaitMoment. Next dequeues and runs one step at a time,
 * and each step calls Next again when it finishes: StartPatch through the completion handler,
 * WaitMoment after a one-second delay. Once the queue is empty, Next opens the map UI if a party
 * tutorial script is running, and the main UI otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Galnevia.Common;
using LitJson;
using Galnevia.Tutorial;

public class PatchController : MonoBehaviour
{
	public UILabel infoField;
	public UIProgressBar progressBar;
	public GameObject loadingView;
	public GameObject blackMask;
	/// <summary>
	/// Steps run in order through Next, and each one must end by calling Next or the scene stalls.
	/// </summary>
	private Queue<Action> queue;
	/// <summary>
	/// Kept so that RetryHandler can rerun the step that was started last.
	/// </summary>
	private Action currentMethod;
	private MultiLoader downloader;
	private string loadingText;
	public GameObject objFlyingBoat;

	void Start()
	{
		loadingText = ConstDataUtil.GetUIText(362);

		objFlyingBoat.SetActive(false);

		NGUITools.SetActive(blackMask, true);
		TweenAlpha ta = TweenAlpha.Begin(blackMask, 1, 0);
		ta.delay = 0.5f;
		EventDelegate.Add(ta.onFinished, TweenEndHandler, true);
		
		progressBar.value = 0;
		Singleton<AudioManager>.Instance.Clear(0);
		queue = new Queue<Action>();
		queue.Enqueue(StartPatch);
		queue.Enqueue(WaitMoment);
		// The queue must be filled before this call, because Next dequeues at once.
		Next();
	}
	
	private void Next()
	{
		if (queue.Count > 0)
		{
			currentMethod = queue.Dequeue();
			currentMethod();
		}
		else if (TutorialManager.Instance.IsRunning && TutorialManager.Instance.CurrentScript is PartyTutorialScript)
		{
			DNMTools.LoadLevel("4Main", UIName.Map, null, true);
		}
		else
		{
			DNMTools.LoadLevel("4Main", UIName.Main, null, true);
		}
	}

	void OnDestroy()
	{
		if (downloader != null)
		{
			// Stopping here keeps the loader from raising events into this destroyed object.
			downloader.Stop();
			downloader = null;
		}
	}

	private void StartPatch()
	{
		objFlyingBoat.SetActive(true);

		// 免休眠
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
            
		// downloader keeps its value after completion, so a second StartPatch stops the old loader
		// before replacing it.
		if (downloader != null)
		{
			downloader.Stop();
		}

		var patches = Singleton<AssetManager>.Instance.ListPatchFiles();
		if (patches.Length > 0)
		{
			downloader = new MultiLoader();
			downloader.UseLoaderCache = false;
			downloader.OnComplete += PatchCompleteHandler;
			downloader.OnError += PatchErrorHandler;
			downloader.OnProgress += PatchProgressHandler;

			foreach (var item in patches)
			{
				downloader.AddRelativePath(item.Path, AssetType.BYTES, item.Size, false, null);
			}
            
			// 预先下载战斗模型资源
			var mobIds = new int[] 
			{
				170002,
				170003,
				170004,
				170005,
				170006,
				170007,
				170008,
				170009,
				170010,
				170011,
				170012,
				170098
			};
			foreach (var id in mobIds)
			{
				var paths = AssetHelper.GetMobPaths(ConstDataUtil.GetRowData<MOB_DATA>(id));
				// A mob with no paths is skipped, and its model is not prefetched.
				if (paths == null)
					continue;
				foreach(var path in paths)
				{
					downloader.AddRelativePath(path, AssetType.BYTES, null);
				}
			}

			// 默认背景音乐
            downloader.AddRelativePath(AssetHelper.GetBGMPath(ConstDataUtil.DefaultBGM), AssetType.BYTES, null);

			NGUITools.SetActive(loadingView, true);
			downloader.Start(5);
		}
		else
		{
			// With no patch files, the mob and music prefetch is skipped, and the flow saves the
			// diff and moves on at once.
			PatchCompleteHandler();
		}
	}

	void Update()
	{
		if (Time.frameCount % 30 == 0)
		{
			System.GC.Collect();
		}
	}

	private void WaitMoment()
	{
		Invoke("Next", 1);
	}

	private void TweenEndHandler()
	{
		NGUITools.SetActive(blackMask, false);
	}

	private void PatchProgressHandler(float progress)
	{
		progressBar.value = progress;
		// The label is the UI text followed by the counts, so 3 of 12 loaded shows the text then
		// "3/12".
		infoField.text = loadingText + downloader.LoadedNum + "/" + downloader.TotalNum;
	}

	private void PatchCompleteHandler()
	{
		if (downloader != null)
		{
			// With these unsubscribed, a later restart of the same loader cannot call Next a
			// second time.
			downloader.OnComplete -= PatchCompleteHandler;
			downloader.OnError -= PatchErrorHandler;
			downloader.OnProgress -= PatchProgressHandler;
		}

		Singleton<AssetManager>.Instance.SaveDiff();
		// Restores the sleep setting that StartPatch changed to NeverSleep.
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
        
		Next();
	}

	private void PatchErrorHandler(string path, string message)
	{
		Debug.LogWarning("下載失敗, path=" + path + ", err=" + message);
	}

	void RetryHandler(GameObject go)
	{
		if (currentMethod != null)
		{
			currentMethod();
		}
	}

	void RetryPatchHandler(GameObject go)
	{
		if (downloader != null)
		{
			// Restarts the existing loader with argument 1, not the 5 used in StartPatch.
			downloader.Start(1);
		}
		else
		{
			RetryHandler(go);
		}
	}
}
