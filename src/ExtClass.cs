using UnityEngine;
using System;
using System.Collections.Generic;

public static class ExtClass
{
    /// <summary>
    /// Keys already present are overwritten, so on a duplicate the value from the collection wins.
    /// </summary>
    public static void AddRange<T, S>(this Dictionary<T, S> source, Dictionary<T, S> collection)
    {
        if (collection == null)
        {
            throw new ArgumentNullException("Collection is null");
        }

        foreach (var item in collection)
        {
            if (!source.ContainsKey(item.Key))
            {
                source.Add(item.Key, item.Value);
            }
            else
            {
                // might not want this line if you want to throw 
                // an exception for duplicate keys
                source[item.Key] = item.Value;
            }
        }
    }

    public static void AddOrReplace<T, V>(this Dictionary<T, V> dict, T key, V value)
    {
        if (!dict.ContainsKey(key))
        {
            dict.Add(key, value);
        }
        else
        {
            // Assignment is skipped when the stored value equals the new one.
            if (!Equals(dict[key], value))
                dict[key] = value;

        }
    }
}
