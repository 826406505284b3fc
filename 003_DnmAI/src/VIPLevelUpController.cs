/*
 * Shows the VIP level-up popup for a VIPInfo passed on show. OnShow fills the level renderer and
 * clears the title, and OnShowLater writes the level into the title. Close shuts the view, and the
 * VIP button closes it before opening the VIP page.
 */
using UnityEngine;

public class VIPLevelUpController : UIViewContainer
{
    public DNMText titleField;
    public VIPLevelItemRenderer vipRenderer;
    public UIButton closeBtn;
    public UIButton vipBtn;

    private VIPInfo currentVIP;

    public override string Title
    {
        get { return string.Empty; }
    }

    protected override void Awake()
    {
        base.Awake();
        EventDelegate.Add(closeBtn.onClick, CloseBtnClickHandler);
        EventDelegate.Add(vipBtn.onClick, VIPBtnClickHandler);
    }

    protected override void OnShow(object info)
    {
        // Info that is null or not a VIPInfo leaves currentVIP null, so OnShowLater skips the
        // title.
        currentVIP = info as VIPInfo;
        vipRenderer.Data = currentVIP;
        //游戏内不显示VIP按钮(入口在设置页面)
        if (Application.loadedLevelName == "6Battle3DScene")
        {
            vipBtn.gameObject.SetActive(false);
        }
        else
        {
            vipBtn.gameObject.SetActive(true);
        }
        titleField.Clean();
    }

    protected override void OnShowLater()
    {
        if (currentVIP != null)
        {
            titleField.UpdateText(currentVIP.Level);
        }
    }

    void CloseBtnClickHandler()
    {
        Singleton<UIManager>.Instance.Close(this);
    }

    void VIPBtnClickHandler()
    {
        // Closes this popup first, then opens the VIP page as the next page.
        CloseBtnClickHandler();

        Singleton<UIManager>.Instance.OpenNextPage(UIName.VIP);
    }
}
