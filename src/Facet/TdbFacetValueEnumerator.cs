/*
 * Walks a facet's values by index so that foreach can be used over them, reading each value
 * through the facet's indexer as it is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;

//VERSIONINSERT

namespace TelraNo.Trip.Obsaria.Facet {
    /// <summary>
    /// 766738 - added TdbFacetValueEnumerator to support IEnumerable&lt;TdbFacetValue&gt; so that foreach works.
    /// </summary>
    /// <remarks>This class implements the IEnumerator interface for facet values.</remarks>
    class TdbFacetValueEnumerator : IEnumerator<TdbFacetValue>
    {
        private TdbFacet facet;
        private int currentIndex;

        internal TdbFacetValueEnumerator(TdbFacet facet)
        {
            this.facet = facet;
            // Starts before the first value, so MoveNext must be called before Current.
            currentIndex = -1;
        }

        TdbFacetValue IEnumerator<TdbFacetValue>.Current
        {
            get { return facet[currentIndex]; }
        }
        void IDisposable.Dispose()
        {
            // nothing to dispose
        }

        object IEnumerator.Current
        {
            get {
                if (currentIndex < 0) {
                    // Only this non-generic Current guards the start position, and it gives null
                    // there.
                    return (null);
                }
                return facet[currentIndex];
            }
        }
        Boolean IEnumerator.MoveNext()
        {
            Boolean ret = true;
            // ValueCount is read on every step; with three values the index moves 0, 1, 2, and the
            // fourth call returns false, leaving the index at 2.
            if (currentIndex + 1 < facet.ValueCount)
            {
                currentIndex++;
            }
            else
            {
                ret = false;
            }
            return ret;
        }
        void IEnumerator.Reset() { currentIndex = -1; }
    }
}
