/*
 * Wraps a List of components so they keep their insertion order, and adds a Changed flag. The flag
 * is raised by Add, RemoveAt, Remove and by a Clear of a non-empty list. Every member passes
 * straight to the inner list, mostly through its interface casts, so ordering, indexing and
 * exceptions come from List. The flag starts false and is never lowered here; callers reset it
 * through the internal setter.
 */
using System;
using System.Collections.Generic;

using TelraNo.Trip.Obsaria.Database;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Logging;

namespace TelraNo.Trip.Obsaria.Data
{
    /// <summary>
    /// Internal class used to maintain the insertion order of a set of TdbComponent objects. This is essentially a wrapper around a List
    /// that also maintains a boolean changed state.
    /// </summary>
    class TdbComponentVector : IList<TdbComponent>
    {
        private bool m_changed;
        private List<TdbComponent> m_inner;
        
        
        internal TdbComponentVector()
        {
            m_inner = new List<TdbComponent>();
        }

        /// <summary>
        /// Gets or sets whether this component vector has changed.
        /// </summary>
        internal bool Changed
        {
            get
            {
                return m_changed;
            }
            // This setter is the only way to lower the flag, because nothing in this class sets it
            // back to false.
            set
            {
                m_changed = value;
            }
        }

        public TdbComponent this[int index]
        {
            get
            {
                return m_inner[index];
            }
            set
            {
                m_inner[index] = value;
            }
        }

        public int Count
        {
            get { return ((ICollection<TdbComponent>)m_inner).Count; }
        }

        public bool IsReadOnly
        {
            get { return ((ICollection<TdbComponent>)m_inner).IsReadOnly; }
        }

        public void Add(TdbComponent item)
        {
            ((ICollection<TdbComponent>)m_inner).Add(item);
            m_changed = true;
        }

        public void Clear()
        {
            // Clearing an empty list is not a change, so the flag is left as it was; a list
            // holding two components sets it before they are dropped.
            if (m_inner.Count > 0) {
                m_changed = true;
            }
            ((ICollection<TdbComponent>)m_inner).Clear();
        }

        public bool Contains(TdbComponent item)
        {
            return ((ICollection<TdbComponent>)m_inner).Contains(item);
        }

        public void CopyTo(TdbComponent[] array, int arrayIndex)
        {
            ((ICollection<TdbComponent>)m_inner).CopyTo(array, arrayIndex);
        }

        public IEnumerator<TdbComponent> GetEnumerator()
        {
            return ((IEnumerable<TdbComponent>)m_inner).GetEnumerator();
        }

        public int IndexOf(TdbComponent item)
        {
            return ((IList<TdbComponent>)m_inner).IndexOf(item);
        }

        public void Insert(int index, TdbComponent item)
        {
            ((IList<TdbComponent>)m_inner).Insert(index, item);
        }

        public bool Remove(TdbComponent item)
        {
            // The flag is set before delegating, whatever Remove reports, so a call with a
            // component that is not in the list still marks the vector as changed.
            m_changed = true;
            return ((ICollection<TdbComponent>)m_inner).Remove(item);
        }

        public void RemoveAt(int index)
        {
            ((IList<TdbComponent>)m_inner).RemoveAt(index);
            // Set after the removal, so an index out of range throws from List and leaves the flag
            // untouched.
            m_changed = true;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<TdbComponent>)m_inner).GetEnumerator();
        }
    }
}
