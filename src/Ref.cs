/*
 * Wraps a value with a manual reference count that starts at one; Reference and Dereference adjust
 * the count and return it, and the implicit conversion yields the item.
 */
using System;

namespace cog
{
    public class Ref<T>
    {
        private int referenceCount;
        public T Item;
        public String Tag;
        public Ref(T item)
        {
            referenceCount = 1;
            Item = item;
        }
        public int Reference()
        {
            return (referenceCount += 1);
        }
        public int Dereference()
        {
            return (referenceCount -= 1);
        }
        public static implicit operator T(Ref<T> me)
        {
            return me.Item;
        }
    }
}
