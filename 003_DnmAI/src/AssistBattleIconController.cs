/*
 * Shows the assist battle icon group every frame that AssistModule has any active activity, and
 * hides it otherwise. Clicking the icon opens the assist battle main page as a new page.
 */
using UnityEngine;

public class AssistBattleIconController : MonoBehaviour {

    public GameObject Group;
    public UISprite Icon;

	// Use this for initialization
	void Start () {
        // The click is registered on the object that carries the icon's BoxCollider.
        UIEventListener.Get(Icon.GetComponent<BoxCollider>().gameObject).onClick += OnClick;
	}
	
	// Update is called once per frame
	void Update () {
        if (ModuleBase<AssistModule>.Instance.IsAnyActiveActivity())
        {
            NGUITools.SetActive(Group, true);
        }
        else
        {
            NGUITools.SetActive(Group, false);
        }
	}

    private void OnClick(GameObject gameObject)
    {
         Singleton<UIManager>.Instance.OpenNewPage(UIName.AssistBattle_Main, null);
    }

}
