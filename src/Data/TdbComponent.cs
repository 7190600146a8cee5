using System;
using System.Collections.Generic;
using System.Collections;

using TelraNo.Trip.Obsaria.Database;
using TelraNo.Trip.Obsaria.Logging;


namespace TelraNo.Trip.Obsaria.Data
{
    /// <summary>
    /// represents a collection of related fields kept together in a dictionary, keyed by field name.
    /// Each component has a unique name within each record.  Note that a component
    /// can never be empty as far as the underlying storage is concerned, as it always
    /// contains a field with the component identifier.  If a component is cleared so it
    /// contains no fields other than the component identifier itself, the underlying
    /// storage must mark the entire component for deletion.
    /// </summary>
    [CLSCompliant(true)]
    public class TdbComponent
    {
        private TdbRecord m_rec;
        private Dictionary<string, TdbField> m_fields;
        
        private String m_name;
        private String m_oldname;
        
        // component id (part number)
        private int m_id;
        
        private Boolean m_clear;


        internal TdbComponent(TdbRecord parent)
        {
            m_rec = parent;
            m_id = -1;
            m_fields = new Dictionary<string, TdbField>();
            m_name = "";
            m_oldname = null;
            m_clear = false;
        }

        /// <summary>
        /// The part number of the component in the record.
        /// </summary>
        public int Id
        {
            get
            {
                if (m_id <= 0) {
                    return 0;
                } else {
                    return m_id;
                }
            }
        }

        /// <summary>
        /// internal only - this method sets the part number of the current component. If this method is never invoked
        /// the part number is taken to be 0. The caller must ensure no part number is less than 0.
        /// </summary>
        internal int PartNumber
        { 
            set
            {
                m_id = value;
            }
        }

        /// <summary>
        /// internal only - this method sets the part name or part (component) name of the current component. The implementation
        /// of the component storage must ensure that the part name corresponds to the part number.
        /// </summary>
        internal string PartName
        {
            set
            {
                m_name = value;
            }
        }

        /// <summary>
        /// internal only - this method fetches the old component name, i.e.
        /// the name of the component prior to a rename.  If the component has not been renamed this
        /// method must return null (not an empty string).  This should prevent the need to check for
        /// an empty string.
        /// </summary>
        internal string OldPartName
        {
            get
            {
                return m_oldname;
            }
        }

        /// <summary>
        /// Gets or sets the field with the given name in this component. The getter returns null if the field is not found.
        /// </summary>
        public TdbField this[string name]
        {
            get
            {
                // Names are upper-cased on both store and lookup, so lookups ignore case; a null
                // name throws.
                String lookFor = name.ToUpper();
                if (m_fields.ContainsKey(lookFor))
                {
                    return (m_fields[lookFor]);
                }
                else
                {
                    return null;
                }
            }

            set
            {
                m_fields[name.ToUpper()] = value;
                // Assigning a field also takes it over for this component, and any stream string
                // field has its stream part moved to this component's Id.
                value.OwnerComponent = this;
                if (value.Type == TdbFieldType.StringField)
                {
                    TdbStringField field = (TdbStringField)value;
                    if ((field.IsStream) && (field.StreamPart != Id))
                    {
                        field.StreamPart = Id;
                    }
                }
            }
        }

        /// <summary>
        /// This method returns the collection of fields contained in this component.
        /// </summary>
        public ICollection<TdbField> Fields
        {
            get
            {
                return m_fields.Values;
            }
        }

        /// <summary>
        /// This method returns the collection of field names contained in this component. It is the keyset for the dictionary of fields.
        /// </summary>
        public ICollection<String> FieldNames
        {
            get
            {
                return m_fields.Keys;
            }
        }

        /// <summary>
        /// gets the parent record of this component.
        /// </summary>
        public TdbRecord OwnerRecord
        {
            get
            {
                return m_rec;
            }
        }

        /// <summary>
        /// Retrieves the part name of this component, taken from the record's part name field.
        /// </summary>
        public string Name
        {
            get
            {
                // The name is resolved lazily from the record's readable part-name field and
                // cached after the first successful read.
                if (m_name.Length == 0)
                {
                    TdbFieldDesign partNameField = m_rec.ReadablePartNameField;
                    if (partNameField != null)
                    {
                        TdbField sf = this[partNameField.Name];
                        if (sf != null)
                        {
                            this.m_name = sf[0];
                        }
                        else
                        {
                            return "";
                        }
                    }
                    else
                    {
                        return "";
                    }
                }

                return m_name;
            }

            set
            {
                // The record validates the new name before any state changes, so a rejected name
                // leaves the component as it was.
                m_rec.checkPartName(value);
                
                TdbFieldDesign partNameField = m_rec.ReadablePartNameField;
                if (partNameField != null)
                {
                    // Only the first name before a rename is kept, so after several renames
                    // OldPartName still gives the name that was there first.
                    if ((m_name.Length > 0) && (m_oldname == null))
                    {
                        m_oldname = m_name;
                    }

                    m_name = value.Trim();
                    // CreateField replaces any existing part-name field, so the name is written
                    // into a new field.
                    TdbField sf = CreateField(partNameField);
                    sf[0] = m_name;
                }
                else
                {
                    // A record without a part-name field cannot have named components.
                    throw new TdbException(TdbException.ITX_INVALID_ARGUMENT);
                }
            }
        }
        
        /// <summary>
        /// customer implementation method that is used to indicate the component should be removed from storage when the
        /// document is committed to the database.  The actual implementation must do whatever
        /// is necessary to mark a component for deletion.  Note that this method does not necessarily
        /// indicate whether the component is currently marked for deletion.
        /// </summary>
        public bool ClearOnCommit
        {
            get
            {
                return m_clear;
            }

            set
            {
                m_clear = value;
            }
        }

        /// <summary>
        /// Equivalent to this[name] and may return null if the field is not found.
        /// </summary>
        public TdbField GetField(string name)
        {
            return this[name];
        }

        /// <summary>
        /// Adds a new field to this component. Note that the name is not capped in size, so make sure it is no longer than
        /// 8 characters long.
        /// </summary>
        public void PutField(String name, TdbField field)
        {
            // Unlike the indexer, this does not update a stream string field's stream part.
            m_fields[name.ToUpper()] = field;
            field.OwnerComponent = this;
        }

        /// <summary>
        /// Clears the field with the supplied name in this component.
        /// </summary>
        public void DeleteField(String name)
        {
            // The field stays in the component with its contents cleared, so the storage layer
            // still sees it; RemoveField drops it from memory only.
            TdbField field = this[name];
            if (field != null)
            {
                field.Clear();
            }
        }

        /// <summary>
        /// internal method reserved for TRIP implementations of TdbComponent object. Removes the field from this component in the
        /// in memory structures without affecting the underlying storage.
        /// </summary>
        internal void RemoveField(String name)
        {
            String fn = name.ToUpper();
            if (m_fields.ContainsKey(fn))
            {
                m_fields.Remove(fn);
            }
        }

        /// <summary>
        /// This convenience method allows you to call the CreateField(name, type) method with a
        /// TdbFieldDesign object as the parameter instead of the detailed name and type of the field.
        /// </summary>
        public TdbField CreateField(TdbFieldDesign design)
        {
            if (design == null)
                throw new TdbException(TdbException.ITX_INVALID_ARGUMENT);
            return CreateField(design.Name, design.TypeId);
        }

        ///<summary>
        /// This method creates a TdbField subclass based on the type and name specified in the parameters.
        /// If the type specified is not a valid type for a TdbField subclass, an exception is thrown.
        /// </summary>
        public TdbField CreateField(string name, TdbFieldType type)
        {
            if (name == null)
                throw new TdbException(TdbException.ITX_INVALID_ARGUMENT);

            TdbField field;
            // Field names are upper-cased before the field is built, so the field and its
            // dictionary key agree.
            String upperName = name.ToUpper();
            switch (type)
            {
                case TdbFieldType.DateField: field = new TdbDateField(upperName);
                    break;
                case TdbFieldType.IntegerField: field = new TdbIntegerField(upperName);
                    break;
                case TdbFieldType.NumberField: field = new TdbNumberField(upperName);
                    break;
                case TdbFieldType.PhraseField: field = new TdbPhraseField(upperName);
                    break;
                // Only string fields take the owning record.
                case TdbFieldType.StringField: field = new TdbStringField(m_rec, upperName);
                    break;
                case TdbFieldType.TextField: field = new TdbTextField(upperName);
                    break;
                case TdbFieldType.TimeField: field = new TdbTimeField(upperName);
                    break;
                default: throw new TdbException(TdbException.ITX_INVALID_ARGUMENT);
            }

            PutField(upperName, field);
            return field;
        }

        internal void ClearChanges()
        {
            // Resets the changed flag on structured, text and string fields only; other field
            // types are left as they are.
            foreach (TdbField fld in Fields)
            {
                if (fld is TdbStructuredField)
                {
                    ((TdbStructuredField)fld).SetChanged(false);
                }
                else if (fld is TdbTextField)
                {
                    ((TdbTextField)fld).SetChanged(false);
                }
                else if (fld is TdbStringField)
                {
                    ((TdbStringField)fld).SetChanged(false);
                }
            }
        }
    }
}
