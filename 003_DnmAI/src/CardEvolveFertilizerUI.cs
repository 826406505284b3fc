/*
 * Holds inspector references to an icon, three labels and a button, with no behaviour of its own.
 */
using UnityEngine;

public class CardEvolveFertilizerUI : MonoBehaviour {
    public DNMIcon cardSprite;
    public UILabel buttonLabel;
    public DNMButton ChangeButton;
    public UILabel extraLabel;
    public UILabel lvLabel;
}
