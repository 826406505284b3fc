using Galnevia.Common;
using DivinaMProtocol;
using DivinaMProtocol.Common;

/// <summary>
/// Contains the event and constant string of CardModule
/// </summary>
public class CardEvent : GameEvent
{
    public object Info;
    public CardEvent(string name, object info = null)
    {
        this.name = name;
        this.Info = info;
    }

    /// <summary>
    /// These strings are event names; listeners match on them, so changing a value breaks
    /// subscribers.
    /// </summary>
    public static string REMOVED = "removedCardEvent";
    public static string ADDED = "addedCardEvent";
    public static string MODIFIED = "modifyedCardEvent";

    //the list has modified, not modified to every card
    public static string LIST_UPDATED = "ListUpdatedCardEvent";

}
