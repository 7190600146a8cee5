using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Data
{
	/// <summary>
	/// Field holding one binary document. It is either fully in m_blob, or streamed from the server
	/// in blocks while m_isStream is true, or held as an HTML/MHTML rendition string. The subfield
	/// members always throw because this field has no subfields.
	/// </summary>
	[CLSCompliant(true)]
	public class TdbStringField: TdbField, DOMSink
	{
        private TdbRecord m_parentRecord;
		private TdbRenditionType m_rend;
        private String m_streamId = "";
        private TdbFieldTemplate m_template;
        private TdbComponent m_parentComponent;
        private String m_rendition;
        private byte[] m_blob;
        private String m_streamBase = "";
        private int m_streamRid = 0;
		private int m_streamPart = 0;
		/// <summary>
		/// -1 means the stream size is not yet known; AppendFromStream and FieldSize only take it
		/// as a size when it is zero or more.
		/// </summary>
		private int m_streamSize = -1;
		private TdbSession m_session;
        private int m_blocksFetched = 0;
        private int m_blockSize = 0;
		private bool m_isAssigned = false;
		private String m_textfield;
        private String m_propertyNameField;
        private String m_propertyValueField;
        private bool m_changed = false;
        private int m_fieldSize;
		private bool m_isStream;
		/// <summary>
		/// Count of bytes actually filled in m_blob while streaming; the buffer may be larger than
		/// this until the last block arrives.
		/// </summary>
		private int m_streamBlobUsed;

		/// <summary>
		/// TdbStringField constructor that takes field template as argument.
		/// </summary>
		[Obsolete("Please use constructor TdbStringField(TdbRecord,TdbFieldTemplate) instead.")]
		public TdbStringField(TdbFieldTemplate tmpl)
		{
			m_template = tmpl;
		}

		/// <summary>
		/// TdbStringField constructor that takes parent record and field template as arguments.
		/// </summary>
		public TdbStringField(TdbRecord parent, TdbFieldTemplate tmpl)
		{
			m_template = tmpl;
			m_parentRecord = parent;
            // The session is taken from the parent here, so a field made without a parent has no
            // session, and Convert then skips both the license check and hit highlighting.
            m_session = parent != null ? parent.Session : null;
		}

        internal TdbStringField(TdbRecord parent, TdbFieldTemplate tmpl, int size)
        {
            m_parentRecord = parent;
            m_template = tmpl;
            m_fieldSize = size;
            m_session = parent != null ? parent.Session : null;
        }

		/// <summary>
		/// TdbStringField constructor that takes field name as argument.
		/// </summary>
		[Obsolete("Please use constructor TdbStringField(TdbRecord,String) instead.")]
		public TdbStringField(String name): this(new TdbFieldTemplate(name))
		{
        }

		/// <summary>
		/// TdbStringField constructor that takes parent record and field name as arguments.
		/// </summary>
		public TdbStringField(TdbRecord parent, String name): this(parent, new TdbFieldTemplate(name))
		{
        }

		/// <summary>
		/// OriginalValues property. Allowed only for structured fields. Always throws exception for stringfields.
		/// </summary>
		public IList<String> OriginalValues
		{
			get
			{
				throw new TdbException(TdbError.INVALID_PARAMETER);
			}
		}

		/// <summary>
		/// Values property. Allowed only for structured fields. Always throws exception for stringfields.
		/// </summary>
		public IList<String> Values
		{
			get
			{
				throw new TdbException(TdbError.FIELD_IS_NOT_STRUCTURED);
			}
		}

		/// <summary>
		/// ValueCount property. Allowed only for structured fields. Always throws exception for stringfields.
		/// </summary>
		public int ValueCount
		{
			get
			{
				throw new TdbException(TdbError.FIELD_IS_NOT_STRUCTURED);
			}
		}

        /// <summary>
        /// FieldSize property.
        /// </summary>
        public int FieldSize
        {
            get
            {
                // Before any block has been read, the size is known only once the server has
                // answered the stream start, so asking for the size opens the stream as a side
                // effect.
                if (m_isStream && m_blocksFetched == 0)   //Is field size requested BEFORE fetching the field?
                {
                    TdbRecord rec = m_parentRecord;
                    if (rec == null && m_parentComponent != null) rec = m_parentComponent.OwnerRecord;
                    if (rec != null)
                    {
                        //start field input stream to get size
                        rec.StartFieldInputStream(this);

                        // If the server gave no size, m_streamSize stays -1 and the size from
                        // before is returned.
                        if (m_streamSize >= 0) m_fieldSize = m_streamSize;  //Take stream size as a field size
                    }
                }

                return m_fieldSize;
            }
        }

        /// <summary>
        /// Partial property.
        /// </summary>
        public bool Partial
        {
            get { return (m_isStream || m_blob != null); }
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
            get { return m_parentComponent; }
            set { m_parentComponent = value; }
        }

		/// <summary>
		/// Name property.
		/// </summary>
		public String Name
		{
			get {return m_template.Name;}
		}

		/// <summary>
		/// Indexed property to set/get the value of subfield at position <I>index</I>. Throws always for stringfields
		/// </summary>
		public String this[int index]
		{
			get { throw new TdbException(TdbError.FIELD_IS_NOT_STRUCTURED);}
			set {throw new TdbException(TdbError.FIELD_IS_NOT_STRUCTURED); }
		}

		/// <summary>
		/// Type property.
		/// </summary>
		public TdbFieldType Type
		{
			get {return TdbFieldType.StringField;}
		}

		/// <summary>
		/// Blob property.
		/// </summary>
		public byte[] Blob
		{
            get
            {
				// A field fetched as a rendition has no binary contents, so reading the blob is
				// refused rather than returning null.
				if (m_rend != TdbRenditionType.DefaultRendition)
				{
					throw new TdbException(TdbError.INVALID_PARAMETER);
				}

                // If field contents are being streamed, load them now
                if( m_parentRecord != null && m_isStream)
                {
                    // Reading the blob pulls the whole stream into memory, which may mean many
                    // server round trips for a large document.
                    LoadFromStream();
                }

                return m_blob;
			}
			set
			{
                // Close possibly opened input stream
				if (m_isStream)
				{
                    // The stream is closed on the server and every stream field is reset, so later
                    // reads cannot mix old stream blocks into the new value.
                    if( m_parentRecord != null )
                    {
                        m_parentRecord.CloseFieldInputStream(this);
                    }
					m_isStream = false;
                    m_streamId = "";
                    m_blockSize = 0;
                    m_streamSize = -1;
                    m_streamRid = 0;
                    m_streamPart = 0;
                    m_streamBase = "";
					m_streamBlobUsed = 0;
					m_blocksFetched = 0;
                }

                m_blob = value;

				// Assigning a blob drops any rendition, so the field is back in the default
				// rendition and Blob can be read again.
				m_rendition = null;
				m_rend = TdbRenditionType.DefaultRendition;
                m_fieldSize = ((m_blob != null) ? m_blob.Length : 0);
				m_isAssigned = true;
                SetChanged(true);
			}
		}

		/// <summary>
		/// RenditionType property.
		/// </summary>
		public TdbRenditionType RenditionType
		{
			get {return m_rend;}
		}

		/// <summary>
		/// Rendition property.
		/// </summary>
		public String Rendition
		{
			get
            {
                if (m_rend == TdbRenditionType.DefaultRendition || m_rendition == null)
                {
                    throw new TdbException(TdbError.INVALID_PARAMETER);
                }
                return m_rendition;
            }
		}

		/// <summary>
		/// TRIPdoc only. ExtractionTarget property.
		/// </summary>
		[Obsolete("Use TdbTextField.TextExtractionInfo instead.")]
		public String ExtractionTarget
		{
			get
			{
				return m_textfield;
			}
			set
			{
                if (value == null || value.Length == 0)
                {
                    throw new TdbException(TdbError.INVALID_PARAMETER);
                }
                m_textfield = value;
			}
		}

        /// <summary>
        /// PropertyNameField  property
        /// </summary>
        public String PropertyNameField
        {
            get { return m_propertyNameField;}
            set { m_propertyNameField = value; }
        }

        /// <summary>
        /// PropertyValueField property
        /// </summary>
        public String PropertyValueField
        {
            get { return m_propertyValueField; }
            set { m_propertyValueField = value; }
        }

		/// <summary>
		/// Get process spesific value at position <I>index</I>. Operation is allowed only for structured fields. Method always throws exception for stringfields.
		/// </summary>
		public String GetValue(int index)
		{
			throw new TdbException(TdbError.FIELD_IS_NOT_STRUCTURED);
		}

		/// <summary>
		/// Set process spesific value <I>value</I> at position <I>index</I>. Operation is allowed only for structured fields. Method always throws exception for stringfields.
		/// </summary>
		public void SetValue(int index, String value)
		{
			throw new TdbException(TdbError.FIELD_IS_NOT_STRUCTURED);
		}

		/// <summary>
		/// Append value <I>value</I> in the end of the set of subfield values. Operation is allowed only for structured fields. Method always throws exception for stringfields.
		/// </summary>
		public void AppendValue(String value)
		{
			throw new TdbException(TdbError.FIELD_IS_NOT_STRUCTURED);
		}

		/// <summary>
		/// Appends given subfields to the end of initial value list. Method throws exception if given list is NULL or contains NULL entries.
		/// Operation is allowed only with structured fields. Method always throws exception for stringfields.
		/// </summary>
		public void AppendValues(IEnumerable<String> value)
		{
			throw new TdbException(TdbError.FIELD_IS_NOT_STRUCTURED);
		}

		/// <summary>
		/// Inserts a subfield at requested position. Operation is allowed only for structured fields. Method always throws exception for stringfields.
		/// </summary>
		public void InsertValue(int index, String val)
		{
			throw new TdbException(TdbError.FIELD_IS_NOT_STRUCTURED);
		}

		/// <summary>
		/// Inserts subfield values to requested position. Operation is allowed only for structured fields. Method always throws exception for stringfields.
		/// </summary>
		public void InsertValues(int index, IEnumerable<String> val)
		{
			throw new TdbException(TdbError.FIELD_IS_NOT_STRUCTURED);
		}

		/// <summary>
		/// Remove value at position <I>index</I>. Operation is allowed only for structured fields. Method always throws exception for stringfields.
		/// </summary>
		public void RemoveValue(int index)
		{
			throw new TdbException(TdbError.FIELD_IS_NOT_STRUCTURED);
		}

		/// <summary>
		/// Remove alle blob, rendition and subfield values and reset the corresponding field length. This method can be used
		/// to reuse the object after calling <B>Create</B> method
		/// </summary>
		public void Clear()
		{
            // Only a field that held contents counts as changed; clearing an empty field leaves
            // the change flag as it was.
            if (m_blob != null || m_isStream)
            {
                SetChanged(true);
            }

            // If field contents are being streamed, clean streaming information also
            m_blob = null;
            m_rendition = null;
            m_rend = TdbRenditionType.DefaultRendition;
            m_textfield = null;
            m_propertyNameField = null;
            m_propertyValueField = null;
            m_fieldSize = 0;
            m_isAssigned = false;

            if (m_isStream && m_parentRecord != null)
            {
                // A failed close is ignored, because the local state is reset below either way and
                // Clear must still leave the object usable.
                try
                {
                    m_parentRecord.CloseFieldInputStream(this);
                }
                catch (TdbException)
                {
                    // Quiet
                }
            }
            m_isStream = false;
            m_streamId = "";
            m_blockSize = 0;
            m_streamSize = -1;
            m_streamRid = 0;
            m_streamPart = 0;
            m_streamBase = "";
            m_streamBlobUsed = 0;
            m_blocksFetched = 0;
		}

        /// <summary>
        /// Reads file. If <B>SetProperties</B> method was called has set the filename, file size, 
        /// extraction target and destination type automatically.
        ///
        /// Otherwise filename must be set manually; file size and the destination type
        /// will be resolved automatically.
        /// </summary>
        /// <param name="filename">file to read</param>
        public void CopyFromFile(String filename)
        {
			Stream s = null;
			// Clear wipes the extraction and property targets, so they are saved here and put
			// back, keeping targets that were set before the file is loaded.
			String copyTextField = m_textfield, copyNameField = m_propertyNameField, copyValueField = m_propertyValueField;

            Clear();

            m_textfield = copyTextField;
            m_propertyNameField = copyNameField;
            m_propertyValueField = copyValueField;
			try
			{
				FileInfo file = new FileInfo(filename);
				if (!file.Exists)
				{
					throw new TdbException(TdbError.INVALID_PARAMETER, filename);					
				}
				//Get the file size and create the buffer
                int filesize = (int)file.Length;
                // The buffer is sized from file.Length cast to int, so files larger than
                // int.MaxValue bytes are not covered.
                m_blob = new Byte[filesize];

				s = file.OpenRead();
				int offset=0; 
				// Read may return fewer bytes than asked for, so the loop goes on until the buffer
				// is full.
				while (offset < filesize)
				{
					offset += s.Read(m_blob, offset, filesize-offset);
				}
                m_isAssigned = true;
                SetChanged(true);
			}
			catch (TdbException)
			{
				// A TdbException is passed on as it is; any other failure, such as an I/O error,
				// is wrapped as OBJECT_INTERNAL_ERROR.
				throw;
			}
			catch (Exception ix)
			{
				throw new TdbException(TdbError.OBJECT_INTERNAL_ERROR, ix);
			}
			finally
			{
				if (s != null)
					s.Close();
			}

            m_isStream = false;
            m_fieldSize = ((m_blob != null)? m_blob.Length: 0);
        }

        /// <summary>
        /// Convert the original file in this field (blob) to HTML using COF.
        /// </summary>
        /// <param name="rendition">BasicHtml or MimeEncodedHtml</param>
        /// <param name="originalFilename">Filename to which this blob corresponds</param>
        /// <param name="outputDirectory">Directory to write converted file, if null use directory of original file</param>
        /// <param name="outputFilename">Additionally output to named file</param>
        /// <param name="preferredAdapter">Name of the preferred COF adapter, may be null for default</param>
        /// <param name="highlightSourceField">Source field to which highlighting vector should be applied</param>
        /// <param name="refreshHitLocations">Calculate hit locations again even though record was in search set already</param>
        public void Convert(TdbRenditionType rendition, String originalFilename, String outputDirectory, String outputFilename,
			String preferredAdapter, TdbTextField highlightSourceField, bool refreshHitLocations)
		{
			List<int> hitvector = null;
			List<String> words = null;

			// The check runs only when a session is present; a field with no session is converted
			// without it.
			if (m_session != null && !m_session.IsLicensedFor(TdbProduct.TRIPview) && !m_session.IsLicensedFor(TdbProduct.TRIPviewC))
			{
				throw new TdbException(TdbError.FIELD_IS_NOT_STRUCTURED, "HTML conversion requires license for TRIPcof, TRIPview or TRIPview-C.");
			}
			if (m_rend != TdbRenditionType.DefaultRendition)
			{
				throw new TdbException(TdbError.INVALID_PARAMETER, "String field contents not fetched in its default rendition. Client-side conversion is not possible.");
			}
			if (rendition != TdbRenditionType.BasicHTML && rendition != TdbRenditionType.MimeEncodedHTML)
			{
				throw new TdbException(TdbError.INVALID_PARAMETER, "Unsupported rendition type.");
			}

			//Do the conversion here
			TdbCofLauncher cofLauncher = new TdbCofLauncher(m_session);

			//Preferred adapter to be used
			if (preferredAdapter != null && preferredAdapter.Length > 0)
			{
				cofLauncher.PreferredAdapter = preferredAdapter;
			}

			//Get the hit positions separately for highlighting from the server.

			TdbRecord rec = m_parentRecord;
			if (rec == null && m_parentComponent != null)
			{
				rec = m_parentComponent.OwnerRecord;
			}
			// Hit positions exist only for a record that came from a search set, with a search set
			// and ordinal above zero.
			if (highlightSourceField != null && m_session != null && rec != null && rec.FromSearchSet > 0 && rec.Ordinal > 0)
			{
				if (cofLauncher.IsTripView & refreshHitLocations)
				{
					//Extract the text again for TRIPview and update the highlight source field
					cofLauncher.ExtractText(originalFilename, new MemoryStream(Blob), false);
					if (cofLauncher.ExtractedTextLength > 0)
					{
						highlightSourceField.Text = cofLauncher.ExtractedText;
						
						//Update field
						rec.Synch();
					}
				}

				HitSink sink = new HitSink();

				XmlDocument doc = DOMUtils.createRequest(m_session, "HITVECTOR_REQ");
				XmlElement root = doc.DocumentElement;
				DOMUtils.setIntegerAttr(root, "SEARCH_SET", rec.FromSearchSet);
				DOMUtils.setIntegerAttr(root, "RIS", rec.Ordinal);
				// A field in no component is taken to be in part 0, the head.
				DOMUtils.setIntegerAttr(root, "PART", m_parentComponent != null ? m_parentComponent.Id : 0);
				if (!cofLauncher.IsTripView)
				{
					//Also words required for TRIPxam
					DOMUtils.setBooleanAttr(root, "WORDS", true);
				}
				root.SetAttribute("SOURCE_FIELD", highlightSourceField.Name);

				// HitSink collects OFFSET/LENGTH pairs and HIT_WORD text from the response.
				// hitvector holds them flat, e.g. two hits give [off1, len1, off2, len2].
				m_session.xmlTransaction(doc, "HITVECTOR_RES", m_session, sink);
				
				hitvector = sink.hitvector;
				words = sink.words;
			}
			cofLauncher.HtmlConvert(originalFilename, Blob, rendition == TdbRenditionType.MimeEncodedHTML, outputDirectory, outputFilename, hitvector, words);
        }

		/// <summary>
		/// Copies field <I>blob</I> and <I>rendition</I> to a file named <B>filename</B>
		/// </summary>
		public void CopyToFile(String filename)
		{
			BinaryWriter writer = null;
			Stream outp = null;

			try
			{
				//Create a file object
				FileInfo file = new FileInfo(filename);
				if (file.Exists)
				{
					// An existing file is deleted first, so a failure later on leaves no file
					// behind rather than the old one.
					file.Delete();
				}

				//Open up the stream
				outp = new FileStream(filename,FileMode.Create, FileAccess.Write, FileShare.Read);

				// Streamed contents go straight to the file block by block, with no need to build
				// the whole document in memory first.
				if (m_isStream && m_streamRid > 0 && m_streamBase.Length > 0 ) //Check that we should have fetched the value as a stream
				{
                    int writtenBytes = 0;
                    
                    // Reset fields used in reading stream blobs
                    m_streamBlobUsed = 0;
                    m_blocksFetched = 0;

                    // When streaming the values, clear blob to save memory
                    m_blob = null;   
					
                    // Start reading the field as a stream
					m_parentRecord.StartFieldInputStream(this);

					while( m_isStream )
					{
                        // The first time all contents are already in blob
                        if( writtenBytes < m_streamBlobUsed )
						{
                            outp.Write(m_blob,writtenBytes,m_streamBlobUsed-writtenBytes);
                            outp.Flush();
                            writtenBytes = m_streamBlobUsed;
						}

						m_parentRecord.ReadFieldInputStream(this);
					}

                    // Write the remaining bytes
                    if( writtenBytes < m_streamBlobUsed )
                    {
                        outp.Write(m_blob,writtenBytes,m_streamBlobUsed-writtenBytes);
                    }
				}
				else if (m_rend == TdbRenditionType.DefaultRendition) //Data is in blob buffer
				{
                    if (m_blob != null)
                    {
                        outp.Write(m_blob, 0, m_blob.Length);
                    }
				}
				else //Data is in rendition buffer
				{
                    if (m_rendition != null)
                    {
                        //Convert rendition data to bytes
                        writer = new BinaryWriter(outp, Encoding.UTF8);
                        writer.Write(Encoding.UTF8.GetBytes(m_rendition));
                        writer.Close();
                    }
				}
			}
			catch (TdbException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new TdbException(TdbError.OBJECT_INTERNAL_ERROR, ex);
			}
			finally
			{
				if (writer != null)
					writer.Close();
				if (outp != null)
					outp.Close();
			}
		}

		/// <summary>Returns DOM presentation of field application.</summary>
		public XmlElement serialize(TdbSession session, XmlDocument req, bool update)
		{
			TdbSession sess = session;
			if (sess == null && m_parentRecord != null) { sess = m_parentRecord.Session; }
			if (sess == null && m_parentComponent != null && m_parentComponent.OwnerRecord != null) { sess = m_parentComponent.OwnerRecord.Session; }

			// In an update, a stream that was never loaded means the contents were not touched;
			// returning null leaves the field out of the request.
			if (update && m_isStream && m_blob == null)
			{
				//Stream not yet loaded into BLOB
				if (this.OwnerComponent != null && this.OwnerComponent.Id > 0 && OwnerComponent.ClearOnCommit == true)
				{
					LoadFromStream();
				}
				else
				{
					return null;
				}
			}

			bool useCallbacks = false;
			if (sess != null) useCallbacks = sess.SupportsFeature( TdbTripFeature.StreamingUpload);

			XmlElement field = FieldUtils.CreateField(req, m_template, update);
			if( m_blob != null )
			{
				if( m_textfield != null && m_textfield.Length > 0 )
				{
					field.SetAttribute(update? XpiNames.UpdateStringFieldExtractionTarget:XpiNames.InsertStringFieldExtractionTarget, m_textfield);
				}
                if (m_propertyNameField != null && m_propertyNameField.Length > 0)
                {
                    field.SetAttribute(update ? XpiNames.UpdatePropertyNameExtractionTarget : XpiNames.InsertPropertyNameExtractionTarget, m_propertyNameField);
                }
                if (m_propertyValueField != null && m_propertyValueField.Length > 0)
                {
                    field.SetAttribute(update ? XpiNames.UpdatePropertyValueExtractionTarget : XpiNames.InsertPropertyValueExtractionTarget, m_propertyValueField);
                }
 				
                // Blobs over 2048000 bytes are sent through the upload sink as a CALLBACK stream
                // when the server supports streaming upload; smaller ones are sent inline as
                // Base64.
                if ( useCallbacks && m_blob.Length > 2048000)
				{
					int componentId = 0;
					String xmlName = "";
					if (this.OwnerComponent != null)
					{
						componentId = this.OwnerComponent.Id;
						xmlName = this.OwnerComponent.Name;
					}
					field.SetAttribute("CALLBACK", "T");
					// sess cannot be null here, since useCallbacks is true only when a session was
					// found.
					sess.UploadSink.AddStream(this.Name, componentId, xmlName, new MemoryStream(m_blob));
				}
				else
				{
					//BLOB is part of the new object
					Base64 enc;
					if (sess != null) { enc = sess.Base64; }
					else { enc = Base64.getInstance(); }
					field.AppendChild(req.CreateTextNode(enc.encode(m_blob)));
				}
			}
			return field;
		}

		public void sinkNode(XmlNode node, Object arg)
		{
			String name = node.Name;
			if (name.Equals("BLOB")) //BLOB found
			{
                m_isStream = DOMUtils.getBooleanAttr(node, "STREAM", false);

                if( m_isStream )
                {
                    // BLOB is a stream. Fetch stream specific information
                    m_streamBase = DOMUtils.getStringAttr(node,"BASE");
                    m_streamRid = DOMUtils.getIntegerAttr(node,"STREAM_RID");
                    m_streamPart = DOMUtils.getIntegerAttr(node,"STREAM_PART");
                    // The stream part always follows the owning component's id, overriding the
                    // part the server sent.
                    if (m_parentComponent != null && m_streamPart != m_parentComponent.Id){
                        m_streamPart = m_parentComponent.Id;
                    }
                    m_streamSize = -1;
                    m_streamId = "";
					m_streamBlobUsed = 0;
					m_blocksFetched = 0;
                    // Block size for stream reads, the same 2048000 as the upload threshold in
                    // serialize.
                    m_blockSize = 2048000;
                    m_blob = null;   //Remove previous contents
                }
                else if (node.HasChildNodes) 
                {
                    // Common BLOB where the size is known before loading
			
                    m_streamId = "";
                    m_blockSize = 0;
                    m_streamSize = -1;
                    m_streamRid = 0;
                    m_streamPart = 0;
                    m_streamBase = "";
					m_streamBlobUsed = 0;
					m_blocksFetched = 0;
			
                    Base64 enc = null;
                    TdbSession sess = null;
                    if (m_parentRecord != null) sess = m_parentRecord.Session;
                    if (sess == null && m_parentComponent != null && m_parentComponent.OwnerRecord != null) sess = m_parentComponent.OwnerRecord.Session;
                    if (sess != null)
                    {
                        enc = sess.Base64;
                    }
                    else
                    {
                        enc = Base64.getInstance();
                    }
				
                    byte[] data = enc.decode(node.FirstChild.Value);
                    // A field may arrive as several BLOB nodes; each decoded piece is added after
                    // the data already held.
                    if( m_blob == null )
                    {
                        m_blob = data;
                    }
                    else
                    {
                        // Allocate a new buffer and copy existing data to it including new data
                        byte[] newBuf = new byte[data.Length + m_blob.Length];
                        Array.Copy(m_blob,0,newBuf,0,m_blob.Length);
                        Array.Copy(data,0,newBuf,m_blob.Length,data.Length);
                        m_blob = newBuf;
                    }
                }
			}
			else if (name.Equals("RENDITION") && node.HasChildNodes) //RENDITION found
			{
				// A RENDITION node with no TYPE attribute gives a NullReferenceException here, and
				// any type other than HTML or MHTML is an internal error.
				String renditionType = ((XmlElement)node).Attributes["TYPE"].Value;
				if (renditionType.Equals("HTML"))
					m_rend = TdbRenditionType.BasicHTML;
				else if (renditionType.Equals("MHTML"))
					m_rend = TdbRenditionType.MimeEncodedHTML;
				else
				{
					throw new TdbException(TdbError.INTERNAL_ERROR);
				}

				//append all content from CDATA sections as known to exist
				XmlNode part = node.FirstChild;
				// The rendition text is made only from CDATA children; text and other node kinds
				// are skipped.
				m_rendition = "";
				while (part != null)
				{
					if (part.NodeType == XmlNodeType.CDATA)
					{
						m_rendition += part.Value;
					}
					part = part.NextSibling;
				}
			}	

			// Data that came from the server counts as not assigned by the caller, whatever node
			// was read.
			m_isAssigned = false;
		}

        internal void calculateFieldSize()
        {
            if (m_isStream)
            {
                // While streaming, the size is the stream size, which may still be -1 if the
                // server has not given one.
                m_fieldSize = m_streamSize;
                return;
            }
            m_fieldSize = ((m_blob != null) ? m_blob.Length : 0);            
        }

        /// <summary>
        /// Load the stream from TRIP server if field is streamed
        /// </summary>
        internal void LoadFromStream()
        {
            if( m_isStream &&
                m_parentRecord != null )
            {
                // With no stream id or base, nothing is fetched, but the stream fields are still
                // reset below.
                if (m_streamRid > 0 && m_streamBase.Length > 0)
                {
                    // A stream not yet started begins with an empty buffer; a stream already
                    // started carries on from the blocks it has.
                    if( m_blocksFetched == 0 )
                    {
                        m_blob = null;
                        m_streamBlobUsed = 0;
                    }
                    if( m_blocksFetched == 0 ) // START_FIELD_INPUT_STREAM first
                    {
                        m_parentRecord.StartFieldInputStream(this);
                    }
                    // Each read adds one block through AppendFromStream, and the last block sets
                    // m_isStream to false, which ends the loop.
                    while (m_isStream) // GET_FIELD_INPUT_STREAM
                    {
                        m_parentRecord.ReadFieldInputStream(this);
                    }
                }

                //Reset the stream parameters to ensure that the object never goes to wrong state.
                m_streamId = "";
                m_blockSize = 0;
                m_streamRid = 0;
                m_streamPart = 0;
                m_streamBase = "";
                m_streamBlobUsed = 0;
                m_blocksFetched = 0;
            }
        }

        /// <summary>
        /// Util method used to append stream
        /// from input stream.
        /// </summary>
        ///<param name="data">data to append</param>
        ///<param name="isLast">indicates if stream ended</param>
        internal void AppendFromStream( byte[] data, bool isLast)
        {
            m_blocksFetched ++;
            
            if( data != null )
            {
                // The buffer grows to the known stream size when that is larger, so a stream with
                // a given size is allocated once. Example: size 5000 and a first block of 2000
                // gives a 5000-byte buffer.
                if( m_blob == null || m_blob.Length < m_streamBlobUsed+data.Length )
                {
                    // Field size may be given, but when reading the first block, 
                    // check is it too small
                    int size;
                    if( m_streamBlobUsed+data.Length > m_streamSize)
                        size = m_streamBlobUsed + data.Length;
                    else
                        size = m_streamSize;

                    byte[] newBuf = new byte[size];
                    
                    // Copy used contents to new buffer
                    if( m_streamBlobUsed > 0 )
                    {
                        Array.Copy(m_blob,0,newBuf,0,m_streamBlobUsed);
                    }
                    
                    m_blob = newBuf;
                }
            
                // Copy new data to blob buffer
                Array.Copy(data,0,m_blob,m_streamBlobUsed,data.Length);
                m_streamBlobUsed += data.Length;
            }
        
            // Check if the field was ended
            if( isLast )
            {
                // A stream that ends with no data leaves the blob null and size 0, the same as an
                // empty field.
                if( m_streamBlobUsed == 0 || m_blob == null )
                {
                    // Field is empty. Do not use stream reading any more
                    m_streamSize = 0;
                    m_blob = null;
                }
                else if( m_streamBlobUsed < m_streamSize )
                {
                    // Reallocate the buffer to the exact size
                    byte[] newBuf = new byte[m_streamBlobUsed];
                    Array.Copy(m_blob,0,newBuf,0,m_streamBlobUsed);
                    m_blob = newBuf;
                    m_streamSize = m_blob.Length;
                }
                else if( m_streamBlobUsed > m_streamSize )
                {
                    // Update the buffer size
                    m_streamSize = m_streamBlobUsed;
                }

                // Calculate the actual size of the field
                calculateFieldSize();

                // EOF, no more data -> field ended
                m_isStream = false;
            }
        }

        /// <summary>
        /// Streaming ID getter and setter for internal use
        /// </summary>
        internal String StreamId
        {
            get { return m_streamId; }
            set { m_streamId = value; }
        }

        /// <summary>
        /// Streaming RID getter and setter for internal use
        /// </summary>
        internal int StreamRid
        {
            get { return m_streamRid; }
            set { m_streamRid = value; }
        }

        /// <summary>
        /// Streaming part getter and setter for internal use
        /// </summary>
        internal int StreamPart
        {
            get { return m_streamPart; }
            set { m_streamPart = value; }
        }

        /// <summary>
        /// Streaming base getter and setter for internal use
        /// </summary>
        internal String StreamBase
        {
            get { return m_streamBase; }
            set { m_streamBase = value; }
        }

        /// <summary>
        /// Stream size getter and setter for internal use
        /// </summary>
        internal int StreamSize
        {
            get { return m_streamSize; }
            set { m_streamSize = value; }
        }

        /// <summary>
        /// Block size getter and setter for internal use
        /// </summary>
        internal int BlockSize
        {
            get { return m_blockSize; }
            set { m_blockSize = value; }
        }

        /// <summary>
        /// Stream flag getter for internal use
        /// </summary>
        internal bool IsStream
        {
            get { return m_isStream; }
        }

        internal bool IsAssigned
        {
            get { return m_isAssigned; }
        }

        internal void SetChanged(bool changed)
        {
            m_changed = changed;
        }

		#region TdbField Members
		Type TdbField.GetType()
		{
			return (this.GetType());
		}
		#endregion

		class HitSink: DOMSink {
			internal List<int> hitvector = new List<int>();

			internal List<String> words = new List<String>();

			public void sinkNode(XmlNode node, Object arg)
			{
				//We are interested only about specific result code responses
				if (node.Name.Equals("HIT_LOCATION"))
				{
					hitvector.Add(DOMUtils.getIntegerAttr(node, "OFFSET"));
					hitvector.Add(DOMUtils.getIntegerAttr(node, "LENGTH"));            
				}
				else if (node.Name.Equals("HIT_WORD"))
				{
					StringBuilder wordBuilder = new StringBuilder();
					XmlNodeList children = node.ChildNodes;
					for (int i = 0;i < children.Count;++i)
					{
						XmlNode child = children[i];
						if (child.NodeType == XmlNodeType.Text)
						{
							wordBuilder.Append(child.Value);
						}
					}
					words.Add(wordBuilder.ToString());
				}
			}
		};
	}
}
