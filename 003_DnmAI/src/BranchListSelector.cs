/*
 * Holds the gallery list and narrows it with a filter. ALL passes every row, while
 * CANBEMATERIALIZE keeps only rows whose collected fragments reach the row's n_SCRAP requirement.
 * Setting TypeFilter flags the list for an update, and UpdateListView builds a new filtered list
 * from the source.
 */
using UnityEngine;
using System.Collections.Generic;
using DivinaMProtocol;
using Galnevia.Common;

public class BranchListSelector : SelectorBase<IIIUSTRATIONS, SelectorOption> 
{
	#region enum
	public enum BranchFilterType
	{
        ALL = 0,
        CANBEMATERIALIZE = 1,
    }
	#endregion
	
	#region private Member
	//Filter index
	private BranchFilterType typeFilter;
	#endregion

	#region public Property
	public BranchFilterType TypeFilter
	{
		set
		{
			// Assigning the value that is already set does nothing, so it neither flags nor
			// invalidates the list.
			if (this.typeFilter != value)
			{
				this.typeFilter = value;
				this.isUpdateList = true;
				this.Invalidate(false);
			}
		}
		get
		{
			return this.typeFilter;
		}
	}
	#endregion

	#region private Method
    protected override List<IIIUSTRATIONS> UpdateListView( List<IIIUSTRATIONS> source )
	{
        List<IIIUSTRATIONS> viewList = new List<IIIUSTRATIONS>();
        

        // A null source yields an empty list, not null.
        if (source != null) {
            foreach (IIIUSTRATIONS info in source) {
                if (typeFilter == BranchFilterType.ALL) {
                    viewList.Add(info);
                }
                else {
                    //get fragment num by gallery id 
                    int fragmentNum = ModuleBase<GalleryModule>.Instance.GetFragmentByGalleryID(info.n_ID);
                    // Rows with n_SCRAP of 0 never qualify. For example, n_SCRAP 5 qualifies with
                    // 5 or more fragments, and a locked entry (-1) never does.
                    if (info.n_SCRAP > 0 && (fragmentNum >= info.n_SCRAP)) {
                        viewList.Add(info);
                    }
                }
            }
        }
        return viewList;
	}
	#endregion
	
	#region public Method
	/// <summary>
	/// Returns the first gallery entry with a matching ID, or null.
	/// </summary>
	public IIIUSTRATIONS FindData(int galleryID)
	{
        // Linear search over base.dataProvider; the first row with a matching n_ID is returned.
        foreach (IIIUSTRATIONS item in base.dataProvider) {
            if(item.n_ID == galleryID) {
                return item;
            }
        }
		return null;
	}
	#endregion
}
