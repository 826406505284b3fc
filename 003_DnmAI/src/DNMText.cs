/*
 * Drives the required UILabel from a default text chosen at Awake by Type: a UI or tutorial text
 * looked up by the integer in Value, or else the label's own text. The Text and TextColor setters
 * write to the label only when the value changes. UpdateText fills $V placeholders in the default
 * text.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class DNMText : MonoBehaviour {

	public enum TextType
	{
		DEFAULT,
		UI,
		Tutorial
	}
	
    public DNMText.TextType Type;
    public string Value;

    private UILabel label;
    private string defaultText;
    private string labelText;
    private Color labelColor;
    private GameObject cachedGameObject;

    public GameObject CachedGameObject
    {
        get
        {
            return cachedGameObject;
        }
    }

    public Color TextColor
    {
        get
        {
            return labelColor;
        }
		set
		{
			if (labelColor == value) return;
			
			labelColor = value;
			label.color = labelColor;
		}
	}

    public string Text
    {
        get
        {
            return labelText;
        }
        set
        {
            // Skipping equal values avoids rewriting the label.
            if (labelText == value) return;

			labelText = value;
			
            if (label != null)
            {	
				label.text = labelText;
            }
        }
    }

    void InitText()
    {     
        switch (Type)
        {
            case TextType.UI:
                int UIID;
                // If Value is not an integer, defaultText stays null and the label text is set to
                // null.
                if (int.TryParse(Value, out UIID))
                {
                    defaultText = ConstDataUtil.GetUIText(UIID);
                }
            break;
			
            case TextType.Tutorial:
                int tutorialID;
                if (int.TryParse(Value, out tutorialID))
                {
                    defaultText = ConstDataUtil.GetTutorialTip(tutorialID);
                }
            break;
			
			default:
				defaultText = label.text;
			break;
		}
		
		labelText = defaultText;
		label.text = labelText;
    }

    public void ResetText()
    {
        Text = defaultText;
    }

    public void AppendText(object text)
    {
        // Convert.ToString turns null into an empty string, so appending null adds nothing.
        Text += System.Convert.ToString(text);
    }

    public void UpdateText(params object[] args)
    {
        string text = string.Empty;
		
        // An empty default text or null args yields an empty label. Example: the default "Lv
        // $V1/$V2" with args (3, 10) gives "Lv 3/10"; a null arg leaves its placeholder in place.
        if (!string.IsNullOrEmpty(defaultText) && args != null)
        {
            text = defaultText;

            for (int i = 0, max = args.Length; i < max; i++)
            {
                if (args[i] != null)
                {
                    text = text.Replace("$V" + (i + 1), args[i].ToString());
                }
            }
        }

        Text = text;
    }

    public void Clean()
    {
        Text = string.Empty;
    }

    void Awake()
    {        
        label = GetComponent<UILabel>();
        labelColor = label.color;
        cachedGameObject = gameObject;
        InitText();
    }

}
