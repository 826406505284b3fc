/*
 * Base class for NGUI panels that open and close with optional show and hide effects. Show runs
 * the subclass OnShow either at once or, when UseCreationCheck is set, in a coroutine. That
 * coroutine hides the panel by moving it along z, waits until creation is confirmed and frame
 * times settle, then reveals it. Completion reaches the caller's callback through ShowEndHandler
 * or HideEndHandler, which also restore the panel's static-widget flag that is turned off during
 * transitions. Stop cancels whatever is pending and is called at the start of both Show and Hide.
 * UIViewContainer extends this to child views, sharing depth offsets and creation checks with
 * them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UIPanel))]
public class UIView : MonoBehaviour
{
	private const int MAX_WAIT_FRAME = 120;
	/// <summary>
	/// 最少等待畫面，讓NGUI更新表格使用。
	/// </summary>
	private const int MIN_WAIT_FRAME = 5;
	public UIEffect ShowEffect;
	public UIEffect HideEffect;
	public bool AutoReverse = false;
	public bool AutoDeactive = true;
	public bool UseCreationCheck = false;
	/// <summary>
	/// Panel的widgetsAreStatic值
	/// </summary>
	private bool isStatic = false;

	[HideInInspector]
	public bool IsCloseable = false;
	
	/// <summary>
	/// 目前UI是否在開啟狀態中。
	/// </summary>
	public virtual bool IsOpened {
		get { return isOpened; }
	}

	/// <summary>
	/// UIPanel的參考
	/// </summary>
	public UIPanel Panel {
		get { return panel; }
	}

	/// <summary>
	/// UI是否正在顯示中
	/// </summary>
	public virtual bool IsVisible {
		// Hiding moves the panel to z = 3000 instead of changing alpha. The position before hiding
		// is saved and restored when the panel is shown again.
		get { return cachedTransform.localPosition.z != hiddenPosZ; }
		set {
			if (IsVisible == value)
				return;
			if(value)
			{
				cachedTransform.localPosition = defaultPos;
			}
			else
			{
				defaultPos = cachedTransform.localPosition;
				cachedTransform.localPosition = new Vector3(0, 0, hiddenPosZ);
			}
		}
	}
	
	/// <summary>
	/// UI是否被銷毀
	/// </summary>
	public bool IsDestroyed {
		get {
			return cachedGameObject == null;
		}
	}

	/// <summary>
	/// UI關閉時開始, 直到轉場完成之前, 為true
	/// </summary>
	/// <value><c>true</c> if this instance is transiting; otherwise, <c>false</c>.</value>
	public virtual bool IsTransiting {
		get {
			if(!isViewCreated)
				return true;
			// A view that stays active after closing, because AutoDeactive is off, is also
			// reported as transiting.
			if(!AutoDeactive && cachedGameObject.activeSelf && !isOpened)
				return true;
			if(ShowEffect != null && ShowEffect.IsRunning)
				return true;
			if(HideEffect != null && HideEffect.IsRunning)
				return true;
			return false;
		}
	}

	public int DefaultDepth {
		get { return defaultDepth; }
	}

	public virtual int Depth{
		get{ return panel.depth; }
		set{ panel.depth = value; }
	}
	
	public void ResetDepth(){
		panel.depth = defaultDepth;
	}

	public event Action<UIView, string> ErrorEvent;

	private bool isOpened = false;
	private Action<UIView> callback;

	protected UIPanel panel;
	private int defaultDepth = 0;
	private Vector3 defaultPos;
	protected bool started = false;
	private bool isViewCreated = false;

	protected Transform cachedTransform;
	protected GameObject cachedGameObject;
	private float hiddenPosZ = 3000;

	private bool useTransition = true;//是否使用轉場，暫時給PVP使用

	protected virtual void Awake()
	{
		cachedTransform = transform;
		cachedGameObject = gameObject;
		panel = GetComponent<UIPanel>();
		defaultDepth = panel.depth;
		defaultPos = cachedTransform.localPosition;
		isStatic = panel.widgetsAreStatic;
		OnReset();
	}

	protected virtual void Start()
	{
		started = true;
	}

	public virtual void Show(object data = null, Action<UIView> callback = null, bool useTransition = true)
	{
		// If a parent is inactive, the view still is not active in the hierarchy, so Show returns
		// without running OnShow or the callback.
		if(!cachedGameObject.activeSelf)
			NGUITools.SetActive(gameObject, true, false);
		if(!cachedGameObject.activeInHierarchy)
			return;

		Stop();
		this.useTransition = useTransition;
		panel.widgetsAreStatic = false;
		this.callback = callback;
		isViewCreated = false;
		
		if(UseCreationCheck) {
			// Started by name so that Stop can cancel it with StopCoroutine by the same name.
			StartCoroutine("StartShowView", data);
		}
		else {
			ShowUI(data);
			isViewCreated = true;
			isOpened = true;
			if(ShowEffect != null)
			{
				ShowEffect.IsReverse = false;
				ShowEffect.Execute(ShowEndHandler);
				if(!useTransition)
					ShowEffect.ToEnd();
			}
			else
				ShowEndHandler();
		}
	}

	/// <summary>
	/// 開始轉場效果
	/// </summary>
	/// <returns>The show view.</returns>
	/// <param name="data">Data.</param>
	IEnumerator StartShowView(object data) {

		IsVisible = false;
		while(!CheckCreated())
			yield return new WaitForEndOfFrame();
		
		//計算每秒需要多久時間
		float targetTime = Mathf.Ceil((1.0f / Application.targetFrameRate) * 100) / 100;
		
		ShowUI(data);
		if (!isViewCreated)
		{
			// Fix UIGrid 等功能不能在OnShow後立即執行, 導致顯示後才更新
			// 拿來墊時間的, 讓垃圾回收(GC)有時間回收
			float prevTime = Time.realtimeSinceStartup;
			int frameCount = 0;
				
			frameCount = 0;
			// Waits through at least six end-of-frame yields, then stops at the first frame that
			// took no longer than the target, capped at 120 frames.
			while(frameCount < MAX_WAIT_FRAME) {
				yield return new WaitForEndOfFrame();
				float nowTime = Time.realtimeSinceStartup;
				if(frameCount >= MIN_WAIT_FRAME) {
					if(targetTime < 0 || nowTime-prevTime <= targetTime) {
						break;
					}
				}
				prevTime = nowTime;
				++frameCount;
			}
			
			if(frameCount >= MAX_WAIT_FRAME)
				Debug.Log("介面生成逾時, view="+cachedGameObject.name);
			
			//強制進行表格的更新
			panel.Invalidate(true);
			yield return new WaitForEndOfFrame();
			/*
			 * 原本用Alpha, 但會移動1px, 導致演出資訊UI上下抖動
			 * 所以改用Z軸移動
			 */
			IsVisible = true;
			isOpened = true;
			isViewCreated = true;
			if(ShowEffect != null)
			{
				ShowEffect.IsReverse = false;
				ShowEffect.Execute(ShowEndHandler);
				if(!useTransition)
					ShowEffect.ToEnd();
			}
			else
				ShowEndHandler();
		}
	}

	protected void ShowEndHandler(IOperation op = null)
	{
		var temp = callback;		//這樣的話，callback再callback中被賦值，不會在此被清空
		callback = null;
		if(temp != null)
		{ temp(this); }
		// OnShowLater runs after the callback, and its exceptions are logged and passed to
		// ErrorEvent instead of escaping into the effect's completion chain.
		try
		{
			OnShowLater();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			DispatchError(e.Message);
		}
		panel.widgetsAreStatic = isStatic;
		panel.Invalidate(true);
	}

	private void HideEndHandler(IOperation op = null)
	{
		var temp = callback;
		callback = null;
		OnHideLater();
		panel.widgetsAreStatic = isStatic;
		// The object is deactivated before the callback runs, so a callback that shows the view
		// again reactivates it.
		if(AutoDeactive)
			NGUITools.SetActive(gameObject, false, false);
		if(temp != null)
		{ temp(this); }
	}

	private void ShowUI(object data)
	{
		try
		{
			OnShow(data);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			DispatchError(e.Message);
		}
	}

	private void HideUI()
	{
		try
		{
			OnHide();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			DispatchError(e.Message);
		}
	}

	protected void DispatchError(string message = null)
	{
		if(ErrorEvent != null)
			ErrorEvent(this, message);
	}

	public virtual bool CheckCreated()
	{
		return started;
	}

	public virtual void Hide(bool isImmediately = false, Action<UIView> callback = null)
	{
		Stop();
		panel.widgetsAreStatic = false;
		this.callback = callback;
		isOpened = false;
		HideUI();
		// An immediate hide, or a missing HideEffect, finishes synchronously within this call.
		if(!isImmediately && HideEffect != null)
		{
			if(AutoReverse)
				HideEffect.IsReverse = true;
			HideEffect.Execute(HideEndHandler);
		}
		else
			HideEndHandler();
	}

	public virtual void Stop()
	{
		// Dropping the callback first means an interrupted show or hide never reports completion.
		// The flags reset below leave the view created and visible.
		callback = null;
		StopCoroutine("StartShowView");
		if(ShowEffect != null)
			ShowEffect.Stop();
		if(HideEffect != null)
			HideEffect.Stop();
		isViewCreated = true;
		IsVisible = true;
	}

	public virtual void ResetUI()
	{
		Stop();
		ResetDepth();
		OnReset();
	}

	protected virtual void OnShow(object info)
	{ }

	protected virtual void OnShowLater()
	{ }

	protected virtual void OnHide()
	{ }

	protected virtual void OnHideLater()
	{ }

	protected virtual void OnReset()
	{ }
}

/// <summary>
/// 會有子介面的UIView
/// </summary>
public abstract class UIViewContainer : UIView
{
	private List<UIView> childList;
	
	public abstract string Title {
		get;
	}
	
	public List<UIView> ChildList {
		get {
			if(childList == null)
			{
				childList = new List<UIView>();
				var tf = transform;
				var count = tf.childCount;
				for(int i=0 ; i<count ; i++)
				{
					// Each direct child contributes every active UIView found beneath it. The list
					// is built on first access and not rebuilt, so views added later are not
					// included.
					var view = tf.GetChild(i).GetComponentsInChildren<UIView>();
					if(view != null)
						childList.AddRange(view);
				}
			}
			return childList;
		}
	}

	public override bool CheckCreated()
	{
		// The container counts as created only when its own Start has run and every child reports
		// created.
		if(!started)
			return false;
		foreach(var view in ChildList)
		{
			if(!view.CheckCreated())
				return false;
		}
		return true;
	}

	public override int Depth {
		set {
			base.Depth = value;
			UpdateChildDepth();
		}
	}

	protected override void Start ()
	{
		base.Start();
		UpdateChildDepth();
	}
	private void UpdateChildDepth(){
		// Children keep their offsets relative to the container. Moving a container from default
		// depth 10 to 15 shifts a child with default depth 12 to 17.
		int offDepth = Depth - DefaultDepth;
		foreach(var view in ChildList){
			view.Depth = view.DefaultDepth + offDepth;
		}
	}
}
