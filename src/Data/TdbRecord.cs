using System;
using System.Collections.Generic;
using System.Xml;
using TelraNo.Trip.Obsaria.Database;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Data {
    /// <summary>
    /// A record of a database: a head component with the record's own fields, and any number of
    /// named parts (components) with fields of their own.
    /// </summary>
    /// <remarks>
    /// A record is also a retrieval template: the fields added with <c>AddToTemplate</c> are the
    /// ones a fetch asks for, and with none every field is fetched. A record built from a
    /// database design knows the design's record name, part name and record number fields.
    /// <para>A record with no <c>RecordId</c> is new: <c>Commit</c> inserts it and then updates
    /// it.</para>
    /// </remarks>
    ///
    /// <seealso cref="TdbRecordSet"/>
    /// <seealso cref="TdbComponent"/>
    ///
    [CLSCompliant(true)]
    public class TdbRecord : TdbMessageProvider, DOMSink {
        /// <summary>
        /// The head at index 0, then the parts in record order.
        /// </summary>
        private TdbComponentVector m_components;
        private String m_database;
        private int m_id;
        private String m_name;
        private String m_tstamp;
        private int m_ordinal;
        private int m_fromSearchSet;
        private int m_rank;
        private int m_rawRank;
        private bool m_deleted;

        private TdbRecord m_template;
        private TdbDatabaseDesign m_design;
        private TdbFieldDesign m_ridField;
        private TdbFieldDesign m_pidField;
        private TdbFieldDesign m_recnrField;
        private List<TdbFieldTemplate> m_fieldTemplates;
        private TdbNlpInfo m_nlp;

        /// <summary>
        /// True while Get() waits for its reply: a RECORD element then replaces the contents.
        /// Otherwise a RECORD is the reply to a commit and brings the id, name and time stamp.
        /// </summary>
        private bool m_fetching;
        private bool m_found;

        /// <summary>
        /// An empty record, with no design. As a retrieval template it fetches every field.
        /// </summary>
        public TdbRecord(TdbSession session) : this(session, false) {
        }

        /// <summary>
        /// A record of the database the design describes.
        /// </summary>
        ///
        /// <param name="session">The session the record works in.</param>
        /// <param name="design">The database design.</param>
        /// <param name="createFields">
        /// Create an empty field in the head for each field of the design that is not a part field.
        /// </param>
        public TdbRecord(TdbSession session, TdbDatabaseDesign design, bool createFields) : this(session, false) {
            readDesign(design, createFields);
        }

        /// <summary>
        /// A record read from a fetch reply; deleted tells that the server reports it deleted.
        /// </summary>
        internal TdbRecord(TdbSession session, bool deleted) : base(session, TdbInterfaceType.ANY) {
            m_components = new TdbComponentVector();
            m_components.Add(new TdbComponent(this));
            m_components.Changed = false;
            m_database = "";
            m_name = "";
            m_tstamp = "";
            m_deleted = deleted;
            m_fieldTemplates = new List<TdbFieldTemplate>();
        }

        /// <summary>
        /// The head component, with the fields that are not in a part.
        /// </summary>
        public TdbComponent Head {
            get { return m_components[0]; }
        }

        /// <summary>
        /// The parts of the record, in record order, without the head.
        /// </summary>
        public IList<TdbComponent> Parts {
            get {
                List<TdbComponent> parts = new List<TdbComponent>();
                for (int i = 1; i < m_components.Count; i++) {
                    parts.Add(m_components[i]);
                }
                return parts.AsReadOnly();
            }
        }

        /// <summary>
        /// Adds a new part with the given name. The record must know its part name field.
        /// </summary>
        ///
        /// <exception cref="TdbException">
        /// If the name is empty or taken, or the record has no part name field.
        /// </exception>
        public TdbComponent CreatePart(String name) {
            TdbComponent part = new TdbComponent(this);
            part.Name = name;
            m_components.Add(part);
            return part;
        }

        /// <summary>
        /// Get or set the database the record lives in.
        /// </summary>
        public String Database {
            get { return m_database; }
            set { m_database = (value == null) ? "" : value; }
        }

        /// <summary>
        /// Get or set the record id. A value below 1 means the record is not yet committed.
        /// </summary>
        public int RecordId {
            get { return m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// Get or set the record name. When the record knows its record name field, the name is
        /// also written to that field of the head.
        /// </summary>
        public String RecordName {
            get { return m_name; }
            set {
                m_name = (value == null) ? "" : value;
                if (m_ridField != null) {
                    TdbField f = Head[m_ridField.Name];
                    if (f == null) {
                        f = Head.CreateField(m_ridField);
                    }
                    if (f.ValueCount == 0) {
                        f.AppendValue(m_name);
                    } else {
                        f.SetValue(0, m_name);
                    }
                }
            }
        }

        /// <summary>
        /// The position of the record in the set it was fetched from, or 0.
        /// </summary>
        public int Ordinal {
            get { return m_ordinal; }
            internal set { m_ordinal = value; }
        }

        /// <summary>
        /// The search set the record was fetched from, or 0.
        /// </summary>
        public int FromSearchSet {
            get { return m_fromSearchSet; }
            internal set { m_fromSearchSet = value; }
        }

        /// <summary>
        /// The relevance rank the fetch reported.
        /// </summary>
        public int Rank {
            get { return m_rank; }
        }

        public int RawRank {
            get { return m_rawRank; }
        }

        /// <summary>
        /// True when the server reported the record deleted, or after <c>Delete</c>.
        /// </summary>
        public bool IsDeleted {
            get { return m_deleted; }
        }

        /// <summary>
        /// The retrieval template the record was fetched with, or null.
        /// </summary>
        public TdbRecord Template {
            get { return m_template; }
        }

        /// <summary>
        /// The design the record was built from, or that of its template; null when neither has one.
        /// </summary>
        public TdbDatabaseDesign DatabaseDesign {
            get {
                if (m_design == null && m_template != null) {
                    return m_template.DatabaseDesign;
                }
                return m_design;
            }
        }

        /// <summary>
        /// The NLP extraction the next commit asks for.
        /// </summary>
        public TdbNlpInfo NlpInfo {
            get {
                if (m_nlp == null) {
                    m_nlp = new TdbNlpInfo(this);
                }
                return m_nlp;
            }
        }

        internal TdbRecord WriteableTemplate {
            set { m_template = value; }
        }

        internal int WriteableRank {
            set { m_rank = value; }
        }

        internal int WriteableRawRank {
            set { m_rawRank = value; }
        }

        internal void SetTimeStamp(String tstamp) {
            m_tstamp = (tstamp == null) ? "" : tstamp;
        }

        internal TdbFieldDesign RecordNameField {
            set { m_ridField = value; }
        }

        internal TdbFieldDesign PartNameField {
            set { m_pidField = value; }
        }

        internal TdbFieldDesign RecordNumberField {
            set { m_recnrField = value; }
        }

        internal TdbFieldDesign ReadableRecordNameField {
            get { return m_ridField; }
        }

        internal TdbFieldDesign ReadablePartNameField {
            get { return m_pidField; }
        }

        internal TdbFieldDesign ReadableRecordNumberField {
            get { return m_recnrField; }
        }

        internal bool IsXmlRecord {
            get { return this is TdbXmlRecord || (m_design != null && m_design.IsXmlEnabled); }
        }

        internal bool IsGraphRecord {
            get { return this is TdbGraphRecord || (m_design != null && m_design.IsGraph); }
        }

        /// <summary>
        /// Request and reply names of <c>Get</c>; subclasses fetch through other messages.
        /// </summary>
        internal virtual String FetchRequest {
            get { return XpiNames.FetchRequest; }
        }

        internal virtual String FetchResponse {
            get { return XpiNames.FetchResponse; }
        }

        /// <summary>
        /// Fetches the record with <c>RecordId</c> from <c>Database</c>, through its template if it
        /// has one, and replaces the contents with it.
        /// </summary>
        ///
        /// <exception cref="TdbException">
        /// If no database or id is set, the record does not exist, or the request fails.
        /// </exception>
        public void Get() {
            if (m_database.Length == 0 || m_id < 1) {
                throw new TdbException(TdbError.INVALID_ARGUMENT, "The record has no database or record id.");
            }
            TdbRecord template = (m_template != null) ? m_template : this;
            template.OnBeforeGet();

            XmlDocument req = DOMUtils.createRequest(Session, FetchRequest);
            XmlElement root = req.DocumentElement;
            root.AppendChild(createDomain(req, false));
            root.AppendChild(createFormat(req, TdbDataFormat.RAW));
            root.AppendChild(template.createModel(req, true));
            template.OnGet(req);

            m_fetching = true;
            m_found = false;
            try {
                xmlTransaction(req, FetchResponse, this, this);
            } finally {
                m_fetching = false;
            }
            if (!m_found) {
                throw new TdbException(TdbError.INVALID_ARGUMENT, "Record " + m_id + " not found in " + m_database + ".");
            }
        }

        /// <summary>
        /// Inserts the record when it has no record id, and otherwise writes its changes.
        /// </summary>
        ///
        /// <exception cref="TdbException">
        /// If no database is set, the session is not physical, or the server refuses the change.
        /// </exception>
        public virtual void Commit() {
            Session.validate(TdbInterfaceType.PHYSICAL);
            if (m_database.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT, "The record has no database.");
            }
            OnBeforeCommit();
            if (m_id < 1) {
                try {
                    XmlDocument req = DOMUtils.createRequest(Session, XpiNames.InsertRequest);
                    XmlElement tgt = req.CreateElement(XpiNames.InsertTarget);
                    tgt.SetAttribute(XpiNames.Database, m_database);
                    req.DocumentElement.AppendChild(tgt);
                    req.DocumentElement.AppendChild(makeInsertRecord(req));
                    xmlTransaction(req, XpiNames.InsertResponse, this, this);
                } finally {
                    Session.UploadSink.Clear();
                }
                committed();
            } else {
                update(null);
            }
        }

        /// <summary>
        /// Writes the changes of a committed record and has the server bring the record's hits in
        /// its search set up to date.
        /// </summary>
        public void Synch() {
            Session.validate(TdbInterfaceType.PHYSICAL);
            if (m_database.Length == 0 || m_id < 1) {
                throw new TdbException(TdbError.INVALID_ARGUMENT, "The record is not committed.");
            }
            update(XpiNames.UpdateOperationSynchronize);
        }

        /// <summary>
        /// Deletes the record on the server.
        /// </summary>
        public virtual void Delete() {
            Session.validate(TdbInterfaceType.PHYSICAL);
            if (m_database.Length == 0 || m_id < 1) {
                throw new TdbException(TdbError.INVALID_ARGUMENT, "The record is not committed.");
            }
            XmlDocument req = DOMUtils.createRequest(Session, XpiNames.DeleteRequest);
            req.DocumentElement.AppendChild(createDomain(req, true));
            xmlTransaction(req, XpiNames.DeleteResponse, this);
            m_deleted = true;
        }

        /// <summary>
        /// Adds a field to fetch, with the entire value, when the record is a retrieval template.
        /// </summary>
        public void AddToTemplate(String fieldName) {
            AddToTemplate(new TdbFieldTemplate(fieldName));
        }

        /// <summary>
        /// Adds a field to fetch as the template (or rendition) describes; a field already in the
        /// template is replaced.
        /// </summary>
        public void AddToTemplate(TdbFieldTemplate template) {
            if (template == null || template.Name == null || template.Name.Trim().Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            template.NormalizeNames();
            m_fieldTemplates.RemoveAll(t => t.FQName == template.FQName);
            m_fieldTemplates.Add(template);
        }

        /// <summary>
        /// The FORMAT element of a fetch.
        /// </summary>
        internal static XmlElement createFormat(XmlDocument req, TdbDataFormat fmt) {
            XmlElement el = req.CreateElement(XpiNames.FetchFormat);
            switch (fmt) {
                case TdbDataFormat.TFORM: el.SetAttribute(XpiNames.Type, XpiNames.FetchFormatTypeTform); break;
                case TdbDataFormat.ELEMENT: el.SetAttribute(XpiNames.Type, XpiNames.FetchFormatTypeElement); break;
                default: el.SetAttribute(XpiNames.Type, XpiNames.FetchFormatTypeRaw); break;
            }
            return el;
        }

        /// <summary>
        /// The MODEL element of a fetch through this template: one FIELD per template field, with
        /// its fetch type as a number, size hint, fetch option and rendition. typed asks for the
        /// field types, which the reply needs to be read into records.
        /// </summary>
        internal XmlElement createModel(XmlDocument req, bool typed) {
            XmlElement model = req.CreateElement(XpiNames.FetchModel);
            DOMUtils.setBooleanAttr(model, XpiNames.FetchModelTypes, typed);
            if (m_fieldTemplates.Count == 0) {
                return model;
            }
            XmlElement fields = req.CreateElement(XpiNames.FetchModelFields);
            model.AppendChild(fields);
            foreach (TdbFieldTemplate t in m_fieldTemplates) {
                XmlElement f = req.CreateElement(XpiNames.FetchModelField);
                // Names qualified by a database need a server that reads them.
                bool qualified = !String.IsNullOrEmpty(t.BaseName)
                    && Session.SupportsFeature(TdbTripFeature.FQNameTemplateRetrieval);
                f.SetAttribute(XpiNames.Name, qualified ? t.FQName : t.Name);
                DOMUtils.setIntegerAttr(f, XpiNames.Type, (int)t.FetchType);
                if (t.SizeHint > 0) {
                    DOMUtils.setIntegerAttr(f, XpiNames.FetchSizeGuideline, t.SizeHint);
                }
                if (t.FieldFetchOption != TdbFieldFetchOption.Always) {
                    DOMUtils.setIntegerAttr(f, XpiNames.FetchModelFetchOption, (int)t.FieldFetchOption);
                }
                TdbRendition r = t as TdbRendition;
                if (r != null && r.TdbRenditionType != TdbRenditionType.DefaultRendition) {
                    DOMUtils.setBooleanAttr(f, r.RenditionType, true);
                    TdbHighlightRendition h = r as TdbHighlightRendition;
                    if (h != null && h.TextFieldName.Length > 0) {
                        f.SetAttribute(XpiNames.HighlightSourceField, h.TextFieldName);
                    }
                    if (r.FilenameFieldName.Length > 0) {
                        f.SetAttribute(XpiNames.FetchFilenameField, r.FilenameFieldName);
                    }
                }
                fields.AppendChild(f);
            }
            return model;
        }

        /// <summary>
        /// Hook run before a fetch through this template is built.
        /// </summary>
        internal virtual void OnBeforeGet() {
        }

        /// <summary>
        /// Hook run after the MODEL of a fetch through this template was added; it may add more to
        /// the request.
        /// </summary>
        internal virtual void OnGet(XmlDocument req) {
        }

        /// <summary>
        /// Hook run by <c>Commit</c> before the request is built, to check and complete the record.
        /// </summary>
        internal virtual void OnBeforeCommit() {
        }

        /// <summary>
        /// The RECORD element of an insert: every field of the head and of each part.
        /// </summary>
        internal XmlElement makeInsertRecord(XmlDocument req) {
            XmlElement rec = req.CreateElement(XpiNames.InsertRecord);
            appendFields(req, rec, Head, false, false);
            for (int i = 1; i < m_components.Count; i++) {
                TdbComponent part = m_components[i];
                if (part.ClearOnCommit) {
                    continue;
                }
                XmlElement el = req.CreateElement(XpiNames.InsertRecordPart);
                el.SetAttribute(XpiNames.Name, part.Name);
                appendFields(req, el, part, false, false);
                rec.AppendChild(el);
            }
            appendNlp(req, rec, false);
            return rec;
        }

        /// <summary>
        /// The VALUES element of an update: the changed fields of the head, and for each part that
        /// changed a PART element. A part is named by its number once it has one, and otherwise
        /// by its name before any rename; DELETE="T" removes a part marked ClearOnCommit.
        /// </summary>
        internal XmlElement makeUpdateValues(XmlDocument req) {
            XmlElement values = req.CreateElement(XpiNames.UpdateValues);
            appendFields(req, values, Head, true, true);
            for (int i = 1; i < m_components.Count; i++) {
                TdbComponent part = m_components[i];
                XmlElement el = req.CreateElement(XpiNames.UpdateValuesPart);
                if (part.Id > 0) {
                    DOMUtils.setIntegerAttr(el, XpiNames.Number, part.Id);
                }
                el.SetAttribute(XpiNames.Name, part.OldPartName != null ? part.OldPartName : part.Name);
                if (part.ClearOnCommit) {
                    if (part.Id < 1) {
                        continue;
                    }
                    DOMUtils.setBooleanAttr(el, XpiNames.Delete, true);
                } else {
                    appendFields(req, el, part, true, part.Id > 0);
                    if (!el.HasChildNodes) {
                        continue;
                    }
                }
                values.AppendChild(el);
            }
            appendNlp(req, values, true);
            return values;
        }

        /// <summary>
        /// Checks a new part name: it must not be empty nor the name of another part.
        /// </summary>
        internal void checkPartName(String name) {
            if (name == null || name.Trim().Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT, "A part needs a name.");
            }
            for (int i = 1; i < m_components.Count; i++) {
                if (String.Equals(m_components[i].Name, name.Trim(), StringComparison.OrdinalIgnoreCase)) {
                    throw new TdbException(TdbError.INVALID_ARGUMENT, "The record already has a part named " + name.Trim() + ".");
                }
            }
        }

        /// <summary>
        /// Binds the record to a design: its database, the name, part name and record number
        /// fields, and with createFields an empty head field for each field that is not a part
        /// field.
        /// </summary>
        internal void readDesign(TdbDatabaseDesign design, bool createFields) {
            if (design == null) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            m_design = design;
            Database = design.Name;
            foreach (TdbFieldDesign fd in design.Fields) {
                if (fd.IsRecordNameField || fd.Name.Equals(design.RecordNameField, StringComparison.OrdinalIgnoreCase)) {
                    m_ridField = fd;
                }
                if (fd.IsPartNameField || fd.Name.Equals(design.PartNameField, StringComparison.OrdinalIgnoreCase)) {
                    m_pidField = fd;
                }
                if (fd.IsRecordNumberField || fd.Name.Equals(design.RecordNumberField, StringComparison.OrdinalIgnoreCase)) {
                    m_recnrField = fd;
                }
                if (createFields && !fd.IsPartField) {
                    Head.CreateField(fd);
                }
            }
        }

        /// <summary>
        /// Opens the server stream of a streamed string field and learns its size.
        /// </summary>
        internal void StartFieldInputStream(TdbStringField f) {
            XmlDocument req = DOMUtils.createRequest(Session, XpiNames.StreamRequest);
            XmlElement root = req.DocumentElement;
            root.SetAttribute(XpiNames.Operation, "START_FIELD_INPUT_STREAM");
            root.SetAttribute(XpiNames.Database, f.StreamBase);
            DOMUtils.setIntegerAttr(root, XpiNames.StreamRecordId, f.StreamRid);
            DOMUtils.setIntegerAttr(root, XpiNames.StreamPartId, f.StreamPart);
            root.SetAttribute(XpiNames.Name, f.Name);
            DOMUtils.setIntegerAttr(root, XpiNames.StreamBlockSize, f.BlockSize);
            xmlTransaction(req, XpiNames.StreamResponse, this, new StreamSink(f, Session), null, true);
        }

        /// <summary>
        /// Reads the next block of a streamed string field into the field.
        /// </summary>
        internal void ReadFieldInputStream(TdbStringField f) {
            if (f.StreamId.Length == 0) {
                StartFieldInputStream(f);
            }
            XmlDocument req = DOMUtils.createRequest(Session, XpiNames.StreamRequest);
            XmlElement root = req.DocumentElement;
            root.SetAttribute(XpiNames.Operation, "GET_FIELD_INPUT_STREAM");
            root.SetAttribute(XpiNames.Id, f.StreamId);
            DOMUtils.setIntegerAttr(root, XpiNames.StreamBlockSize, f.BlockSize);
            StreamSink sink = new StreamSink(f, Session);
            xmlTransaction(req, XpiNames.StreamResponse, this, sink);
            // A reply without a block ends the stream.
            if (!sink.m_block) {
                f.AppendFromStream(null, true);
            }
        }

        /// <summary>
        /// Closes the server stream of a string field; nothing to do if it was never opened.
        /// </summary>
        internal void CloseFieldInputStream(TdbStringField f) {
            if (f.StreamId.Length == 0) {
                return;
            }
            XmlDocument req = DOMUtils.createRequest(Session, XpiNames.StreamRequest);
            XmlElement root = req.DocumentElement;
            root.SetAttribute(XpiNames.Operation, "CLOSE_FIELD_INPUT_STREAM");
            root.SetAttribute(XpiNames.Id, f.StreamId);
            f.StreamId = "";
            xmlTransaction(req, XpiNames.StreamResponse, this);
        }

        // Implementation of DOMSink
        public void sinkNode(XmlNode node, Object arg) {
            String typ = node.Name;

            if (typ.Equals(XpiNames.FetchResponseRecord)) {
                if (m_fetching) {
                    // A fetched record replaces everything the record held.
                    m_found = true;
                    m_components = new TdbComponentVector();
                    m_components.Add(new TdbComponent(this));
                    m_components.Changed = false;
                    m_deleted = DOMUtils.getBooleanAttr(node, XpiNames.FetchResponseDeleted, false);
                    m_rank = DOMUtils.getIntegerAttr(node, XpiNames.Rank, 0);
                    m_rawRank = DOMUtils.getIntegerAttr(node, XpiNames.RawRank, 0);
                }
                readHeader(node);
                if (m_fetching) {
                    DOMUtils.sinkChildren(node, this, null);
                } else {
                    numberParts(node);
                }
                return;
            }

            if (typ.Equals(XpiNames.FetchResponseField)) {
                readField(node, (arg is TdbComponent) ? (TdbComponent)arg : Head);
                return;
            }

            if (typ.Equals(XpiNames.FetchResponsePart)) {
                TdbComponent part = new TdbComponent(this);
                part.PartNumber = DOMUtils.getIntegerAttr(node, XpiNames.Number, 0);
                String name = DOMUtils.getStringAttr(node, XpiNames.Name);
                part.PartName = (name == null) ? "" : name;
                m_components.Add(part);
                m_components.Changed = false;
                DOMUtils.sinkChildren(node, this, part);
            }
        }

        #region Implementation

        /// <summary>
        /// Writes the changes of a committed record; op is null for a plain update.
        /// </summary>
        private void update(String op) {
            try {
                XmlDocument req = DOMUtils.createRequest(Session, XpiNames.UpdateRequest);
                XmlElement root = req.DocumentElement;
                if (op != null) {
                    root.SetAttribute(XpiNames.Operation, op);
                    if (m_fromSearchSet > 0) {
                        DOMUtils.setIntegerAttr(root, XpiNames.UpdateSynchSet, m_fromSearchSet);
                    }
                }
                root.AppendChild(createDomain(req, true));
                root.AppendChild(makeUpdateValues(req));
                xmlTransaction(req, XpiNames.UpdateResponse, this, this);
            } finally {
                // The streams of a commit go with it, whether it succeeds or fails.
                Session.UploadSink.Clear();
            }
            committed();
        }

        /// <summary>
        /// After a commit: parts marked ClearOnCommit are gone and every field is unchanged.
        /// </summary>
        private void committed() {
            for (int i = m_components.Count - 1; i > 0; i--) {
                if (m_components[i].ClearOnCommit) {
                    m_components.RemoveAt(i);
                }
            }
            foreach (TdbComponent c in m_components) {
                c.ClearChanges();
            }
            m_components.Changed = false;
        }

        /// <summary>
        /// The DOMAIN that addresses this record; withStamp adds the time stamp, so that the
        /// server refuses a change to a record changed since it was read.
        /// </summary>
        private XmlElement createDomain(XmlDocument req, bool withStamp) {
            XmlElement dom = req.CreateElement(XpiNames.FetchDomain);
            XmlElement el = req.CreateElement(XpiNames.FetchDomainRecords);
            el.SetAttribute(XpiNames.Database, m_database);
            DOMUtils.setIntegerAttr(el, XpiNames.Id, m_id);
            if (withStamp && m_tstamp.Length > 0) {
                el.SetAttribute(XpiNames.FetchResponseTimeStamp, m_tstamp);
            }
            dom.AppendChild(el);
            return dom;
        }

        /// <summary>
        /// Appends the FIELD elements of a component; changedOnly leaves out unchanged fields.
        /// </summary>
        private void appendFields(XmlDocument req, XmlElement parent, TdbComponent c, bool update, bool changedOnly) {
            foreach (TdbField f in c.Fields) {
                if (changedOnly && !f.Changed) {
                    continue;
                }
                XmlElement el = f.serialize(Session, req, update);
                if (el != null) {
                    parent.AppendChild(el);
                }
            }
        }

        private void appendNlp(XmlDocument req, XmlElement parent, bool update) {
            if (m_nlp != null) {
                XmlElement el = m_nlp.serialize(Session, req, update);
                if (el != null) {
                    parent.AppendChild(el);
                }
            }
        }

        private void readHeader(XmlNode node) {
            String s = DOMUtils.getStringAttr(node, XpiNames.Database);
            if (s != null && s.Length > 0) {
                m_database = s;
            }
            m_id = DOMUtils.getIntegerAttr(node, XpiNames.Id, m_id);
            s = DOMUtils.getStringAttr(node, XpiNames.Name);
            if (s != null) {
                m_name = s;
            }
            s = DOMUtils.getStringAttr(node, XpiNames.FetchResponseTimeStamp);
            if (s != null) {
                m_tstamp = s;
            }
        }

        /// <summary>
        /// Gives the parts a commit created the numbers the server reports for them by name.
        /// </summary>
        private void numberParts(XmlNode node) {
            foreach (XmlNode p in node.ChildNodes) {
                if (p.Name != XpiNames.FetchResponsePart) {
                    continue;
                }
                String name = DOMUtils.getStringAttr(p, XpiNames.Name);
                for (int i = 1; i < m_components.Count; i++) {
                    TdbComponent part = m_components[i];
                    if (part.Id == 0 && String.Equals(part.Name, name, StringComparison.OrdinalIgnoreCase)) {
                        part.PartNumber = DOMUtils.getIntegerAttr(p, XpiNames.Number, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Makes a field of a fetched FIELD element and adds it to the component. The type comes
        /// from the element, else from the design, else from the kind of its values.
        /// </summary>
        private void readField(XmlNode node, TdbComponent c) {
            String name = DOMUtils.getStringAttr(node, XpiNames.Name);
            if (name == null || name.Length == 0) {
                return;
            }
            TdbFieldType type = (TdbFieldType)DOMUtils.getIntegerAttr(node, XpiNames.Type, 0);
            if (type == TdbFieldType.UnknownField && DatabaseDesign != null) {
                TdbFieldDesign fd = DatabaseDesign.GetFieldByName(name);
                if (fd != null) {
                    type = fd.TypeId;
                }
            }
            if (type == TdbFieldType.UnknownField) {
                XmlNode first = node.FirstChild;
                String kind = (first == null) ? "" : first.Name;
                if (kind == XpiNames.FetchResponseParagraph) {
                    type = TdbFieldType.TextField;
                } else if (kind == XpiNames.FetchResponseBlob || kind == XpiNames.FetchResponseRendition) {
                    type = TdbFieldType.StringField;
                } else {
                    type = TdbFieldType.PhraseField;
                }
            }

            TdbRecord template = (m_template != null) ? m_template : this;
            TdbFieldTemplate tmpl = template.findTemplate(name);
            if (tmpl == null) {
                tmpl = new TdbFieldTemplate(name);
            }
            int size = DOMUtils.getIntegerAttr(node, XpiNames.FetchResponseValueSize, 0);
            TdbField field;
            switch (type) {
                case TdbFieldType.TextField: field = new TdbTextField(Session, tmpl, size); break;
                case TdbFieldType.StringField: field = new TdbStringField(this, tmpl, size); break;
                case TdbFieldType.IntegerField: field = new TdbIntegerField(tmpl, size); break;
                case TdbFieldType.NumberField: field = new TdbNumberField(tmpl, size); break;
                case TdbFieldType.DateField: field = new TdbDateField(tmpl, size); break;
                case TdbFieldType.TimeField: field = new TdbTimeField(tmpl, size); break;
                default: field = new TdbPhraseField(tmpl, size); break;
            }
            c[name] = field;
            DOMUtils.sinkChildren(node, field, null);
            if (field is TdbStructuredField && DOMUtils.getBooleanAttr(node, XpiNames.FetchResponsePartial, false)) {
                ((TdbStructuredField)field).SetPartial(true);
            }
        }

        private TdbFieldTemplate findTemplate(String name) {
            foreach (TdbFieldTemplate t in m_fieldTemplates) {
                if (String.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)) {
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads STREAM_RES: the stream id and size after a start, a BLOCK after a read.
        /// </summary>
        class StreamSink : DOMSink {
            private TdbStringField m_field;
            private Base64 m_codec;
            internal bool m_block;

            internal StreamSink(TdbStringField field, TdbSession session) {
                m_field = field;
                m_codec = session.Base64;
            }

            public void sinkNode(XmlNode node, Object arg) {
                if (node.Name.Equals(XpiNames.StreamResponse)) {
                    m_field.StreamId = DOMUtils.getStringAttr(node, XpiNames.Id) ?? "";
                    m_field.StreamSize = DOMUtils.getIntegerAttr(node, XpiNames.StreamSize, -1);
                } else if (node.Name.Equals(XpiNames.StreamBlock)) {
                    m_block = true;
                    bool more = DOMUtils.getBooleanAttr(node, XpiNames.StreamMoreBlocks, false);
                    String text = DOMUtils.getField(node);
                    byte[] data = (text.Trim().Length > 0) ? m_codec.decode(text) : null;
                    m_field.AppendFromStream(data, !more);
                }
            }
        }

        #endregion
    }
}
