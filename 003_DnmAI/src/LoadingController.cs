/*
 * Loading overlay whose show argument decides whether its blocking mask is shown, and which stops
 * reporting a transition while its hide effect runs.
 */
using UnityEngine;

public class LoadingController : UIView {

    private bool isNoBlock = false;
	
	public GameObject mask;
	
	public override bool IsTransiting {                                                                                                       
		get {
			if(HideEffect != null && HideEffect.IsRunning) {//替换掉了等待的设计，loading使用panelTween
				return false;
			}
			return base.IsTransiting;
		}
	}

	protected override void Awake() {
		base.Awake();
	}

	protected override void OnShow(object info) {
        // info must be null or a boxed bool; null or false keeps the mask on, true hides it.
        bool isNoBlock = info != null ? (bool)info : false;
        this.isNoBlock = isNoBlock;
		NGUITools.SetActive(mask, !this.isNoBlock);
	}

	protected override void OnReset() {
		//nothing to do
	}
}
