/*
 * Holds a quantity popup used to choose how many of an item to sell or to enhance, plus the
 * parameter object that configures it. OnShow takes the name, maximum, unit price and OK and
 * Cancel handlers from a CheckPopupParam<BaseItem> and resets the slider to 0. The count can be
 * changed by dragging the slider, which Update polls and maps to a count, by the plus and minus
 * buttons, which move the slider one step, or by typing, which clamps the number and moves the
 * slider. The two change flags keep a slider move and a typed value from undoing each other.
 * Callers read the result through GetSelectNum from their OK handler.
 */
using System;
using UnityEngine;
using DivinaMProtocol;

/// <summary>
/// Data is generic, but CheckPopController.OnShow reads only CheckPopupParam&lt;BaseItem&gt;.
/// </summary>
public class CheckPopupParam<T>
{
    public string Name { get; set; }

    public int Max { get; set; }

    public int Price { get; set; }

    public MsgType Type { get; set; }

    public UIEventListener.VoidDelegate OnOKButtonClick;

    public UIEventListener.VoidDelegate OnCancelButtonClick;

    private T refItem;
    public T Data
    {
        get { return this.refItem; }
        set { refItem = value; }
    }
}

public class CheckPopController : UIView
{
    /// <summary>
    /// The slider's 0 to 1 value is scaled to 0 to 1000 so it can be split into whole-number bands,
    /// one per count.
    /// </summary>
    private const int StandardValue = 1000;

    public GameObject OkButton;
    public GameObject CancelButton;

    public UILabel ItemName;
    public UILabel MinSell;
    public UILabel MaxSell;
    public UILabel SellPrice;
    public UILabel MediateText;
    public UISlider NumSlider;
    public UILabel Title;
    public UILabel MsgText;
    public UIButton increaseButton;
    public UIButton decreaseButton;
    public UIInput numberInput;

    /// <summary>
    /// MinNum changes only through SetMinSell and MaxNum only through SetMaxSell.
    /// </summary>
    int MinNum = 1;
    int MaxNum = 20;
    int NumRange;
    int ItemPrice;
    int ItemSellNum = 1;
    /// <summary>
    /// GetSliderValue returns 0 to 1000, so -1 makes the first Update after a reset recompute the
    /// count.
    /// </summary>
    int LastSliderValue = -1;
    float rangePerStep;

    bool bSliderChange;
    bool bInputChange;

    int lastInputValue;

    protected MsgType CheckUIMsgType;

    /// <summary>
    /// Polls the slider every frame and refreshes the count, input text and price only when the
    /// scaled value changes; with unit price 50 and count 3 the price reads 150.
    /// </summary>
    void Update()
    {
        int value = GetSliderValue();
        if (LastSliderValue != value)
        {
            LastSliderValue = value;

            ItemSellNum = CaculateSellNum();
            SetSellNum(ItemSellNum);

            SetSellPrice(ItemPrice * ItemSellNum);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        UIEventListener.Get(increaseButton.gameObject).onClick += IncreaseNumberHandler;
        UIEventListener.Get(decreaseButton.gameObject).onClick += DecreaseNumberHandler;

        EventDelegate.Add(numberInput.onChange, OnInputChange);
        EventDelegate.Add(NumSlider.onChange, OnSliderChange);
    }

    protected override void OnReset()
    {

    }

    protected override void OnShowLater()
    {

    }

    protected override void OnShow(object info)
    {
        CheckPopupParam<BaseItem> param = info as CheckPopupParam<BaseItem>;
        if (info != null)
        {
            SetItemName(param.Name);
            SetMaxSell(param.Max);
            ItemPrice = param.Price;

            LastSliderValue = -1;
            NumSlider.value = 0;

            CheckUIMsgType = param.Type;

            // OK and Cancel are assigned, which replaces any earlier handler.
            UIEventListener.Get(OkButton).onClick = param.OnOKButtonClick;
            // Without a cancel handler, Cancel just closes the popup.
            if (param.OnCancelButtonClick == null)
            {
                UIEventListener.Get(CancelButton).onClick = Close;
            }
            else
                UIEventListener.Get(CancelButton).onClick = param.OnCancelButtonClick;
        }

        // Any other message type keeps the title and message text already on the labels.
        if (CheckUIMsgType == MsgType.Sell)
        {
            Title.text = ConstDataUtil.GetUIText(515);
            MsgText.text = ConstDataUtil.GetUIText(203);
        }
        else if (CheckUIMsgType == MsgType.Enhance)
        {
            Title.text = ConstDataUtil.GetUIText(924);
            MsgText.text = ConstDataUtil.GetUIText(925);
        }
    }

    protected override void OnHideLater()
    {

    }
    protected override void OnHide()
    {

    }
    
    protected void Close(GameObject go)
    {
        Singleton<UIManager>.Instance.Close(UIName.CheckPopController, false);
    }

    /// <summary>
    /// Finds the band that holds the slider value. With MaxNum 5, NumRange is 250, so a value of
    /// 600 lies in 500 to 749 and gives 3, and the full value 1000 gives 5. If no band matches, as
    /// with MaxNum 1 at value 1000, MaxNum is returned.
    /// </summary>
    public int CaculateSellNum()
    {
        int value = GetSliderValue();

        for (int num = MinNum; num <= MaxNum; ++num)
        {
            if (NumRange * (num - 1) <= value && value < NumRange * num)
            {
                return num;
            }
        }
        return MaxNum;
    }

    public int GetSelectNum()
    {
        return ItemSellNum;
    }

    int GetSliderValue()
    {
        if (NumSlider != null)
            return (int)(NumSlider.value * StandardValue);
        return 0;
    }

    void SetItemName(string s)
    {
        if (ItemName != null)
            ItemName.text = s;
    }

    public void SetMinSell(int nValue)
    {
        if (MinSell != null)
            MinSell.text = nValue.ToString();
        MinNum = nValue;
    }

    /// <summary>
    /// A maximum below MinNum is ignored and the previous limits stay. With MaxNum 5, rangePerStep
    /// is 0.25 and NumRange is 250; integer division makes MaxNum 4 give NumRange 333.
    /// </summary>
    void SetMaxSell(int nValue)
    {
        if (nValue < MinNum)
            return;
		
        if (MaxSell != null)
            MaxSell.text = nValue.ToString();
        MaxNum = nValue;

        // One button step moves the slider by one unit. With MaxNum 1 the whole range is one
        // step.
        rangePerStep = MaxNum == 1 ? 1f : 1f / (MaxNum - 1);
        if (MaxNum == 1)
            NumRange = StandardValue;
        else
            NumRange = StandardValue / (MaxNum - 1);
    }

    void SetSellPrice(int nValue)
    {
        if (SellPrice != null)
            SellPrice.text = nValue.ToString();
    }

    void SetSellNum(int nValue)
    {
        numberInput.value = nValue.ToString();
    }

    public void SetMediateText(string s)
    {
        if (MediateText != null)
            MediateText.text = s;
    }

    /// <summary>
    /// The buttons only move the slider; the count itself is recomputed by the next Update that
    /// sees the new slider value.
    /// </summary>
    void IncreaseNumberHandler(GameObject go)
    {
        if (ItemSellNum >= MaxNum)
        {
            return;
        }

        NumSlider.value = NumSlider.value + rangePerStep;
    }

    void DecreaseNumberHandler(GameObject go)
    {
        if (ItemSellNum <= MinNum)
        {
            return;
        }

        NumSlider.value = NumSlider.value - rangePerStep;
    }

    /// <summary>
    /// bInputChange is set before the slider is moved below, so OnSliderChange can tell that the
    /// move came from the input.
    /// </summary>
    void OnInputChange()
    {
        bInputChange = true;

        if (string.IsNullOrEmpty (numberInput.value))
        {
            return;
        }

        int num = int.Parse(numberInput.value);
        
        // A value equal to the last accepted one is ignored.
        if (num == lastInputValue)
        {
            return;
        }

        // Out-of-range numbers are clamped, and the text is rewritten to the limit: with MaxNum 5,
        // typing 9 gives a count of 5.
        if (num < MinNum)
        {
            num = MinNum;
            if (int.Parse(numberInput.value) != MinNum)
                numberInput.value = MinNum.ToString();
        }

        if (num > MaxNum)
        {
            num = MaxNum;
            if (int.Parse(numberInput.value) != MaxNum)
                numberInput.value = MaxNum.ToString();
        }

        ItemSellNum = num;
        lastInputValue = num;
        SetSellNum(ItemSellNum);
        SetSellPrice(ItemPrice * ItemSellNum);

        // When the change came from the slider, it is not moved back. Otherwise it is placed at
        // the count's position: count 3 with a step of 0.25 gives 0.5.
        if (!bSliderChange)
        {
            NumSlider.value = (num - 1) * rangePerStep;
        }

        bSliderChange = false;
        bInputChange = false;
    }

    /// <summary>
    /// bSliderChange tells the next input change not to move the slider. A slider move caused by
    /// typed input clears bInputChange and returns early.
    /// </summary>
    void OnSliderChange()
    {
        bSliderChange = true;

        if (bInputChange)
        {
            bInputChange = false;
            return;
        }

        float value = NumSlider.value / rangePerStep;

        int num = (int)value;

        if (num < 0)
        {
            num = 0;
        }

        if (num > MaxNum - 1)
        {
            num = MaxNum - 1;
        }
    }
}
