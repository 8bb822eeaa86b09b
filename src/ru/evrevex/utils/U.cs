/*
 * Array helpers that return new arrays and leave the input unchanged, plus a comma join.
 */
using System;
using System.Collections.Generic;

namespace ru.evrevex.utils
{
    public static class U
    {
        public static T[] Insert<T>(T[] array, T item, int index)
        {
            List<T> list = new List<T>(array);
            // Valid indices run from 0 to the length, both included; others throw.
            list.Insert(index, item);
            return list.ToArray();
        }

        /// <summary>
        /// The elements from index from up to, not including, index to.
        /// </summary>
        public static T[] Copy<T>(this T[] array, int from, int to)
        {
            // For example, Copy({a,b,c,d}, 1, 3) gives {b,c}; a to below from makes a negative
            // length, and creating the array throws.
            T[] copy = new T[to - from];
            Array.Copy(array, from, copy, 0, copy.Length);
            return copy;
        }

        public static string ToString<T>(IEnumerable<T> items)
        {
            // The items are joined with "," and no spaces; a null item becomes empty.
            return string.Join(",", items);
        }
    }
}
