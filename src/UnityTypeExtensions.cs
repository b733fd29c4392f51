/*
 * Extensions used across the game: adding and removing in collections with a report of whether it
 * happened, picking list items, waiting for animator states and comparing positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class UnityTypeExtensions
{
    /// <summary>
    /// Adds item unless the collection holds it already; says whether it was added.
    /// </summary>
    public static bool TryAdd<T>(this ICollection<T> collection, T item)
    {
        if (collection.Contains(item))
            return false;
        collection.Add(item);
        return true;
    }

    /// <summary>
    /// Adds the pair unless the key is there already; says whether it was added.
    /// </summary>
    public static bool TryAdd<K, V>(this IDictionary<K, V> dictionary, K key, V value)
    {
        if (dictionary.ContainsKey(key))
            return false;
        dictionary.Add(key, value);
        return true;
    }

    /// <summary>
    /// Removes item if the collection holds it; says whether it was removed.
    /// </summary>
    public static bool TryRemove<T>(this ICollection<T> collection, T item)
    {
        return collection.Remove(item);
    }

    /// <summary>
    /// A random item; default when the list is empty.
    /// </summary>
    public static T GetRandomItem<T>(this IList<T> list)
    {
        if (list.Count == 0)
            return default(T);
        return list[Random.Range(0, list.Count)];
    }

    public static T LastItem<T>(this IList<T> list)
    {
        return list.Count == 0 ? default(T) : list[list.Count - 1];
    }

    public static T FirstItem<T>(this IList<T> list)
    {
        return list.Count == 0 ? default(T) : list[0];
    }

    /// <summary>
    /// Plays the state on the first layer and ends when it has played through once (or another
    /// state has followed it).
    /// </summary>
    public static IEnumerator WaitForAnimation(this Animator animator, string state)
    {
        animator.Play(state);
        int hash = animator.GetCurrentAnimatorStateInfo(0).nameHash;
        yield return null;

        while (animator != null)
        {
            var info = animator.GetCurrentAnimatorStateInfo(0);
            if (info.nameHash != hash || info.normalizedTime >= 1f)
                break;
            yield return null;
        }
    }

    /// <summary>
    /// Seconds played in the current state of the first layer.
    /// </summary>
    public static float GetCurrentTime(this Animator animator)
    {
        var info = animator.GetCurrentAnimatorStateInfo(0);
        return info.normalizedTime * info.length;
    }

    /// <summary>
    /// True when the two points are within a hundredth of a unit of each other.
    /// </summary>
    public static bool IsCloserTo(this Vector3 a, Vector3 b)
    {
        return (a - b).sqrMagnitude < 0.0001f;
    }
}
