using System;
using System.Xml;
using System.Collections.Generic;

using TelraNo.Trip.Obsaria.Database;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Data {
	// ------------------------
	// TdbNlpInfo, public class
	// ------------------------
	
	public class TdbNlpInfo
	{		
		// Private Data
		private TdbRecord m_rec;
		
		private bool m_enabled;
		
		private FieldMappingType m_mapType;
		
		private bool m_getKeywords;
		private bool m_getMetadata;
		
		private string m_preferredAdapter;
		
		private bool m_fallback;

		private string m_keywordField;
		
		private string m_metadataNameField;
		
		private string m_metadataValueField;
		
		private Dictionary<string,string> m_fieldMap;
		
		private List<string> m_inputFields;

		private int m_inputLanguage;
		
		// Construction
		internal TdbNlpInfo(TdbRecord rec)
		{
			m_rec               = rec;
			m_enabled           = false;
			m_mapType           = FieldMappingType.None;
			m_getKeywords       = false;
			m_getMetadata       = false;
			m_preferredAdapter  = "";
			// Fallback defaults to true, so the server may use another adapter unless the caller
			// turns this off.
			m_fallback          = true;
			m_keywordField      = "";
			m_metadataNameField = "";
			m_metadataValueField= "";
			m_inputLanguage     = 0;
			
			m_fieldMap          = new Dictionary<string,string>();
			m_inputFields       = new List<string>();
			
			// The default language comes from the database design when there is one; a value
			// outside the accepted range leaves it at 0.
			TdbDatabaseDesign db = rec.DatabaseDesign;
			
			if(db != null)
			{
				SetInputLanguage( db.Language );
			}
		}
		
		// Public Members
		
		/**
		 * Says if NLP is requested or not
		 */
		public bool IsEnabled
		{
			get
			{
				return m_enabled;
			}
		}

		/**
		 * Predicate to get/set keyword extraction.
		 */
		public bool ExtractKeywords
		{
			get
			{
				return m_getKeywords;
			}
			set
			{
				m_getKeywords = value;
				// Enabled follows the two extraction flags, so turning both off disables the
				// request while other settings stay as they are.
				Enabled = m_getKeywords || m_getMetadata;
			}
		}

		/**
		 * Predicate to get/set metadata extraction.
		 */
		public bool ExtractMetadata
		{
			get
			{
				return m_getMetadata;
			}
			set
			{
				m_getMetadata = value;
				// Same rule as ExtractKeywords: the request is enabled while either flag is set.
				Enabled = m_getKeywords || m_getMetadata;
			}
		}

		/**
		 * Declear the input language of the source data
		 */
		public void SetInputLanguage(int lang)
		{
			// Values outside 9 to 16 are ignored and the previous language is kept; 0 means no
			// language and leaves out the LANG attribute.
			if(lang >= (int)TdbLanguage.English && lang <= (int)TdbLanguage.Japanese)
			{
				m_inputLanguage = lang;
			}
		}

		/**
		 * Declear the input language of the source data
		 * @param lang one of the predefined names ENG, GER, FIN, SWE, NOR, CHI
		 */
		public void SetInputLanguage(string lang)
		{
			// Null clears the language to 0, while an unknown name leaves it unchanged.
			if(lang == null)
			{
			    m_inputLanguage = 0;
			    return;
            }
			
			if(lang.Equals( "ENG", StringComparison.InvariantCultureIgnoreCase ))
			{
				SetInputLanguage( TdbLanguage.English );
			}
			else if(lang.Equals( "GER", StringComparison.InvariantCultureIgnoreCase ))
			{
				SetInputLanguage( TdbLanguage.German );
			}
			else if(lang.Equals( "FIN", StringComparison.InvariantCultureIgnoreCase ))
			{
				SetInputLanguage( TdbLanguage.Finnish );
			}
			else if(lang.Equals( "SWE", StringComparison.InvariantCultureIgnoreCase ))
			{
				SetInputLanguage( TdbLanguage.Swedish );
			}
			else if(lang.Equals( "NOR", StringComparison.InvariantCultureIgnoreCase ))
			{
				SetInputLanguage( TdbLanguage.Norwegian );
			}
			else if(lang.Equals( "CHI", StringComparison.InvariantCultureIgnoreCase ))
			{
				SetInputLanguage( TdbLanguage.Chinese );
			}
			/* Anything else leaves the input language setting unchanged */
		}
		
		/**
		 * Declear the input language of the source data
		 */
		public void SetInputLanguage(TdbLanguage lang)
		{
			SetInputLanguage( (int)lang );
		}

		/**
		 * Metadata target types
		 */
		public enum FieldMappingType {
			None,
			Fields,
			Tuples
		};
		
		/**
		 * Selects how the results of metadata extraction should be posted
		 * to the target database.
		 *
		 * FieldMappingType.Fields:
		 * 
		 * Metadata categories are mapped via the table defining this class
		 * to database fields of the type PhraseField.
		 * 
		 * FieldMappingType.Tuples:
		 * 
		 * Metadata tuple name and tuple value are mapped to separate database fields.
		 *
		 * FIeldMappingType.None: Illegal value
		 */
		public FieldMappingType FieldMapping
		{
			set
			{
				m_mapType = value;
			}
			get
			{
				return m_mapType;
			}
		}
		
		/**
		 * Adapter to be used for NLP if available
		 * 
		 */
		public string PreferredAdapter
		{
			set
			{
				// Null is stored as an empty string, and an empty adapter leaves out the ADAPTER
				// attribute.
				m_preferredAdapter = (value != null)? value : "";
			}
			get
			{
				return m_preferredAdapter;
			}
		}
		
		/**
		 * May the database server use another NLP adapter if
		 * the preferred one is not present.
		 */
		public bool Fallback
		{
			set
			{
				m_fallback = value;
			}
			get
			{
				return m_fallback;
			}
		}
		
		/**
		 * Name of NLP field as keyword destination.
		 */
		public string KeywordField
		{
			set
			{
				// The check runs before the assignment, so a rejected name throws and leaves the
				// old field in place.
				CheckRequiredField( value, TdbFieldType.PhraseField );
				
				m_keywordField = (value != null)? value : "";
			}
			get
			{
				return m_keywordField;					
			}
		}
		
		public void SetMetadataTupleFields(string namefield, string valuefield)
		{
			// Both names are checked before either is stored, so a bad value field leaves the name
			// field unchanged too.
			CheckRequiredField( namefield, TdbFieldType.PhraseField );
			CheckRequiredField( valuefield, TdbFieldType.PhraseField );
				
			m_metadataNameField  = (namefield != null)? namefield : "";
			m_metadataValueField = (valuefield != null)? valuefield : "";
		}
		
		/** 
		 * Name of the database field where metadata tuple names (Category)
		 * are to be posted. 
 		 */
		public string MetadataNameField
		{
			get
			{
				return m_metadataNameField;                  					
			}
		}
		
		/** 
		 * Name of the database field where metadata tuple values
		 * are to be posted. 
 		 */
		public string MetadataValueField
		{
			get
			{
				return m_metadataValueField;
			}
		}
		
		/**
		 * Adds a field to the map defining how NLP metadata is
		 * to be posted to the database table. Each category name
		 * (key) is mapped to a field name (value).
		 */
		public void MapMetadataField(string categoryName, string fieldName)
		{
			CheckRequiredField( fieldName, TdbFieldType.PhraseField );

			// Dictionary.Add throws on a duplicate or null category name, so each category can be
			// mapped only once.
			m_fieldMap.Add( categoryName, fieldName );
		}

		/**
		 * Adds a field name to the list of fields of which the content
		 * is to be extracted for NLP analysis of a source record.
		 */
		public void AddInputField(string name)
		{
			// Input fields may be text or phrase fields; duplicates are not filtered and are
			// written once per Add.
			CheckRequiredField( name, new TdbFieldType[]{TdbFieldType.TextField, TdbFieldType.PhraseField} );
			
			m_inputFields.Add( name );
		}
		
		// Private
		
		/*
		 * Is used internally to set the status of the NLP request.
		 */
		private bool Enabled
		{
			set
			{
				m_enabled = value;
			}
			get
			{
				return m_enabled;
			}
		}
		
		private void CheckRequiredField(string name, TdbFieldType type)
		{
			CheckRequiredField( name, new TdbFieldType[]{type} ); 
		}
		
		private void CheckRequiredField(string name, TdbFieldType[] types)
		{
			
			// Null or empty names are allowed through unchecked, as is any name when the record or
			// design is missing, so later checks in serialize are the only guard.
			if(m_rec == null || name == null || name.Length == 0)
			{
				/* Optional argument or cannot check */
				return;
			}
			
			TdbDatabaseDesign db  = m_rec.DatabaseDesign;

			if(db == null)
			{
				/* Cannot check */
				return;
			}
			
			TdbFieldDesign fld = db.GetFieldByName( name );
			
			if(fld == null)
			{
				throw new TdbException( TdbError.INVALID_ARGUMENT, "Field \"" + name + "\" does not exist in the \"" + db.Name + "\" database." );
			}
			
			if(types != null && types.Length > 0)
			{
				bool ok = false;
				
				foreach(TdbFieldType type in types)
				{
					// An UnknownField entry in the list accepts a field of any type.
					if(type == TdbFieldType.UnknownField || fld.TypeId == type)
					{
						ok = true;
						break;
					}
				}
				
				if(!ok)
				{
					throw new TdbException( TdbError.INVALID_ARGUMENT, "FIeld \"" + name + "\" is not of the required type." );
				}
			}
		}
		
		internal XmlElement serialize(TdbSession session, XmlDocument req, bool update)
		{
			// Disabled requests add no element; the caller gets null and must handle it.
			if(!m_enabled)
			{
				return null;
			}
			
			// Metadata extraction needs a mapping type; None is rejected here, not when the
			// property is set.
			if(m_getMetadata && m_mapType == FieldMappingType.None)
			{
				throw new TdbException( "Field mapping has not been defined." );
			}
			
			if(m_getKeywords)
			{
				if(m_keywordField == null || m_keywordField.Length == 0)
				{
					throw new TdbException( "No field to receive extracted keywords has been defined." );
				}
			}
			
			// A copy of the stored list, so fields added by the fallback below are not kept in
			// m_inputFields for later serialize calls.
			List<string> inputFields = new List<string>(m_inputFields);
			
			// With no input fields given, every text field that is not a part field is used; a
			// database with none of these makes the request fail.
			if(inputFields.Count == 0)
			{
				/* Assume that caller wants to use all available input fields. */
				
				TdbDatabaseDesign db  = m_rec.DatabaseDesign;
				
				if(db != null)
				{
					foreach(TdbFieldDesign fld in db.Fields)
					{
						if(!fld.IsPartField && fld.TypeId == TdbFieldType.TextField)
						{
							inputFields.Add( fld.Name );
						}
					}
				}
				
				if(inputFields.Count == 0)
				{
					throw new TdbException( "No input fields have been specified" );
				}
			}
			
			XmlElement el = req.CreateElement( (update)? "NLP_INFO" : "NLP_INFO" );
			
			if(m_preferredAdapter != null && m_preferredAdapter.Length > 0)
			{
				el.SetAttribute( "ADAPTER", m_preferredAdapter );
			}
			
			// FALLBACK is always written, unlike ADAPTER and LANG, which are left out when not
			// set.
			DOMUtils.setBooleanAttr( el, "FALLBACK", m_fallback );
			
			if(m_inputLanguage > 0)
			{
				DOMUtils.setIntegerAttr( el, "LANG", m_inputLanguage );
			}
			
			XmlElement list = req.CreateElement( "INPUT" );
			
			foreach(string name in inputFields)
			{
				XmlElement field = req.CreateElement( "FIELD" );
				field.SetAttribute( "NAME", name );
				
				list.AppendChild( field );
			}
			
			el.AppendChild( list );
			
			if(m_getMetadata)
			{
				XmlElement metaSpec = req.CreateElement( "METADATA_SPEC" );
				
				// Any type other than Fields is written as TUPLES, so the name and value fields go
				// out as they stand, even when empty.
				if(m_mapType == FieldMappingType.Fields)
				{
					metaSpec.SetAttribute( "TYPE", "FIELDS" );
					
					// An empty category map still produces a METADATA_SPEC of type FIELDS, with no
					// CAT_MAP children.
					foreach(string category in m_fieldMap.Keys)
					{
						XmlElement map = req.CreateElement( "CAT_MAP" );
						
						map.SetAttribute( "CAT_NAME", category );
						map.SetAttribute( "CAT_FIELD", m_fieldMap[category] );
						
						metaSpec.AppendChild( map );
					}
				}
				else
				{
					metaSpec.SetAttribute( "TYPE", "TUPLES" );
					
					metaSpec.SetAttribute( "NAME_FIELD", m_metadataNameField );
					metaSpec.SetAttribute( "VALUE_FIELD", m_metadataValueField );
				}
				
				el.AppendChild( metaSpec );
			}
			
			if(m_getKeywords)
			{
				XmlElement keySpec = req.CreateElement( "KEYWORD_SPEC" );
				
				keySpec.SetAttribute( "FIELD", m_keywordField );
				
				el.AppendChild( keySpec );
			}
			
			return el;
		}

    }
}
