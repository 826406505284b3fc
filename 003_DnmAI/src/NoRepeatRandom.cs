/*
 * Hands out integers in [Min, Max) without repeating any earlier result from this object. It makes
 * up to 100 random draws, then falls back to the lowest unused value, and returns 0 once every
 * value is used.
 */
using System.Collections.Generic;

public class NoRepeatRandom
{
    Dictionary<int, int> UsedTable;

    public NoRepeatRandom()
    {
        UsedTable = new Dictionary<int, int>();
    }

    public int GetValue(int Min, int Max)
    {
        if (UsedTable == null)
            return 0;

        for (int i = 0; i < 100; i++)
        {
            int value = UnityEngine.Random.Range(Min, Max);
            if (!UsedTable.ContainsKey(value))
            {
                UsedTable.Add(value, 0);
                return value;
            }
        }
        for (int i = Min; i < Max; i++)
        {
            if (UsedTable.ContainsKey(i))
                continue;

            UsedTable.Add(i, 0);
            return i;
        }

        return 0;
    }
}
