/*
 * Base class for adventurer list screens. On Awake it fills the sort and filter selectors from the
 * social module, remembers the scroll panel's starting local position and puts the comrade
 * selector in comrade-list mode. Each later selector change is stored here and passed on to the
 * comrade selector.
 */
using UnityEngine;

public abstract class AdventurerListUIController : UIViewContainer 
{
	public UIScrollView scrollPanel;
	public TypeSelector FilterSelector;
	public TypeSelector SortSelector;
	public ComradeSelector comradeSelector;
	
    protected bool isUpdate;
    protected bool ReadyShow = false;

	private Vector3 scrollPanelPos;
	
	protected ComradeListItem.ComradeSortType SortType = ComradeListItem.ComradeSortType.ATTACK;
	
	protected byte FilterType = 15;

	public override string Title 
	{
		get 
		{
			return string.Empty;
		}
	}

	protected override void Awake ()
	{
		SortSelector.DataProvider = ModuleBase<SocialModule>.Instance.ListSorterItem();
		SortSelector.OnSelectionChanged += this.SorterSelectionChangedHandler;
		
		
		FilterSelector.DataProvider = ModuleBase<SocialModule>.Instance.ListFilterItem();
		FilterSelector.OnSelectionChanged += this.FilterSelectionChangedHandler;
		
		scrollPanelPos = scrollPanel.transform.localPosition;
		
		comradeSelector.ListType = ComradeListItem.ComradeListType.COMRADE;
		
		// base.Awake runs only after the selectors and the list type are set up.
		base.Awake ();
	}

    private void SorterSelectionChangedHandler(MenuData obj)
    {
        // The menu data is unboxed to int and then cast to the sort enum; the selector receives it
        // as a plain int again.
        this.SortType = (ComradeListItem.ComradeSortType)(int)obj.Data;
        comradeSelector.SortType = (int)SortType;
    }

    private void FilterSelectionChangedHandler(MenuData obj)
    {
        // The unbox to byte needs Data to hold a boxed byte, because unboxing a boxed int to byte
        // throws. The value is then cast to RoleType for the role filter.
        this.FilterType = (byte)obj.Data;
        comradeSelector.RoleFilter = (DivinaMProtocol.RoleType)FilterType;
    }
}
