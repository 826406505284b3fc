/*
 * A singleton list of buttons laid out by a grid. Show activates the group and, when given a
 * List<ListParam>, builds one child per entry from the prefab, setting its label text and click
 * callback. CreateList destroys the children of an earlier call first, so each call replaces the
 * list, and ClearList empties it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ListParam
{
    public string buttonText;
    public UIEventListener.VoidDelegate buttonCallback;
}

public class CommonListController : Singleton<CommonListController>
{
    public GameObject groupObject;
    public UIGrid uigrid;
    public GameObject Prefab;
    List<GameObject> PrefabList = new List<GameObject>();

    public void Show(object obj = null)
    {
        NGUITools.SetActive(groupObject, true);

        if (obj != null)
        {
            // obj must be a List<ListParam>; any other type makes the cast throw.
            List<ListParam> _listParams = (List<ListParam>)obj;
            CreateList(_listParams);
        }
    }

    public void Hide()
    {
        NGUITools.SetActive(groupObject, false);
    }

    public void CreateList(List<ListParam> listparams)
    {
        if (PrefabList.Count > 0)
        {
            ClearList();
        }

        // A null list counts as zero entries and leaves an empty grid after the clear.
        int num = (listparams == null ? 0 : listparams.Count);
        for (int i = 0; i < num; ++i)
        {
            GameObject obj = NGUITools.AddChild(uigrid.gameObject, Prefab);
            PrefabList.Add(obj);
            obj.name = i.ToString();
            if (listparams[i].buttonCallback != null)
            {
                UIEventListener.Get(obj).onClick += listparams[i].buttonCallback;
            }

            UILabel lb = obj.GetComponentInChildren<UILabel>();
            if (lb != null)
            {
                lb.text = listparams[i].buttonText;
            }
        }
        // Flags the grid to lay out its new children on its next update rather than at once.
        uigrid.repositionNow = true;
    }

    public void ClearList()
    {
        foreach (GameObject obj in PrefabList)
        {
            // DestroyImmediate removes the old children at once, so they do not stay under the
            // grid beside the ones added right after.
            DestroyImmediate(obj);
        }
        PrefabList.Clear();
    }
}
