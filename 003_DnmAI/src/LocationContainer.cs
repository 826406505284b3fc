/*
 * Generic base for a level of the map hierarchy that holds child locations of type T.
 * UpdateLocations stores the given list reference as is. UpdateState updates every child first and
 * then derives isClear, true when all children are clear, and isAvaiable, true when any child is
 * available, from their fresh values. The search helpers walk that same list, from the end for the
 * last available or cleared child and from the front for an ID.
 */
using System.Collections.Generic;

public abstract class LocationContainer<T> : ILocationData where T : ILocationData
{
    protected List<T> locationList;
    protected bool isClear;
    protected bool isAvaiable;

    public abstract int LocationID
    {
        get;
    }

    public virtual bool IsClear
    {
        get { return isClear; }
    }

    public virtual bool IsAvaiable
    {
        get { return isAvaiable; }
    }

    public virtual bool IsVisited
    {
        get
        {
            // A null list means not visited; otherwise the first visited child's ID is logged and
            // true is returned.
            if (locationList == null)
            {
                return false;
            }
            foreach (ILocationData item in locationList)
            {
                if (item.IsVisited)
                {
                    UnityEngine.Debug.Log(item.LocationID + " visited");
                    return true;
                }
            }
            return false;
        }
    }

    public List<T> LocationList
    {
        get
        {
            return locationList;
        }
    }

    public virtual bool IsNew
    {
        get
        {
            // New means available but not fully cleared, both as of the last UpdateState.
            return isAvaiable && !isClear;
        }
    }

    public virtual void UpdateState(int playerLevel, int progress, int progressElite)
    {

        // With no list yet the container counts as cleared and available. An empty list takes the
        // loops below instead and ends cleared but not available, since all-clear holds with no
        // children while nothing is available.
        if (locationList == null)
        {
            this.isClear = true;
            this.isAvaiable = true;
            return;
        }

        // Children are updated before the flags are read, so both loops see the states from this
        // call.
        foreach (var item in locationList)
        {
            item.UpdateState(playerLevel, progress, progressElite);
        }

        bool isClear = true;
        foreach (var item in locationList)
        {
            if (!item.IsClear)
            {
                isClear = false;
                break;
            }
        }

        bool isAvaiable = false;
        foreach (var item in locationList)
        {
            if (item.IsAvaiable)
            {
                isAvaiable = true;
                break;
            }
        }

        this.isClear = isClear;
        this.isAvaiable = isAvaiable;
    }

    public virtual T FindLastAvaiable()
    {
        // Scans from the last index and returns the latest available child in list order, or
        // default(T), which is null for reference types; locationList must already be set.
        int locCount = locationList.Count;
        for (int i = locCount - 1; i >= 0; i--)
        {
            if (locationList[i].IsAvaiable)
            {
                return locationList[i];
            }
        }
        return default(T);
    }

    public virtual T FindLastClear()
    {
        int locCount = locationList.Count;
        for (int i = locCount - 1; i >= 0; i--)
        {
            if (locationList[i].IsClear)
            {
                return locationList[i];
            }
        }
        return default(T);
    }

    public virtual void UpdateLocations(List<T> locationList)
    {
        this.locationList = locationList;
    }

    public T FindLocationByID(int id)
    {
        // Linear search returning the first child with a matching ID, or default(T); later
        // children with the same ID are never returned.
        foreach (T item in locationList)
        {
            if (item.LocationID == id)
            {
                return item;
            }
        }

        return default(T);
    }

    public bool Contains(T item)
    {
        return locationList.Contains(item);
    }
}
