using System;

/// <summary>
/// 插槽系統。
/// </summary>
/// <typeparam name="T">插槽中要顯示的資料型態。</typeparam>
public class Slot<T>
{
    /// <summary>
    /// 值改變時將觸發此事件
    /// </summary>
    public event Action OnVariablesChanged;

    /// <summary>
    /// 當前插槽資料
    /// </summary>
    protected T item;

    /// <summary>
    /// 判斷槽是否為空
    /// </summary>
    public bool IsEmpty
    {
        get { return item == null; }
    }

    /// <summary>
    /// 取得插槽資料。
    /// </summary>
    public T CurrentItem
    {
        get { return item; }
    }

    /// <summary>
    /// 放入插槽資料。
    /// </summary>
    /// <param name="val">看板上要顯示的資料。</param>
    public void Put(T val)
    {
        // Putting an equal value raises no event; putting null into an empty slot falls through
        // and still raises it.
        if (item != null && item.Equals(val))
            return; // 值相同

        item = val;
        VariableChanged();
    }

    /// <summary>
    /// 清除插槽，需呼叫Put才能恢復。
    /// </summary>
    public void Clean()
    {
        // Goes through Put so listeners are notified of the clear.
        Put(default(T));
    }

    /// <summary>
    /// 值改變時觸發
    /// </summary>
    protected void VariableChanged()
    {
        // Copying is unnecessary here only because handlers are called on a single thread.
        if (OnVariablesChanged != null)
            OnVariablesChanged();
    }
}
