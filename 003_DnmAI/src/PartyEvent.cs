/// <summary>
/// Carries a named party notification with an untyped Info payload; the name is set on the
/// GameEvent base.
/// </summary>
public class PartyEvent : GameEvent
{
    public const string SELECTED_PARTY_CHANGED = "selectedPartyChangedPartyEvent";

    public object Info;

    public PartyEvent(string name, object info)
    {
        this.name = name;
        Info = info;
    }
}
