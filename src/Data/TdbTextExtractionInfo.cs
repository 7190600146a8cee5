using System;
using System.IO;
using System.Xml;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;
using System.Runtime.CompilerServices;

namespace TelraNo.Trip.Obsaria.Data
{
    /// <summary>
    /// Contains the information for storage and text extraction.
    /// Information can either be extracted from the document, or from an external file.
    /// For more information on the properties, please refer to the FastIngest documentation.
    /// </summary>
    [System.CLSCompliant(true)]
    public class TdbTextExtractionInfo
    {
		//Class data
	    private string m_propertyNameField;                  //Property name field
	    private string m_propertyValueField;                 //Property value field
	    private bool m_extractText;                          //Text extract flag
	    private string m_binaryCopyFieldName;                //Binary copy field path name
	    private TdbStringField m_binaryCopyFieldObj;     //Binary copy field path object
	    private string m_textField;                          //Text field path name
	    private string m_filename;                           //Extraction file name
	    private Stream m_stream;                             //Input stream containing the data to extract
	    private int m_nPartId;
	    private string m_partName;
	    private bool m_extractFromStored;                    //Extract from storage flag

        TdbSession m_session;
        bool m_clientSide;                                   //Client side extraction flag

        //Construction/destruction
	    
        //Internal constructor.
         internal TdbTextExtractionInfo(TdbTextField field)
	    {
            // The session is taken from the field first; if the field has none, it falls back to
            // the session of the owning component's record, and it may still end up null.
            m_session = field.Session;
            m_textField = field.Name;
            TdbComponent component = field.OwnerComponent;
            if (component != null) {
                // Part id and name stay at 0 and null when the field has no owning component;
                // serialize passes them to the upload sink unchanged.
                m_nPartId = component.Id;
                m_partName = component.Name;
            }
            if (m_session == null && component != null) {
                TdbRecord rec = component.OwnerRecord;
                if (rec != null) {
                    m_session = rec.Session;
                }
            }
	    }

        //Gets and sets

        /// <summary>
        /// Gets or sets the Client Side value.
        /// If the FilAme is not set, the actual text paragraphs will be used instead of a file. 
        /// ClientSide is set to ‘true’, otherwise the text extraction is performed on the Server side and the client should check for exceptions.
        /// </summary>
        public bool ClientSide
		{
			get {return m_clientSide;}
			set {m_clientSide = value;}
		}

        /// <summary>
        /// Gets the TextField of this TdbTextExtractionInfo.
        /// </summary>
        public string TextField {
            get{return m_textField;}
        }



        /// <summary>
        /// Gets or sets the BinaryCopyField of this TdbTextExtractionInfo.
        /// </summary>
        public string BinaryCopyField 
		{
			get{return m_binaryCopyFieldName;}
			set
			{
				m_binaryCopyFieldName = value;
				// A stored field object is dropped only when a non-empty name that differs from
				// it, ignoring case, is assigned. Assigning null or an empty string clears the
				// name but keeps the object, and serialize still uploads that object's Blob.
				if (value != null && value.Length > 0 &&
					m_binaryCopyFieldObj != null &&
					!m_binaryCopyFieldName.Equals(m_binaryCopyFieldObj.Name,
					StringComparison.CurrentCultureIgnoreCase))
				{
					m_binaryCopyFieldObj = null;
				}
			}
		}

        /// <summary>
        /// Gets or sets the BinaryCopyField
        /// </summary>
        public TdbStringField StringField
		{
			get{return m_binaryCopyFieldObj;}
			set
			{
				m_binaryCopyFieldObj = value;
				// Assigning null clears the object but leaves the previous name in place.
				if (value != null) m_binaryCopyFieldName = value.Name;
			}
		}


        /// <summary>
        /// Gets or sets the PropertyNameField.
        /// </summary>
        public string PropertyNameField 
		{
			get {return m_propertyNameField;}
			set {m_propertyNameField = value;}
		}

        /// <summary>
        /// Gets or sets the PropertyValueField.
        /// </summary>
        public string PropertyValueField 
		{
			get {return m_propertyValueField;}
			set {m_propertyValueField = value;}
		}

        /// <summary>
        /// Gets or sets the FilName.
        /// </summary>
        public string FileName 
		{
			get {return m_filename;}
            set {
				// An empty name is stored as null, so later checks only need to test for null.
				if(value == null || value.Length==0) {
                    m_filename = null;
                } else {
                    m_filename = value;
                }
			}
		}

		/// <summary>
		/// Gets or sets the input stream containing the data to extract
		/// </summary>
		public Stream Stream 
		{
			get { return m_stream; }
			set { m_stream=value; }
		}

		/// <summary>
		/// Gets or sets a flag indicating whether text extraction shall be performed.
        /// If ExtractText is set to 'false', the Text paragraphs will be saved as they are.
		/// </summary>
        public bool ExtractText 
		{
			get {return m_extractText;}
			set {m_extractText = value;}
		}

		/// <summary>
		/// Gets or sets a flag indicating whether TRIPsystem shall extract the text
		/// from the stored version
		/// </summary>
        public bool ExtractFromStored
		{
			get {return m_extractFromStored;}
			set 
			{
				// Only a resolved session is asked; with none the flag is set unchecked. Setting
				// false never queries the server.
				if(value && m_session != null && !m_session.SupportsFeature(TdbTripFeature.ExtractFromStored))
				{
				    throw new TdbException(TdbError.UNSUPPORTED,
					    "This feature requires a newer version of TRIPsystem.");
				}

				m_extractFromStored = value;
				
			}
		}
        
        //Utility implementation

        //Serializes this TdbTextExtractionInfo for creation/update.
        internal XmlElement serialize(TdbSession session, XmlDocument req, bool update)
        {
            // Returns null when extraction is off. TdbTextField.serialize only calls this method
            // when ExtractText is true.
            if (!m_extractText) {
                return null;
            }
            
            // A session passed in fills a missing one, but never replaces one already resolved
            // from the field.
            if (m_session == null && session != null) {
                m_session = session;
            }

			// A missing local file is tolerated when a stream is given, because the stream takes
			// priority, or when extracting from the stored copy, because the file is not read
			// then.
			if(m_stream == null && m_filename != null
				&& !File.Exists(m_filename) && !ExtractFromStored)
			{
				throw new TdbException(TdbError.INPUT_MISSING, 
					string.Format("The text extraction import file \"{0}\" does not exist.", 
					m_filename));
			}

			if(ExtractFromStored)
			{
				if (m_binaryCopyFieldName == null || m_binaryCopyFieldName.Length == 0)
				{
					throw new TdbException(TdbError.INPUT_MISSING, 
						"ExtractFromStored requires that BinaryCopyField is defined.");
				}
			}

			XmlElement el = req.CreateElement(update ? XpiNames.UpdateTextExtractInfo : XpiNames.InsertTextExtractInfo);

			if (m_propertyNameField != null && m_propertyNameField.Length > 0)
			{
				el.SetAttribute("PROPERTY_NAME_FIELD", m_propertyNameField);
			}

			if (m_propertyValueField != null && m_propertyValueField.Length > 0)
			{
				el.SetAttribute("PROPERTY_VALUE_FIELD", m_propertyValueField);
			}

			if (m_filename != null && m_filename.Length > 0)
			{
				el.SetAttribute("FILENAME", m_filename);
			}			
			if (m_textField != null && m_textField.Length > 0)
			{
				el.SetAttribute("EXTRACT_TEXT_FIELD", m_textField);
			}

			if(m_binaryCopyFieldName != null && m_binaryCopyFieldName.Length > 0)
			{
				el.SetAttribute("BINARY_COPY_FIELD", m_binaryCopyFieldName);
			}
            if (m_session != null && m_session.SupportsFeature(TdbTripFeature.ExtractFromStored)) {
                el.SetAttribute("EXTRACT_FROM_STORED", ExtractFromStored ? "T" : "F");
            }
			
			// Payload priority: binary copy field object, then the Stream, then the file. Only the
			// first one present is sent, either registered with the upload sink (CALLBACK="T") or
			// inlined as Base64 text.
			if(m_binaryCopyFieldObj != null)
			{
                if (m_session != null && m_session.SupportsFeature(TdbTripFeature.StreamingUpload)) {
                    el.SetAttribute("CALLBACK", "T");
                    Stream ms = new MemoryStream(m_binaryCopyFieldObj.Blob);
                    m_session.UploadSink.AddStream(m_textField, m_nPartId, m_partName, ms);
                } else {
                    Stream ms = new MemoryStream(m_binaryCopyFieldObj.Blob);
                    if (m_session == null) {
                        el.AppendChild(req.CreateTextNode(Base64.getInstance().encode(ms)));
                    } else {
                        el.AppendChild(req.CreateTextNode(m_session.Base64.encode(ms)));
                    }
                    // The memory stream is closed only on the inline path; the streamed copy is
                    // handed to the sink open.
                    ms.Close();
                }
			} 
			else if(m_stream != null)
			{
                if (m_session != null && m_session.SupportsFeature(TdbTripFeature.StreamingUpload) && m_textField != null) {
                    el.SetAttribute("CALLBACK", "T");
                    // The caller's stream is handed over as is and never closed here. On the
                    // inline path below it is read by the encoder and also left open.
                    m_session.UploadSink.AddStream(m_textField, m_nPartId, m_partName, m_stream);
                } else { 
                    if (m_session == null) {
                        el.AppendChild(req.CreateTextNode(Base64.getInstance().encode(m_stream)));
                    } else {
                        el.AppendChild(req.CreateTextNode(m_session.Base64.encode(m_stream)));
                    }
                }
            } 
			else if(m_filename != null 
				&& m_filename.Length > 0
				&& File.Exists(m_filename)			
				&& m_textField != null)
			{
				if (m_session != null && m_session.SupportsFeature(TdbTripFeature.StreamingUpload)) {
                    el.SetAttribute("CALLBACK", "T");
                    Stream fs = new FileStream(m_filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    // The file stream stays open for the sink to read later. FileShare.ReadWrite
                    // lets other writers keep the file open meanwhile.
                    m_session.UploadSink.AddStream(m_textField, m_nPartId, m_partName, fs);
                } else {
                    Stream fs = new FileStream(m_filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    if (m_session == null) {
                        el.AppendChild(req.CreateTextNode(Base64.getInstance().encode(fs)));
                    } else {
                        el.AppendChild(req.CreateTextNode(m_session.Base64.encode(fs)));
                    }
                    // fs is not closed if encoding throws.
                    fs.Close();
                }
			}

			return el;			
		}
		
		
	}
}
