/*
 * Keeps one static pool of reusable instances per type T. Rent hands back the most recently
 * returned object, or a new one when the pool is empty. Return clears any list or dictionary
 * before pooling it, so the next renter gets an empty collection. The non-generic Return lets
 * callers omit the type argument and still reach the typed pool.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections;
using System.Collections.Generic;

namespace TopDownEditor
{
    public static class GlobalObjectPool
    {
        public static void Return<T>(T obj) where T : class, new()
        {
            GlobalObjectPool<T>.Return(obj);

        }
    }
    public static class GlobalObjectPool<T> where T : class, new()
    {
        /// <summary>
        /// Used as a stack: items are added at the end and taken from the end, which avoids
        /// shifting elements on removal.
        /// </summary>
        public static List<T> Pool = new List<T>();
        public static T Rent()
        {
            if (GlobalObjectPool<T>.Pool.Count == 0)
            {
                return new T();
            }
            T local = GlobalObjectPool<T>.Pool[GlobalObjectPool<T>.Pool.Count - 1];
            GlobalObjectPool<T>.Pool.RemoveAt(GlobalObjectPool<T>.Pool.Count - 1);
            return local;
        }
        public static void Return(T obj)
        {
            if (obj == null)
            {   return;}

            // Only collections are reset; any other object goes back with whatever state it had,
            // so renters must reinitialise it.
            IList list = obj as IList;
            if (list != null)
            {
                list.Clear();
            }
            IDictionary dictionary = obj as IDictionary;
            if (dictionary != null)
            {
                dictionary.Clear();
            }
            // Nothing checks for duplicates, so the same instance returned twice is pooled twice.
            GlobalObjectPool<T>.Pool.Add(obj);

        }
    }
}
