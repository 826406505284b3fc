/*
 * Container for the high-level card or item warning. It picks one of six sub-views by how many
 * results the input holds, activates that view and shows it with the same data and callback.
 */
using UnityEngine;

public class HighLevelCardOrItemWarningPanelController : UIViewContainer
{
	public const int WarningIntensityThresoldID = 179;
    public UIView UIViewOneItem;
    public UIView UIViewTwoItems;
    public UIView UIViewThreeItems;
    public UIView UIViewFourItems;
    public UIView UIViewFiveItems;
    public UIView UIViewMoreThenFiveItems;
  
  	protected override void Awake()
    {
        base.Awake();
    }

    public override void Show(object data = null, System.Action<UIView> callback = null, bool useTransition = true)
    {
        Debug.Log("Enter override show");
        // The base view is shown before the input check, so input that is missing or not Data
        // still opens the container, only with no sub-view.
        base.Show(data, callback, useTransition);
        
        HighLevelCardOrItemWarningSubPanelController.Data inputData = data as HighLevelCardOrItemWarningSubPanelController.Data;
        if(inputData == null || inputData.ResultListData == null)
        {
            return;
        }
        
        UIView dwarfUIView = null;
        // Counts 1 to 5 each map to their own view; any other count, including 0, falls to the
        // more-than-five view.
        switch(inputData.ResultListData.Count)
        {
            case 1:
                dwarfUIView = UIViewOneItem;
                break;
            case 2:
                dwarfUIView = UIViewTwoItems;
                break;
            case 3:
                dwarfUIView = UIViewThreeItems;
                break;
            case 4:
                dwarfUIView = UIViewFourItems;
                break;
            case 5:
                dwarfUIView = UIViewFiveItems;
                break;
            default:
                dwarfUIView = UIViewMoreThenFiveItems;
                 break;
        }
        dwarfUIView.gameObject.SetActive(true);
        dwarfUIView.Show(data, callback, useTransition);
    }

    public override string Title
    {
        get
        {
            return null;
        }
    } 
}
