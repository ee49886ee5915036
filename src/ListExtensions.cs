/*
 * Random picking, in-place shuffling and position averaging for lists, using Unity's random
 * generator.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ListExtensions
{
    public static T PickRandom<T>(this IList<T> list)
    {
        // The int overload of Random.Range excludes its max, so every index from 0 to Count-1 can
        // come up; an empty list has no index 0, so this throws.
        return list[Random.Range(0, list.Count)];
    }

    // Shuffles the list in place.
    public static void SortRandom<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            // j may equal i, so an item can stay where it is; this is what keeps every order
            // equally likely.
            int j = Random.Range(0, i + 1);
            T item = list[i];
            list[i] = list[j];
            list[j] = item;
        }
    }

    public static Vector3 GetAveragePosition<T>(this IList<T> list) where T : Component
    {
        Vector3 sum = Vector3.zero;
        foreach (T item in list)
            sum += item.transform.position;
        return sum / list.Count;
    }
}
