/*
 * Rarity display that collects the child UISprites at initialization, sorts them by GameObject
 * name and, in Redraw, enables the first Rank of them. Setting Rank to its current value skips the
 * redraw.
 */
using System.Collections.Generic;
using UnityEngine;

public class RareController : UIComponent {
    private List<UISprite> starList;
    private int rank;

    protected override void Initialize() {
        starList = new List<UISprite>();
        int childCount = cachedTransform.childCount;
        for (int i = 0; i < childCount; i++) {
            Transform childTransform = cachedTransform.GetChild(i);
            UISprite childSprite = childTransform.GetComponent<UISprite>();
            if (childSprite != null)
                starList.Add(childSprite);
        }
        // The string comparison sets the lighting order, so a name such as "Star10" sorts before
        // "Star2".
        starList.Sort(SortName);
    }

    protected override void Destroy() {
    }

    private int SortName(UISprite itemA, UISprite itemB) {
        return (itemA.gameObject).name.CompareTo((itemB.gameObject).name);
    }

    public int Rank {
        get {
            return rank;
        }
        set {
            if (rank == value)
                return;
            rank = value;
            Invalidate(false);
        }
    }

    protected override void Redraw() {
        int size = starList.Count;
        for (int i = 0; i < size; i++) {
            // Rank 3 with five stars lights indices 0 to 2; a rank above the count lights all of
            // them, and zero or less lights none.
            starList[i].enabled = (i < rank);
        }
    }

}
