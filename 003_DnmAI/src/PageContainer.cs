/*
 * Grid list of plain indices. SetData cleans it, fills the provider with 0..count-1 and clamps
 * selectIndex into that range; count 4 with selectIndex 9 selects 3.
 */
using System.Collections.Generic;

public class PageContainer : UIGridList
{
  protected override void Initialize()
  {
    IsAutoHide = false;
    base.Initialize();
    Invalidate(false);
    Refresh(false);
  }

  void OnEnable()
  {
    if (isInitizlized) {
      Invalidate(false);
      Refresh(false);
    }
  }

  void OnDisable()
  {
    Invalidate(true);
  }

  public void SetData(int count, int selectIndex)
  {
    Clean();
    // Zero count leaves the list cleaned with no provider set.
    if (count == 0) {
      return;
    }
    if (selectIndex < 0) {
      selectIndex = 0;
    } else if (selectIndex >= count) {
      selectIndex = count - 1;
    }

    var list = new List<int>(count);
    for (int i = 0; i < count; i++) {
      list.Add(i);
    }
    dataProvider = list;
    SelectedIndex = selectIndex;
  }
}
