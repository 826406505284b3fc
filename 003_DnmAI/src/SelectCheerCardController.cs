/*
 * View container whose title is UI text entry 1 from ConstDataUtil.
 */
using UnityEngine;

public class SelectCheerCardController : UIViewContainer
{
    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(1);
        } 
    }
}
