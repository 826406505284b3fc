/*
 * Award menu panel that lists one button for each AwardFuncID and sends a click to the achievement
 * page, the attendance popup or the mail page. On show it refreshes the list and asks MailModule
 * for the mail list, so mail counts can update.
 */
using UnityEngine;
using System.Collections.Generic;

public class AwardFuncListPanel : FuncListPanel<AwardFuncListPanel.AwardFuncID>
{
    public enum AwardFuncID
    {
        ACHIEVEMENT,
        ATTENDANCE,
        MAIL,
    }

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(764);
        }
    }

    public override List<ButtonListParam> CreateList()
    {
        List<ButtonListParam> list = new List<ButtonListParam>();

        // This array is indexed by each enum value as an int, so its order must follow the
        // declaration: ACHIEVEMENT 0 gets text 275, ATTENDANCE 1 gets 715, MAIL 2 gets 416. A new
        // member without text would index past the end.
        string[] text ={
                            ConstDataUtil.GetUIText(275),
                            ConstDataUtil.GetUIText(715),
                            ConstDataUtil.GetUIText(416)
                        };

        // Enum.GetValues returns the members sorted by value, so the buttons appear in declaration
        // order.
        foreach (AwardFuncID id in System.Enum.GetValues(typeof(AwardFuncID)))
        {
            list.Add(new ButtonListParam()
            {
                iCommandID = (int)id,
                buttonText = text[(int)id]
            });
        }
        return list;
    }

    public override void OnButtonClick(AwardFuncID type)
    {
        switch (type)
        {
            case AwardFuncID.ACHIEVEMENT:
                Singleton<UIManager>.Instance.OpenNextPage(UIName.Achievement);
                break;
            case AwardFuncID.ATTENDANCE:
                // Attendance opens as a popup, while the other two entries open as the next page.
                Singleton<UIManager>.Instance.Popup(UIName.AttendanceBook, true);
                break;
            case AwardFuncID.MAIL:
                Singleton<UIManager>.Instance.OpenNextPage(UIName.Mail);
                break;
            default:
                break;
        }
    }

    protected override void OnShow(object info)
    {
        base.OnShow(info);
        listView.Refresh(false);
        
        ModuleBase<MailModule>.Instance.RequireMailList();
    }

    protected override void OnReset()
    {
    }
}
