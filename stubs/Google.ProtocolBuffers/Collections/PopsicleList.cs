// Stand-in for the protobuf 2.x runtime (protobuf-csharp-port), which no registry serves; the wire
// format is handed on to the served Google.Protobuf package.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Google.ProtocolBuffers.Collections
{
    /// <summary>
    /// The list behind a repeated field: a builder adds to it, and it freezes (turns read-only)
    /// when the message is built or parsed. Null elements are refused, as the wire has no null.
    /// </summary>
    public sealed class PopsicleList<T> : IList<T>
    {
        private readonly List<T> _items = new List<T>();
        private bool _readOnly;

        /// <summary>
        /// Freezes the list; every later change throws.
        /// </summary>
        public void MakeReadOnly()
        {
            _readOnly = true;
        }

        /// <summary>
        /// Adds each of the values in order.
        /// </summary>
        public void Add(IEnumerable<T> values)
        {
            Check();
            foreach (T value in values)
            {
                _items.Add(NotNull(value));
            }
        }

        /// <summary>
        /// True once the list is frozen.
        /// </summary>
        public bool IsReadOnly
        {
            get { return _readOnly; }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public T this[int index]
        {
            get { return _items[index]; }
            set
            {
                Check();
                _items[index] = NotNull(value);
            }
        }

        public void Add(T item)
        {
            Check();
            _items.Add(NotNull(item));
        }

        public void Insert(int index, T item)
        {
            Check();
            _items.Insert(index, NotNull(item));
        }

        /// <summary>
        /// Removes the first equal value; false if there is none.
        /// </summary>
        public bool Remove(T item)
        {
            Check();
            return _items.Remove(item);
        }

        public void RemoveAt(int index)
        {
            Check();
            _items.RemoveAt(index);
        }

        public void Clear()
        {
            Check();
            _items.Clear();
        }

        /// <summary>
        /// True if an equal value is in the list.
        /// </summary>
        public bool Contains(T item)
        {
            return _items.Contains(item);
        }

        /// <summary>
        /// Index of the first equal value, or -1.
        /// </summary>
        public int IndexOf(T item)
        {
            return _items.IndexOf(item);
        }

        /// <summary>
        /// Copies the elements into array from arrayIndex on.
        /// </summary>
        public void CopyTo(T[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Walks the elements in order.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void Check()
        {
            if (_readOnly)
            {
                throw new NotSupportedException("the list belongs to a built message and is read-only");
            }
        }

        private static T NotNull(T value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            return value;
        }
    }
}
