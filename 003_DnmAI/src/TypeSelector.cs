/*
 * Drop-down picker in which a button toggles a sub-menu holding a UIGridList of MenuData entries,
 * with the label showing the selected entry's Name. Each selection change closes the menu,
 * rewrites the label and raises OnSelectionChanged. While the menu is open, a global press handler
 * closes it on any press outside this component's hierarchy. Assigning a new DataProvider redraws
 * the list with the first entry selected and resizes the background to fit the rows.
 */
using System.Collections;
using UnityEngine;

public class TypeSelector : UIComponent {
    public DNMText SortTypeField;
    public UIButton MenuBtn;
    public UIGridList TypeListView;
    public GameObject SubMenuView;
    public UISprite SubMenuBackground;
    public int MenuBackgroundPadding = 10;

    private UIGrid subMenuGrid;
    private bool isOpenMenu = false;
    private IList dataProvider;

    public event System.Action<MenuData> OnSelectionChanged;

    public int SelectedIndex {
        get {
            // The getter returns 0 when no list view is assigned, but the setter has no such
            // guard.
            if (TypeListView == null) {
                return 0;
            }
            return TypeListView.SelectedIndex;
        }
        set {
            TypeListView.SelectedIndex = value;
        }
    }

    public bool IsOpenMenu {
        get {
            return isOpenMenu;
        }
    }

    private void OnEnable() {
        // Enabling reapplies the current selection, so OnSelectionChanged fires again whenever a
        // MenuData is selected.
        this.SortTypeChangedHandler();
    }

    private void OnDisable() {
        this.CloseMenu();
    }

    public MenuData CurrentSortItem {
        get {
            return TypeListView.SelectedItem as MenuData;
        }
    }

    public IList DataProvider {
        get {
            return dataProvider;
        }
        set {
            // The same reference skips the redraw, so changing the list in place does not refresh
            // the menu.
            if (dataProvider == value)
                return;
            dataProvider = value;
            Invalidate(false);
        }
    }

    protected override void Initialize() {
        UIEventListener.Get(MenuBtn.gameObject).onClick += MenuBtnClickHandler;
        TypeListView.OnSelectionChanged += SortTypeChangedHandler;
        SortTypeChangedHandler();

        subMenuGrid = TypeListView.GetComponent<UIGrid>();
    }

    protected override void Destroy() {
    }

    protected override void Redraw() {
        TypeListView.DataProvider = dataProvider;
        TypeListView.SelectedIndex = 0;
        TypeListView.Invalidate(true);
        TypeListView.Refresh(true);

        // A null provider is sized as one row; a cellHeight of 40 with 3 entries and padding 10
        // gives a height of 130.
        int subMenuCount = TypeListView.DataProvider != null ? TypeListView.DataProvider.Count : 1;
        SubMenuBackground.height = (int)(subMenuGrid.cellHeight * subMenuCount + MenuBackgroundPadding);
    }

    private void MenuBtnClickHandler(GameObject go) {
        if (isOpenMenu == true) {
            this.CloseMenu();
        }
        else {
            this.OpenMenu();
        }
    }

    private void CloseMenu() {
        // The open flag guards both directions, so GlobalPressHandler is added and removed only
        // once per open and close.
        if (isOpenMenu == false) {
            return;
        }
        UIHelper.GlobalListener.onPress -= GlobalPressHandler;
        NGUITools.SetActive(SubMenuView.gameObject, false);
        isOpenMenu = false;
    }

    private void SortTypeChangedHandler() {
        this.CloseMenu();

        MenuData data = TypeListView.SelectedItem as MenuData;

        if (data != null) {
            SortTypeField.ResetText();
            SortTypeField.AppendText(data.Name);

            if (OnSelectionChanged != null) {
                OnSelectionChanged(data);
            }
        }
    }

    private void OpenMenu() {
        if (isOpenMenu == true) {
            return;
        }
        UIHelper.GlobalListener.onPress += GlobalPressHandler;
        NGUITools.SetActive(SubMenuView.gameObject, true);
        isOpenMenu = true;
    }

    private void GlobalPressHandler(GameObject go, bool isPress) {
        if (isPress == true) {
            GameObject pressed = UIHelper.LastPressed;
            if (pressed != null) {
                // Walking up from the last pressed object; reaching this component means the press
                // was inside, so the menu stays open, while a press with no pressed object closes
                // it.
                for (Transform parent = pressed.transform; parent != null; parent = parent.parent) {
                    if (parent == cachedTransform) {
                        return;
                    }
                }
            }
            CloseMenu();
        }
    }
}
