/*
 * Keeps this background hidden at start, and each time the UI manager shows a view, it turns it on
 * only when the current page is not one of six listed pages. Awake subscribes to ShowEvent and
 * OnDestroy unsubscribes.
 */
using UnityEngine;

public class MainTownBackground : MonoBehaviour
{
    GameObject cachedGameObj;

    void Awake()
    {
        cachedGameObj = gameObject;
        cachedGameObj.SetActive(false);
        Singleton<UIManager>.Instance.ShowEvent += ShowViewHandler;
    }

    void OnDestroy()
    {
        Singleton<UIManager>.Instance.ShowEvent -= ShowViewHandler;
    }

    void ShowViewHandler(UIView view)
    {
        UIName currentPage = Singleton<UIManager>.Instance.CurrentPage;
        // True for every page outside the list, so any page not named here shows the background.
        bool needClipping = (currentPage != UIName.Main
            && currentPage != UIName.Territory
            && currentPage != UIName.Map
            && currentPage != UIName.PVP_MainPage
            && currentPage != UIName.SceneList
            && currentPage != UIName.CardEvolve);
        cachedGameObj.SetActive(needClipping);
    }
}
