/*
 * Supplies the gallery grid with rows filtered by TypeFilter. ALL keeps every row.
 * CANBEMATERIALIZE keeps only rows with a positive fragment cost that the owned fragments already
 * meet. Setting the filter to its current value does nothing. A new value marks the list for
 * rebuilding and invalidates it. FindData scans dataProvider in order and returns the first row
 * with the ID, or null.
 */
using System.Collections.Generic;
using Galnevia.Common;

/// <summary>
/// 圖鑑面板的列表選取
/// </summary>
public class GalleryListSelector :  SelectorBase<IIIUSTRATIONS, SelectorOption>
{
	
	public enum GalleryFilterType : int{
		ALL = 0,
		CANBEMATERIALIZE = 1,
	}
	private GalleryFilterType typeFilter;
	public GalleryFilterType TypeFilter
	{
		get
		{
			return typeFilter;
		}
		set
		{
			if(typeFilter == value)
			{
				return;
			}
			typeFilter = value;
			isUpdateList = true;
			
			Invalidate(false);
		}
	}
	protected override List<IIIUSTRATIONS> UpdateListView (List<IIIUSTRATIONS> source)
	{
		List<IIIUSTRATIONS> reObject = new List<IIIUSTRATIONS>();
		if(source != null)
		{
			foreach(IIIUSTRATIONS g in source)
			{
				if(typeFilter == GalleryFilterType.ALL)
				{
					reObject.Add(g);
				}
				else
				{
					int scrap = ModuleBase<GalleryModule>.Instance.GetFragmentByGalleryID(g.n_ID);
					if(g.n_SCRAP > 0 && scrap >= g.n_SCRAP)
					{
						reObject.Add(g);
					}
				}
			}
		}
		return reObject;
	}

	public IIIUSTRATIONS FindData(int galleryID)
	{
		foreach(IIIUSTRATIONS disc in dataProvider)
		{
			if(disc.n_ID == galleryID)
			{
				return disc;
			}
		}
		return null;
	}
}
