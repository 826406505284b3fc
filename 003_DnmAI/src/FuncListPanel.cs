/*
 * Base for panels that show a list of command buttons built by CreateList and pass each clicked
 * item's payload, cast to T, to OnButtonClick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class FuncListPanel<T> : UIViewContainer where T : struct, IConvertible
{
    public UIItemList listView;
    public abstract List<ButtonListParam> CreateList();
    public abstract void OnButtonClick(T type);

    protected override void Awake()
    {
        base.Awake();
        listView.ItemClickEvent += this.ItemClickHandler;
    }


    protected override void Start()
    {
        this.listView.DataProvider = this.CreateList();
        this.listView.Invalidate();
        this.listView.Refresh();

        base.Start();
    }

    protected override void OnShow(object info)
    {        
        this.listView.Refresh(false);
        this.listView.MoveToTop();

        // NGUI's widgetsAreStatic lets the panel skip widget movement checks; it is set while
        // showing and cleared again in OnShowLater.
        listView.Panel.widgetsAreStatic = true;
    }

    protected override void OnShowLater()
    {
        listView.Panel.widgetsAreStatic = false;
    }

    private void ItemClickHandler(object data)
    {
        OnButtonClick((T)data);
    }
}
