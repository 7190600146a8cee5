/*
 * Builds a path as a chain of vertices joined by edges, adding up its total weight and edge count
 * as it grows. Calls must alternate and start with a vertex, as in AddVertex, AddEdge, AddVertex.
 * AddEdge hangs the edge off the current tail vertex, and the next AddVertex becomes that edge's
 * target. StartVertex is the head of the chain, which is walked through OutputEdge and Target.
 */
using System;

namespace TelraNo.Trip.Obsaria.Graph
{
    using TelraNo.Trip.Obsaria.Session;

    /// <summary>
    /// Represents a path in a graph.
    /// </summary>
    [CLSCompliant(true)]
    public class TdbGraphPath : TdbSessionObject 
    {
        private double m_weight;
        private int m_length;
        private TdbGraphPathVertex m_sourceVertex;
        private TdbGraphPathVertex m_targetVertex;

        internal TdbGraphPath(TdbSession s)
        : base(s, TdbInterfaceType.ANY)
        {
            m_weight = 0;
            m_length = 0;
            m_sourceVertex = null;
            m_targetVertex = null;
        }

        internal void AddEdge(String edge, double weight)
        {
            TdbGraphPathEdge pe = new TdbGraphPathEdge(Session, edge, weight);
            // Needs a vertex added first, because the edge is attached to the current tail vertex.
            m_targetVertex.SetOutputEdge(pe);
            // For example, edges weighted 1.5 and 2.0 leave Weight at 3.5 and Length at 2.
            m_weight += weight;
            ++m_length;
        }

        internal void AddVertex(String db, int rid)
        {
            TdbGraphPathVertex pv = new TdbGraphPathVertex(Session, db, rid);
            if (m_sourceVertex == null)
            {
                m_sourceVertex = pv;
                m_targetVertex = pv;
            }
            else
            {
                // Relies on AddEdge having been called since the last vertex: the tail's output
                // edge takes the new vertex as its target, and the tail then moves on to it.
                m_targetVertex.OutputEdge.SetTarget(pv);
                m_targetVertex = pv;
            }
        }

        /// <summary>
        /// Gets the weight.
        /// </summary>
        public double Weight
        {
            get
            {
                return m_weight;
            }
        }

        /// <summary>
        /// Overwrites the total summed by AddEdge, so a later AddEdge adds onto this value.
        /// SetLength below works the same way.
        /// </summary>
        internal void SetWeight(double weight)
        {
            m_weight = weight;
        }

        /// <summary>
        /// Gets the length.
        /// </summary>
        public int Length
        {
            get
            {
                return m_length;
            }
        }

        internal void SetLength(int length)
        {
            m_length = length;
        }

        /// <summary>
        /// Gets the start vertex.
        /// </summary>
        public TdbGraphPathVertex StartVertex
        {
            get
            {
                return m_sourceVertex;
            }
        }
    }
}
