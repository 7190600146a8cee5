using System;
using System.Collections.Generic;
using TelraNo.Trip.Obsaria.Database;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;
using System.Runtime.CompilerServices;

namespace TelraNo.Trip.Obsaria.Data {
	/// <summary>
	/// Wraps a tuple as all the fields in a tuple
	/// </summary>

	public class TdbTuple
	{
		internal int m_nTupleIndex;
		private TdbTupleList m_list;
		private bool m_bDeleted;

		/// <summary>
		/// A tuple is a row index into its list's columns. The list renumbers it when rows before
		/// it are inserted or removed, and marks it deleted when its row is removed.
		/// </summary>
		internal TdbTuple(TdbSession session, TdbTupleList tupleList, int index)
		{
			m_bDeleted = false;
			m_list = tupleList;
			m_nTupleIndex = index;
		}
		/// <summary>
		/// Returns true if the tuple has been deleted
		/// </summary>
		/// <returns></returns>
		internal bool IsDeleted
		{
			get{return m_bDeleted;}
			set{m_bDeleted = value;}
		}

		/// <summary>
		/// The tuple list that contains the tupple
		/// </summary>
		public TdbTupleList TupleList
		{
			get{return m_list;}
		}

		/// <summary>
		/// Clears the tuple
		/// </summary>
		public void Clear()
		{
			if(IsDeleted)
				throw new TdbException(TdbError.INTERNAL_ERROR,
					"The tuple that this object represents has been removed.");

			for(int i=0; i<m_list.ColumnCount; i++)
			{
				m_list.GetField(i).SetValue(m_nTupleIndex, "");
			}
		}

		/// <summary>
		/// Remove this tuple from the TdbTupleList
		/// </summary>
		public void Remove()
		{
			if(IsDeleted)
				throw new TdbException(TdbError.INTERNAL_ERROR,
					"The tuple that this object represents has been removed.");

			m_list.Remove(m_nTupleIndex);
		}

		/// <summary>
		/// The tuple field by index
		/// </summary>
		/// <param name="fieldIndex">The tuple field index to access</param>
		/// <returns>The tuple field value</returns>
		public string this[int fieldIndex]
		{
			get{return GetValue(fieldIndex);}
			set{SetValue(fieldIndex, value);}
		}

		/// <summary>
		/// Gets the tuple field by index
		/// </summary>
		/// <param name="fieldIndex">The tuple field index to access</param>
		/// <returns>The tuple field value</returns>
		public string GetValue(int fieldIndex)
		{
			if(IsDeleted)
				throw new TdbException(TdbError.INTERNAL_ERROR,
					"The tuple that this object represents has been removed.");

			return m_list.GetField(fieldIndex).GetValue(m_nTupleIndex);
		}

		/// <summary>
		/// Sets the tuple field by index
		/// </summary>
		/// <param name="fieldIndex">The tuple field index to access</param>
		/// <param name="newValue">The value of the tuple field</param>
		/// <returns></returns>
		public void SetValue(int fieldIndex, string newValue)
		{
			if(IsDeleted)
				throw new TdbException(TdbError.INTERNAL_ERROR,
					"The tuple that this object represents has been removed.");

			m_list.GetField(fieldIndex).SetValue(m_nTupleIndex, newValue);
		}


		/// <summary>
		/// Gets the tuple field by name (case insensitive lookup)
		/// </summary>
		/// <param name="name">The tuple field to access</param>
		/// <returns>The tuple field value</returns>
		public string this[string name]
		{
			get{return GetValue(name);}
			set{SetValue(name, value);}
		}

		/// <summary>
		/// Gets the tuple field by name (case insensitive lookup)
		/// </summary>
		/// <param name="name">The tuple field to access</param>
		/// <returns>The tuple field value</returns>
		public string GetValue(string name)
		{
			return FindField(name).GetValue(m_nTupleIndex);
		}


		/// <summary>
		/// Sets the tuple field by name (case insensitive lookup)
		/// </summary>
		/// <param name="name">The tuple field to access</param>
		/// <param name="newValue">The value of the tuple field</param>
		/// <returns></returns>
		public void SetValue(string name, string newValue)
		{
			FindField(name).SetValue(m_nTupleIndex, newValue);
		}

		private TdbField FindField(string name)
		{
			if(IsDeleted)
				throw new TdbException(TdbError.INTERNAL_ERROR,
					"The tuple that this object represents has been removed.");

			for(int i=0; i<m_list.ColumnCount; i++)
			{
				TdbField f = m_list.GetField(i);
				if(f.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))
					return f;
			}

			throw new TdbException(TdbError.INVALID_ARGUMENT,
				"Unknown field \"" + name + "\"");
		}
	}

	/// <summary>
	/// Wraps a set of subfields in a structured field to simplify usage of FIDs, FPs and RGs
	/// </summary>
	public class TdbTupleList
	{		
		private TdbComponent m_component;
		private List<TdbField>  m_fields;
		private List<TdbTuple> m_tupleCache;
		private TdbSession m_session;
		private string m_strDefinition;


		/// <summary>
		/// Constructs a new tuple list based on the component and fields it contains
		/// </summary>
		/// <param name="session">The TRIPsystem session</param>
		/// <param name="cmp">The component that owns this tuple list</param>
		/// <param name="strFieldList">A ";" separated list of fields belonging to the component</param>
		public TdbTupleList(TdbSession session, TdbComponent cmp, string strFieldList)
		{
			m_session = session;
			m_component = cmp;
			Initialize(strFieldList);
		}

		/// <summary>
		/// Constructs a new tuple list based on the component and the fields it contains
		/// </summary>
		/// <param name="session">The TRIPsystem session</param>
		/// <param name="cmp">The component that owns this tuple list</param>
		/// <param name="db">The database</param>
		/// <param name="fieldGroupName">The name of the field group</param>
		public TdbTupleList(TdbSession session, TdbComponent cmp, TdbDatabaseDesign db, string fieldGroupName)
		{
			// Fields in the group that the component lacks are created first, so Initialize below
			// finds every name.
			TdbFieldGroupDesign fg = db.GetFieldGroupByName(fieldGroupName);
			if(fg == null)
				throw new TdbException(TdbError.INVALID_ARGUMENT,
					string.Format("Unknown field group \"{0}\"", fieldGroupName));

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach(string f in fg.Fields)
			{
				if(sb.Length > 0)
					sb.Append(";");

				sb.Append(f);

				if(cmp.GetField(f) == null)
					cmp.CreateField(db[f]);
			}

			m_session = session;
			m_component = cmp;
			Initialize(sb.ToString());
		}

		internal TdbField GetField(int index)
		{
			if(index < 0 || index >= m_fields.Count)
			{
				throw new TdbException(TdbError.INVALID_ARGUMENT,
					"Tuple list column index " + index + " is out of bounds.");
			}

			return m_fields[index];
		}

		private void Initialize(string strFieldList)
		{
			int i = 0;
			int pos = 0;
			int start = 0;
			int maxLength = 0;
			int minLength = 0;
			string fieldName;
			TdbField field;
			char[] delimiters = { ';', ','};
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			m_strDefinition = "";
			m_fields = new List<TdbField>();
			// Tuples handed out before stand for rows of the old columns.
			if(m_tupleCache != null)
				foreach(TdbTuple t in m_tupleCache)
					if(t != null)
						t.IsDeleted = true;
			m_tupleCache = new List<TdbTuple>();

			pos = start = 0;
			// The "> 0" test stops at a delimiter in position 0, so a list starting with ';' is
			// read as one name. An empty name between two delimiters fails the lookup.
			while((pos = strFieldList.IndexOfAny(delimiters, start)) > 0)
			{
				fieldName = strFieldList.Substring(start, pos - start);
				if((field = m_component.GetField(fieldName)) == null)
					throw new TdbException(string.Format("Unknown field \"{0}\"", fieldName));
				if(!(field is TdbStructuredField))
				{
					throw new TdbException(TdbError.INVALID_ARGUMENT,
						"The type of the field \"" + field.Name + "\" is not valid for a tuple list.");
				}

				m_fields.Add(field);
				if(sb.Length > 0) sb.Append(";");
				sb.Append(field.Name);
				start = pos + 1;
			}
			pos = strFieldList.Length - 1;
			// The name after the last delimiter, or the whole list when it has no delimiter.
			if(pos >= start)
			{
				fieldName = strFieldList.Substring(start);
				if(fieldName.Length > 0)
				{
					if((field = m_component.GetField(fieldName)) == null)
						throw new TdbException(string.Format("Unknown field \"{0}\"", fieldName));
					if(!(field is TdbStructuredField))
					{
						throw new TdbException(TdbError.INVALID_ARGUMENT,
							"The type of the field \"" + field.Name + "\" is not valid for a tuple list.");
					}

					m_fields.Add(field);
                    if (sb.Length > 0) { sb.Append(";"); }
					sb.Append(field.Name);
				}
			}

			m_strDefinition = sb.ToString();

			// Make sure that all the fields have the same number of values
			// If red the database they will, if red from the trip head they don't have to
			maxLength = minLength = 0;
			int[] valueCounts = new int[m_fields.Count];
			for(i=0; i<m_fields.Count; i++)
			{
				field = m_fields[i];
				int vc = field.ValueCount;
				maxLength = vc > maxLength ? vc : maxLength;
				if(i == 0 || vc < minLength)
					minLength = vc;

				valueCounts[i] = vc;
			}

			// Columns are padded with empty values up to the longest one so every row has a cell
			// in each column. For example, counts 2 and 3 add one "" to the first field.
			if(minLength != maxLength)
			{
				for(i=0; i<m_fields.Count; i++)
				{
					field = m_fields[i];
                    for (int j = valueCounts[i] + 1; j <= maxLength; j++) {
                        if (!(field is TdbStructuredField)) {
                            throw new TdbException(TdbError.INVALID_ARGUMENT,
                                "The type of the field \"" + field.Name + "\" is not valid for a tuple list.");
                        }
                        field.AppendValue("");
					}
				}
			}

			// Fill the tupleCache
			for(i=0; i<maxLength; i++)
				m_tupleCache.Add(null);
		}

		/// <summary>
		/// Gets or sets the defintion of field list as a ";" separated string
		/// </summary>
		/// <exception cref="NullReferenceException">Thrown if value is set to null</exception>
		public string Definition
		{
			get{return m_strDefinition;}
			set
			{
				// The list is rebuilt only on a case-insensitive change.
				if(value != null)
				{
					if(!m_strDefinition.Equals(value, StringComparison.CurrentCultureIgnoreCase))
						Initialize(value);
				}
				else
					throw new NullReferenceException("The tuple list definition cannot be a null reference.");
			}
		}

		/// <summary>
		/// Gets or sets the component that holds the tuple definition
		/// </summary>
		/// <exception cref="NullReferenceException">Thrown if value is set to null</exception>
		public TdbComponent Component
		{
			get{return m_component;}
			set
			{
				if(value != null)
				{
					if(m_component != value)
					{						
						// Rebuilds the columns with the new component's fields; Initialize marks the
						// cached tuples deleted.
						m_component = value;
						Initialize(m_strDefinition);
					}
				}
				else
				 throw new NullReferenceException("The tuple list component cannot be a null reference.");
			}
		}

		/// <summary>
		/// Gets the number of values within a tuple
		/// </summary>
		public int ColumnCount
		{
			get{return m_fields.Count;}
		}

		/// <summary>
		/// Gets the number of tuples within the structured field
		/// </summary>
		public int RowCount
		{
			get{return m_tupleCache.Count;}
		}

		/// <summary>
		/// Gets the name of the column (tuple field)
		/// </summary>
		/// <param name="tupleIndex">The tuple column</param>
		/// <returns>The column name</returns>
		public string GetColumnName(int tupleIndex)
		{
			if(tupleIndex < 0 || tupleIndex >= m_fields.Count)
				throw new TdbException(TdbError.INVALID_ARGUMENT,
					"Tuple list index " + tupleIndex + " is out of bounds.");

			return m_fields[tupleIndex].Name;
		}

		/// <summary>
		/// Gets the type of the column (tuple field)
		/// </summary>
		/// <param name="tupleIndex">The tuple column</param>
		/// <returns>The column name</returns>
		public TdbFieldType GetColumnType(int tupleIndex)
		{
			if(tupleIndex < 0 || tupleIndex >= m_fields.Count)
				throw new TdbException(TdbError.INVALID_ARGUMENT,
					"Tuple list index " + tupleIndex + " is out of bounds.");

			return m_fields[tupleIndex].Type;
		}

		/// <summary>
		/// Gets a tuple based on index position
		/// </summary>
		/// <param name="tupleIndex">The tuple index to access</param>
		/// <returns>The tuple</returns>
		public TdbTuple this[int tupleIndex]
		{
			get{return Get(tupleIndex);}
		}

		/// <summary>
		/// Gets a tuple based on index position
		/// </summary>
		/// <param name="tupleIndex">The tuple index to access</param>
		/// <returns>The tuple</returns>
		public TdbTuple Get(int tupleIndex)
		{
			if(tupleIndex < 0 || tupleIndex >= RowCount)
				throw new TdbException(TdbError.INVALID_ARGUMENT,
					"Tuple list index " + tupleIndex + " is out of bounds.");

			if(m_tupleCache[tupleIndex] == null)
				return (m_tupleCache[tupleIndex] = new TdbTuple(m_session, this, tupleIndex));
			else
				return m_tupleCache[tupleIndex];
		}

		/// <summary>
		/// Inserts a new tuple into the tuple list at a certain position
		/// </summary>
		/// <param name="tupleIndex">The position where a new tuple will be inserted</param>
		/// <returns>Returns the new tuple</returns>
		public TdbTuple Insert(int tupleIndex)
		{
			if(tupleIndex < 0 || tupleIndex > RowCount)
				throw new TdbException(TdbError.INVALID_ARGUMENT,
					"Tuple list index " + tupleIndex + " is out of bounds.");

			if(tupleIndex == RowCount)
			{
				Append();
			}
			else
			{
				// Each column gets the empty cell before the cache slot is inserted, keeping field
				// value counts equal to RowCount.
				for(int i=0; i<m_fields.Count; i++)
					m_fields[i].InsertValue(tupleIndex, "");

				m_tupleCache.Insert(tupleIndex, null);
				renumber(tupleIndex + 1);
			}
			return this[tupleIndex];
		}

		/// <summary>
		/// Appends a new tuple to the end of the TdbTupleList
		/// </summary>
		/// <returns>Returns the new tuple</returns>
		public TdbTuple Append()
		{
			for(int i=0; i<m_fields.Count; i++)
				m_fields[i].AppendValue("");

			m_tupleCache.Add(null);
			return this[RowCount-1];
		}

		/// <summary>
		/// Removes a tuple from the tuple list that is located at the given position
		/// </summary>
		/// <param name="tupleIndex">The position of the tuple that will be removed</param>
		public void Remove(int tupleIndex)
		{
			if(tupleIndex < 0 || tupleIndex >= RowCount)
				throw new TdbException(TdbError.INVALID_ARGUMENT,
					"Tuple list index " + tupleIndex + " is out of bounds.");

			for(int i=0; i<m_fields.Count; i++)
				m_fields[i].RemoveValue(tupleIndex);

			if(m_tupleCache[tupleIndex] != null)
				m_tupleCache[tupleIndex].IsDeleted = true;

			m_tupleCache.RemoveAt(tupleIndex);
			renumber(tupleIndex);
		}

		// The cached tuples from the index on follow their rows to their new positions.
		private void renumber(int from)
		{
			for(int i=from; i<m_tupleCache.Count; i++)
				if(m_tupleCache[i] != null)
					m_tupleCache[i].m_nTupleIndex = i;
		}
	}
}
