/*
 * Makes a UILabel with clickable links. FormatLink wraps text in NGUI url, underline and color
 * markup. A click looks up the url under the last touch point and raises ClickLinkEvent with it.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(UILabel), typeof(BoxCollider))]
public class UILinkLabel : MonoBehaviour {
  private UILabel label;

  public static string FormatLink(string context, string url)
  {
    return string.Format("[url={0}][u][48FF00]{1}[-][/u][/url]", url, context);
  }

  public string Text
  {
    get {
      return label.text;
    }
    set {
      label.text = value;
    }
  }

  void Awake()
  {
    label = GetComponent<UILabel>();
    label.autoResizeBoxCollider = true;
  }

  void OnClick()
  {
    var url = label.GetUrlAtPosition(UICamera.lastWorldPosition);
    // Clicks on plain text yield no url and raise nothing.
    if (!string.IsNullOrEmpty(url) && ClickLinkEvent != null) {
      ClickLinkEvent(url);
    }

  }

  public event Action<string> ClickLinkEvent;
}
