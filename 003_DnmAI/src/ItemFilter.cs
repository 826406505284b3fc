/*
 * MenuData pairs a display name with an arbitrary value; ItemFilter uses its type array as that
 * value and tests membership with Equals.
 */
using UnityEngine;


public class MenuData
{
    private object data;
    private string name;

    public MenuData(string name, object data)
    {
        this.name = name;
        this.data = data;
    }

    public object Data
    {
        get
        {
            return data;
        }
    }

    public string Name
    {
        get
        {
            return name;
        }
    }
}

public class ItemFilter<T> : MenuData
{
    T[] typeList;

    public ItemFilter(string name, T[] typeList)
        : base(name, typeList)
    {
        // The same array also went to base as Data, so Data and TypeList refer to one array.
        this.typeList = typeList;
    }

    public T[] TypeList
    {
        get
        {
            return typeList;
        }
    }

    /// <summary>
    /// Linear scan where a null type list matches nothing; with {A, B}, Contains(B) is true and
    /// Contains(C) false.
    /// </summary>
    public virtual bool Contains(T type)
    {
        if (typeList != null)
        {
            foreach (T t in typeList)
            {
                if (t.Equals(type))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
