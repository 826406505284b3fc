/// <summary>
/// Shows one role-type icon on a sprite: setting Type calls Invalidate only when the value changes,
/// and Redraw picks one of three sprite names for known roles and hides the sprite otherwise.
/// </summary>
public class CardTypeController : UIComponent {

    public UISprite Icon;

    public string TypeIconName1;

    public string TypeIconName2;

    public string TypeIconName3;

    DivinaMProtocol.RoleType type;

    public CardTypeController() { }

    public DivinaMProtocol.RoleType Type
    {
        get { return this.type; }
        set
        {
            // Equal values return early, so repeated assignments cause no extra Invalidate call.
            if (this.type == value)
            {
                return;
            }
            this.type = value;
            Invalidate(false);
        }
    }

    protected override void Initialize() {
        this.Invalidate(false);
    }

    protected override void Redraw() {
        switch (type)
        {
            case DivinaMProtocol.RoleType.MELEE:
                Icon.spriteName = TypeIconName1;
                Icon.enabled = true;
                break;

            case DivinaMProtocol.RoleType.MAGIC:
                Icon.spriteName = TypeIconName2;
                Icon.enabled = true;
                break;

            // HEAL and TANK share the third sprite name.
            case DivinaMProtocol.RoleType.HEAL:
            case DivinaMProtocol.RoleType.TANK:
                Icon.spriteName = TypeIconName3;
                Icon.enabled = true;
                break;

            // Any other role value disables the sprite; its previous spriteName is left as is.
            default:
                Icon.enabled = false;
                break;
        }
    }

    protected override void Destroy()
    {

    }

}
