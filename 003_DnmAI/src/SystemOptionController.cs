/*
 * Builds the system menu's button list and maps each button's command id to a page. The pages are
 * settings, serial number exchange, announcements, help, full download, name change, inheritance
 * setup, and a contact page opened in the browser. CreateList returns the entries in display
 * order. OnButtonClick receives the chosen SystemFuncID and either opens the next page, shows a
 * popup or opens the external URL.
 */
using DivinaMProtocol;
using DivinaMProtocol.Login;
using UnityEngine;


public class SystemOptionController : FuncListPanel<SystemOptionController.SystemFuncID>
{
    /// <summary>
    /// Member order sets the integers stored as iCommandID, so reordering the members changes which
    /// page each button opens.
    /// </summary>
    public enum SystemFuncID
    {
        SETTING,
        SERIALNUMBER,
        ANNOUNCE,
        HELP,
        DOWNLOAD,
        CHANGE_NAME,
        INHERITANCE,
        CONTANCT_US
    }

    public override System.Collections.Generic.List<ButtonListParam> CreateList()
    {
        System.Collections.Generic.List<ButtonListParam> listParam = new System.Collections.Generic.List<ButtonListParam>();

        // This entry sets no iCommandID; SETTING is the first member of the enum and so equals 0.
        listParam.Add(new ButtonListParam { buttonText = ConstDataUtil.GetUIText(365), });
        // The serial-number entry appears only when the server reports version 1 for
        // VersionType.Version_Exchange_Serial.
        if(Singleton<GameServerService>.Instance.GetVersion(VersionType.Version_Exchange_Serial) == 1)
        {
            listParam.Add(new ButtonListParam { iCommandID = (int)SystemFuncID.SERIALNUMBER, buttonText = ConstDataUtil.GetUIText(367), });
        }
        // All entries after the serial one are always present, in this order.
        listParam.Add(new ButtonListParam { iCommandID = (int)SystemFuncID.ANNOUNCE,   buttonText = ConstDataUtil.GetUIText(368), });
        listParam.Add(new ButtonListParam { iCommandID = (int)SystemFuncID.HELP,       buttonText = ConstDataUtil.GetUIText(369), });
        listParam.Add(new ButtonListParam { iCommandID = (int)SystemFuncID.DOWNLOAD,   buttonText = ConstDataUtil.GetUIText(813) });
        listParam.Add(new ButtonListParam { iCommandID = (int)SystemFuncID.CHANGE_NAME,    buttonText = ConstDataUtil.GetUIText(928) });
        listParam.Add(new ButtonListParam { iCommandID = (int)SystemFuncID.INHERITANCE, buttonText = ConstDataUtil.GetUIText(887) });
        listParam.Add(new ButtonListParam { iCommandID = (int)SystemFuncID.CONTANCT_US, buttonText = ConstDataUtil.GetUIText(983) });

        return listParam;
    }

    public override void OnButtonClick(SystemFuncID type)
    {
        switch (type)
        {
            case SystemFuncID.SETTING:

                Singleton<UIManager>.Instance.OpenNextPage(UIName.Setting);
                break;
            case SystemFuncID.SERIALNUMBER:

                Singleton<UIManager>.Instance.OpenNextPage(UIName.Exchange_SerialNumber);
                break;
            case SystemFuncID.ANNOUNCE:

                // Announcements and download open as popups; every other page opens as the next
                // page except contact, which leaves the app for the browser.
                Singleton<UIManager>.Instance.Popup(UIName.Bulletin);
                break;
            case SystemFuncID.HELP:

                Singleton<UIManager>.Instance.OpenNextPage(UIName.Help);
                break;
            case SystemFuncID.DOWNLOAD:

                Singleton<UIManager>.Instance.Popup(UIName.DOWNLOAD_ALL);
                break;
            case SystemFuncID.CHANGE_NAME:
                
                Singleton<UIManager>.Instance.OpenNextPage(UIName.ChangePlayerName);
                break;
            case SystemFuncID.INHERITANCE:

                Singleton<UIManager>.Instance.OpenNextPage(UIName.SetInheritance);
                break;    
            case SystemFuncID.CONTANCT_US:
                
                // The player's invite code is appended as the UDID query parameter; for example,
                // code ABC123 gives base?UDID=ABC123.
                Application.OpenURL(string.Format("{0}?UDID={1}", Config.ContanctUsUrl, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviteCode));
                break;
        }
    }

    protected override void OnReset()
    {

    }

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(364);
        }
    }


}
