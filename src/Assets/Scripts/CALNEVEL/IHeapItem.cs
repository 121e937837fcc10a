/*
 * Comparable items that also store their own settable integer HeapIndex.
 */
using System;

namespace CALNEVEL
{
    public interface IHeapItem<T> : IComparable<T>
    {
        int HeapIndex
        {
            get;
            set;
        }
    }
}
