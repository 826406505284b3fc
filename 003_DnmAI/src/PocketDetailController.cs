/*
 * Shows the detail of one pocket item. OnShow takes a skill ID as a boxed int, looks up its
 * SKILL_TIPS row and fills the icon, name, description and a stack label; the close button closes
 * the view.
 */
using UnityEngine;

public class PocketDetailController : UIView
{
    public DNMIcon pocketIcon;
    public UIButton closeBtn;
    public UILabel nameField;
    public UILabel tipField;
    public UILabel stackField;

    protected override void Awake()
    {
        base.Awake();
        EventDelegate.Add(closeBtn.onClick, CloseBtnClickHandler);
    }

    protected override void OnShow(object info)
    {
        // info must be a boxed int; any other type makes this unboxing cast throw.
        int id = (int)info;
        SKILL_TIPS data = ConstDataUtil.GetRowData<SKILL_TIPS>(ConstDataTables.SKILL_TIPS, id);
        if (data != null)
        {
            pocketIcon.UpdateValue(id);
            nameField.text = data.s_NAME;
            tipField.text = data.s_CONTENT;
            stackField.text = ConstDataUtil.GetUIText(631) + ModuleBase<ItemModule>.Instance.GetMedicinalMaxNum(id);
        }
        else
        {
            pocketIcon.Clean();
            stackField.text = tipField.text = nameField.text = string.Empty;
        }
    }

    void CloseBtnClickHandler()
    {
        Singleton<UIManager>.Instance.Close(this);
    }
}
