/*
 * Shows a card's gallery detail panel between two fades through a black overlay. OnShow blocks
 * clicks and fades the overlay in, GachaToDetailEndHandler reveals the panel and fades it out, and
 * HideEffectEndHandler turns clicks back on. The return button runs the same two fades in reverse
 * and then closes the view and runs the caller's callback.
 */
using UnityEngine;
using System;

public class GachaDetailController : UIView
{
	/// <summary>
	/// Expected as the info argument of OnShow, which casts it to this type.
	/// </summary>
	public class GachaDetailOption
	{
		public int cardID;
		public Action closeCallback;
	}
	/// <summary>
	/// Seconds per fade; each fade starts after EFFECT_DELAY seconds.
	/// </summary>
	private const float EFFECT_DURATION = 0.5f;
	private const float EFFECT_DELAY = 0.1f;
	
	// 상위 게임오브젝트
	[SerializeField]
	private GameObject group;

	[SerializeField]
	private UIButton returnBtn;
	[SerializeField]
	private GameObject blackImage;

	// 도감 정보창 프리팹, 컨트롤러
	[SerializeField]
	private GameObject galleryDetailPrefab;
	private GalleryDetailPanelController galleryDetailView;

	[SerializeField]
	private int detailDepth = 702;
	
	private GachaDetailOption option;
	
	protected override void Awake()
	{
		// 돌아가기 버튼 핸들러
		EventDelegate.Add(returnBtn.onClick, ReturnBtnClickHandler);

		// 도감 정보창, 뎁스 초기화
		galleryDetailView = NGUITools.AddChild(group, galleryDetailPrefab).GetComponent<GalleryDetailPanelController>();
		// The panel is created once in Awake and reused on every show.
		galleryDetailView.Depth = this.detailDepth;

		base.Awake();
	}
	
	protected override void OnShow(object info)
	{
		// 입력 정보 받아오기
		option = (GachaDetailOption)info;
		group.SetActive(false);

		// Clicks stay off until HideEffectEndHandler runs after the fade-out.
		UIHelper.UseClick = false;

		blackImage.SetActive(true);

		TweenAlpha tAlpha = TweenAlpha.Begin(blackImage, EFFECT_DURATION, 1f);
		tAlpha.delay = EFFECT_DELAY;
		tAlpha.RemoveOnFinished();
		// Set, not Add, so this tween keeps a single finish handler.
		EventDelegate.Set(tAlpha.onFinished, GachaToDetailEndHandler);
	}

	private void GachaToDetailEndHandler()
	{
		group.SetActive(true);

		// The panel takes a gallery ID, so the card ID is converted first.
		galleryDetailView.Show(ConstDataUtil.GetGalleryIDFromCard(option.cardID));

		// Puts the new panel on this view's layer.
		NGUITools.SetLayer(galleryDetailView.gameObject, gameObject.layer);

		galleryDetailView.UseChemistryBtn = false;

		blackImage.SetActive(true);

		TweenAlpha tAlpha = TweenAlpha.Begin(blackImage, EFFECT_DURATION, 0f);
		tAlpha.delay = EFFECT_DELAY;
		tAlpha.RemoveOnFinished();
		EventDelegate.Set(tAlpha.onFinished, HideEffectEndHandler);
	}

	private void HideEffectEndHandler()
	{
		UIHelper.UseClick = true;

		blackImage.SetActive(false);
	}

	private void ReturnBtnClickHandler()
	{
		blackImage.SetActive(true);

		TweenAlpha tAlpha = TweenAlpha.Begin(blackImage, EFFECT_DURATION, 1f);
		tAlpha.delay = EFFECT_DELAY;
		tAlpha.RemoveOnFinished();
		EventDelegate.Set(tAlpha.onFinished, DetailToGachalEndHandler);
	}

	private void DetailToGachalEndHandler()
	{
		group.SetActive(false);

		blackImage.SetActive(true);

		TweenAlpha tAlpha = TweenAlpha.Begin(blackImage, EFFECT_DURATION, 0f);
		tAlpha.delay = EFFECT_DELAY;
		tAlpha.RemoveOnFinished();
		EventDelegate.Set(tAlpha.onFinished, HideEffectAndCloseHandler);
	}

	private void HideEffectAndCloseHandler()
	{
		HideEffectEndHandler();

		Singleton<UIManager>.Instance.Close(this);

		// The callback is read before option is cleared, so it still runs after the reset.
		Action callback = option.closeCallback;
		option = null;

		if (callback != null) {
			callback();
		}
	}
}
