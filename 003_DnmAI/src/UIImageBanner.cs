/*
 * Turns a list of image URLs or BannerInfo objects into a horizontally scrolling, auto-advancing
 * banner. Show downloads every image through MultiLoader. CheckCreated holds the view back until
 * the loader stops running. LoadCompleteHandler then builds one UITexture per loaded image and,
 * when there are several, appends a copy of the first one. That copy lets Next and Last wrap
 * around by jumping instantly between two identical frames before springing to the neighbour. A
 * delayed Invoke of Next drives auto play, and every move restarts that timer.
 */
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
using Galnevia.Common;
using DivinaMProtocol.Common;

/// <summary>
/// 圖片橫幅
/// </summary>
[RequireComponent(typeof(UIScrollView))]
public class UIImageBanner : UIView
{
	/// <summary>
	/// 圖片橫幅的動畫時間
	/// </summary>
	public float duration = 1f;
	/// <summary>
	/// 動畫強度
	/// </summary>
	public float springStrength = 8;
	/// <summary>
	/// 圖片寬度
	/// </summary>
	public int imageWidth;
	/// <summary>
	/// 圖片高度
	/// </summary>
	public int imageHeight;
	
	/// <summary>
	/// Grid created in Awake that holds every banner texture. Its cell size is the image size.
	/// </summary>
	private UIGrid imageGrid;
	
	private bool isPlaying;
	private MultiLoader loader;
	private List<BannerInfo> bannerInfos;
	
	/// <summary>
	/// Loaded slots in display order, ending with the duplicate of the first when there are two or
	/// more. Null before loading and after Clean.
	/// </summary>
	private List<Transform> imageList;
	
	private int imageIdx;
	private SpringPanel springPanel;
	/// <summary>
	/// Panel start position recorded in Awake, which MoveToFirst restores.
	/// </summary>
	private Vector3 panelPos;
	
	[SerializeField]
	private PageContainer pageContainer;// 分頁指示器
	
	/// <summary>
	/// 面板是否在移動中
	/// </summary>
	/// <value><c>true</c> if this instance is moving; otherwise, <c>false</c>.</value>
	public bool IsMoving
	{
		// True while the SpringPanel started by TweenToIndex is still enabled.
		get
		{
			return (springPanel != null && springPanel.enabled);
		}
	}
	/// <summary>
	/// 橫幅是否正在自動播放來源
	/// </summary>
	/// <value><c>true</c> if this instance is playing; otherwise, <c>false</c>.</value>
	public bool IsPlaying
	{
		get
		{
			return isPlaying;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();

		//建立圖集型態UIGrid組件
		imageGrid = NGUITools.AddChild<UIGrid>(cachedGameObject);
		imageGrid.cellWidth = imageWidth;
		imageGrid.cellHeight = imageHeight;
		
		panel.clipping = UIDrawCall.Clipping.SoftClip;
		// The soft clip region is exactly one image, so only the current slot is visible.
		panel.baseClipRegion = new Vector4(0, 0, imageWidth, imageHeight);
		
		panelPos = panel.cachedTransform.localPosition;
	}
	
	private void OnDestroy()
	{
		StopDownload();
	}
	
	/// <summary>
	/// 取圖片的索引值.
	/// </summary>
	/// <returns>The image index.</returns>
	public int getImageIdx()
	{
		if (imageList == null)
		{
			return -1;
		}
		
		// The duplicate last slot maps to page 0. With slots A, B, C, A', an imageIdx of 3 reports
		// 0.
		return imageIdx >= (imageList.Count - 1) ? 0 : imageIdx;
	}
	
	/// <summary>
	/// Returns null for an index outside imageList instead of throwing.
	/// </summary>
	public UIImageBannerRenderer getImageObj(int imageIdx)
	{
		if (imageIdx < 0)
		{
			return null;
		}
		
		if (imageIdx >= imageList.Count)
		{
			return null;
		}
		
		return imageList[imageIdx].GetComponent<UIImageBannerRenderer>();
	}
	
	/// <summary>
	/// 儲存圖片資訊並開始從網址下載圖片
	/// </summary>
	/// <param name='data'></param>
	public override void Show(object data = null, System.Action<UIView> callback = null, bool useTransition = true)
	{
		// Clears old images, downloads and timers before anything new is built.
		Clean();
		
		if (data is List<string>)
		{
			bannerInfos = new List<BannerInfo>();
			
			List<string> urlList = data as List<string>;
			for (int i = 0; i < urlList.Count; ++i)
			{
				bannerInfos.Add(new BannerInfo { ImageURL = urlList[i] });
			}
		}
		else if (data is List<BannerInfo>)
		{
			bannerInfos = data as List<BannerInfo>;
		}
		else
		{
			Debug.LogError("資料型態不符：" + data.GetType().ToString());
		}
		
		// The loader is created only when there is at least one URL. With none, CheckCreated
		// passes at once and the banner stays empty.
		if (bannerInfos != null && bannerInfos.Count > 0)
		{
			loader = new MultiLoader();
			loader.AvoidBrowserCache = false;
			foreach (BannerInfo bannerInfo in bannerInfos)
			{
				loader.AddURL(bannerInfo.ImageURL, AssetType.TEXTURE);
			}
			
			loader.UseLoaderCache = true;
			loader.OnComplete += LoadCompleteHandler;
			loader.Start(3);
		}
		
		base.Show(data, callback, useTransition);
	}
	
	/// <summary>
	/// Runs after the show completes, so the page dots and auto play see the built image list.
	/// </summary>
	protected override void OnShowLater()
	{
		UpdatePageContainer();
		
		PlayBanner();
	}
	
	protected override void OnHide()
	{
		Clean();
	}
	
	/// <summary>
	/// 檢查是否在Show()時tween結束
	/// </summary>
	/// <returns></returns>
	public override bool CheckCreated()
	{
		return base.CheckCreated() && (loader == null || !loader.IsRunning);
	}
	
	/// <summary>
	/// 停止圖片的下載程序
	/// </summary>
	void StopDownload()
	{
		if (loader == null)
		{
			return;
		}
		
		// The handler is removed before stopping, so a stopped download never builds images.
		// Nulling the loader lets CheckCreated pass.
		loader.OnComplete -= LoadCompleteHandler;
		loader.UnloadAndStop(true);
		loader = null;
	}
	
	/// <summary>
	/// 圖片下載完成的事件處理函式
	/// 
	/// 此處產生UITexture來包覆例使原有texture並加入下方的UIImageBannerRenderer來實現多型態的
	/// UIImageBanner使用情況
	/// </summary>
	private void LoadCompleteHandler()
	{
		GameObject container = imageGrid.gameObject;
		System.Action<BannerInfo> drawBannerFunction = delegate(BannerInfo bannerInfo)
		{
			Texture2D loadedTexture = loader.GetContentFromCache(bannerInfo.ImageURL) as Texture2D;
			// Images missing from the loader cache are skipped, so imageList can be shorter than
			// bannerInfos.
			if (loadedTexture == null)
			{
				return;
			}
			
			UITexture texBanner = NGUITools.AddChild<UITexture>(container);
			texBanner.width = (int)imageGrid.cellWidth;
			texBanner.height = (int)imageGrid.cellHeight;
			texBanner.mainTexture = loadedTexture;
			
			UIImageBannerRenderer bannerRenderer = texBanner.gameObject.AddComponent<UIImageBannerRenderer>();
			bannerRenderer.bannerInfo = bannerInfo;
			
			imageList.Add(texBanner.cachedTransform);
		};
		
		imageList = new List<Transform>();
		foreach (BannerInfo bannerInfo in bannerInfos)
		{
			drawBannerFunction(bannerInfo);
		}
		
		// The duplicate of the first slot is added only when there is more than one image; a
		// single image gets no wrap copy.
		if (imageList.Count > 1)
		{
			drawBannerFunction(imageList[0].GetComponent<UIImageBannerRenderer>().bannerInfo);
		}
		
		imageGrid.Reposition();
	}
	
	/// <summary>
	/// 清除橫幅裡容器內的圖片
	/// </summary>
	public void Clean()
	{
		StopDownload();
		PauseBanner();
		
		if (springPanel != null)
		{
			springPanel.enabled = false;
		}
		
		Transform trFirstChild = imageGrid.transform;
		// Destroys the first child until none remain. This relies on each destroyed child leaving
		// the grid at once so childCount drops.
		while (trFirstChild.childCount > 0)
		{
			NGUITools.Destroy(trFirstChild.GetChild(0).gameObject);
		}
		imageList = null;
		
		MoveToFirst();
	}
	
	/// <summary>
	/// 自動播放圖片橫幅
	/// </summary>
	public void PlayBanner()
	{
		// Auto play needs the view created and not already playing, and it always restarts from
		// the first slot.
		if (!CheckCreated() || isPlaying)
		{
			return;
		}
		isPlaying = true;
		
		MoveToFirst();
		
		//如果有兩張以上圖片，自動切換
		if (imageList != null && imageList.Count > 1)
		{
			Invoke("Next", duration);
		}
	}
	
	/// <summary>
	/// 暫停自動播放圖片橫幅
	/// </summary>
	public void PauseBanner()
	{
		if (!isPlaying)
		{
			return;
		}
		isPlaying = false;
		
		// 取消自動播放
		CancelInvoke("Next");
	}
	
	private void UpdatePageContainer()
	{
		if (pageContainer == null)
		{
			return;
		}
		
		// The duplicate slot is not counted as a page. Four slots give three dots, and fewer than
		// two pages hide the indicator.
		int imageCount = (imageList == null) ? 0 : (imageList.Count - 1);
		if (imageCount > 1)
		{
			pageContainer.CachedGameObject.SetActive(true);
			pageContainer.SetData(imageCount, getImageIdx());
		}
		else
		{
			pageContainer.CachedGameObject.SetActive(false);
		}
	}
	
	private void TweenToIndex(int index)
	{
		if (index < 0 || index >= imageList.Count)
		{
			return;
		}
		imageIdx = index;
		
		Vector3 targetPos = imageList[imageIdx].localPosition;
		// The panel moves opposite to the child, so a slot at x 1280 needs the panel at x -1280.
		targetPos.x *= -1;
		
		springPanel = SpringPanel.Begin(cachedGameObject, targetPos, springStrength);
		
		if (pageContainer != null)
		{
			pageContainer.SelectedIndex = getImageIdx();
		}
		
		// 刷新自動播放時間
		CancelInvoke("Next");
		// Rescheduled only while playing, so a manual move does not restart a paused banner.
		if (isPlaying)
		{
			Invoke("Next", duration);
		}
	}
	
	/// <summary>
	/// 跳至上一張圖片
	/// </summary>
	public void Last()
	{
		if (imageList == null || imageList.Count <= 1)
		{
			return;
		}
		
		// 假如目前是第一張且我們要上一張，所以我們跳至尾端
		if (imageIdx == 0)
		{
			MoveToFinal();
		}
		
		// From slot 0 of A, B, C, A', MoveToFinal first jumps unseen to A' at 3, so the tween goes
		// to C at 2 rather than to -1.
		TweenToIndex(imageIdx - 1);
		
		// 刷新自動播放時間
		CancelInvoke("Next");
		if (isPlaying)
		{
			Invoke("Next", duration);
		}
	}
	
	/// <summary>
	/// 跳至下一張圖片
	/// </summary>
	public void Next()
	{
		if (imageList == null || imageList.Count <= 1)
		{
			return;
		}
		
		// 假如目前是最後一張且我們要下一張，所以我們跳至頭端
		if (imageIdx == (imageList.Count - 1))
		{
			// From the duplicate A' at 3, the jump to the identical A at 0 is invisible, and the
			// tween then moves to B at 1.
			MoveToFirst();
		}
		
		TweenToIndex(imageIdx + 1);
		
		// 刷新自動播放時間
		CancelInvoke("Next");
		if (isPlaying)
		{
			Invoke("Next", duration);
		}
	}
	
	/// <summary>
	/// 移動到容器尾端
	/// </summary>
	private void MoveToFinal()
	{
		// Shifting the transform left by dist and the clip offset right by the same amount keeps
		// the clip region over the last cell. With a cell width of 640 and 4 slots, dist is 1920.
		float dist = imageGrid.cellWidth * (imageList.Count - 1);
		panel.clipOffset = new Vector2(dist, panel.clipOffset.y);

		Vector3 position = panel.cachedTransform.localPosition;
		panel.cachedTransform.localPosition = new Vector3(-dist, position.y, position.z);
		
		imageIdx = imageList.Count - 1;
		
		if (pageContainer != null)
		{
			pageContainer.SelectedIndex = getImageIdx();
		}
	}
	
	/// <summary>
	/// 移動到容器頭端
	/// </summary>
	public void MoveToFirst()
	{
		// Resets both the clip offset and the transform, undoing MoveToFinal's paired shift.
		panel.clipOffset = Vector3.zero;
		panel.cachedTransform.localPosition = panelPos;
		
		imageIdx = 0;
		
		if (pageContainer != null)
		{
			pageContainer.SelectedIndex = getImageIdx();
		}
	}
	
	/// <summary>
	/// In the editor only, draws a translucent blue box the size of one image to show the banner's
	/// area.
	/// </summary>
	private void OnDrawGizmos()
	{
		if (Application.isPlaying)
		{
			return;
		}
		
		Gizmos.matrix = this.transform.localToWorldMatrix;
		Gizmos.color = new Color(0, 0, 1, 0.5f);
		Gizmos.DrawCube(Vector3.zero, new Vector3(imageWidth, imageHeight));
		Gizmos.color = Color.white;
	}
}
