using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Data
{
	/// <summary>
	/// Base class for fields holding a list of text values. m_orig keeps the values as last read or
	/// committed, in server format; m_values keeps the values being edited, in local format.
	/// </summary>
	[CLSCompliant(true)]
	public abstract class TdbStructuredField : TdbField, DOMSink
	{
        protected List<String> m_orig;
        private bool m_partial = false;

        protected TdbComponent m_owner;
        protected TdbFieldTemplate m_template;
        protected List<String> m_values;
        protected int m_fieldSize;
        private bool m_changed = false;

		internal TdbStructuredField(TdbFieldTemplate template, int size)
		{
			m_template = template;
			m_orig = new List<string>();
			m_values = new List<String>();
			
            m_owner = null;
            m_fieldSize = size;
		}

		/// <summary>
		/// OriginalValues property.
		/// </summary>
		public IList<String> OriginalValues 
		{
			get
			{
				return m_orig.AsReadOnly();
			}
		
		}

		/// <summary>
		/// Values property.
		/// </summary>
		public IList<String> Values 
		{
			get
			{
                return m_values.AsReadOnly();
			}
		}

		/// <summary>
		/// ValueCount property.
		/// </summary>
		public int ValueCount
		{
			get{return m_values.Count;}
		}

		/// <summary>
		/// FieldSize property.
		/// </summary>
		public int FieldSize
		{
            get { return m_fieldSize; }
		}

		/// <summary>
		/// Partial property.
		/// </summary>
		public virtual bool Partial
        {
            get { return m_partial; }
        }

        /// <summary>
        /// Changed property.
        /// </summary>
        public bool Changed
        {
            get { return m_changed; }
        }

		/// <summary>
		/// OwnerComponent property.
		/// </summary>
		public TdbComponent OwnerComponent
        {
            get { return m_owner;}
            set {m_owner = value;}
        }

        /// <summary>
        /// The name of the field.
        /// </summary>
        public String Name
		{
			get {return m_template.Name;}
		}

		/// <summary>
		/// Indexed property to set/get the value of subfield at position <I>index</I>
		/// </summary>
		public String this[int index]
		{
            get { return GetValue(index); }
			set
			{
                validate(value);
                if (index < 0)
                    throw new TdbException(TdbError.INVALID_PARAMETER);
                // Setting a value past the end fills the gap with empty strings. Example: with 2
                // values, setting index 4 adds "" at 2 and 3 and then the value at 4.
                while (index >= m_values.Count)
                    m_values.Add("");
                m_values[index] = value;

                calculateFieldSize();
                SetChanged(true);
            }
		}

		/// <summary>
		/// Remove alle subfield values and reset the corresponding field length. 
		/// This method can be used latter to reuse the object after calling <B>Create</B> method
		/// </summary>
		public void Clear()
		{
            if( m_values.Count > 0 )
            {
                SetChanged(true);
            }
            m_values.Clear();
            m_fieldSize = 0;
        }

        /// <summary>
        /// Get process spesific value <I>value</I> at position <I>index</I>
        /// </summary>
        public String GetValue(int index)
        {
            if( index < 0 )         //Invalid index
                throw new TdbException(TdbError.INVALID_PARAMETER);

            // An index past the end returns null rather than throwing; only a negative index
            // throws.
            if( index >= m_values.Count)    //No subfield at given index
                return null;

            return m_values[index];
        }

        /// <summary>
        /// Set process-specific value <I>value</I> at position <I>index</I>
        /// </summary>
        public void SetValue(int index, String val)
        {
            validate(val);

            if (index < 0 || index >= m_values.Count)
                throw new TdbException(TdbError.INVALID_PARAMETER);

            m_values[index] = val;
            calculateFieldSize();
            SetChanged(true);
        }

        /// <summary>
        /// Append value <I>value</I> in the end of the set of subfield values.
        /// </summary>
        public void AppendValue(String val)
        {
            validate(val);
            m_values.Add(val);
            calculateFieldSize();
            SetChanged(true);
        }

        /// <summary>
        /// Appends given subfields to the end of initial value list. 
        /// Method throws exception if given list is NULL or contains NULL entries.
        /// </summary>
        public void AppendValues(IEnumerable<String> values)
		{
			if (values == null)
			{
				throw new TdbException(TdbError.INVALID_PARAMETER,"NULL value collection specified.");
			}

			//Check that no null values are in the list
			IEnumerator<String> enume = values.GetEnumerator();
			while (enume.MoveNext())
			{
				validate(enume.Current);
			}

			//Append subfields to the end of list
			m_values.AddRange(values);

			calculateFieldSize();
			SetChanged(true);
        }

        /// <summary>
        /// Inserts a subfield at requested position.
        /// </summary>
        public void InsertValue(int index, String val)
        {
            // index may equal Count, which means adding at the end.
            if (index < 0 || index > m_values.Count)
            {
                throw new TdbException(TdbError.INVALID_PARAMETER, "Subfield index is out of bounds.");
            }

            validate(val);
            m_values.Insert(index, val);

            calculateFieldSize();
            SetChanged(true);
        }

        /// <summary>
        /// Inserts subfield values to requested position.
        /// </summary>
        public void InsertValues(int index, IEnumerable<String> values)
        {
            if (index < 0 || index > m_values.Count)
            {
                throw new TdbException(TdbError.INVALID_PARAMETER, "Subfield index is out of bounds.");
            }

            if (values == null)
            {
                throw new TdbException(TdbError.INVALID_PARAMETER, "NULL value collection specified.");
            }

            //Check that no null values are in the list
            IEnumerator<String> enume = values.GetEnumerator();
			while (enume.MoveNext())
 			{
                validate(enume.Current);
            }

            //Insert subfields
            m_values.InsertRange(index, values);
            calculateFieldSize();
            SetChanged(true);
        }

       /// <summary>
        /// Remove value at position <I>index</I>
        /// </summary>
        public void RemoveValue(int index)
        {
            if (index < 0 || index >= m_values.Count)
            {
                throw new TdbException(TdbError.INVALID_PARAMETER, "Subfield index is out of bounds.");
            }

            m_values.RemoveAt(index);
            calculateFieldSize();
            SetChanged(true);
        }

        /// <summary>
        /// Type of the field.
        /// </summary>
        public abstract TdbFieldType Type
        {
            get;
        }

        internal void calculateFieldSize()
        {
            int length = 0;
            for (int i = 0; i < m_values.Count; i++)
            {
                length += m_values[i].Length;
            }
            m_fieldSize = length;
        }
        
        internal void SetChanged(bool changed)
        {
            // Only a change from true to false, as when a commit succeeds, makes the current
            // values the new originals, turned back to server format.
            if (m_changed && (!changed))
            {
                m_orig.Clear();
                foreach (String val in m_values)
				{
                    m_orig.Add(FormatLocaleToTrip(val));
                }
            }
            m_changed = changed;
		}

        internal void SetPartial(bool partial)
        {
            m_partial = partial;
        }

        public void sinkNode(XmlNode node, Object arg)
		{
			if (node.Name.Equals("SUB")) // SUB found
			{
                bool differs;
				String orig;

                if (DOMUtils.getBooleanAttr(node, "PARTIAL", false))
                {
                    m_partial = true;
                }

				// The first call reads the server text. Only when it reports that the original
				// reading differs from the plain one is the local value read again from the node;
				// otherwise it is made with FormatTripToLocale.
				orig = FieldUtils.TextValue(m_template, node, true, out differs);
				m_orig.Add(orig);
				if (differs)
				{
                    m_values.Add(FieldUtils.TextValue(m_template, node, false, out differs));
				}
				else
				{
                     m_values.Add(FormatTripToLocale(orig));
				}
            }
		}

		/// <summary>
		/// Represent structured field as a string object. Default implementation returns field data in same format as 
		/// OriginalValues property.
		/// </summary>
		public override String ToString()
		{
			StringBuilder buf = new StringBuilder();
			foreach (String field in m_orig)
			{
				if (buf.Length > 0)
					buf.Append("\r\n");
				buf.Append(field);
			}
			return buf.ToString();
		}

		/// <summary>Returns DOM presentation of field application.</summary>
		public XmlElement serialize(TdbSession session, XmlDocument req, bool update)
		{
			// A field with no values is still sent when originals existed, so removing all values
			// is written as an empty field.
			if (m_values.Count > 0 || m_values.Count != m_orig.Count)
			{
				XmlElement field = FieldUtils.CreateField(req, m_template, update);
				foreach (String val in m_values)
				{
                    //Subfields must be in TRIP format
					field.AppendChild(FieldUtils.CreateSubfield(req, FormatLocaleToTrip(val), update));
				}
				return field;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Subclasses override this to reject values, usually by throwing; the base accepts
		/// anything, including null.
		/// </summary>
		virtual internal void validate(String val)
		{
		}

		virtual internal String FormatTripToLocale(String val)
        {
            return val;
        }

        virtual internal String FormatLocaleToTrip(String val)
        {
            return val;
        }

		#region TdbField Members
		Type TdbField.GetType()
		{
			return (this.GetType());
		}
		#endregion
	}
}
