using System;
using System.Xml;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Database
{
    /// <summary>
    /// This class represents the field definition that is created in the database designer when creating a database layout.
    /// </summary>
    /// <remarks>
    /// When an object of this class is created a default name is given, the name string is empty. The field number assigned to the object is 0.
    /// When the construction is a copy construction tha passed object is copied.
    /// </remarks>
    [CLSCompliant(true)]
    public class TdbFieldDesign : DOMSink, IComparable
    {
        /// <summary>
        /// A field definition is identified by its field number alone. Equals and CompareTo look at
        /// nothing else, so two definitions with different names but the same number count as the
        /// same field.
        /// </summary>
        private const int FieldFlag_IsIndexed = 1;
        /// <summary>
        /// Indexing bits kept in m_indexMode. Bits 2 and 8 are not used here, and IndexMode passes
        /// any integer through unchanged. The word, separate and IR setters always add bit 1 when
        /// they turn their own bit on, so those bits appear without bit 1 only if IndexMode is
        /// assigned directly.
        /// </summary>
        private const int FieldFlag_IsWordIndexed = 4;
        private const int FieldFlag_IsSeparatelyIndexed = 16;
        private const int FieldFlag_IsIncludedInIR = 32;
        /// <summary>
        /// Name table for TdbDefaultFunction, shared by all instances. serialize looks up a name by
        /// the enum's integer value and sinkNode maps the name back, so these numbers must stay in
        /// step with TdbDefaultFunction. A new function needs an entry here too.
        /// </summary>
        private static NameTypeMap m_funcs;
        private TdbDefaultFunction m_func;
        private TdbFieldType m_fieldType;
        private string m_fieldName;
        private string m_fieldTypeStr;
        private string m_copyrightField;
        private string m_comment;
        private string m_restrictions;
        private string m_baffitAse;
        private string m_scanitAse;
        private string m_default;
        private bool m_orig;
        private bool m_ridField;
        private bool m_counterField;
        private bool m_pattern;
        private bool m_fileRef;
        private bool m_pidField;
        private bool m_partField;
        private bool m_unique;
        private int m_indexMode;
        private int m_fieldNumber;
        private int m_cost;
        private int m_minItems;
        private int m_maxItems;

        static TdbFieldDesign()
        {
            m_funcs = new NameTypeMap();
            m_funcs.Add("NONE", (int)TdbDefaultFunction.NoFunction);
            m_funcs.Add("USER", (int)TdbDefaultFunction.Username);
            m_funcs.Add("DATE", (int)TdbDefaultFunction.CommitDate);
            m_funcs.Add("TIME", (int)TdbDefaultFunction.CommitTime);
            m_funcs.Add("TSTAMP", (int)TdbDefaultFunction.CommitTStamp);
        }

        /// <summary>
        /// Creates a new empty TdbFieldDesign.
        /// </summary>
        public TdbFieldDesign()
        {
            // Every member gets a value, so a new object holds empty strings, zeros, no default
            // function and UnknownField with empty type text, never null strings.
            Clear();
        }

        /// <summary>
        /// Creates a copy of the passed object.
        /// </summary>
        /// <param name="src">A TdbFieldDesign object to copy from.</param>
        public TdbFieldDesign(TdbFieldDesign src)
        {
            // CopyFrom assigns every instance field, so no Clear is needed first. A null src
            // throws NullReferenceException.
            CopyFrom(src);
        }

        /// <summary>
        /// Gets or sets the field name. No spaces are permitted in a field name, only letters, numbers and hyphens are allowed.
        /// </summary>
        ///	<value>The field name to set.</value>
        public string Name
        {
            get
            {
                return m_fieldName;
            }
            set
            {
                m_fieldName = value;
            }
        }

        /// <summary>
        /// Gets or sets the field type.
        /// </summary>
        ///	<value>
        ///	Possible types are: Phrase, Date, Integer, Number, Time, String and Text. The default type is Phrase.
        ///	</value>
        public String Type
        {
            get
            {
                return m_fieldTypeStr;
            }
            set
            {
                if (value != null)
                {
                    // Matching ignores case, but the text is stored exactly as given. For example,
                    // "date" yields DateField while Type still returns "date". Any text not
                    // listed, including "", gives UnknownField.
                    if (value.Equals("DATE", StringComparison.InvariantCultureIgnoreCase))
                    {
                        m_fieldType = TdbFieldType.DateField;
                    }
                    else if (value.Equals("INTEGER", StringComparison.InvariantCultureIgnoreCase))
                    {
                        m_fieldType = TdbFieldType.IntegerField;
                    }
                    else if (value.Equals("NUMBER", StringComparison.InvariantCultureIgnoreCase))
                    {
                        m_fieldType = TdbFieldType.NumberField;
                    }
                    else if (value.Equals("PHRASE", StringComparison.InvariantCultureIgnoreCase))
                    {
                        m_fieldType = TdbFieldType.PhraseField;
                    }
                    else if (value.Equals("STRING", StringComparison.InvariantCultureIgnoreCase))
                    {
                        m_fieldType = TdbFieldType.StringField;
                    }
                    else if (value.Equals("TEXT", StringComparison.InvariantCultureIgnoreCase))
                    {
                        m_fieldType = TdbFieldType.TextField;
                    }
                    else if (value.Equals("TIME", StringComparison.InvariantCultureIgnoreCase))
                    {
                        m_fieldType = TdbFieldType.TimeField;
                    }
                    else
                    {
                        m_fieldType = TdbFieldType.UnknownField;
                    }
                }
                m_fieldTypeStr = value;
            }
        }

        /// <summary>
        /// This Field field specifies which field in the same database that points to the copyright or assignment holder. A title that is imported (with fields that has the ReferenceField field defined in the field definition) or a title created in the database designer can be connected to a "holder" in this database. The holder could in this case be the person or organisation holding recovery or deposit rights for this title. If the main record holds this information and it should be applied to referenced records in another database a ReferenceToPointerField must be defined for the referenced database. Because it's not assured that a holder record already exist, a caller of the getField-mehtod should call it recursive in order to retrieve the first defined record-pointer.
        /// </summary>
        public string CopyrightHolderField
        {
            get
            {
                return m_copyrightField;
            }
            set
            {
                m_copyrightField = value;
            }
        }

        /// <summary>
        /// Gets or sets the field comment.
        /// </summary>
        ///	<value>A comment on the field and its use. The default comment is an empty string.</value>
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
        /// Gets or sets the restrictions of this field.
        /// </summary>
        ///	<value>Restrictions of different sorts that should be monitored by the client front end. The default field restriction is an empty string.</value>
        public string Restriction
        {
            get
            {
                return m_restrictions;
            }
            set
            {
                m_restrictions = value;
            }
        }

        /// <summary>
        /// Gets or sets the field load ASE.
        /// </summary>
        ///	<value>A field load ASE program that is executed when this field is added to a title object or the field value changes. The default field load ASE is an empty string.</value>
        public string LoadAse
        {
            get
            {
                return m_baffitAse;
            }
            set
            {
                m_baffitAse = value;
            }
        }

        /// <summary>
        /// Gets or sets the field index ASE.
        /// </summary>
        ///	<value>A field index ASE program that is executed when this field value is changed, but also when the whole title object is indexed. The default field load ASE is an empty string.</value>
        public string IndexAse
        {
            get
            {
                return m_scanitAse;
            }
            set
            {
                m_scanitAse = value;
            }
        }

        /// <summary>
        /// Gets or sets the field default value.
        /// </summary>
        ///	<value>The value to be applied to the field on new records. Setting this value resets the DefaultFunction field. The default field default value is an empty string.</value>
        public string DefaultValue
        {
            get
            {
                return m_default;
            }
            set
            {
                // DefaultValue and DefaultFunction exclude each other through the properties.
                // Setting a value drops any function.
                m_func = TdbDefaultFunction.NoFunction;
                m_default = value;
            }
        }

        /// <summary>
        /// Gets or sets the selected reserved default field function.
        /// </summary>
        ///	<value>Reserved functions that enables default functions on the new field. This setting sets the field default value to empty</value>
        public TdbDefaultFunction DefaultFunction
        {
            get
            {
                return m_func;
            }
            set
            {
                m_func = value;
                // Setting a function, even NoFunction, empties the default value.
                m_default = "";
            }
        }

        /// <summary>
        /// Gets or sets the original layout indicator.
        /// </summary>
        ///	<value>
        ///	true if this field was part of the original source database layout, false otherwise.
        ///	</value>
        public bool OriginalLayout
        {
            get
            {
                return m_orig;
            }
            set
            {
                m_orig = value;
            }
        }

        /// <summary>
        /// Gets or sets the unique indicator.
        /// </summary>
        ///	<value>
        ///	true if this field is a unique field, false otherwise.
        ///	</value>
        public bool IsUnique
        {
            get
            {
                return m_unique;
            }
            set
            {
                m_unique = value;
            }
        }

        /// <summary>
        /// Gets or sets the record name indicator.
        /// </summary>
        ///	<value>
        ///	true if this field is a record name field, false otherwise.
        ///	</value>
        public bool IsRecordNameField
        {
            get
            {
                return m_ridField;
            }
            set
            {
                m_ridField = value;
            }
        }

        /// <summary>
        /// Gets or sets the record number indicator.
        /// </summary>
        ///	<value>
        ///	true if this field has a record counter field, false otherwise.
        ///	</value>
        public bool IsRecordNumberField
        {
            get
            {
                return m_counterField;
            }
            set
            {
                m_counterField = value;
            }
        }

        /// <summary>
        /// Gets or sets the pattern indicator.
        /// </summary>
        ///	<value>
        ///	true if this field contain pattern matching definitions, false otherwise.
        ///	</value>
        public bool UsesPattern
        {
            get
            {
                return m_pattern;
            }
            set
            {
                m_pattern = value;
            }
        }

        /// <summary>
        /// Gets or sets the file reference indicator.
        /// </summary>
        ///	<value>
        ///	true if this field has file references, false otherwise.
        ///	</value>
        public bool UsesReference
        {
            get
            {
                return m_fileRef;
            }
            set
            {
                m_fileRef = value;
            }
        }

        /// <summary>
        /// Gets or sets the part name indicator.
        /// </summary>
        ///	<value>
        ///	true if this field is a join field object name field, false otherwise.
        ///	</value>
        public bool IsPartNameField
        {
            get
            {
                return m_pidField;
            }
            set
            {
                m_pidField = value;
            }
        }

        /// <summary>
        /// Gets or sets the part field indicator.
        /// </summary>
        ///	<value>
        ///	true if this field is a cross reference field defined for a join field object, false otherwise.
        ///	</value>
        public bool IsPartField
        {
            get
            {
                return m_partField;
            }
            set
            {
                m_partField = value;
            }
        }

        /// <summary>
        /// Gets or sets the field type ID.
        /// </summary>
        ///	<value>Possible types are: TdbFieldType.PhraseField, TdbFieldType.DateField, TdbFieldType.IntegerField, TdbFieldType.NumberField, TdbFieldType.TimeField, TdbFieldType.StringField and TdbFieldType.TextField.</value>
        public TdbFieldType TypeId
        {
            get
            {
                return m_fieldType;
            }
            set
            {
                // The text is rewritten only when the id changes, so assigning the current id
                // keeps a spelling supplied through Type. UnknownField and PhraseField both
                // produce "PHRASE". For example, changing DateField to UnknownField leaves text
                // "PHRASE" with id UnknownField.
                if (value != m_fieldType)
                {
                    if (value == TdbFieldType.DateField)
                    {
                        m_fieldTypeStr = "DATE";
                    }
                    else if (value == TdbFieldType.IntegerField)
                    {
                        m_fieldTypeStr = "INTEGER";
                    }
                    else if (value == TdbFieldType.NumberField)
                    {
                        m_fieldTypeStr = "NUMBER";
                    }
                    else if (value == TdbFieldType.StringField)
                    {
                        m_fieldTypeStr = "STRING";
                    }
                    else if (value == TdbFieldType.TextField)
                    {
                        m_fieldTypeStr = "TEXT";
                    }
                    else if (value == TdbFieldType.TimeField)
                    {
                        m_fieldTypeStr = "TIME";
                    }
                    else
                    {
                        m_fieldTypeStr = "PHRASE";
                    }
                }
                m_fieldType = value;
            }
        }

        /// <summary>
        /// Gets or sets the indexing flags.
        /// </summary>
        ///	<value>Indexing flags can be retrieved by Get method and set by Set method. Logic or together the defined flags or a combination (if possible). The indexing flags are defined as:
        ///		TdbFieldFlag.IsIndexed - This is an indexing field.
        ///		TdbFieldFlag.IsFieldIndexed - A specific index file is created for this datafield, only separately indexed text is entered into this file.
        ///		TdbFieldFlag.IsWordIndexed - Every single word in a normal text or in the datafield contents (if not separately indexed) is entered into the common word index file.
        ///		TdbFieldFlag.IsIncludedInIR - Indexing including relative position is used.
        ///	</value>
        public int IndexMode
        {
            get
            {
                return m_indexMode;
            }
            set
            {
                m_indexMode = value;
            }
        }

        /// <summary>
        /// Gets or sets indicator that the field is a indexing field.
        /// </summary>
        ///	<value>
        ///	true if the field is indexed field, false otherwise.
        ///	</value>
        public bool IsIndexed
        {
            get
            {
                return (m_indexMode & FieldFlag_IsIndexed) > 0;
            }
            set
            {
                if (value)
                {
                    m_indexMode |= FieldFlag_IsIndexed;
                }
                else
                {
                    // Turning indexing off resets the whole mask, so word, separate and IR
                    // indexing go too. For example, mode 37 (1 | 4 | 32) becomes 0. Turning it on
                    // only adds bit 1.
                    m_indexMode = 0;
                }
            }
        }

        /// <summary>
        /// Gets or sets indicator that the field is a separately indexed field.
        /// </summary>
        ///	<value>
        ///	true if the field has its own index file, false otherwise.
        ///	</value>
        public bool IsFieldIndexed
        {
            get
            {
                return (m_indexMode & FieldFlag_IsSeparatelyIndexed) > 0;
            }
            set
            {
                if (value)
                {
                    // Separate indexing implies indexing, so bit 1 is set along with bit 16. For
                    // example, 0 becomes 17. Clearing removes only bit 16 and leaves indexing on.
                    m_indexMode |= FieldFlag_IsIndexed;
                    m_indexMode |= FieldFlag_IsSeparatelyIndexed;
                }
                else
                {
                    m_indexMode &= ~FieldFlag_IsSeparatelyIndexed;
                }
            }
        }

        /// <summary>
        /// Gets or sets indicator that the field is a word indexed field.
        /// </summary>
        ///	<value>
        ///	true if the field is to be checked during word indexing, false otherwise.
        ///	</value>
        public bool IsWordIndexed
        {
            get
            {
                return (m_indexMode & FieldFlag_IsWordIndexed) > 0;
            }
            set
            {
                if (value)
                {
                    // Word indexing implies indexing. For example, 0 becomes 5. Clearing removes
                    // only bit 4 and keeps bit 1 and any other flags.
                    m_indexMode |= FieldFlag_IsIndexed;
                    m_indexMode |= FieldFlag_IsWordIndexed;
                }
                else
                {
                    m_indexMode &= ~FieldFlag_IsWordIndexed;
                }
            }
        }

        /// <summary>
        /// Gets or sets indicator that the field to be information retrieval indexed.
        /// </summary>
        ///	<value>
        ///	true if the field is used by Information Retrieval module, false otherwise.
        ///	</value>
        public bool IncludeInTextProcessing
        {
            get
            {
                return (m_indexMode & FieldFlag_IsIncludedInIR) > 0;
            }
            set
            {
                if (value)
                {
                    // IR indexing implies indexing. For example, 0 becomes 33. Clearing removes
                    // only bit 32.
                    m_indexMode |= FieldFlag_IsIndexed;
                    m_indexMode |= FieldFlag_IsIncludedInIR;
                }
                else
                {
                    m_indexMode &= ~FieldFlag_IsIncludedInIR;
                }
            }
        }

        /// <summary>
        /// Gets or sets the field number.
        /// </summary>
        ///	<value>The field number.</value>
        public int Number
        {
            get
            {
                return m_fieldNumber;
            }
            set
            {
                m_fieldNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the field cost.
        /// </summary>
        ///	<value>The Cost field can be used to specify a weight mechanism for search purposes. After retrieval using for i.e. a thesaurus term search the search result can be sorted according to a weighted order. The higher number in the Cost field, the more significant is the search match. In an order database, total orders can be retrieved using a price range search and sorted according to amount ordered. </value>
        public int Cost
        {
            get
            {
                return m_cost;
            }
            set
            {
                m_cost = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of minimum number of times this field can occur within its field group.
        /// </summary>
        ///	<value>The MinItems field can be used to specify the minimum number of times this field must occur if it is a field in a field group.</value>
        public int MinItems
        {
            get
            {
                return m_minItems;
            }
            set
            {
                m_minItems = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of maximum number of times this field can occur within its field group.
        /// </summary>
        ///	<value>The MaxItems field can be used to specify the maximum number of times this field must occur if it is a field in a field group.</value>
        public int MaxItems
        {
            get
            {
                return m_maxItems;
            }
            set
            {
                m_maxItems = value;
            }
        }

        /// <summary>
        /// Makes this TdbFieldDesign object a copy of the passed on object.
        /// </summary>
        /// <param name="src">A TdbFieldDesign object</param>
        public void CopyFrom(TdbFieldDesign src)
        {
            // Every instance field is copied, m_func included, so the reset between DefaultValue
            // and DefaultFunction does not apply here. A member added to the class must be added
            // here, in Clear, in serialize and in sinkNode. Later assignments on either object do
            // not affect the other, since the setters replace the string reference.
            m_fieldName = src.m_fieldName;
            m_fieldTypeStr = src.m_fieldTypeStr;
            m_copyrightField = src.m_copyrightField;
            m_comment = src.m_comment;
            m_restrictions = src.m_restrictions;
            m_baffitAse = src.m_baffitAse;
            m_scanitAse = src.m_scanitAse;
            m_default = src.m_default;
            m_orig = src.m_orig;
            m_unique = src.m_unique;
            m_ridField = src.m_ridField;
            m_counterField = src.m_counterField;
            m_pattern = src.m_pattern;
            m_fileRef = src.m_fileRef;
            m_pidField = src.m_pidField;
            m_partField = src.m_partField;
            m_indexMode = src.m_indexMode;
            m_fieldNumber = src.m_fieldNumber;
            m_fieldType = src.m_fieldType;
            m_cost = src.m_cost;
            m_minItems = src.m_minItems;
            m_maxItems = src.m_maxItems;
            m_func = src.m_func;
        }

        /// <summary>
        /// Serializes this TdbFieldDesign instance to XML.
        /// </summary>
        /// <param name="root">The root node.</param>
        internal void serialize(XmlElement root)
        {
            // Element names written here must match those read in sinkNode. The type is written
            // as its STYPE text and as its integer type id in TYPE.
            XmlElement field = root.OwnerDocument.CreateElement("FIELD");
            DOMUtils.appendField(field, "NAME", m_fieldName);
            DOMUtils.appendField(field, "STYPE", m_fieldTypeStr);
            DOMUtils.appendField(field, "TYPE", (int)m_fieldType);
            DOMUtils.appendField(field, "HOLDER", m_copyrightField);
            DOMUtils.appendField(field, "COMMENT", m_comment);
            DOMUtils.appendField(field, "RESTRICTION", m_restrictions);
            DOMUtils.appendField(field, "LOAD_ASE", m_baffitAse);
            DOMUtils.appendField(field, "SCAN_ASE", m_scanitAse);
            // The function is written as its name from m_funcs, not as a number.
            DOMUtils.appendField(field, "FUNCTION", m_funcs[(int)m_func]);
            DOMUtils.appendField(field, "DEFAULT", m_default);
            DOMUtils.appendField(field, "ORIG", m_orig);
            DOMUtils.appendField(field, "UNIQUE", m_unique);
            DOMUtils.appendField(field, "RID", m_ridField);
            DOMUtils.appendField(field, "PATTERN", m_pattern);
            DOMUtils.appendField(field, "FILEREF", m_fileRef);
            DOMUtils.appendField(field, "PID", m_pidField);
            DOMUtils.appendField(field, "RECNR", m_counterField);
            DOMUtils.appendField(field, "PART", m_partField);
            DOMUtils.appendField(field, "NR", m_fieldNumber);
            DOMUtils.appendField(field, "COST", m_cost);
            DOMUtils.appendField(field, "MIN", m_minItems);
            DOMUtils.appendField(field, "MAX", m_maxItems);
            // The whole indexing mask is written as one integer, including any bits without a
            // named flag.
            DOMUtils.appendField(field, "INDEX", m_indexMode);
            root.AppendChild(field);
        }

        /// <summary>
        /// Clears all properties of this TdbFieldDesign object.
        /// </summary>
        public void Clear()
        {
            m_fieldName = "";
            m_fieldTypeStr = "";
            m_copyrightField = "";
            m_comment = "";
            m_restrictions = "";
            m_baffitAse = "";
            m_scanitAse = "";
            m_default = "";
            m_orig = false;
            m_unique = false;
            m_ridField = false;
            m_counterField = false;
            m_pattern = false;
            m_fileRef = false;
            m_pidField = false;
            m_partField = false;
            m_indexMode = 0;
            m_fieldNumber = 0;
            m_fieldType = TdbFieldType.UnknownField;
            m_cost = 0;
            m_minItems = 0;
            m_maxItems = 0;
            m_func = TdbDefaultFunction.NoFunction;
        }

        /// <summary>
        /// Event handler from base class. The event handler is used when using the common settings object.
        /// </summary>
        /// <param name="node">The DOM node that is sent for parsing.</param>
        /// <param name="arg">The argument that was registered at sensor registration.</param>
        public void sinkNode(XmlNode node, object arg)
        {
            // Called once per child element. Names compare case-sensitively, unknown names are
            // ignored, and a member with no element keeps its current value. Each element sets its
            // member directly, without the property logic. STYPE does not update the type id, TYPE
            // does not update the text, and DEFAULT and FUNCTION can both be kept.
            string name = node.Name;
            if (name.Equals("NAME"))
            {
                m_fieldName = DOMUtils.getField(node);
            }
            else if (name.Equals("STYPE"))
            {
                m_fieldTypeStr = DOMUtils.getField(node);
            }
            else if (name.Equals("HOLDER"))
            {
                m_copyrightField = DOMUtils.getField(node);
            }
            else if (name.Equals("COMMENT"))
            {
                m_comment = DOMUtils.getField(node);
            }
            else if (name.Equals("RESTRICTION"))
            {
                m_restrictions = DOMUtils.getField(node);
            }
            else if (name.Equals("LOAD_ASE"))
            {
                m_baffitAse = DOMUtils.getField(node);
            }
            else if (name.Equals("SCAN_ASE"))
            {
                m_scanitAse = DOMUtils.getField(node);
            }
            else if (name.Equals("DEFAULT"))
            {
                m_default = DOMUtils.getField(node);
            }
            else if (name.Equals("FUNCTION"))
            {
                string funcName = DOMUtils.getField(node);
                // An empty FUNCTION element maps to value 0. Any other text is looked up by name
                // in m_funcs.
                m_func = (TdbDefaultFunction)(funcName.Length > 0 ? m_funcs[funcName] : 0);
            }
            else if (name.Equals("ORIG"))
            {
                m_orig = DOMUtils.getBooleanField(node);
            }
            else if (name.Equals("UNIQUE"))
            {
                m_unique = DOMUtils.getBooleanField(node);
            }
            else if (name.Equals("RID"))
            {
                m_ridField = DOMUtils.getBooleanField(node);
            }
            else if (name.Equals("PATTERN"))
            {
                m_pattern = DOMUtils.getBooleanField(node);
            }
            else if (name.Equals("FILEREF"))
            {
                m_fileRef = DOMUtils.getBooleanField(node);
            }
            else if (name.Equals("PID"))
            {
                m_pidField = DOMUtils.getBooleanField(node);
            }
            else if (name.Equals("RECNR"))
            {
                m_counterField = DOMUtils.getBooleanField(node);
            }
            else if (name.Equals("PART"))
            {
                m_partField = DOMUtils.getBooleanField(node);
            }
            else if (name.Equals("NR"))
            {
                m_fieldNumber = DOMUtils.getIntegerField(node);
            }
            else if (name.Equals("TYPE"))
            {
                // TYPE carries the numeric id. Casting an integer to an enum accepts any value, so
                // a number with no TdbFieldType member is stored as it is.
                m_fieldType = (TdbFieldType)DOMUtils.getIntegerField(node);
            }
            else if (name.Equals("COST"))
            {
                m_cost = DOMUtils.getIntegerField(node);
            }
            else if (name.Equals("MIN"))
            {
                m_minItems = DOMUtils.getIntegerField(node);
            }
            else if (name.Equals("MAX"))
            {
                m_maxItems = DOMUtils.getIntegerField(node);
            }
            else if (name.Equals("INDEX"))
            {
                // The mask is taken as read, so the rule that sub-flags come with bit 1 is not
                // applied here.
                m_indexMode = DOMUtils.getIntegerField(node);
            }
        }

        /// <summary>
        /// A structural equals method. Two TdbFieldDesign objects are the same if their field number is the same.
        /// </summary>
        /// <returns>True if the two objects compared are structural equal.</returns>
        public override bool Equals(object o)
        {
            if (o is TdbFieldDesign)
            {
                // Only the field number takes part; name, type and every other setting are
                // ignored. Objects of other types, and null, are never equal.
                return ((TdbFieldDesign)o).m_fieldNumber == this.m_fieldNumber;
            }
            return false;
        }

        /// <summary>
        /// Returns the hash code for an instance of this class.
        /// </summary>
        /// <returns>The hash code for an instance of this class.</returns>
        public override int GetHashCode()
        {
            return m_fieldNumber;
        }

        /// <summary>
        ///  A compare method. Two TdbFieldDesign objects are compared based on their field number.
        /// </summary>
        /// <param name="o">A TdbFieldDesign object to compare with.</param>
        /// <returns> 0 when the two objects are equal, -1 when this object is less than the compared object and 1 when this object is greater than the compared object.</returns>
        public int CompareTo(object o)
        {
            if (o is TdbFieldDesign)
            {
                TdbFieldDesign f = (TdbFieldDesign)o;
                // Orders by ascending field number, agreeing with Equals. This object is reported
                // as less than any argument that is not a TdbFieldDesign, null included.
                if (m_fieldNumber < f.m_fieldNumber)
                {
                    return -1;
                }
                else if (m_fieldNumber > f.m_fieldNumber)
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
