namespace TelraNo.Trip.Obsaria.Data
{

	using TdbSession = TelraNo.Trip.Obsaria.Session.TdbSession;
	using TdbInterfaceType = TelraNo.Trip.Obsaria.Session.TdbInterfaceType;
	using TdbDatabaseDesign = TelraNo.Trip.Obsaria.Database.TdbDatabaseDesign;
	using TdbFieldDesign = TelraNo.Trip.Obsaria.Database.TdbFieldDesign;

    /// <summary>
    /// This class represents a graph record. Graph databases are
    /// specialized relational databases which store edge and vertex
    /// records used to relate other records to each other.
    /// </summary>
    /// <remarks>
    /// Records from other databases can be linked to vertex or edge
    /// records of a graph database. This class handles such records.
    /// </remarks>
	[global::System.CLSCompliant(true)]
	public class TdbGraphRecord : TdbRecord
	{
		/// <summary>
		/// Array of names of the standard graph record fields.
		/// </summary>
		private static string[] m_graphFields = new string[] {
				"ID","TYPE","S_TYPE","S_DB","S_RID","S_UUID",
				"T_TYPE","T_DB","T_RID","T_UUID",
				"NAME","VALID_FROM_D","VALID_FROM_T",
				"VALID_TO_D","VALID_TO_T","WEIGHT",
				"PROP_NAME","PROP_VALUE",
				"V_DB", "V_RID", "V_UUID", "RESERVED"
		};
		
		/// <summary>
		/// Holds the list of properties.
		/// </summary>
		private TdbTupleList m_props;
		/// <summary>
		/// Holds the graph record type.
		/// </summary>
		private TdbGraphRecordType m_type = TdbGraphRecordType.Invalid;
		
		/// <summary>
		/// Initializes a new graph record within the specified session.
		/// A generic graph record will be created.
		/// </summary>
		/// <param name="session">The session.</param>
		/// <exception cref="TdbException">If the session does not use the physical interface.</exception>
		public TdbGraphRecord(TdbSession session) : base(session)
		{
			// The generic record gets an ID field as its record name field, because OnBeforeCommit
			// stores a generated name there when none is set.
			session.validate(TdbInterfaceType.PHYSICAL);
			TdbFieldDesign f = new TdbFieldDesign();
            f.Name = "ID";
            f.Number = 1;
            f.TypeId = TdbFieldType.PhraseField;
            f.IsIndexed = true;
            f.IsRecordNameField = true;
			RecordNameField = f;
		}
		
		/// <summary>
		/// Initializes a new graph record within the specified session
		/// based on a graph database.
		/// </summary>
		/// <param name="session">The session.</param>
		/// <param name="design">The database design.</param>
		/// <exception cref="TdbException">If the specified database is not a graph database.</exception>
		public TdbGraphRecord(TdbSession session, TdbDatabaseDesign design) : base(session)
		{
			session.validate(TdbInterfaceType.PHYSICAL);
			if(design == null || !design.IsGraph)
			{
				throw new TdbException(TdbError.INVALID_ARGUMENT,"Specified database is not a graph database");
			}
			InitTemplate(design);
		}

		/// <summary>
		/// Initializes a new graph record within the specified session
		/// based on a graph database.
		/// </summary>
		/// <param name="session">The session.</param>
		/// <param name="name">The name of the database.</param>
		/// <exception cref="TdbException">If the specified database is not a graph database.</exception>
		public TdbGraphRecord(TdbSession session, string name) : base(session)
		{
			session.validate(TdbInterfaceType.PHYSICAL);
			TdbDatabaseDesign db = new TdbDatabaseDesign(session);
			db.Get(name);
			// db is never null at this point, so only IsGraph decides.
			if(db == null || !db.IsGraph)
			{
				throw new TdbException(TdbError.INVALID_ARGUMENT,"Specified database is not a graph database");
			}
			InitTemplate(db);
		}

		/// <summary>
		/// Hidden constructor.
		/// </summary>
		/// <param name="session">The session.</param>
		/// <param name="deleted">If should contain deleted records.</param>
		internal TdbGraphRecord(TdbSession session, bool deleted) : base(session, deleted)
		{}

		/// <summary>
		/// Initializes the graph record.
		/// </summary>
		/// <param name="db">The database.</param>
		/// <exception cref="TdbException">
		/// If the database is not a graph database.
		/// <br>• Error code: -6</br>
		/// </exception>
		private void InitTemplate(TdbDatabaseDesign db)
		{
			if(!db.IsGraph)
			{
				throw new TdbException(TdbError.INVALID_ARGUMENT,"Database"+db.Name+" is not a graph database.");
			}
			readDesign(db,true);
		}

		/// <summary>
		/// Sets the value of a field.
		/// </summary>
		/// <param name="fieldName">The field name.</param>
		/// <param name="value">The field value.</param>
		private void SetValue(string fieldName, char value)
		{
			SetValue(fieldName,TdbFieldType.PhraseField,value.ToString());
		}

		/// <summary>
		/// Sets the value of a field.
		/// </summary>
		/// <param name="fieldName">The field name.</param>
		/// <param name="value">The field value.</param>
		private void SetValue(string fieldName, string value)
		{
			SetValue(fieldName,TdbFieldType.PhraseField,value);
		}

		/// <summary>
		/// Sets the value of a field.
		/// </summary>
		/// <param name="fieldName">The field name.</param>
		/// <param name="value">The field value.</param>
		private void SetValue(string fieldName, int value)
		{
			SetValue(fieldName,TdbFieldType.IntegerField,value.ToString());
		}

		/// <summary>
		/// Sets the value of a field.
		/// </summary>
		/// <param name="fieldName">The field name.</param>
		/// <param name="value">The field value.</param>
		private void SetValue(string fieldName, double value)
		{
			// Weights are written in invariant culture so that the Weight getter can parse them
			// back regardless of locale.
			SetValue(fieldName,TdbFieldType.NumberField,value.ToString("G",System.Globalization.CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Sets the value of a field.
		/// </summary>
		/// <param name="fieldName">The field name.</param>
		/// <param name="fieldType">The field type.</param>
        /// <param name="value">The field value.</param>
		private void SetValue(string fieldName, TdbFieldType fieldType, string value)
		{
			// Graph fields hold one value at index 0; an existing value is replaced, and a missing
			// field is created with the given type.
			TdbComponent c = Head;
			TdbField f = c.GetField(fieldName);

			if(f == null)
			{
				f = c.CreateField(fieldName,fieldType);
			}

			if(f.ValueCount == 0)
			{
				f.AppendValue(value);
			}
			else
			{
				f.SetValue(0,value);
			}
			
		}

		/// <summary>
		/// Gets the value of a field.
		/// </summary>
		/// <param name="fieldName">The field name.</param>
		/// <returns>The field value, or null if not present.</returns>
		private string GetValue(string fieldName)
		{
			TdbField f = Head.GetField(fieldName);
			if(f != null && f.ValueCount > 0)
			{
				return f.GetValue(0);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Clears the value in a specific field.
		/// </summary>
		/// <param name="fieldName">The field name.</param>
		private void ClearValue(string fieldName)
		{
			TdbComponent c = Head;
			
			TdbField f = c.GetField(fieldName);

			if(f != null)
			{
				f.Clear();
			}
			else
			{
				// For a committed record, a missing field is created empty, so the field is sent
				// and its stored value is cleared.
				if(RecordId > 0)
				{
					c.CreateField(fieldName,TdbFieldType.PhraseField);
				}
			}
		}

		/// <summary>
		/// Loads the record type.
		/// </summary>
		private void LoadRecordType()
		{
			// Only "V" or "E", in either case, sets the type; any other value leaves it Invalid
			// and it is read again on the next call.
			string s = GetValue("TYPE");
			if(s != null && s.Equals("V", System.StringComparison.InvariantCultureIgnoreCase))
			{
				m_type = TdbGraphRecordType.Vertex;
				return;
			}
			if(s != null && s.Equals("E", System.StringComparison.InvariantCultureIgnoreCase))
			{
				m_type = TdbGraphRecordType.Edge;
				return;
			}
		}

		/// <summary>
		/// Gets a value indicating if the graph record is a vertex.
		/// </summary>
		public bool IsVertex
		{
			get
			{
				// A type that was never set is read from the stored TYPE field, but only for
				// committed records.
				if(m_type == TdbGraphRecordType.Invalid)
				{
					if(RecordId > 0)
					{
						LoadRecordType();
					}
				}
				return m_type == TdbGraphRecordType.Vertex;
			}
		}

		/// <summary>
		/// Gets a value indicating if the graph record is an edge.
		/// </summary>
		public bool IsEdge
		{
			get
			{
				if(m_type == TdbGraphRecordType.Invalid)
				{
					if(RecordId > 0)
					{
						LoadRecordType();
					}
				}
				return m_type == TdbGraphRecordType.Edge;
			}
		}

		/// <summary>
		/// Gets or sets the graph record type. The record type must
		/// be set to either TdbGraphRecordType.Vertex or
		/// TdbGraphRecordType.Edge before the record is committed.
		///
		/// <br>• Exception Code: -6</br>
		/// </summary>
		public TdbGraphRecordType GraphRecordType
		{
			get
			{
				if(m_type == TdbGraphRecordType.Invalid && RecordId > 0)
				{
					LoadRecordType();
				}
				return m_type;
			}
			set
			{
				// The type can be set freely before commit or repeated with the same value;
				// changing a committed record's type throws -6.
				if(GraphRecordType == TdbGraphRecordType.Invalid || m_type == value || RecordId < 1)
				{
					m_type = value;
					switch(m_type)
					{
						case TdbGraphRecordType.Edge:
							SetValue("TYPE", "E");
							break;
						case TdbGraphRecordType.Vertex:
							SetValue("TYPE", "V");
							break;
						default:
							break;
					}
					// An edge cannot hold a vertex reference, so any reference set earlier is
					// cleared.
					if(m_type == TdbGraphRecordType.Edge)
					{
						ClearValue("V_DB");
						ClearValue("V_RID");
						ClearValue("V_UUID");
					}
				}
				else
				{
					throw new TdbException(TdbError.INVALID_ARGUMENT,"Cannot change graph record type once it has been set.");
				}
			}
		}

		/// <summary>
		/// Gets or sets the graph record name. A name may be specified
		/// after the record has been committed.
		/// </summary>
		public string Name
		{
			get
			{
				return GetValue("NAME");
			}
			set
			{
				SetValue("NAME",value);
			}
		}

		/// <summary>
		/// Sets the reference record. This method only applies to vertex records,
		/// and is typically used to relate vertex records to records in other
		/// databases.
		///
		/// <br>• Exception Code: -6</br>
		/// </summary>
		public TdbRecord Reference
		{
			set
			{
				// Only committed records can be referenced, because the reference stores their
				// record id.
				if(value != null && value.RecordId < 1)
				{
					throw new TdbException(TdbError.INVALID_ARGUMENT,"Reference record is not committed.");
				}
				if(value != null)
				{
					SetValue("V_DB",value.Database);
					SetValue("V_RID",value.RecordId);
					// The name is stored only for graph records; for other records it is cleared
					// so an old name is not kept.
					if(value is TdbGraphRecord)
					{
						SetValue("V_UUID",value.RecordName);
					}
					else
					{
						ClearValue("V_UUID");
					}
				}
				else
				{
					ClearValue("V_DB");
					ClearValue("V_RID");
					ClearValue("V_UUID");
				}
			}
		}

        /// <summary>
        /// Sets a single reference record. 
        /// This method only applies to vertex records.
        /// </summary>
        /// <param name="databaseName">The database name of the reference record.</param>
        /// <param name="recordId">Record identification number.</param>
        /// <param name="recordName">The record name.</param>
		public void SetReference(string databaseName, int recordId, string recordName)
		{
			if(databaseName != null && databaseName.Length > 0 && recordId > 0)
			{
				SetValue("V_DB",databaseName);
				SetValue("V_RID",recordId);
				if(recordName != null && recordName.Length > 0)
				{
					SetValue("V_UUID",recordName);
				}
				else
				{
					ClearValue("V_UUID");
				}
			}
			else
			{
				ClearValue("V_DB");
				ClearValue("V_RID");
				ClearValue("V_UUID");
			}
		}

		/// <summary>
		/// Gets the record identification number of the reference record.
		/// </summary>
		public int ReferenceRecordId
		{
			get
			{
				string s;
				s = GetValue("V_RID");
				if(s == null || s.Length == 0)
				{
					return 0;
				}
				else
				{
					// int.Parse throws when the stored text is not a whole number.
					return int.Parse(s);
				}
			}
		}

		/// <summary>
		/// Gets the database name of the reference record.
		/// </summary>
		public string ReferenceDatabase
		{
			get
			{
				string db = GetValue("V_DB");
				if(db == null || db.Length == 0)
				{
					return null;
				}
				else
				{
					return db;
				}
			}
		}

		/// <summary>
		/// Gets or sets the edge weight. This property applies to edge records only.
		/// </summary>
		public double Weight
		{
			get
			{
				if(!IsEdge)
				{
					throw new TdbException("Record is not a graph edge.");
				}
				string s;
				s = GetValue("WEIGHT");
				if(s == null || s.Length == 0)
				{
					return 0;
				}
				else
				{
					// Read as the setter writes it ("G", invariant): with sign and exponent.
					return double.Parse(s,System.Globalization.NumberStyles.Float,System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			set
			{
				SetValue("WEIGHT",value);
			}
		}

		/// <summary>
		/// Sets the reference to the source record. This method only applies
		/// to edge records.
		///
		/// <br>• Exception Code: -6</br>
		/// </summary>
		public TdbRecord SourceRecord
		{
			set
			{
				if(value == null || value.RecordId < 1)
				{
					throw new TdbException(TdbError.INVALID_ARGUMENT,"Source record is not committed");
				}
				// A graph record that has no type yet is stored as a plain record, "R".
				if(value is TdbGraphRecord)
				{
					TdbGraphRecord r = (TdbGraphRecord)value;
					if(r.IsVertex)
					{
						SetValue("S_TYPE","V");
					}
					else if(r.IsEdge)
					{
						SetValue("S_TYPE","E");
					}
					else
					{
						SetValue("S_TYPE","R");
					}
				}
				else
				{
					SetValue("S_TYPE","R");
				}
				SetValue("S_DB",value.Database);
				SetValue("S_RID",value.RecordId);
				string s = value.RecordName;
				// An empty name leaves an earlier S_UUID value in place.
				if(s != null && s.Length > 0)
				{
					SetValue("S_UUID",s);
				}
			}
		}
		
        /// <summary>
        /// Sets a single source vertex record.
        /// </summary>
        /// <param name="recordId">Record identification number.</param>
        /// <param name="recordName">The record name.</param>
		public void SetSourceRecord(int recordId, string recordName)
		{
			SetValue("S_TYPE","V");
			// The source vertex is taken to be in this record's own database.
			SetValue("S_DB",this.Database);
			SetValue("S_RID",recordId);
			if(recordName != null && recordName.Length > 0)
			{
				SetValue("S_UUID",recordName);
			}
			else
			{
				ClearValue("S_UUID");
			}
		}

        /// <summary>
        /// Sets a single source record other than a vertex or edge record. 
        /// </summary>
        /// <param name="databaseName">The database name of the reference record.</param>
        /// <param name="recordId">Record identification number.</param>
		public void SetSourceRecord(string databaseName, int recordId)
		{
			SetValue("S_TYPE","R");
			// databaseName must not be null; it is upper-cased before it is stored.
			SetValue("S_DB",databaseName.ToUpper());
			SetValue("S_RID",recordId);
			ClearValue("S_UUID");
		}

		/// <summary>
		/// Gets the record identification number of the source record.
		/// </summary>
		public int SourceRecordId
		{
			get
			{
				string s;
				s = GetValue("S_RID");
				if(s == null || s.Length == 0)
				{
					return 0;
				}
				else
				{
					return int.Parse(s);
				}
			}
		}

		/// <summary>
		/// Gets the database name of the source record.
		/// </summary>
		public string SourceDatabase
		{
			get
			{
				string db = GetValue("S_DB");
				if(db == null || db.Length == 0)
				{
					return null;
				}
				else
				{
					return db;
				}
			}
		}

		/// <summary>
		/// Sets the reference to the target record. This applies to edge
		/// records only.
		///
		/// <br>• Exception Code: -6</br>
		/// </summary>
		public TdbRecord TargetRecord
		{
			set
			{
				if(value == null || value.RecordId < 1)
				{
					throw new TdbException(TdbError.INVALID_ARGUMENT,"Target record is not committed");
				}
				if(value is TdbGraphRecord)
				{
					TdbGraphRecord r = (TdbGraphRecord)value;
					if(r.IsVertex)
					{
						SetValue("T_TYPE","V");
					}
					else if(r.IsEdge)
					{
						SetValue("T_TYPE","E");
					}
					else
					{
						SetValue("T_TYPE","R");
					}
				}
				else
				{
					SetValue("T_TYPE","R");
				}
				SetValue("T_DB",value.Database);
				SetValue("T_RID",value.RecordId);
				string s = value.RecordName;
				// An empty name leaves an earlier T_UUID value in place.
				if(s != null && s.Length > 0)
				{
					SetValue("T_UUID",s);
				}
			}
		}

		/// <summary>
		/// Sets a single target vertex record.
		/// </summary>
		/// <param name="recordId">Record identification number.</param>
        /// <param name="recordName">The record name.</param>
		public void SetTargetRecord(int recordId, string recordName)
		{
			SetValue("T_TYPE","V");
			SetValue("T_DB",this.Database);
			if(recordName != null && recordName.Length > 0)
			{
				SetValue("T_UUID",recordName);
			}
			else
			{
				ClearValue("T_UUID");
			}
			SetValue("T_RID",recordId);
		}

        /// <summary>
        /// Sets a single target record other than a vertex or edge record. 
        /// </summary>
        /// <param name="databaseName">The database name of the reference record.</param>
        /// <param name="recordId">Record identification number.</param>
		public void SetTargetRecord(string databaseName, int recordId)
		{
			SetValue("T_TYPE","R");
			SetValue("T_DB",databaseName.ToUpper());
			SetValue("T_RID",recordId);
			ClearValue("T_UUID");
		}

		/// <summary>
		/// Gets the record identification number of the target record.
		/// </summary>
		public int TargetRecordId
		{
			get
			{
				string s;
				s = GetValue("T_RID");
				if(s == null || s.Length == 0)
				{
					return 0;
				}
				else
				{
					return int.Parse(s);
				}
			}
		}

		/// <summary>
		/// Gets the database name of the target record.
		/// </summary>
		public string TargetDatabase
		{
			get
			{
				string db = GetValue("T_DB");
				if(db == null || db.Length == 0)
				{
					return null;
				}
				else
				{
					return db;
				}
			}
		}

		/// <summary>
		/// Sets a generic property on the record. Properties are stored
		/// as key-value pairs in a tuple list.
		/// </summary>
		/// <param name="name">The name of the property. This method will check if a property with this name already exists.</param>
		/// <param name="value">The new value of the property.</param>
		public void SetProperty(string name, string value)
		{
			if(m_props == null)
			{
				// The property list is created lazily over the PROP_NAME and PROP_VALUE fields, so
				// rows line up by index.
				m_props = new TdbTupleList(this.Session,Head,"PROP_NAME;PROP_VALUE");
			}
			for(int i=0;i<m_props.RowCount;i++)
			{
				TdbTuple t = m_props.Get(i);
				// Names match without regard to case, so only the first match is updated and no
				// duplicate row is added.
				if(t.GetValue(0).Equals(name, System.StringComparison.CurrentCultureIgnoreCase))
				{
					t.SetValue(1,value);
					return;
				}
			}
			TdbTuple x = m_props.Append();
			x.SetValue(0,name);
			x.SetValue(1,value);
		}

		/// <summary>
		/// Removes a property.
		/// </summary>
		public void RemoveProperty(string name)
		{
			if(m_props == null)
			{
				m_props = new TdbTupleList(this.Session,Head,"PROP_NAME;PROP_VALUE");
			}
			for(int i=0;i<m_props.RowCount;i++)
			{
				TdbTuple t = m_props.Get(i);
				if(t.GetValue(0).Equals(name, System.StringComparison.CurrentCultureIgnoreCase))
				{
					m_props.Remove(i);
					return;
				}
			}
		}

		/// <summary>
		/// Gets the value of a property.
		/// </summary>
		public string GetProperty(string name)
		{
			if(m_props == null)
			{
				m_props = new TdbTupleList(this.Session,Head,"PROP_NAME;PROP_VALUE");
			}
			for(int i=0;i<m_props.RowCount;i++)
			{
				TdbTuple t = m_props.Get(i);
				if(t.GetValue(0).Equals(name, System.StringComparison.CurrentCultureIgnoreCase))
				{
					return t.GetValue(1);
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the number of properties defined.
		/// </summary>
		public int PropertyCount
		{
			get
			{
				// This counts the PROP_NAME values directly, so it works even if the tuple list
				// was never created.
				TdbField properties = Head["PROP_NAME"];
				if(properties != null)
				{
					return properties.ValueCount;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Gets the name of a property.
		/// </summary>
		/// <param name="index">The index of the property.</param>
		public string GetPropertyName(int index)
		{
			TdbField names = Head["PROP_NAME"];
			if(names != null && index >=0 && index < names.ValueCount)
			{
				return names.GetValue(index);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the value of a property.
		/// </summary>
		/// <param name="index">The index of the property.</param>
		public string GetPropertyValue(int index)
		{
			TdbField values = Head["PROP_VALUE"];
			if(values != null && index >=0 && index < values.ValueCount)
			{
				return values.GetValue(index);
			}
			else
			{
				return null;
			}
		}

	    /// <summary>
	    /// Checks and completes the record before it is committed.
	    /// For internal use only.
	    /// </summary>
		/// <exclude />
		internal override void OnBeforeCommit()
		{
			base.OnBeforeCommit();
			// The type must be set before commit, or stored with a committed record; the base
			// checks run first.
			if(GraphRecordType == TdbGraphRecordType.Invalid)
			{
				throw new TdbException(TdbError.INVALID_ARGUMENT,"Graph record type not specified");
			}
			string n = RecordName;
			if(n == null || n.Length == 0)
			{
				// A record without a name gets a new GUID in hyphenated form.
				n = System.Guid.NewGuid().ToString("D");
				RecordName = n;
			}

			// Fields that do not belong to the record's type are cleared so that stale links are
			// not stored.
			if(IsEdge)
			{
				ClearValue("V_DB");
				ClearValue("V_RID");
				ClearValue("V_UUID");
			}
			else if(IsVertex)
			{
				ClearValue("S_DB");
				ClearValue("S_RID");
				ClearValue("S_UUID");
				ClearValue("S_TYPE");
				ClearValue("T_DB");
				ClearValue("T_RID");
				ClearValue("T_UUID");
				ClearValue("T_TYPE");
			}
		}
	}
}
