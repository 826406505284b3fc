/// <summary>
/// Plain data for one ButtonListItem row: command ID, label text, icon name.
/// </summary>
public class ButtonListParam
{
    public int iCommandID;

    public string buttonText;

    public string iconName;
}
