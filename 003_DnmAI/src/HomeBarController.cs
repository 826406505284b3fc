/*
 * Bar of home, settings and return buttons shown over other pages. Update shows settings only on
 * the Main page and return everywhere else, and each click handler ignores input while the base
 * view is transiting. The return button sends some pages to a fixed destination and falls back to
 * the previous page.
 */
using UnityEngine;

public class HomeBarController : UIView {
	
	public GameObject HomeBtn;
	public GameObject SettingBtn;
	public DNMButton ReturnBtn;
	
	/// <summary>
	/// Always reports not transiting to others, while the click handlers read base.IsTransiting so
	/// clicks are still ignored during the base view's own transition.
	/// </summary>
	public override bool IsTransiting {
		get {
			return false;
		}
	}
	
	protected override void Awake() {
		UIEventListener.Get(HomeBtn).onClick += HomeBtnClickHandler;
		UIEventListener.Get(SettingBtn).onClick += SettingBtnClickHandler;
		UIEventListener.Get(ReturnBtn.gameObject).onClick += ReturnBtnClickHandler;
		ReturnBtn.clickSoundName = "SHARE_SOUND_02";
		base.Awake();
	}

	/// <summary>
	/// Runs the same return logic as a click; the null sender is unused.
	/// </summary>
	public void CallReturnBtnClick() {
		ReturnBtnClickHandler(null);
	}
	
	/// <summary>
	/// Checked every frame, so the buttons follow page changes without any event.
	/// </summary>
	private void Update()
	{
		if(Singleton<UIManager>.Instance.CurrentPage == UIName.Main)
		{
			NGUITools.SetActive(SettingBtn.gameObject, true);
			NGUITools.SetActive(ReturnBtn.gameObject, false);
		}
		else
		{
			NGUITools.SetActive(SettingBtn.gameObject, false);
			NGUITools.SetActive(ReturnBtn.gameObject, true);
		}
	}

	private void SettingBtnClickHandler(GameObject go) {
		if(base.IsTransiting) {
			return;
		}
		Singleton<UIManager>.Instance.OpenNewPage(UIName.SystemOption, null, true);
	}

	private void HomeBtnClickHandler(GameObject go) {
		if(base.IsTransiting) {
			return;
		}
		Singleton<UIManager>.Instance.OpenHomePage();
	}
	
	private void ReturnBtnClickHandler(GameObject go) {
		if(base.IsTransiting) {
			return;
		}
		UIName currentName = Singleton<UIManager>.Instance.CurrentPage;
		// Fusion and evolve go back with a list option of matching type and the CardList scroll
		// position from UIManager; scene list goes to the map, PVP sub-lists to the PVP main page,
		// that page to Main, and every other page opens the previous one.
		if(currentName == UIName.CardFusion) {
			Singleton<UIManager>.Instance.OpenPrevPage(new CardPanelOption() {
				Type = CardListType.Fusion,
				moveToTargetPosition = Singleton<UIManager>.Instance.GetPreviousScrollBarPosition(UIName.CardList)
			});
		} else if(currentName == UIName.CardEvolve) {
			Singleton<UIManager>.Instance.OpenPrevPage(new CardPanelOption() {
				Type = CardListType.Evolve,
				moveToTargetPosition = Singleton<UIManager>.Instance.GetPreviousScrollBarPosition(UIName.CardList)
			});
		} else if(currentName == UIName.SceneList) {
			Singleton<UIManager>.Instance.OpenNewPage(UIName.Map, null, true);
		} else if(currentName == UIName.PVP_RankingList || currentName == UIName.PVP_DailyRewardList
		          || currentName == UIName.PVP_GradeRewardList || currentName == UIName.PVP_RivalList || currentName == UIName.PVP_RankRewardList) {
			Singleton<UIManager>.Instance.OpenNewPage(UIName.PVP_MainPage, null, true);
		} else if(currentName == UIName.PVP_MainPage) {
			Singleton<UIManager>.Instance.OpenNewPage(UIName.Main, null, true);
		} else {
			Singleton<UIManager>.Instance.OpenPrevPage();
		}
	}
}
