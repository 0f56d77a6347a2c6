/*
 * Adds an in-place random shuffle to any IList.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ListExtension
{
    /// <summary>
    /// Fisher-Yates shuffle, in place.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            // Unity's int Random.Range excludes its max, so j runs from 0 to i and an item may
            // stay put.
            int j = Random.Range(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }
}
