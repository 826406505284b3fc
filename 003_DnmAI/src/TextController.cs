/*
 * Window that shows a title and a text body passed in as a TextParam, and shows or hides its group
 * object. The help index from the param is kept in HelpID and passed to Return when the return
 * button is clicked.
 */
using UnityEngine;

public class TextParam
{
    public int helpInidex;
    public string title;
    public string content;
}

public class TextController : UIWindow<TextController>
{
    public GameObject groupObject;

    /// <summary>
    /// 处理 返回按钮 事件
    /// </summary>
    public UIButton ReturnBtn;

    public DNMText TitleText;

    public UILabel content;

    private int mhelpid;

    public int HelpID
    {
        get
        {
            return mhelpid;
        }
        set
        {
            mhelpid = value;
        }
    }

    void Start()
    {
        // The click handler is added in Start, so it is registered once for the life of this
        // component.
        UIEventListener.Get(ReturnBtn.gameObject).onClick += ReturnHandler;   
    }

    /// <summary>
    /// 重写 显示 方法
    /// </summary>
    public override void Show(object obj = null)     
    {
        NGUITools.SetActive(groupObject, true);
		if(obj != null)
		{
            // An argument that is not a TextParam throws InvalidCastException; a null argument
            // leaves the previous title, text and HelpID in place.
            TextParam parm = (TextParam)obj;
            HelpID = parm.helpInidex;
            TitleText.Text = parm.title;
            content.text = parm.content;
		}
    }
    
    /// <summary>
    /// 重写 隐藏 方法
    /// </summary>
    public override void Hide()      
    {
        NGUITools.SetActive(groupObject, false);
    }

    /// <summary>
    /// Return gets the HelpID from the most recent Show that had a param.
    /// </summary>
    void ReturnHandler(GameObject go) { Return(HelpID); }

}
