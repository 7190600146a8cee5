using System;

using System.Collections.Generic;

using System.Xml;

using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Database
{
    /// <summary>
    /// This class represents the field group definition that is created in the database designer when creating a database layout.
    /// </summary>
    /// <remarks>
    /// When an object of this class is created the name string is empty and the group number assigned to the object is 0.
    /// When the construction is a copy construction tha passed object is copied.
    /// </remarks>
    [CLSCompliant(true)]
    public class TdbFieldGroupDesign : DOMSink, IComparable
    {

        /// <summary>
        /// A field group holds its member fields only as names, in order, with no link to
        /// TdbFieldDesign objects. Groups sort by group number.
        /// </summary>
        private string m_groupName;
        private string m_comment;
        private int m_groupNumber;
        private Type m_type;
        List<string> m_fields;

        /// <summary>
        /// Represents the type of the field group.
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// Represents a field group of type structural. In of field group of structural type the fields in the field group are independent of others in this group.
            /// </summary>
            Structural,
            /// <summary>
            /// Represents a field group of type tuple. In of field group of tuple type the first field in this type is followed by the fields defined in the field group.
            /// </summary>
            Tuple
        }

        /// <summary>
        /// Creates a new empty TdbFieldGroupDesign.
        /// </summary>
        public TdbFieldGroupDesign()
        {
            Clear();
        }

        /// <summary>
        ///  Creates a copy of the passed object.
        /// </summary>
        /// <param name="src">A TdbFieldGroupDesign object to copy from.</param>
        public TdbFieldGroupDesign(TdbFieldGroupDesign src)
        {
            m_groupNumber = src.m_groupNumber;
            m_groupName = src.m_groupName;
            m_comment = src.m_comment;
            m_type = src.m_type;
            // Elements are copied into a new list, so the two groups never share one and a later
            // change to either stays local.
            m_fields = new List<string>();
            foreach (string f in src.m_fields)
                m_fields.Add(f);
        }

        /// <summary>
        /// Clears all properties of this TdbFieldGroupDesign object.
        /// </summary>
        public void Clear()
        {
            m_comment = "";
            m_groupName = "";
            m_groupNumber = 0;
            // Structural is the same type that sinkNode falls back to for unrecognised TYPE text.
            m_type = TdbFieldGroupDesign.Type.Structural;
            m_fields = new List<string>();
        }

        /// <summary>
        /// Gets or sets the field group name.
        /// </summary>
        ///	<value>The field group name to set.</value>
        public string GroupName
        {
            get
            {
                return m_groupName;
            }
            set
            {
                m_groupName = value;
            }
        }

        /// <summary>
        /// Gets or sets the field group comment.
        /// </summary>
        ///	<value>A comment on the field group and its use. The default comment is an empty string.</value>
        public string Description
        {
            get
            {
                return m_comment;
            }
            set
            {
                m_comment = value;
            }
        }

        /// <summary>
        /// Gets or sets the field group number.
        /// </summary>
        ///	<value>The field group number.</value>
        public int GroupNumber
        {
            get
            {
                return m_groupNumber;
            }
            set
            {
                m_groupNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the field group.
        /// </summary>
        public Type GroupType
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;
            }
        }

        /// <summary>
        /// Gets the field count.
        /// </summary>
        public int FieldCount
        {
            get { return m_fields.Count; }
        }

        /// <summary>
        /// Gets the name of the field at the sepcified index.
        /// </summary>
        /// <param name="index">The index of the field.</param>
        /// <returns>The name of the field.</returns>
        public string GetFieldByIndex(int index)
        {
            // An index outside 0 to FieldCount - 1 throws TdbException with FIELD_NOT_FOUND, not
            // ArgumentOutOfRangeException.
            if (index < 0 || index >= m_fields.Count)
                throw new TdbException(TdbError.FIELD_NOT_FOUND);
            return m_fields[index];
        }

        /// <summary>
        /// Gets or sets the fields.
        /// </summary>
        public IList<string> Fields
        {
            get
            {
                // Returns a new list on each call, so changes to it never reach the group. Only
                // the setter replaces the names.
                List<string> names = new List<string>();
                foreach (string f in m_fields)
                {
                    names.Add(f);
                }
                return names;
            }
            set
            {
                // Replaces the whole list. A name equal to an earlier one, ignoring case under the
                // current culture, is dropped, and the first spelling is kept. For example,
                // {"Title", "TITLE", "Author"} gives {"Title", "Author"}. Each name is checked
                // against all those already kept.
                m_fields.Clear();
                foreach (string f in value)
                {
                    bool duplicate = false;
                    foreach (string exfld in m_fields)
                    {
                        if (exfld.Equals(f, StringComparison.CurrentCultureIgnoreCase))
                        {
                            duplicate = true;
                            break;
                        }
                    }
                    if (!duplicate)
                    {
                        m_fields.Add(f);
                    }
                }
            }
        }

        /// <summary>
        /// Event handler from base class. The event handler is used when using the common settings object.
        /// </summary>
        /// <param name="node">The DOM node that is sent for parsing.</param>
        /// <param name="arg">The argument that was registered at sensor registration.</param>
        public void sinkNode(XmlNode node, object arg)
        {
            string name = node.Name;
            if (name.Equals("NAME"))
            {
                m_groupName = DOMUtils.getField(node);
            }
            else if (name.Equals("TYPE"))
            {
                String ftype = DOMUtils.getField(node);
                // Only the exact upper-case text "TUPLE" selects Tuple. Anything else, including
                // "tuple" or "", gives Structural, which matches what serialize writes.
                if (ftype.Equals("TUPLE"))
                    m_type = Type.Tuple;
                else
                    m_type = Type.Structural;
            }
            else if (name.Equals("COMMENT"))
            {
                m_comment = DOMUtils.getField(node);
            }
            else if (name.Equals("NR"))
            {
                m_groupNumber = DOMUtils.getIntegerField(node);
            }
            else if (name.Equals("FIELD"))
            {
                // FIELD elements are appended in document order to any names already held. They
                // skip the duplicate check that the Fields setter applies.
                m_fields.Add(DOMUtils.getField(node));
            }
        }

        /// <summary>
        /// Serializes this TdbFieldGroupDesign instance to XML.
        /// </summary>
        /// <param name="root">The root node.</param>
        internal void serialize(XmlElement root)
        {
            XmlElement group = root.OwnerDocument.CreateElement("FIELD_GROUP");
            DOMUtils.appendField(group, "NR", m_groupNumber);
            DOMUtils.appendField(group, "NAME", m_groupName);
            DOMUtils.appendField(group, "COMMENT", m_comment);
            // The type is written as text rather than as its enum number, so sinkNode can read it
            // back by name.
            if (m_type == Type.Tuple)
                DOMUtils.appendField(group, "TYPE", "TUPLE");
            else
                DOMUtils.appendField(group, "TYPE", "STRUCTURAL");
            foreach (string sfld in m_fields)
            {
                DOMUtils.appendField(group, "FIELD", sfld);
            }
            root.AppendChild(group);
        }

        /// <summary>
        /// A compare method. Two TdbFieldGroupDesign objects are compared based on their field group number.
        /// </summary>
        /// <param name="o">A TdbFieldGroupDesign object to compare with.</param>
        /// <returns> 0 when the two objects are equal, -1 when this object is less than the compared object and 1 when this object is greater than the compared object.</returns>
        public int CompareTo(Object o)
        {
            if (o is TdbFieldGroupDesign)
            {
                TdbFieldGroupDesign gd = (TdbFieldGroupDesign)o;
                // Orders by ascending group number. This object is reported as less than any
                // argument that is not a TdbFieldGroupDesign, null included.
                if (m_groupNumber < gd.m_groupNumber)
                {
                    return -1;
                }
                else if (m_groupNumber > gd.m_groupNumber)
                {
                    return 1;
                }
                return 0;
            }
            else
            {
                return -1;
            }
        }
    }
}
