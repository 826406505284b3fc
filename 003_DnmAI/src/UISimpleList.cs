/*
 * List whose item renderers are its existing direct children. Initialize collects each child
 * holding an AbstractItemRenderer, points it at this list and sorts the renderers by object name.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISimpleList : UIListBase
{
  protected override void Initialize()
  {
    UpdateItemRenderer();
  }

  private void UpdateItemRenderer()
  {
    itemRendererList = new List<AbstractItemRenderer>();
      var trans = GetComponent<Transform>();
      int childCount = trans.childCount;
      for (int i = 0; i < childCount; i++) {
          var child = trans.GetChild(i);
        var itemRenderer = child.GetComponent<AbstractItemRenderer>();
        if (itemRenderer != null) {
          itemRenderer.ListView = this;
          itemRendererList.Add(itemRenderer);
        }
      }
    itemRendererList.Sort(SortItemRendererByName);
  }

  private int SortItemRendererByName(AbstractItemRenderer itemA, AbstractItemRenderer itemB)
  {
    // String order compares character by character, so "Item10" sorts before "Item2"; names need
    // equal-width numbers to keep visual order.
    return itemA.gameObject.name.CompareTo(itemB.gameObject.name);
  }
}
