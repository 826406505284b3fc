/*
 * Drives the main menu bar: each feature button opens its page through UIManager, and a switch
 * button folds the button group (switchGroup) in and out. The group's shown Y is read from its
 * scene position on Awake, and the hidden Y is that value plus hideY. setShowing is the one place
 * that records the fold state, turns the switch arrow and moves the group. It runs from Awake,
 * OnShow and OnHide, while the switch click calls the view's Hide or Show.
 */
using System;
using UnityEngine;

public class MenuBarController : UIView
{
    [SerializeField]
    private GameObject switchGroup;

    [SerializeField]
	private Transform switchBtnSprite;

    public UIButton actorBtn;
    public UIButton territoryBtn;
    public UIButton shopBtn;
    public UIButton socialBtn;
    public UIButton gachaBtn;
    public UIButton backpackBtn;
    public UIButton rewardBtn;
    public UIButton switchBtn;
    public UIButton transferAccountBtn;
    public GameObject gachaGroup;

	/// <summary>
	/// Offset added to showY for the folded position; with showY 20 the hidden Y is 20 + (-150) =
	/// -130.
	/// </summary>
	private float hideY = -150f;

	private float showY;

	/// <summary>
	/// Starts true, so the first setShowing(true) in Awake needs enforceSet to get past the
	/// no-change check.
	/// </summary>
	private bool showingMenu = true;

	/// <summary>
	/// Set while a slide tween runs; SwitchClickHandler ignores clicks until it clears.
	/// </summary>
	private bool switching;

    #region switchMenu
    void Awake__switchMenu()
    {
		// Must run before any setShowing call moves the group, or a moved position would be
		// captured as showY.
		showY = switchGroup.transform.localPosition.y;
		// enforceSet applies the shown position and arrow rotation even though showingMenu already
		// says shown.
		setShowing (true, true, null, true);
    }

    /// <summary>
    /// Toggles by the current state: a shown menu hides the view, and a hidden one shows it.
    /// </summary>
    void SwitchClickHandler()
    {
		if (switching)
			return;

		if (showingMenu)
		{
			Hide(false);
		}
		else
		{
			Show(null, null, true);
		}
    }

	/// <summary>
	/// Turns the arrow half a turn between the two states, so it faces opposite ways when shown and
	/// when hidden.
	/// </summary>
	void renewSwitchBtn()
	{
		if (showingMenu)
			switchBtnSprite.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
		else
			switchBtnSprite.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));
	}

	/// <summary>
	/// Returns without effect when the state is unchanged and enforceSet is false, and that early
	/// return also skips endFunc; otherwise it stores the state, updates the arrow, places the
	/// group and then passes this view to endFunc.
	/// </summary>
	void setShowing(bool showing, bool useTween, Action<UIView> endFunc = null, bool enforceSet = false)
	{
		useTween = false;
		if (!enforceSet && showingMenu == showing)
			return;
		
		showingMenu = showing;
		renewSwitchBtn ();


		// Clears endFunc before invoking it, so the callback fires at most once even if
		// callEndFunc is reached again.
		Action callEndFunc = () =>
		{
			if (endFunc == null)
				return;
			var func = endFunc;
			endFunc = null;
			func(this);
		};

		var pos = switchGroup.transform.localPosition;
		if (useTween)
		{
			switching = true;
			TweenY tween = null;
			if (showing)
			{
				//hide it a ltile bit
				pos.y = showY + hideY;
				switchGroup.transform.localPosition = pos;
				//slid to the pos
				tween = TweenY.Begin(switchGroup, 0.15f, showY);
			}
			else
			{
				pos.y = showY;
				switchGroup.transform.localPosition = pos;
				//slid to the pos
				tween = TweenY.Begin(switchGroup, 0.15f, showY + hideY);
			}


			EventDelegate.Callback onFinish = null;
			EventDelegate eventDelegate = null;
			onFinish = () =>
			{
				tween.RemoveOnFinished(eventDelegate);
				
				switching = false;
				callEndFunc();
			};
			
				
			eventDelegate = new EventDelegate(onFinish);
			tween.AddOnFinished(eventDelegate);
		}
		else
		{
			// Places the group at once, at showY when shown or showY + hideY when hidden, and then
			// runs the callback synchronously.
			if (showing)
			{
				pos.y = showY;
			}
			else
			{
				//hide it a ltile bit
				pos.y = showY + hideY;
			}
			switchGroup.transform.localPosition = pos;
            callEndFunc();
		}
	}
    #endregion

    /// <summary>
    /// Wires the feature buttons and the switch button, then sets up the fold state before
    /// base.Awake runs.
    /// </summary>
    protected override void Awake()
    {
        this.actorBtn.onClick.Add(new EventDelegate(actorClickHandler));
        this.territoryBtn.onClick.Add(new EventDelegate(this.TerritoryClickHandler));
		this.shopBtn.onClick.Add(new EventDelegate(this.ShopClickHandler));
		this.socialBtn.onClick.Add(new EventDelegate(this.SocialClickHandler));
		this.backpackBtn.onClick.Add(new EventDelegate(this.BackpackClickHandler));
		this.rewardBtn.onClick.Add(new EventDelegate(this.RewardClickHandler));
		this.switchBtn.onClick.Add(new EventDelegate(this.SwitchClickHandler));
		this.gachaBtn.onClick.Add(new EventDelegate(this.GachaClickHandler));

        bool gachaActive = false;

        gachaActive = true;
        NGUITools.SetActive(gachaGroup, gachaActive);
        
        bool transferActive = false;
        // The transfer-account button is kept inactive.
        NGUITools.SetActive(transferAccountBtn.gameObject, transferActive);

        Awake__switchMenu();
        base.Awake();
    }

    public override bool IsTransiting
    {
        get
        {
            return false;
        }
    }

	protected override void OnHide()
	{   
        // Folds the button group before the base hide logic runs.
        this.setShowing(false, true);
        base.OnHide();
	}

    protected override void OnShow(object info)
    {
        this.setShowing(true, true);
    }

    protected override void OnShowLater()
    {
    }

    private void OnHomeClick()
    {
		Singleton<UIManager>.Instance.OpenNewPage(UIName.Main);
    }

    private void actorClickHandler()
    {
		// Each click handler opens a new page through UIManager; the actor button leads to
		// CardFuncList and the backpack button to ItemFuncList.
		Singleton<UIManager>.Instance.OpenNewPage(UIName.CardFuncList);
    }

    private void TerritoryClickHandler()
    {
		Singleton<UIManager>.Instance.OpenNewPage(UIName.Territory);
    }

    private void ShopClickHandler()
    {
		Singleton<UIManager>.Instance.OpenNewPage(UIName.Store);
    }

    private void SocialClickHandler()
    {
        Singleton<UIManager>.Instance.OpenNewPage(UIName.Social_MainPage);
    }

    private void GachaClickHandler()
    {
		Singleton<UIManager>.Instance.OpenNewPage(UIName.Gacha);
    }

    private void BackpackClickHandler()
    {
		Singleton<UIManager>.Instance.OpenNewPage(UIName.ItemFuncList);
    }

    private void RewardClickHandler()
    {
		Singleton<UIManager>.Instance.OpenNewPage(UIName.AwardFuncList);
    }
}
