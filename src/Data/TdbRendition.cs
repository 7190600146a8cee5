using System;

namespace TelraNo.Trip.Obsaria.Data
{
    [CLSCompliant(true)]
	public class TdbRendition : TdbFieldTemplate
	{
		private TdbRenditionType m_type;
		private String m_nameField;

		public TdbRendition(String name,TdbRenditionType type) : base(name) 
		{
			m_type = type;
			m_nameField = "";
			// Clear is called after the type and name field are assigned, so anything it resets
			// depends on them.
			Clear();
		}
		public TdbRendition(String stringFieldName,String filenameFieldName,TdbRenditionType type) : base(stringFieldName) 
		{
			m_type = type;
			m_nameField = filenameFieldName;
			Clear();
		}
		
		public String FilenameFieldName
		{
			get
			{
				// The two-argument constructor stores null as given, so the getter maps null to an
				// empty string.
				if (m_nameField == null)
				{
					return "";
				}
				return m_nameField;
			}
		}

		/// <summary>
		/// Set or get the type of rendition.
		/// </summary>
		/// 
		/// <remarks>
		/// The following renditions are defined:
		/// <list type="bullet">
		/// <item>an empty string, the default rendition; any unknown value
		/// selects it.</item>
		///
		/// <item><c>HTML</c>.</item>
		///
		/// <item><c>MHTML</c>, a MIME encoded HTML rendition.</item>
		///
		/// <item><c>TRIPXML_EXPORT</c>, an XML export rendition.</item>
		/// </list>
		/// </remarks>
		///
		public String RenditionType
		{
			get {
        String typ = "";
				switch (m_type) {
					case TdbRenditionType.BasicHTML :		typ = "HTML"; break;
					case TdbRenditionType.MimeEncodedHTML:	typ = "MHTML"; break;
					case TdbRenditionType.TripXmlExport:	typ = "TRIPXML_EXPORT"; break;
				}
				return typ;
			}
			set {
				// A null value throws here. Any unrecognised string, including lower-case "html",
				// selects the default rendition.
				if (value.Equals("HTML")) {
					m_type = TdbRenditionType.BasicHTML;
				} else if (value.Equals("MHTML")) {
					m_type = TdbRenditionType.MimeEncodedHTML;
				} else if (value.Equals("TRIPXML_EXPORT")) {
					m_type = TdbRenditionType.TripXmlExport;
				} else {
					m_type = TdbRenditionType.DefaultRendition;
				}
			}
		}

		/// <exclude/>
		internal TdbRenditionType TdbRenditionType
		{
			get { return m_type; }
			set { m_type = value; }
		}
		
	}

	/// <summary>
	/// An instance of this class is used to set values for
	/// description of highlight renditions.
	/// This class differs from the normal rendition in that
	/// it expects an additional text field, which is either
	/// selected at snippet selection or by having a query
	/// return the full text of the original record.
	/// 
	/// Highlighted renditions are forced to have rendition types that leave inserted text untouched: 
	/// BasicHTML and MimeEncodedHTML, plus the TripXmlExport rendition type that has been specifically
	/// designed to handle text tagged with XML.
	/// </summary>
	public class TdbHighlightRendition : TdbRendition
	{
		/// <exclude/>
		private String m_textField;

		public TdbHighlightRendition(String stringFieldName, String textFieldName, TdbRenditionType type) : base (stringFieldName, type)
		{
			// The base constructor has already run when this check throws, so a rejected type
			// fails after the base object was initialised.
			if (type != TdbRenditionType.BasicHTML && type != TdbRenditionType.MimeEncodedHTML && type != TdbRenditionType.TripXmlExport)
			{
				throw new TdbException(TdbError.INVALID_ARGUMENT, "Only BasicHTML, MimeEncodedHTML and TripXmlExport are permitted rendition types for highlight renditions.");
			}
			// Only null is rejected. An empty text field name is accepted.
			if ( textFieldName == null )
			{
				throw new TdbException(TdbError.INVALID_ARGUMENT, "The name of a text field must be provided to produce a highlighted rendition.");
			}
			m_textField = textFieldName;
		}

		public TdbHighlightRendition(String stringFieldName, String textFieldName, String filenameFieldName, TdbRenditionType type) : base (stringFieldName, filenameFieldName, type)
		{
			if (type != TdbRenditionType.BasicHTML && type != TdbRenditionType.MimeEncodedHTML && type != TdbRenditionType.TripXmlExport)
			{
				throw new TdbException(TdbError.INVALID_ARGUMENT, "Only BasicHTML, MimeEncodedHTML and TripXmlExport are permitted rendition types for highlight renditions.");
			}
			if ( textFieldName == null )
			{
				throw new TdbException(TdbError.INVALID_ARGUMENT, "The name of a text field must be provided to produce a highlighted rendition.");
			}
			m_textField = textFieldName;
		}

		/// <exclude/>
		public String TextFieldName
		{
			get { return m_textField; }
		}
	}
}
