using System;
using System.Collections.Generic;

namespace Common.Cail.Calculate
{
    /// <summary>
    /// Per-segment values of a box, kept per channel (1-based) and range (0-based). The number of
    /// segments of a channel and range is what the box last reported; a segment past it is added
    /// when it is read or written.
    /// </summary>
    internal class SegmentTable<T>
        where T : class, new()
    {
        private readonly Dictionary<(int Chl, int Range), List<T>> _segments = new Dictionary<(int Chl, int Range), List<T>>();

        private List<T> Segments(int chl, int range, int minCount)
        {
            if (chl < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(chl), chl, "channels count from 1");
            }
            if (range < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(range), range, "ranges count from 0");
            }
            if (minCount < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(minCount), minCount, "segments count from 0");
            }
            if (!_segments.TryGetValue((chl, range), out List<T> list))
            {
                list = new List<T>();
                _segments[(chl, range)] = list;
            }
            while (list.Count < minCount)
            {
                list.Add(new T());
            }
            return list;
        }

        /// <summary>
        /// Sets the number of segments: kept segments stay, new ones are empty, extra ones go.
        /// </summary>
        public void SetCount(int chl, int range, int count)
        {
            List<T> list = Segments(chl, range, count);
            list.RemoveRange(count, list.Count - count);
        }

        /// <summary>
        /// The stored value of a segment (0-based).
        /// </summary>
        public T Get(int chl, int range, int seg)
        {
            return Segments(chl, range, seg + 1)[seg];
        }

        /// <summary>
        /// Stores the value of a segment (0-based).
        /// </summary>
        public void Set(int chl, int range, int seg, T value)
        {
            Segments(chl, range, seg + 1)[seg] = value ?? throw new ArgumentNullException(nameof(value));
        }
    }
}
