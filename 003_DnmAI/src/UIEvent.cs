/// <summary>
/// UI event that carries an untyped payload along with its event name.
/// </summary>
public class UIEvent : GameEvent {
	/// <summary>
	/// 事件:按鈕按下
	/// </summary>
    public const string BUTTON_CLICK = "buttonClickUIEvent";

    /// <summary>
    /// 訊息
    /// </summary>
    public object info;

    /// <summary>
    /// 建構子
    /// </summary>
    /// <param name="name">事件名稱</param>
    /// <param name="info">訊息</param>
	public UIEvent(string name, object info) {
        // name is inherited from GameEvent; info is left to the receiver to cast.
        this.name = name;
        this.info = info;
	}
}
