using System;
using System.Collections.Generic;
using System.Xml;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Database
{
    /// <summary>
    /// The <c>TdbDatabaseAccess</c> class contains settings for
    /// member access in a tDB database. It uses a TRIP object
    /// of type TdbControlObject to store access settings
    /// for database fields. In addition, <c>TdbDatabaseAccess</c>
    /// contains <c>ReadAccess</c> and <c>WriteAccess</c>
    /// information, which stores whether the user is allowed
    /// to read or write database fields with a single
    /// <c>TdbDatabasePriv</c> call.
    /// </summary>
    /// 
    /// <seealso cref="TdbAccessRights"/>
    /// <seealso cref="TdbDatabase"/>
    [CLSCompliant(true)]
    public class TdbDatabaseAccess : TdbMessageProvider, DOMSink, TdbControlObjectProvider
    {
        /// <summary>
        /// Constructs a new <c>TdbDatabaseAccess</c> object. 
        /// </summary>
        public TdbDatabaseAccess(TdbSession session, TdbControlObject ob) : base(session, TdbInterfaceType.PHYSICAL)
        {
            this.m_ob = ob;
            this.m_rflds = new List<int>();
            this.m_wflds = new List<int>();

            // A new object starts clean, so Put does nothing until a property is assigned.
            this.m_dirty = false;
            this.m_rac = TdbAccessRights.None;
            this.m_wac = TdbAccessRights.None;
            this.m_rscope = "";
            this.m_wscope = "";
        }

        /// <summary>
        /// Constructs a new <c>TdbDatabaseAccess</c> object. 
        /// </summary>
        public TdbDatabaseAccess(TdbSession session, TdbControlObjectProvider prv) : this(session, prv.ControlObject)
        {
        }

        /// <summary>
        /// Constructs a new <c>TdbDatabaseAccess</c> object. 
        /// </summary>
        public TdbDatabaseAccess(TdbSession session) : this(session, new TdbControlObject())
        {
        }

        /// <summary>
        /// Returns a TRIP object which represents an access
        /// control tDB object. The access control field contains
        /// settings about table access rights. This object can
        /// be used with the methods of <c>TdbClassObject</c>.
        /// </summary>
        public TdbControlObject ControlObject
        {
            get { return this.m_ob; }
        }

        /// <summary>
        /// Returns or sets read access rights in this
        /// database for the tDB user group that was used
        /// to create this object.
        /// 
        /// When set, this value already applies to the
        /// network traffic where the user group assumes.
        /// the tDB user group. After a successful call
        /// to the Put method, this value is written into
        /// the tDB database.
        /// 
        /// </summary>
        public TdbAccessRights ReadAccess
        {
            get { return this.m_rac; }
            set { this.m_rac = value; this.m_dirty = true; }
        }

        /// <summary>
        /// Returns or sets read access rights scope in this
        /// database for the tDB user group that was used
        /// to create this object.
        /// </summary>
        public string ReadScope
        {
            get { return this.m_rscope; }
            set { this.m_rscope = value; this.m_dirty = true; }
        }
        /// <summary>
        /// Returns or sets write access rights in this
        /// database for the tDB user group that was used
        /// to create this object.
        /// 
        /// When set, this value already applies to the
        /// network traffic where the user group assumes.
        /// the tDB user group. After a successful call
        /// to the Put method, this value is written into
        /// the tDB database.
        /// 
        /// </summary>
        public TdbAccessRights WriteAccess
        {
            get { return this.m_wac; }
            set { this.m_wac = value; this.m_dirty = true; }
        }

        /// <summary>
        /// Returns or sets write access rights scope in this
        /// database for the tDB user group that was used
        /// to create this object.
        /// </summary>
        public string WriteScope
        {
            get { return this.m_wscope; }
            set { this.m_wscope = value; this.m_dirty = true; }
        }

        /// <summary>
        /// Returns or sets that fields that the user
        /// has read permission in this database.
        /// 
        /// In the tDB, field indexes are 1-based
        /// integer numbers. To completely override
        /// previously defined settings, you can set
        /// null as the value of this property.
        /// 
        /// When set, this new selection applies for
        /// the network traffic when the user group
        /// assumes the tDB user group that was used
        /// to create this object, and after a successful
        /// call to the Put() method, this new
        /// selection will be permanently written
        /// into the tDB database.
        /// 
        /// This property works independently of the
        /// ReadAccess property. Read permissions for
        /// individual fields are active only if
        /// ReadAccess property has value TdbAccessRights.Selected
        /// (or in case of Put operation if the value
        /// of the local TdbDatabasePriv argument is
        /// set to the same state.
        /// 
        /// In a situation where the ReadAccess property
        /// value has been set to TdbAccessRights.Selected,
        /// but there hasn't been selected any fields,
        /// the effect is equal to TdbAccessRights.None.
        /// 
        /// When the Put() method has been called without
        /// operation argument, then both ReadAccess
        /// and ReadFields values of this object are
        /// ignored in the remote method call transaction.
        /// 
        /// </summary>
        /// <seealso cref="ReadAccess"/>
        public IList<int> ReadFields
        {
            // A copy is returned, so changes made to the returned list neither affect this object
            // nor set the dirty flag. Only assigning the property does.
            get { return new List<int>(this.m_rflds); }
            // The input is copied into the existing list. Null clears the selection and still
            // marks the object dirty.
            set { this.m_rflds.Clear(); if (value != null) this.m_rflds.AddRange(value); this.m_dirty = true; }
        }

        /// <summary>
        /// Returns or sets that fields that the user
        /// has write permission in this database.
        /// 
        /// In the tDB, field indexes are 1-based
        /// integer numbers. To completely override
        /// previously defined settings, you can set
        /// null as the value of this property.
        /// 
        /// When set, this new selection applies for
        /// the network traffic when the user group
        /// assumes the tDB user group that was used
        /// to create this object, and after a successful
        /// call to the Put() method, this new
        /// selection will be permanently written
        /// into the tDB database.
        /// 
        /// This property works independently of the
        /// WriteAccess property. Write permissions for
        /// individual fields are active only if
        /// WriteAccess property has value TdbAccessRights.Selected
        /// (or in case of Put operation if the value
        /// of the local TdbDatabasePriv argument is
        /// set to the same state.
        /// 
        /// In a situation where the WriteAccess property
        /// value has been set to TdbAccessRights.Selected,
        /// but there hasn't been selected any fields,
        /// the effect is equal to TdbAccessRights.None.
        /// 
        /// When the Put() method has been called without
        /// operation argument, then both WriteAccess
        /// and WriteFields values of this object are
        /// ignored in the remote method call transaction.
        /// </summary>
        /// <seealso cref="WriteAccess"/>
        public IList<int> WriteFields
        {
            get { return new List<int>(this.m_wflds); }
            // The same copy semantics apply as for ReadFields: null clears the list, and the
            // caller's list is not kept.
            set { this.m_wflds.Clear(); if (value != null) this.m_wflds.AddRange(value); this.m_dirty = true; }
        }

        /// <summary>
        /// Clears all read and write access rights settings
        /// in this database.
        /// 
        /// This method also discards all tDB table access scope
        /// filter definitions.
        /// </summary>
        public void Clear()
        {
            // The object is marked dirty, so a later Put sends the cleared rights.
            this.m_rac = this.m_wac = TdbAccessRights.None;
            this.m_rscope = "";
            this.m_wscope = "";
            this.m_rflds.Clear();
            this.m_wflds.Clear();
            this.m_dirty = true;
        }

        /// <summary>
        /// Fetches access rights information for the specified
        /// database and tDB user group.
        /// </summary>
        /// <param name="db">
        /// The tDB database name.
        /// </param>
        /// <param name="ug">
        /// The tDB user group name.
        /// </param>
        public void Get(string db, string ug)
        {
            // Both names are required. Null or empty values raise TdbException(TdbError.INVALID_ARGUMENT) before any
            // state is changed.
            if (db == null || db.Length == 0 ||
                 ug == null || ug.Length == 0) throw new TdbException(TdbError.INVALID_ARGUMENT);

            // The names are stored before the request is sent, so a later parameterless Put
            // targets the same database and user group even if this transaction fails.
            this.m_db = db; this.m_ug = ug;
            // The lists must be emptied before parsing, because sinkNode only appends field
            // numbers. Without this, a second Get would mix the old field numbers with the new
            // ones. Clear does not change m_db or m_ug; the dirty flag is kept as it was.
            bool dirty = this.m_dirty;
            this.Clear();
            this.m_dirty = dirty;
            XmlDocument req = DOMUtils.createRequest(this.Session, XpiNames.DatabaseAccessRequest);
            XmlElement r_el = req.DocumentElement;
            r_el.SetAttribute(XpiNames.Name, db);
            r_el.SetAttribute(XpiNames.User, ug);
            r_el.SetAttribute(XpiNames.Operation, XpiNames.OperationGet);
            /* execute the transaction */
            xmlTransaction(req, XpiNames.DatabaseAccessResponse, this, this);
        }

        /// <summary>
        /// Fetches access rights information for the specified
        /// tDB user group.
        /// </summary>
        /// <param name="ug">
        /// The tDB user group name.
        /// </param>
        public void Get(string ug)
        {
            // The control object's Name is used as the database name.
            Get(this.m_ob.Name, ug);
        }

        /// <summary>
        /// Sends access rights information for the specified
        /// tDB user group to the server.
        /// </summary>
        /// <param name="db">
        /// The tDB database name.
        /// </param>
        /// <param name="ug">
        /// The tDB user group name.
        /// </param>
        public void Put(string db, string ug)
        {
            // The dirty check runs before argument validation. An unchanged object therefore
            // returns silently even when db or ug is null, for example when Put() is called before
            // any Get.
            if (!this.m_dirty) return;

            if (db == null || db.Length == 0 ||
                 ug == null || ug.Length == 0) throw new TdbException(TdbError.INVALID_ARGUMENT);

            XmlDocument req = DOMUtils.createRequest(this.Session, XpiNames.DatabaseAccessRequest);
            XmlElement r_el = req.DocumentElement;
            r_el.SetAttribute(XpiNames.Operation, XpiNames.OperationPut);
            r_el.SetAttribute(XpiNames.Name, db);
            r_el.SetAttribute(XpiNames.User, ug);
            // Read and write elements are always both sent, each with its full current state,
            // whichever one was changed. The transaction passes no sink, so the response does not
            // update this object.
            r_el.AppendChild(writeAccessLevel(req, req.CreateElement(XpiNames.DatabaseAccessReadLevel), this.m_rac, this.m_rflds, this.m_rscope));
            r_el.AppendChild(writeAccessLevel(req, req.CreateElement(XpiNames.DatabaseAccessWriteLevel), this.m_wac, this.m_wflds, this.m_wscope));
            /* execute the transaction */
            xmlTransaction(req, XpiNames.DatabaseAccessResponse, this);
        }

        /// <summary>
        /// Sends access rights information for this
        /// database and the tDB user group that was
        /// used to create this object to the server.
        /// </summary>
        public void Put()
        {
            // The names come from the last Get. Put(db, ug) with explicit names does not replace
            // them.
            Put(this.m_db, this.m_ug);
        }

        // DOMSink interface method.
        public void sinkNode(XmlNode node, object arg)
        {
            String name = node.Name;
            // The arg is the parse state passed down through DOMUtils.sinkChildren: 0 (or null)
            // for the top-level response children, 1 inside the read element and 2 inside the
            // write element. Element names that do not match the current state are ignored.
            int state = (arg == null ? 0 : (int)arg);

            if (state == 0)
            { /* layer A */
                if (name.Equals(XpiNames.DatabaseAccessReadLevel))
                {
                    DOMUtils.sinkChildren(node, this, 1);
                    return;
                }
                else if (name.Equals(XpiNames.DatabaseAccessWriteLevel))
                {
                    DOMUtils.sinkChildren(node, this, 2);
                    return;
                }
            }
            else if (state == 1)
            { /* read access */
                if (name.Equals(XpiNames.DatabaseAccessAll))
                {
                    this.m_rac = TdbAccessRights.All;
                    return;
                }
                else if (name.Equals(XpiNames.DatabaseAccessNone))
                {
                    this.m_rac = TdbAccessRights.None;
                    return;
                }
                else if (name.Equals(XpiNames.DatabaseAccessSelected))
                {
                    this.m_rac = TdbAccessRights.Selected;
                    // The current state is passed on unchanged, so field and scope children of the
                    // selection element go into the same read list as direct children would.
                    DOMUtils.sinkChildren(node, this, arg);
                    return;
                }
                else if (name.Equals(XpiNames.DatabaseAccessField))
                {
                    // A missing nr attribute gives an empty string, and int.Parse then throws
                    // FormatException, as it does for any non-numeric value. Repeated numbers are
                    // added again, not merged.
                    this.m_rflds.Add(int.Parse(((XmlElement)node).GetAttribute(XpiNames.DatabaseAccessFieldNumber)));
                    return;
                }
                else if (name.Equals(XpiNames.DatabaseAccessScope))
                {
                    if (node.FirstChild != null)
                    {
                        // Only the first child node's value is taken. An empty scope element keeps
                        // the empty string that Clear set in Get.
                        this.m_rscope = node.FirstChild.Value;
                    }
                    return;
                }
            }
            else if (state == 2)
            { /* write access */
                if (name.Equals(XpiNames.DatabaseAccessAll))
                {
                    this.m_wac = TdbAccessRights.All;
                    return;
                }
                else if (name.Equals(XpiNames.DatabaseAccessNone))
                {
                    this.m_wac = TdbAccessRights.None;
                    return;
                }
                else if (name.Equals(XpiNames.DatabaseAccessSelected))
                {
                    this.m_wac = TdbAccessRights.Selected;
                    // Same recursion as on the read side: the write state is kept, so nested
                    // fields are added to the write list.
                    DOMUtils.sinkChildren(node, this, arg);
                    return;
                }
                else if (name.Equals(XpiNames.DatabaseAccessField))
                {
                    this.m_wflds.Add(int.Parse(((XmlElement)node).GetAttribute(XpiNames.DatabaseAccessFieldNumber)));
                    return;
                }
                else if (name.Equals(XpiNames.DatabaseAccessScope))
                {
                    if (node.FirstChild != null)
                    {
                        this.m_wscope = node.FirstChild.Value;
                    }
                    return;
                }
            }
        }

        private XmlElement writeAccessLevel(XmlDocument req, XmlElement elem, TdbAccessRights acc, ICollection<int> flds, string scope)
        {
            // Any value other than All or None is written as a selection. An empty field
            // collection gives an empty selection element, which the property docs equate with
            // None.
            if (acc == TdbAccessRights.All)
            {
                elem.AppendChild(req.CreateElement(XpiNames.DatabaseAccessAll));
            }
            else if (acc == TdbAccessRights.None)
            {
                elem.AppendChild(req.CreateElement(XpiNames.DatabaseAccessNone));
            }
            else
            {
                XmlElement seli = req.CreateElement(XpiNames.DatabaseAccessSelected);
                foreach (int fno in flds)
                {
                    XmlElement fel = req.CreateElement(XpiNames.DatabaseAccessField);
                    DOMUtils.setIntegerAttr(fel, XpiNames.DatabaseAccessFieldNumber, fno);
                    seli.AppendChild(fel);
                }
                elem.AppendChild(seli);
            }
            // The scope element is written only for a non-empty scope. Setting an empty scope
            // therefore sends no filter at all.
            if (scope.Length > 0)
            {
                XmlElement sel = req.CreateElement(XpiNames.DatabaseAccessScope);
                sel.AppendChild(req.CreateTextNode(scope));
                elem.AppendChild(sel);
            }
            return elem;
        }

        private TdbControlObject m_ob;
        private TdbAccessRights m_rac, m_wac;
        private List<int> m_rflds, m_wflds;
        private string m_rscope, m_wscope;
        private string m_db, m_ug;
        private bool m_dirty;
    }
}
