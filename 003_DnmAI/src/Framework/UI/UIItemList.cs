using System.Collections;

/// <summary>
/// Scrolling list whose layout is rebuilt and kept within bounds after its data changes.
/// </summary>
public class UIItemList : UIList
{
	/// <summary>Set when the data changed; the next Redraw lays out the list again.</summary>
	protected bool isUpdateListView;

	public override IList DataProvider
	{
		get { return base.DataProvider; }
		set
		{
			isUpdateListView = true;
			base.DataProvider = value;
		}
	}

	protected override void Redraw()
	{
		base.Redraw();
		if (isUpdateListView)
		{
			isUpdateListView = false;
			if (scrollView != null)
				scrollView.RestrictWithinBounds(true);
		}
	}
}
