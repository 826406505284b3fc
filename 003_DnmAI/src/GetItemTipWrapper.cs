using UnityEngine;

/// <summary>
/// 获得道具面板包装
/// </summary>
public class GetItemTipWrapper : UIWrapper<GetItemTipController>
{
    /// <summary>
    /// 「关闭」消息
    /// </summary>
    void CloseMessage()
    {
        // Ignored when there is no view, otherwise moves on to the queued next popup.
        if (view == null)
        {
            return;
        }

 
        // 显示下一个
        ShowNext();
    }
}
