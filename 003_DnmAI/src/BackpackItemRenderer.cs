/*
 * Draws one backpack item cell in a selector list and turns taps on it into selection changes and
 * upward messages. Assigning Data subscribes Invalidate to the new BackpackItem's
 * OnVariablesChanged, so any change on the item redraws the cell. Redraw chooses between the
 * remove view, the info view or neither, and UpdateInfoView fills the info view from the item, the
 * sort type, the selection index and the disable reason. In multi-select mode a stack of more than
 * one either loses its selection or opens CheckPopController, whose OK button calls OnOkClick to
 * store the chosen count in SellStack before toggling. Results reach parent objects through
 * SendMessageUpwards by handler name.
 */
using UnityEngine;
using System.Collections;


public class BackpackItemRenderer : AbstractSelectorItemRenderer
{

	public GameObject infoView;
	public GameObject removeView;
	public UILabel labelItemName;
	public UILabel labelFilteredInfo;
	public DNMIcon itemIcon;
	public UILabel labelStackNum;
	public UISprite spriteRank;
	public UILabel labelEnhanceLv;
	public ColorController colorController;
	public NumberController multiSelectionNumber;

	/// <summary>
	/// Starts as None and changes only through SetDisableReason; UpdateInfoView reads it to set
	/// IsEnabled, the reason label and the dimming.
	/// </summary>
	private Disable_Reason reason = Disable_Reason.None;
	public UILabel labelDisableReason;
	public UISprite equipmentTipSprite;
	public GameObject stackGroup;
	public UISprite newIcon;
	public GameObject ItemLockGameObject;
	public UISprite LockSprite;
	public UISprite UnlockSprite;
	/// <summary>
	/// Tint that colorController applies when the cell is dimmed, either by useBlack or by being
	/// disabled; alpha 0.5 halves its opacity.
	/// </summary>
	public Color disableColor = new Color(0.25f, 0.25f, 0.25f, 0.5f);

	private BackpackItem refBackpackItem;
	/// <summary>
	/// UpdateInfoView sets this to false whenever the cell is dimmed; OnClick checks it before
	/// opening the count popup for a multi-item stack.
	/// </summary>
	bool canOpenMultipleSelectPanel = true;

	public enum Disable_Reason
	{
		None,
		Level,
		Role,
		Equiped,
		Lock,
	}

	#region Life Cycle
	/// <summary>
	/// data = BackpackItem
	/// </summary>
	public override object Data
	{
		get
		{
			return base.Data;
		}
		// base.Data is set first so the Data getter already returns the new value below. Unhooking
		// the old item stops it from invalidating this renderer once the renderer shows another
		// item. A value that is not a BackpackItem leaves refBackpackItem null, and Redraw then
		// hides the info view.
		set
		{
			base.Data = value;

			// Remove event from old BackpackItem
			if (refBackpackItem != null)
			{
				refBackpackItem.OnVariablesChanged -= Invalidate;
			}

			// Add event to new BackpackItem
			refBackpackItem = Data as BackpackItem;
			if (refBackpackItem != null)
			{
				refBackpackItem.OnVariablesChanged += Invalidate;
			}
		}
	}

    protected override void Initialize()
    {
        // Taps on the lock object go to OnLockClick, which passes the item upward rather than
        // changing the lock here.
        UIEventListener.Get(ItemLockGameObject).onClick += OnLockClick;
    }
    #endregion

    /// <summary>
    /// Four cases: item and not a removal target shows info; item and removal target shows the
    /// remove view; no item but a removal target shows the remove view; no item otherwise hides
    /// both views.
    /// </summary>
    protected override void Redraw()
	{
		if (refBackpackItem != null)
		{
			NGUITools.SetActive(removeView, IsRemoveTarget);
			NGUITools.SetActive(infoView, !IsRemoveTarget);
			if (!IsRemoveTarget)
			{
				UpdateInfoView(SelectedIndex);
			}
        }
		else
		{
			if (IsRemoveTarget)
			{
				NGUITools.SetActive(removeView, true);
				NGUITools.SetActive(infoView, false);
			}
			else
			{
				// An empty cell releases its icon so a reused renderer does not keep showing the
				// previous item's icon.
				itemIcon.UnloadAndStop();
				NGUITools.SetActive(removeView, false);
				NGUITools.SetActive(infoView, false);
			}
		}
	}

	/// <summary>
	/// selectedIndex is -1 when the item is not selected, otherwise its zero-based place in the
	/// multi-selection.
	/// </summary>
	private void UpdateInfoView(int selectedIndex)
	{

		itemIcon.UpdateValue(refBackpackItem.ItemID);

		// Sprite
		spriteRank.spriteName = ConstDataUtil.GetIntensityIconNameWithBG(refBackpackItem.Data.n_INTENSITY);
		string s = ConstDataUtil.GetItemName(refBackpackItem.ItemID);
		labelItemName.text = s;
        equipmentTipSprite.gameObject.SetActive(false);
        // Label : Stack, Sort
        if ( refBackpackItem.IsEquipment())
		{
			// Equipment shows a sort tip for the current SortType and hides the stack group; other
			// items show their stack count instead.
			labelFilteredInfo.gameObject.SetActive(true);
			labelFilteredInfo.text = ItemModule.GetSortTip(refBackpackItem, (ItemModule.ItemSortType)SortType);
			stackGroup.SetActive(false);
			labelEnhanceLv.text = string.Empty;
		}
		else
		{
			stackGroup.SetActive(true);
			labelFilteredInfo.gameObject.SetActive(false);
			labelStackNum.text = refBackpackItem.StackNum.ToString();
			labelEnhanceLv.text = string.Empty;
		}

		// Label : Multi
		if (AllowMultiSelect)
		{
			// Shown numbers start at 1, so index 0 shows 1. An unselected cell gets Number 0, but
			// its number object is hidden below.
			multiSelectionNumber.Number = selectedIndex + 1;
            if (selectedIndex != -1)
            {
                NGUITools.SetActive(multiSelectionNumber.gameObject, true);
                // For a selected stack the count label shows what is being taken: with StackNum 10
                // and SellStack 3 it reads "10(-3)"; with SellStack 0 it reads "1". A stack of 1
                // keeps its plain count.
                if(refBackpackItem.StackNum != 1)
                {
                    if (refBackpackItem.SellStack == 0)
                    {
                        labelStackNum.text = "1";
                    }
                    else
                    {
                        labelStackNum.text = string.Format ("{0}(-{1})", refBackpackItem.StackNum, refBackpackItem.SellStack);
                    }
                }
            }
            else
            {
                NGUITools.SetActive(multiSelectionNumber.gameObject, false);
            }
		}
		else
		{
			// -1 is written when multi-select is off.
			multiSelectionNumber.Number = -1;
		}

		// Label : Enable & Disable
		if (reason != Disable_Reason.None)
		{
			IsEnabled = false;
		}
		else
		{
			IsEnabled = true;
		}
		// The reason label is visible only when a reason is set. With None its text is left
		// unchanged, but it stays hidden.
		NGUITools.SetActive(labelDisableReason.gameObject, reason != Disable_Reason.None ? true : false);

		// Each reason selects its own UI text entry.
		if (reason == Disable_Reason.Role)
		{
			labelDisableReason.text = ConstDataUtil.GetUIText(733);
		}
		else if (reason == Disable_Reason.Level)
		{
			labelDisableReason.text = ConstDataUtil.GetUIText(732);
		}
		else if (reason == Disable_Reason.Equiped)
		{
			labelDisableReason.text = ConstDataUtil.GetUIText(760);
		}
		else if (reason == Disable_Reason.Lock)
		{
			labelDisableReason.text = ConstDataUtil.GetUIText(736);
		}

		// Color
		if (useBlack || !IsEnabled)
		{
			// A dimmed cell cannot open the count popup, although an already selected stack can
			// still be deselected in OnClick.
			colorController.ChangeColor(disableColor);
            canOpenMultipleSelectPanel = false;
		}
		else
		{
			colorController.ResetColor();
            canOpenMultipleSelectPanel = true;
		}

		// The "new" marker depends on whether ItemModule still lists this item's UniqueID as newly
		// obtained.
		newIcon.gameObject.SetActive(ModuleBase<ItemModule>.Instance.IsNewGet(refBackpackItem.UniqueID));

        // When the list supplies an ItemSelectorOption, that option decides whether the lock icon
        // shows, and the icon can then be tapped. Without one, the icon shows only for locked
        // items and cannot be tapped.
        if (Option is ItemSelectorOption)
        {
            ItemSelectorOption option = (ItemSelectorOption) Option;
            if (option.IsShowLockIcon)
            {
                ShowLockIcon(true, true);
            }
            else
            {
                ShowLockIcon(false, true);
            }
        }
        else if (refBackpackItem.IsLock)
        {
            ShowLockIcon(true, false);
        }
        else
        {
            ShowLockIcon(false, false);
        }


	}




	
	/// <summary>
	/// A disabled cell ignores taps. In multi-select mode MultiSelectClickHandler is sent even when
	/// the popup was opened and nothing toggled yet; OnOkClick sends it again after the count is
	/// chosen.
	/// </summary>
	public override void OnClick()
	{
		if (!IsEnabled)
		{
			return;
		}

		if (AllowMultiSelect)
		{
            // A single item toggles straight away, and SellStack follows the selection: 1 when it
            // becomes selected, 0 when it is removed. SelectedIndex still holds the state before
            // the tap, as the list sets it on its next redraw.
            if (refBackpackItem.StackNum == 1)
            {
                base.OnClick();
                refBackpackItem.SellStack = (short)(SelectedIndex != -1 ? 0 : 1);
            }
            else
            {
                // SellStack is cleared before base.OnClick removes the selection, so a deselected
                // stack carries no sell count.
                if (SelectedIndex != -1)
                {
                    refBackpackItem.SellStack = 0;
                    base.OnClick();
                }
                else if(canOpenMultipleSelectPanel == true)
                {
                    // A positive StrengthenAttrGold turns the popup into an enhance prompt priced
                    // with that value; otherwise it is a sell prompt at the item price. Max is the
                    // stack size, so the popup's count ranges up to the whole stack.
                    string name = ConstDataUtil.GetItemName(refBackpackItem.ItemID);
                    CheckPopupParam<BaseItem> param = new CheckPopupParam<BaseItem>()
                    {
                        Data = refBackpackItem,
                        OnOKButtonClick = OnOkClick,
                        Name = name,
                        Price = (StrengthenAttrGold > 0) ? StrengthenAttrGold : refBackpackItem.Price,
                        Max = refBackpackItem.StackNum,
                        Type = (StrengthenAttrGold > 0) ? MsgType.Enhance : MsgType.Sell
                    };
                    Singleton<UIManager>.Instance.Popup(UIName.CheckPopController, param, false, false, false);
                }
            }
			SendMessageUpwards("MultiSelectClickHandler", data);
		}
        else
        {
            if (IsEnabled)
            {
                SendMessageUpwards("ItemClickHandler", data);
            }
        }
	}

    public void OnLockClick(GameObject gameObject)
    {
        // DontRequireReceiver lets the lock tap pass without an error when no parent handles it;
        // the other messages here use the default options.
        SendMessageUpwards("LockClickHandler", refBackpackItem, SendMessageOptions.DontRequireReceiver);
    }

	/// <summary>
	/// If the popup cannot be found, SellStack and the selection stay unchanged, but the popup is
	/// still closed and the message still sent.
	/// </summary>
	public void OnOkClick(GameObject go)
	{
		CheckPopController controller = Singleton<UIManager>.Instance.FindUI(UIName.CheckPopController, false) as CheckPopController;
		if (controller != null)
		{
			short selectNum = (short)controller.GetSelectNum();
			refBackpackItem.SellStack = selectNum;
			base.OnClick();
		}

		Singleton<UIManager>.Instance.Close(UIName.CheckPopController, false);
		SendMessageUpwards("MultiSelectClickHandler", data);
	}	




	/// <summary>
	/// UpdateInfoView reads refBackpackItem directly, so this should be called only once Data holds
	/// a BackpackItem.
	/// </summary>
	public void SetDisableReason(Disable_Reason Reason)
	{
		reason = Reason;
		UpdateInfoView(SelectedIndex);
	}

	/// <summary>
	/// A long press asks a parent to show the item's detail info.
	/// </summary>
	public void OnLongPress()
	{
		SendMessageUpwards("OnItemDetailInfoClick", data);
	}

    private void ShowLockIcon(bool show, bool canClick)
    {
        NGUITools.SetActive(ItemLockGameObject, show);
        // The lock and unlock sprites and the collider are updated only while the lock object is
        // shown.
        if (ItemLockGameObject.activeSelf)
        {
            NGUITools.SetActive(LockSprite.gameObject, refBackpackItem.IsLock);
            NGUITools.SetActive(UnlockSprite.gameObject, !refBackpackItem.IsLock);
            BoxCollider collider = ItemLockGameObject.GetComponent<BoxCollider>();
            if (collider)
            {
                collider.enabled = canClick;
            }
        }
    }

}
