/*
 * Holds one named, weighted edge of a path. Its target vertex is filled in later by SetTarget, so
 * Target stays null for an edge that no vertex has followed.
 */
using System;

namespace TelraNo.Trip.Obsaria.Graph
{
    using TelraNo.Trip.Obsaria.Session;

    [CLSCompliant(true)]
    public class TdbGraphPathEdge : TdbSessionObject 
    {
        private string  m_name;
        private double  m_weight;
        private TdbGraphPathVertex m_target;

        internal TdbGraphPathEdge(TdbSession s, string name, double weight)
        : base(s, TdbInterfaceType.ANY)
        {
            m_name = name;
            m_weight = weight;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get
            {
                return m_name;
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
        /// Gets the target vertex.
        /// </summary>
        public TdbGraphPathVertex Target
        {
            get
            {
                return m_target;
            }
        }

        /// <summary>
        /// Called from TdbGraphPath.AddVertex. Name and weight are fixed at construction, and only
        /// the target can change.
        /// </summary>
        internal void SetTarget(TdbGraphPathVertex v)
        {
            m_target = v;
        }
    }
}
