/// <summary>
/// Shows a bulletin page in a web view on top of the other UI. The web view stays disabled through
/// OnShow and loads Config.BulletinURL only in OnShowLater, when the other views are also
/// deactivated. While shown, it listens to UIManager.ShowEndEvent and brings itself to the front
/// whenever another view finishes showing. OnHide removes that listener, blanks and disables the
/// web view, and reactivates the other views.
/// </summary>
public class BulletinController : UIViewContainer
{
    public DNMWebView webView;
    public UIButton closeBtn;
    UIName lastPage;

    public override string Title
    {
        get { return string.Empty; }
    }

    protected override void OnShow( object info )
    {
        webView.enabled = false;
        Singleton<UIManager>.Instance.ShowEndEvent += ShowOtherHandler;
    }

    protected override void OnShowLater()
    {
        webView.enabled = true;
        webView.LoadURL(Config.BulletinURL);
        Singleton<UIManager>.Instance.ActiveOtherView(this, false);
    }

    protected override void OnReset()
    {
        webView.enabled = false;
    }

    protected override void OnHide()
    {
        Singleton<UIManager>.Instance.ShowEndEvent -= ShowOtherHandler;
        webView.ShowBlank();
        webView.enabled = false;
        Singleton<UIManager>.Instance.ActiveOtherView(this, true);
    }

    protected override void Awake()
    {
        EventDelegate.Add(closeBtn.onClick, CloseBtnClickHandler);
        base.Awake();
    }

    private void CloseBtnClickHandler()
    {
        webView.enabled = false;
        Singleton<UIManager>.Instance.Close(UIName.Bulletin);
    }

    private void ShowOtherHandler( UIView view )
    {
        Singleton<UIManager>.Instance.BringToFront(this);
    }
}
