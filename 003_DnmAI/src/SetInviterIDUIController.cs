using UnityEngine;
using DivinaMProtocol.Common;


/// <summary>
/// Entry page for an inviter ID. InputHandler runs on each input change and on show. It enables the
/// confirm button only for non-empty text, and once an inviter is set it locks the page with the
/// stored inviter ID. Confirm parses the ID, rejects values above int.MaxValue, searches for that
/// adventurer and opens their brief page.
/// </summary>
public class SetInviterIDUIController : UIViewContainer
{
    public UIButton btnConfirm;
    public DNMText btnLabel;
    public UIInput inputTargetID;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(170);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        UIEventListener.Get(btnConfirm.gameObject).onClick += OnConfirmClick;
        EventDelegate.Add(inputTargetID.onChange, InputHandler);
    }

    protected override void OnShow(object info)
    {
        InputHandler();
    }


    private void InputHandler()
    {
        if (string.IsNullOrEmpty(inputTargetID.text))
        {
            btnLabel.TextColor = new Color(0.25f, 0.25f, 0.25f, 1f);
            btnConfirm.isEnabled = false;
        }
        else
        {
            btnLabel.TextColor = new Color(1f, 1f, 1f, 1f);
            btnConfirm.isEnabled = true;
        }


        // This check comes after the empty-text check, so an inviter that is already set overrides
        // it. The button and the input stay disabled and the input shows InviterID.
        if (ModuleBase<SocialModule>.Instance.HaveAlreadySetInviter)
        {
            btnConfirm.isEnabled = false;
            inputTargetID.enabled = false;
            inputTargetID.text = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviterID.ToString();
        }

    }

    private void OnConfirmClick(GameObject go)
    {
        long id = long.Parse(inputTargetID.text);

        // The value is parsed as long so an ID above the int range, such as 3000000000, is
        // rejected with text 109 before the narrowing cast.
        if (id > int.MaxValue)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(109));
            return;
        }

        ModuleBase<SocialModule>.Instance.SearchAdventurer((int)id, (AdventurerInfo info) =>
        {
            if (info == null)
            {
                DNMTools.ShowMessage(ConstDataUtil.GetUIText(109));
            }
            else
            {
                Singleton<UIManager>.Instance.OpenNextPage(UIName.Social_ComradeBrief, info);
            }
        });
    }
}
