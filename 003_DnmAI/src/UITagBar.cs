/*
 * Tab bar on UISimpleList whose provider is 0..n-1, one entry per child renderer. CurrentView
 * returns the selected UITagButton's View, or null when the selected renderer is not one.
 */
using System.Collections.Generic;
using UnityEngine;

public class UITagBar : UISimpleList
{
  protected override void Initialize()
  {
    base.Initialize();
    var list = new List<int>();
    for (int i = 0, imax = itemRendererList.Count; i < imax; i++) {
      list.Add(i);
    }
    DataProvider = list;
  }

  public GameObject CurrentView
  {
    get {
      var tagButton = FindItemRendererByData(SelectedItem) as UITagButton;
      if (tagButton != null)
          return tagButton.View;
      return null;
    }
  }
}
