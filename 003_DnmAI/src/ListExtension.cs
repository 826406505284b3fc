using System;
using System.Collections.Generic;

public static class ListExtension
{
    public static void Shuffle<T>(this List<T> lst)
    {
        // Seeding from the clock means two shuffles started at the same tick give the same order.
        Random rand = new Random((int)DateTime.Now.Ticks);
        for (int i = 0; i < lst.Count - 1; i++)
        {
            // Picking from indices i and above lets an element stay in place, so this is
            // a uniform Fisher-Yates shuffle.
            int n = rand.Next(i, lst.Count);
            T tmp = lst[n];
            lst[n] = lst[i];
            lst[i] = tmp;
        }
    }
}
