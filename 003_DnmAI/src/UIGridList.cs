/*
 * Keeps a grid of pooled item renderers sized to the data count, but never fewer than
 * minItemRendererNum, and lets the NGUI UIGrid lay them out. Redraw resizes the renderer list
 * before calling the base redraw. While Optimize is set, Redraw clears the enclosing scroll
 * panel's widgetsAreStatic flag for that work and sets it again afterwards. FocusAt moves the
 * scroll panel so that a chosen renderer sits at the panel's origin.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIGrid))]
public class UIGridList : UISimpleList
{
	public GameObject ItemRendererPrefab;
	
	protected int minItemRendererNum;
	protected UIGrid grid;
	
	protected GameObjectPool pool;
	
	protected UIScrollView scrollView;

	public bool Optimize = true;
	
	public int MinItemRendererNum
	{
		get
		{
			return minItemRendererNum;
		}
	}
	
	public UIGrid Grid
	{
		get
		{
			return grid;
		}
	}





	
	protected override void Initialize()
	{
		grid = GetComponent<UIGrid>();
		// Alphabetic sorting relies on the zero-padded names from UpdateItemRenderer, so that grid
		// order follows list order: "010" sorts after "009", while an unpadded "10" would sort
		// before "9".
		grid.sorting = UIGrid.Sorting.Alphabetic;
		grid.hideInactive = false;
		
		pool = new GameObjectPool(ItemRendererPrefab, CachedTransform.parent);
		
		scrollView = NGUITools.FindInParents<UIScrollView>(cachedTransform);
	}


	public override void Clean()
	{
		if(pool != null)
		{
			pool.Clean();
		}

		base.Clean();
	}
	
	public void FocusAt(int index)
	{
		AbstractItemRenderer itemRenderer = FindItemRenderer(index);
		
		if(itemRenderer == null || scrollView == null)
		{
			return;
		}
		
		Vector3 panelPos = scrollView.panel.cachedTransform.localPosition;
		Vector3 targetPos = scrollView.panel.cachedTransform.InverseTransformPoint(itemRenderer.CachedTransform.position);
		// Negating the renderer's panel-space position gives the panel position that places the
		// renderer at the panel origin.
		targetPos *= -1;
		Vector3 offset = targetPos - panelPos;
		
		Vector2 clipOffset = scrollView.panel.clipOffset;
		// The clip offset shifts opposite to the panel's move, so the clip region stays in place
		// on screen while the content scrolls.
		clipOffset.x -= offset.x;
		clipOffset.y -= offset.y;
		
		scrollView.panel.clipOffset = clipOffset;
		scrollView.panel.cachedTransform.localPosition =  targetPos;
	}
	
	
	protected override void Redraw()
	{
		if(Optimize && scrollView != null)
		{
			scrollView.panel.widgetsAreStatic = false;
		}
		UpdateItemRenderer();
		base.Redraw();
		if(Optimize && scrollView != null)
		{
			scrollView.panel.widgetsAreStatic = true;
		}
	}
	
	private void UpdateItemRenderer()
	{
		if(itemRendererList == null)
		{
			itemRendererList = new List<AbstractItemRenderer>();
		}
		
		int num = dataProvider != null ? dataProvider.Count : 0;
		
		// With a null or short provider, the count is raised to the minimum. For example, 2 items
		// and a minimum of 5 give 5 renderers.
		if(num < minItemRendererNum)
		{
			num = minItemRendererNum;
		}
		
		int dis = num - itemRendererList.Count;
		
		if(dis == 0)
		{
			return;
		}
		else if(dis > 0)
		{
			for(int i = 0; i < dis; i ++)
			{
				AbstractItemRenderer itemRenderer = pool.RetrieveObject().GetComponent<AbstractItemRenderer>();
				itemRenderer.ListView = this;
								
				Transform trans = itemRenderer.transform;
				// Local position and scale are saved first because setting parent keeps world
				// values, which would change them under the new parent.
				Vector3 pos = trans.localPosition;
				Vector3 scale = trans.localScale;
				trans.parent = cachedTransform;
				trans.localPosition = pos;
				trans.localScale = scale;
				
				itemRendererList.Add(itemRenderer);
			}
		}
		else
		{
			for(int i = dis; i < 0; i ++)
			{
				// Renderers are removed from the end so the earlier ones keep their indices. Data
				// is cleared before each renderer goes back to the pool.
				int index = itemRendererList.Count - 1;
				AbstractItemRenderer itemRenderer = itemRendererList[index];
				itemRenderer.Data = null;
				itemRendererList.RemoveAt(index);
				pool.RecycleObject(itemRenderer.gameObject);
				
			}
		}
		
		int itemRendererNum = itemRendererList.Count;
		for(int i = 0; i < itemRendererNum; i ++)
		{
			itemRendererList[i].name = string.Format("{0:000}", i);
		}
		
		grid.Reposition();
	}
}
