/*
 * Lazily yields the intersection of two hash-set readers by walking one set's enumerator and
 * keeping only the items the other contains. A null reader on the checked side filters nothing.
 * Create picks which side to walk, and the struct serves as its own enumerable, so foreach runs
 * over a copy.
 */
namespace System.Collections.Generic
{
    public struct HashSetIntersectEnumerator<T> : IEnumerator<T>, IEnumerable<T>
    {
        private HashSetReader<T> m_largerSet;
        private HashSet<T>.Enumerator m_smallerSet;

        public T Current => m_smallerSet.Current;

        object IEnumerator.Current => Current;

        public HashSetIntersectEnumerator(HashSetReader<T> largerSet, HashSet<T>.Enumerator smallerSet)
        {
            m_largerSet = largerSet;
            m_smallerSet = smallerSet;
        }

        public bool MoveNext()
        {
            // Skips items absent from the larger set; when that set IsNull, every walked item
            // passes.
            while (m_smallerSet.MoveNext())
            {
                if (m_largerSet.IsNull || m_largerSet.Contains(m_smallerSet.Current))
                {
                    return true;
                }
            }
            return false;
        }

        void IEnumerator.Reset() => throw new NotSupportedException();

        void IDisposable.Dispose()
        {
        }

        public HashSetIntersectEnumerator<T> GetEnumerator() => this;

        IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Walks the smaller set and probes the larger, so counts 3 and 10 cost 3 lookups, not 10.
        /// A null side lets all of the other through, and when both are null Empty is walked.
        /// </summary>
        public static HashSetIntersectEnumerator<T> Create(HashSetReader<T> set, HashSetReader<T> otherSet)
        {
            if (set.IsNull)
            {
                return new HashSetIntersectEnumerator<T>(set, otherSet.IsNull ? HashSetReader<T>.Empty.GetEnumerator() : otherSet.GetEnumerator());
            }
            if (otherSet.IsNull || otherSet.Count > set.Count)
            {
                return new HashSetIntersectEnumerator<T>(otherSet, set.GetEnumerator());
            }
            return new HashSetIntersectEnumerator<T>(set, otherSet.GetEnumerator());
        }
    }
}
