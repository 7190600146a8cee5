using System;

namespace TelraNo.Trip.Obsaria.Data
{
    /// <summary>
    /// Represents an Active Standing Query call for ASE function type on the server. The type of the "call" is a string representation of the ASE type that is being fired.<br/>
    /// Each time an ASE call is fired by TRIP server, it can be inspected and obtain the pairs (key string and list of values)
    /// that were bound to particular named points in application code.
    /// </summary>
    [CLSCompliant(true)]
    public class TdbAseCall
    {
        private String m_name;
        private String m_argument;

        /// <summary>
        /// constructs a new instance based on the type, with an empty string for the argument.
        /// </summary>
        /// <param name="name">the type string for this ASE call.</param>
        public TdbAseCall(String name)
        {
            m_name = name;
            // A call made with the name only gets an empty argument rather than null.
            m_argument = String.Empty;
        }
        
        /// <summary>
        /// constructs a new instance based on the type and argument.
        /// </summary>
        /// <param name="name">the type string for this ASE call.</param>
        /// <param name="arg">the argument for the ASE call itself.</param>
        public TdbAseCall(String name, String arg)
        {
            m_name = name;
            // The argument is stored as given, null included.
            m_argument = arg;
        }

        /// <summary>
        /// type of the ASE call.
        /// </summary>
        public String Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        /// <summary>
        /// the argument passed to the ASE call.
        /// </summary>
        public String Argument
        {
            get
            {
                return m_argument;
            }
            set
            {
                m_argument = value;
            }
        }
    }
}
