/*
 * Mirrors a UIPagelist as a grid of index entries. While enabled, it listens to the target's
 * selection and data events. On the next Redraw after a data change, it rebuilds its own provider
 * as the indices 0..Count-1 and copies the target's selected index. Disabling it unsubscribes and
 * clears the provider.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListSelector : UIGridList
{
  public UIPagelist target;
  private bool isUpdateData = false;

  protected override void Initialize()
  {
    IsAutoHide = false;
    base.Initialize();
  }

  void OnEnable()
  {
    target.OnSelectionChanged += UpdateSelection;
    target.OnDataProviderChaged += DataChangeHandler;
    isUpdateData = true;
    Invalidate(false);
    Refresh(false);
  }

  void OnDisable()
  {
    if (target != null) {
      target.OnSelectionChanged -= UpdateSelection;
      target.OnDataProviderChaged -= DataChangeHandler;
    }
    DataProvider = null;
    Invalidate(true);
  }

  protected override void Redraw()
  {
    // The rebuild runs once per flagged change and waits while the target has no provider; 3
    // target items give [0,1,2].
    if (isUpdateData && target.DataProvider != null) {
      isUpdateData = false;
      var count = target.DataProvider.Count;
      var list = new List<int>(count);
      for (int i = 0; i < count; i++) {
        list.Add(i);
      }
      dataProvider = list;
      SelectedIndex = target.SelectedIndex;
    }
    base.Redraw();
  }

  private void DataChangeHandler()
  {
    isUpdateData = true;
    Invalidate(false);
  }

  public void UpdateSelection()
  {
    // selectedIndex is still the old value here, so the sound plays only when moving from one
    // selected item to another, not when either side is -1.
    if (selectedIndex >= 0 && target.SelectedIndex >= 0)
    {
        DNMTools.PlaySound("SHARE_SOUND_04");
        Debug.Log("playSound");
    }
    SelectedIndex = target.SelectedIndex;
    Invalidate(true);

  }
}
