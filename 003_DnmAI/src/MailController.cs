/*
 * Runs the mail list page. Show asks MailModule for the list, and CheckCreated holds the page
 * until the module reports the list updated. While the page is shown it listens to
 * OnMailListChanged. A list change or a new sort choice only sets isUpdate, and the next Update
 * refreshes the count label, rebuilds the rows in sorted order and restores or resets the scroll
 * position. Rows call OpenMailDetail through SendMessageUpwards, which marks the mail read and
 * pops up the content view.
 */
using System.Collections.Generic;
using DivinaMProtocol.Common;

public class MailController : UIViewContainer
{
    /// <summary>
    /// Row builder on the same GameObject. It is looked up in Awake, and again before each rebuild
    /// if it is still missing.
    /// </summary>
    private MailListViewController container;
    public TypeSelector Selector;
    public UILabel labelMailNum;
    public UIScrollView scrollView;
    /// <summary>
    /// Rebuild request, consumed by the next Update, so several changes within one frame cause one
    /// rebuild.
    /// </summary>
    private bool isUpdate = false;
    /// <summary>
    /// Starts on the same sort as the selector's first entry.
    /// </summary>
    private MailSortType SortType = MailSortType.HAVE_REWARD;
    private bool isUpdateScrollbar = false;
    private UnityEngine.Vector3 defaultPos;
    /// <summary>
    /// Panel position to restore after the next rebuild. Vector3.zero means nothing is saved, so a
    /// real saved position of exactly zero counts as none.
    /// </summary>
    private UnityEngine.Vector3 _previousScrollBarPosition;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(416);
        }
    }

    public override void Show(object data = null, System.Action<UIView> callback = null, bool useTransition = true)
    {
        ModuleBase<MailModule>.Instance.RequireMailList();
        base.Show(data, callback, useTransition);
    }

    public override bool CheckCreated()
    {
        bool ready = true;
        // ready is true, so this only requires IsMailListUpdated to be true.
        return base.CheckCreated() && (ModuleBase<MailModule>.Instance.IsMailListUpdated == ready);
    }

    protected override void Awake()
    {
        base.Awake();
        List<MenuData> datas = new List<MenuData>()
            {
                new MenuData(ConstDataUtil.GetUIText(419), MailSortType.HAVE_REWARD),
                new MenuData(ConstDataUtil.GetUIText(418), MailSortType.NEW)
            };
        Selector.DataProvider = datas;
        Selector.OnSelectionChanged += FilterSelectionChangedHandler;
        if (container == null)
        {
            container = GetComponent<MailListViewController>();
        }
        defaultPos = scrollView.transform.localPosition;
    }

    protected override void OnShow(object info)
    {
        // Subscribed here and removed in OnHide, so list events reach the page only while it is
        // shown.
        ModuleBase<MailModule>.Instance.OnMailListChanged += OnListChanged;
    }

    protected override void OnHide()
    {
        ModuleBase<MailModule>.Instance.OnMailListChanged -= OnListChanged;
    }

    protected override void OnHideLater()
    {
    }

    protected override void OnReset()
    {
    }

    /// <summary>
    /// With remainScrollBarPosition the current panel position is saved and the rebuild returns to
    /// it. Otherwise the rebuild resets to the position captured in Awake.
    /// </summary>
    public void OnListChanged(bool remainScrollBarPosition)
    {
        isUpdate = true;
        if (remainScrollBarPosition)
        {
            _previousScrollBarPosition = scrollView.panel.cachedTransform.localPosition;
        }
    }

    private void Update()
    {
        if (isUpdate)
        {
            isUpdate = false;
            UpdateMailNum();
            CreateMailList();
        }
        // Runs in the same Update as a rebuild, because CreateMailList sets the flag just before
        // this check.
        if (isUpdateScrollbar)
        {
            isUpdateScrollbar = false;
            scrollView.UpdateScrollbars();
        }
    }

    private void UpdateMailNum()
    {
        if (ModuleBase<MailModule>.Instance.MailList != null)
        {
            labelMailNum.text = ConstDataUtil.GetUIText(417, ModuleBase<MailModule>.Instance.MailList.Count);
        }
    }

    private void CreateMailList()
    {
        if (container == null)
        {
            container = GetComponent<MailListViewController>();
        }
        if (container != null)
        {
            container.ClearData();
            List<MailInfo> mailList = GetSortList(SortType);
            if (mailList != null)
            {
                foreach (MailInfo item in mailList)
                {
                    container.AddMail(item, ModuleBase<MailModule>.Instance.IsNewMail(item.m_mailID));
                }
            }
        }
        container.uiGrid.Reposition();
        // Restores the saved position and shifts the clip offset by the opposite of the panel's
        // move from defaultPos. Example: defaultPos y 100 and saved y 250 give previousOffset y
        // 150 and clipOffset y -150. The saved value is then cleared, so later rebuilds reset.
        if (_previousScrollBarPosition != UnityEngine.Vector3.zero)
        {
            scrollView.panel.cachedTransform.localPosition = _previousScrollBarPosition;
            var previousOffset = new UnityEngine.Vector2(_previousScrollBarPosition.x - defaultPos.x, _previousScrollBarPosition.y - defaultPos.y);
            scrollView.panel.clipOffset = UnityEngine.Vector2.zero - previousOffset;
            _previousScrollBarPosition = UnityEngine.Vector3.zero;
        }
        else
        {
            scrollView.panel.cachedTransform.localPosition = defaultPos;
            scrollView.panel.clipOffset = UnityEngine.Vector2.zero;
        }
        isUpdateScrollbar = true;
    }

    /// <summary>
    /// Reached from MailListViewItem.OnClick through SendMessageUpwards. Each id is added to
    /// MailReadMark once, which moves the mail out of the first group of the NEW sort.
    /// </summary>
    private void OpenMailDetail(object data)
    {
        MailInfo currentdata = data as MailInfo;
        if (currentdata == null)
        {
            return;
        }
        if (!ModuleBase<PlayerDataModule>.Instance.LocalData.MailReadMark.Contains(currentdata.m_mailID))
        {
            ModuleBase<PlayerDataModule>.Instance.LocalData.MailReadMark.Add(currentdata.m_mailID);
        }
        Singleton<UIManager>.Instance.Popup(UIName.Mail_Content, currentdata, true);
    }

    private void FilterSelectionChangedHandler(MenuData data)
    {
        SortType = (MailSortType)data.Data;
        isUpdate = true;
    }

    /// <summary>
    /// Puts matching mails first and the rest after, each group keeping the module's order. NEW
    /// matches ids absent from MailReadMark; HAVE_REWARD matches a non-zero AttachID. Example under
    /// HAVE_REWARD: A without attachment, B and C with attachments give B, C, A. Any other sort
    /// type returns an empty list. A null module list returns null, so the rows stay cleared.
    /// </summary>
    private List<MailInfo> GetSortList(MailSortType type)
    {
        if (ModuleBase<MailModule>.Instance.MailList == null)
        {
            return null;
        }

        List<MailInfo> sortedList = new List<MailInfo>();
        List<MailInfo> tempList = new List<MailInfo>();

        switch (type)
        {
            case MailSortType.NEW:

                foreach (MailInfo info in ModuleBase<MailModule>.Instance.MailList)
                {
                    bool isNew = true;
                    foreach (long readInfo in ModuleBase<PlayerDataModule>.Instance.LocalData.MailReadMark)
                    {
                        if (info.m_mailID == readInfo)
                        {
                            isNew = false;
                            break;
                        }
                    }
                    if (isNew)
                    {
                        sortedList.Add(info);
                    }
                    else
                    {
                        tempList.Add(info);
                    }
                }

                break;
            case MailSortType.HAVE_REWARD:

                foreach (MailInfo info in ModuleBase<MailModule>.Instance.MailList)
                {
                    if (info.m_AttachID != 0)
                    {
                        sortedList.Add(info);
                    }
                    else
                    {
                        tempList.Add(info);
                    }
                }

                break;
        }
        sortedList.AddRange(tempList);
        return sortedList;
    }
}
