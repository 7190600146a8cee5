/*
 * Keeps a local copy of one database's design (general properties, text separators, integrity
 * rules, fields and field groups) and exchanges it with the server as XML requests built with
 * DOMUtils and sent through xmlTransaction. Get calls init to empty everything, then the response
 * comes back through sinkNode, which walks the XML in numbered stages: 0 for top-level elements, 1
 * for general properties, 2 for fields, 3 for integrity rules and 4 for field groups. Setters mark
 * the design dirty, and Put sends the whole design only while it is dirty, then clears the flag;
 * writeGeneralProperties builds the GENERAL element that Put and PutProperties share. Most other
 * methods act on the named database on the server directly (rename, copy, delete, index, load,
 * compress, foreign keys) using ControlObject.Name, so a name must be set or loaded first.
 */
namespace TelraNo.Trip.Obsaria.Database {
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using TelraNo.Trip.Obsaria.Control;
    using TelraNo.Trip.Obsaria.Session;
    using TelraNo.Trip.Obsaria.Utils;

    /// <summary>
    /// The class is its own DOMSink: most transactions below pass this object as the sink, so the
    /// server's reply is handed to sinkNode and written into the private fields.
    /// </summary>
    [CLSCompliant(true)]
    public class TdbDatabaseDesign : TdbSerializableObject, DOMSink {
        /// <summary>
        /// Starts from a new TdbControlObject, so Name and Owner hold whatever that object starts
        /// with until Get or the Name setter fills them.
        /// </summary>
        public TdbDatabaseDesign(TdbSession session) : this(session, new TdbControlObject()) { }
        /// <summary>
        /// The lists and the separator object are created before init runs, because init calls
        /// Clear on each of them and reads Session.DefaultQueueName from the session the base
        /// constructor stored. m_dirty starts false, so Put and PutProperties do nothing until a
        /// setter has run.
        /// </summary>
        public TdbDatabaseDesign(TdbSession session, TdbControlObject ob) : base(session, TdbInterfaceType.PHYSICAL, ob) {
            this.m_oforms = new TdbOutputFormatList(session);
            this.m_eforms = new TdbEntryFormList(session);
            this.m_fields = new List<TdbFieldDesign>();
            this.m_fieldGroups = new List<TdbFieldGroupDesign>();
            this.m_rules = new List<TdbIntegrityRule>();
            this.m_ts = new TdbTextSeparators();
            this.m_dirty = false;
            this.m_isOwner = false;
            this.init();
        }

        /// <summary>
        /// Set only by sinkNode, from the OWNER element's VALUE attribute being exactly "T"; it
        /// stays false until a reply carries OWNER.
        /// </summary>
        public bool IsOwner { get { return this.m_isOwner; } }

        /// <summary>
        /// The name is kept in the control object, and most server calls send ControlObject.Name as
        /// NAME. Setting it here changes only the local design and marks it dirty; Rename is the
        /// call that sends RENAME to the server.
        /// </summary>
        public string Name {
            get {
                return this.ControlObject.Name;
            }
            set {
                this.ControlObject.Name = value;
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// Read-only here; sinkNode copies it from the OWNER element's text.
        /// </summary>
        public string OwnerName { get { return this.ControlObject.Owner; } }

        /// <summary>
        /// Filled from the COUNT element by int.Parse and reset to 0 by init, so it shows the count
        /// as of the last reply that carried COUNT.
        /// </summary>
        public int RecordCount {
            get {
                return this.m_count;
            }
        }

        public int FieldCount {
            get {
                return this.m_fields.Count;
            }
        }

        public int FieldGroupCount {
            get {
                return this.m_fieldGroups.Count;
            }
        }

        /// <summary>
        /// Builds a new list of new TdbFieldDesign objects made from the stored ones. Adding to or
        /// removing from the returned list leaves m_fields unchanged; write changes back through
        /// this setter or an indexer.
        /// </summary>
        public IList<TdbFieldDesign> Fields {
            get {
                List<TdbFieldDesign> temp = new List<TdbFieldDesign>();
                foreach (TdbFieldDesign tmp in this.m_fields) {
                    temp.Add(new TdbFieldDesign(tmp));
                }
                return temp;
            }
            // Clears the stored list first, then builds a new TdbFieldDesign from each given one,
            // so the caller's objects are not kept. An empty list leaves the design with no fields
            // and still marks it dirty.
            set {
                this.m_fields.Clear();
                foreach (TdbFieldDesign field in value) {
                    this.m_fields.Add(new TdbFieldDesign(field));
                }
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// Works like Fields: the getter hands out new objects in a new list, and the setter
        /// replaces m_fieldGroups with new objects built from the given ones and marks the design
        /// dirty.
        /// </summary>
        public IList<TdbFieldGroupDesign> FieldGroups {
            get {
                List<TdbFieldGroupDesign> temp = new List<TdbFieldGroupDesign>();
                foreach (TdbFieldGroupDesign tmp in this.m_fieldGroups) {
                    temp.Add(new TdbFieldGroupDesign(tmp));
                }
                return temp;
            }
            set {
                this.m_fieldGroups.Clear();
                foreach (TdbFieldGroupDesign fieldGroup in value) {
                    this.m_fieldGroups.Add(new TdbFieldGroupDesign(fieldGroup));
                }
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// Matches on the field's Number, not on its position. With fields numbered 3 and 7,
        /// this[1] returns null while this[7] returns a new object made from the second field.
        /// </summary>
        public TdbFieldDesign this[int ix] {
            get {
                foreach (TdbFieldDesign fldd in this.m_fields) {
                    if (fldd.Number == ix) {
                        return new TdbFieldDesign(fldd);
                    }
                }
                return null;
            }
            // Copies the given values into the stored field with that Number. If no field has the
            // number, nothing changes and m_dirty keeps its old value.
            set {
                foreach (TdbFieldDesign fldd in this.m_fields) {
                    if (fldd.Number == ix) {
                        fldd.CopyFrom(value);
                        this.m_dirty = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Compares the upper-cased name with no trimming, so "title" finds "TITLE" but " title"
        /// does not; GetFieldByName trims both sides instead. A null name throws from ToUpper.
        /// </summary>
        public TdbFieldDesign this[string name] {
            get {
                string uppname = name.ToUpper();
                foreach (TdbFieldDesign fldd in this.m_fields) {
                    if (fldd.Name.ToUpper().Equals(uppname)) {
                        return new TdbFieldDesign(fldd);
                    }
                }
                return null;
            }
            set {
                string uppname = name.ToUpper();
                foreach (TdbFieldDesign fldd in this.m_fields) {
                    if (fldd.Name.ToUpper().Equals(uppname)) {
                        fldd.CopyFrom(value);
                        this.m_dirty = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Holds both outgoing rules and the ones AddForeignKey adds (IsOutgoing false). Put and
        /// PutProperties send only outgoing rules, so a rule set here with IsOutgoing false is kept
        /// locally but never sent.
        /// </summary>
        public IList<TdbIntegrityRule> IntegrityRules {
            get {
                List<TdbIntegrityRule> temp = new List<TdbIntegrityRule>();
                foreach (TdbIntegrityRule tmp in this.m_rules) {
                    temp.Add(new TdbIntegrityRule(tmp));
                }
                return temp;
            }
            set {
                this.m_rules.Clear();
                foreach (TdbIntegrityRule rule in value) {
                    this.m_rules.Add(new TdbIntegrityRule(rule));
                }
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// The getter returns a new TdbTextSeparators built from m_ts, while the setter copies into
        /// the instance held here. Put sends the separators only when m_ts reports Dirty.
        /// </summary>
        public TdbTextSeparators IndexingRules {
            get {
                return new TdbTextSeparators(this.m_ts);
            }
            set {
                this.m_ts.CopyFrom(value);
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// BAF, BIF and VIF names are written by writeGeneralProperties only when they are
        /// non-empty, so setting one to "" leaves the element out of the request.
        /// </summary>
        public string BafFile {
            get {
                return this.m_bafFile;
            }
            set {
                this.m_bafFile = value;
                this.m_dirty = true;
            }
        }

        public string BifFile {
            get {
                return this.m_bifFile;
            }
            set {
                this.m_bifFile = value;
                this.m_dirty = true;
            }
        }

        public string VifFile {
            get {
                return this.m_vifFile;
            }
            set {
                this.m_vifFile = value;
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// Unlike the BAF, BIF and VIF names, LOG is always written, even when empty.
        /// </summary>
        public string LogFile {
            get {
                return this.m_logFile;
            }
            set {
                this.m_logFile = value;
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// Sent and read as the SEARCH element.
        /// </summary>
        public string WordChars {
            get {
                return this.m_wordChars;
            }
            set {
                this.m_wordChars = value;
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// Sent and read as LOAD_ASE_PRE; AsePostCommit below uses LOAD_ASE_POST.
        /// </summary>
        public string AsePreCommit {
            get {
                return this.m_baffitAsePre;
            }
            set {
                this.m_baffitAsePre = value;
                this.m_dirty = true;
            }
        }

        public string AsePostCommit {
            get {
                return this.m_baffitAsePost;
            }
            set {
                this.m_baffitAsePost = value;
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// Sent and read as the PID element.
        /// </summary>
        public string PartNameField {
            get {
                return this.m_pidField;
            }
            set {
                this.m_pidField = value;
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// True for any non-empty name. init sets "", so a new design reports false.
        /// </summary>
        public bool HasPartNameField {
            get {
                return this.m_pidField.Length > 0;
            }
        }

        public string CharacterSet {
            get {
                return this.m_charSet;
            }
            set {
                this.m_charSet = value;
                this.m_dirty = true;
            }
        }

        public string FoldingClass {
            get {
                return this.m_foldingClass;
            }
            set {
                this.m_foldingClass = value;
                this.m_dirty = true;
            }
        }

        public string Language {
            get {
                return this.m_language;
            }
            set {
                this.m_language = value;
                this.m_dirty = true;
            }
        }

        public string ApplicationId {
            get {
                return this.m_applId;
            }
            set {
                this.m_applId = value;
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// Sent and read as REPORT.
        /// </summary>
        public string DefaultOutputFormat {
            get {
                return this.m_outputFormat;
            }
            set {
                this.m_outputFormat = value;
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// Sent and read as EFORM.
        /// </summary>
        public string DefaultEntryForm {
            get {
                return this.m_entryForm;
            }
            set {
                this.m_entryForm = value;
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// Sent and read as the RID element.
        /// </summary>
        public string RecordNameField {
            get {
                return this.m_ridField;
            }
            set {
                this.m_ridField = value;
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// True for any non-empty name; "" after init.
        /// </summary>
        public bool HasRecordNameField {
            get {
                return this.m_ridField.Length > 0;
            }
        }

        /// <summary>
        /// Sent and read as the RECNR element.
        /// </summary>
        public string RecordNumberField {
            get {
                return this.m_counterField;
            }
            set {
                this.m_counterField = value;
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// True for any non-empty name; "" after init.
        /// </summary>
        public bool HasRecordNumberField {
            get {
                return this.m_counterField.Length > 0;
            }
        }

        /// <summary>
        /// Sent and read as COMMENT.
        /// </summary>
        public string Description {
            get {
                return this.m_comment;
            }
            set {
                this.m_comment = value;
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// init sets this to Session.DefaultQueueName rather than "", so a new design sends the
        /// session's default queue in SUB_QUE.
        /// </summary>
        public string SubmitQueue {
            get {
                return this.m_submitQueue;
            }
            set {
                this.m_submitQueue = value;
                this.m_dirty = true;
            }
        }

        public string AsePreSubmit {
            get {
                return this.m_submitAsePre;
            }
            set {
                this.m_submitAsePre = value;
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// Read-only here, yet writeGeneralProperties still sends SUB_ASE_POST, so the value Get
        /// read goes back unchanged on Put.
        /// </summary>
        public string AsePostSubmit {
            get {
                return this.m_submitAsePost;
            }
        }

        /// <summary>
        /// LastUpdate and LastIndex are text from the LAST_UPDATE and LAST_INDEX elements; they are
        /// not sent back by Put.
        /// </summary>
        public string LastUpdate {
            get {
                return this.m_lastUpdate;
            }
        }

        public string LastIndex {
            get {
                return this.m_lastIndex;
            }
        }

        /// <summary>
        /// Sent and read as the CONTAINER element.
        /// </summary>
        public string ClassificationScheme {
            get {
                return this.m_container;
            }
            set {
                this.m_container = value;
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// XML, graph and connector modes exclude each other when one is turned on: setting true
        /// clears the other two, while setting false touches only this flag.
        /// </summary>
        public bool IsXmlEnabled {
            get {
                return this.m_xmlEnabled;
            }
            set {
                this.m_xmlEnabled = value;
                this.m_dirty = true;
                if (value) {
                    this.m_graphEnabled = false;
                    this.m_connectorEnabled = false;
                }
            }
        }

        /// <summary>
        /// The feature check runs only when turning graph mode on, and it throws before any field
        /// changes; turning it off never throws.
        /// </summary>
        public bool IsGraph {
            get {
                return this.m_graphEnabled;
            }
            set {
                if (value && !Session.SupportsFeature(TdbTripFeature.GraphDatabases))
                    throw new TdbException(TdbError.UNSUPPORTED, "Creation of graph databases requires a newer version of TRIPsystem.");
                this.m_graphEnabled = value;
                this.m_dirty = true;
                if (value) {
                    this.m_connectorEnabled = false;
                    this.m_xmlEnabled = false;
                }
            }
        }

        /// <summary>
        /// Same pattern as IsGraph: the feature check applies only to turning on, and a true value
        /// clears graph and XML mode.
        /// </summary>
        public bool IsConnectorDatabase {
            get {
                return this.m_connectorEnabled;
            }
            set {
                if (value && !Session.SupportsFeature(TdbTripFeature.ConnectorDatabases))
                    throw new TdbException(TdbError.UNSUPPORTED, "Creation of connector databases requires a newer version of TRIPsystem.");
                this.m_connectorEnabled = value;
                this.m_dirty = true;
                if (value) {
                    this.m_graphEnabled = false;
                    this.m_xmlEnabled = false;
                }
            }
        }

        /// <summary>
        /// Values for ChineseSegmentation. sinkNode maps CHINESE text MAX, ALL and WORD to 1, 2 and
        /// 3; any other text becomes 0, and writeGeneralProperties writes NONE for 0 or any number
        /// outside 1 to 3.
        /// </summary>
        public const int Segment_None = 0;
        public const int Segment_Max = 1;
        public const int Segment_All = 2;
        public const int Segment_Word = 3;

        /// <summary>
        /// Not range-checked: a value such as 7 is stored as given, and Put sends it as CHINESE
        /// NONE.
        /// </summary>
        public int ChineseSegmentation {
            get {
                return this.m_chinese;
            }
            set {
                this.m_chinese = value;
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// init sets this to true, so a new design asks for automatic reorganisation unless it is
        /// turned off.
        /// </summary>
        public bool UsesAutoReorg {
            get {
                return this.m_autoReorg;
            }
            set {
                this.m_autoReorg = value;
                this.m_dirty = true;
            }
        }

        public bool UsesAudit {
            get {
                return this.m_audit;
            }
            set {
                this.m_audit = value;
                this.m_dirty = true;
            }
        }

        public bool UsesLogDeletes {
            get {
                return this.m_logDeletes;
            }
            set {
                this.m_logDeletes = value;
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// Bit set whose bits the three Submit flags below read and write: 0x1 notify on
        /// completion, 0x2 print logfile, 0x4 keep logfile. Setting it whole replaces all bits.
        /// </summary>
        public int SubmitOptions {
            get {
                return this.m_submitOpt;
            }
            set {
                this.m_submitOpt = value;
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// Tests and sets bit 0x1. From the init value 0x5, setting this false leaves 0x4.
        /// </summary>
        public bool SubmitNotifyOnCompletion {
            get {
                return (this.m_submitOpt & 0x1) > 0;
            }
            set {
                if (value) this.m_submitOpt |= 0x1;
                else this.m_submitOpt &= (~0x1);
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// Tests and sets bit 0x2. From 0x5, setting this true gives 0x7.
        /// </summary>
        public bool SubmitPrintLogfile {
            get {
                return (this.m_submitOpt & 0x2) > 0;
            }
            set {
                if (value) this.m_submitOpt |= 0x2;
                else this.m_submitOpt &= (~0x2);
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// Tests and sets bit 0x4. From 0x5, setting this false leaves 0x1.
        /// </summary>
        public bool SubmitKeepLogfile {
            get {
                return (this.m_submitOpt & 0x4) > 0;
            }
            set {
                if (value) this.m_submitOpt |= 0x4;
                else this.m_submitOpt &= (~0x4);
                this.m_dirty = true;
            }
        }

        /// <summary>
        /// The three defrag flags are read from the BAF, BIF and VIF attributes of the DEFRAG
        /// element, each true only for "T".
        /// </summary>
        public bool BafNeedsDefrag {
            get {
                return this.m_bafDefrag;
            }
        }

        public bool BifNeedsDefrag {
            get {
                return this.m_bifDefrag;
            }
        }

        public bool VifNeedsDefrag {
            get {
                return this.m_vifDefrag;
            }
        }

        /// <summary>
        /// True when any one of the three files is flagged.
        /// </summary>
        public bool DatabaseNeedsDefrag {
            get {
                return (this.m_bafDefrag || this.m_bifDefrag || this.m_vifDefrag);
            }
        }

        /// <summary>
        /// Each read calls Get on the list with the current name before returning the same list
        /// instance, so each access goes to the list's Get again.
        /// </summary>
        public TdbControlObjectList OutputFormats {
            get {
                this.m_oforms.Get(this.ControlObject.Name);
                return this.m_oforms;
            }
        }

        /// <summary>
        /// Same pattern as OutputFormats, for the entry form list.
        /// </summary>
        public TdbControlObjectList EntryForms {
            get {
                this.m_eforms.Get(this.ControlObject.Name);
                return this.m_eforms;
            }
        }

        /// <summary>
        /// Sent as TYPE in put, delete, copy and field requests; a subclass can override it to send
        /// a different type.
        /// </summary>
        internal virtual string DesignType { get { return "BASE"; } }

        /// <summary>
        /// Loads the design, including file names and status, in place of what it held. Name is set
        /// only after the transaction returns, so a failed load leaves the old name in place.
        /// </summary>
        public void Get(string name) {
            if (name == null || name.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("OP", "GET");
            root.SetAttribute("NAME", name);
            DOMUtils.setBooleanAttr(root, "FILES", true);
            DOMUtils.setBooleanAttr(root, "STATUS", true);
            // init runs before the request is sent, so the reply fills emptied lists instead of
            // adding to the old ones. Fields arrive in reply order and are sorted afterwards, so
            // GetFieldByIndex positions follow the sorted order.
            this.init();
            this.xmlTransaction(req, "BASE_RES", this, this);
            this.m_fields.Sort();
            this.ControlObject.Name = name;
        }

        /// <summary>
        /// Same steps as Get(name), with one more flag, UPDATE, set from the argument.
        /// </summary>
        public void Get(string name, bool update) {
            if (name == null || name.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("OP", "GET");
            root.SetAttribute("NAME", name);
            DOMUtils.setBooleanAttr(root, "FILES", true);
            DOMUtils.setBooleanAttr(root, "STATUS", true);
            DOMUtils.setBooleanAttr(root, "UPDATE", update);
            this.init();
            this.xmlTransaction(req, "BASE_RES", this, this);
            this.m_fields.Sort();
            this.ControlObject.Name = name;
        }

        /// <summary>
        /// Reloads under the current Name; if that name is empty, Get throws INVALID_ARGUMENT.
        /// </summary>
        public void Get() { this.Get(this.ControlObject.Name); }

        /// <summary>
        /// Stores a new object built from the argument and sets its Number to 0, leaving the
        /// caller's object as it was. PutField and RemoveField reject Number &lt;= 0, so a field
        /// added here goes to the server through Put or PutFields.
        /// </summary>
        public void AddField(TdbFieldDesign field) {
            TdbFieldDesign newfip = new TdbFieldDesign(field);
            newfip.Number = 0;
            this.m_fields.Add(newfip);
            this.m_dirty = true;
        }

        /// <summary>
        /// Returns the stored object itself, not a new one made from it, so changes made through it
        /// do not set m_dirty. An id of 0 or less throws, so fields added with AddField cannot be
        /// found this way.
        /// </summary>
        public TdbFieldDesign GetFieldById(int id) {
            if (id <= 0) throw new TdbException(TdbError.INVALID_ARGUMENT);
            foreach (TdbFieldDesign fip in this.m_fields) {
                if (fip.Number == id) return fip;
            }
            return null;
        }

        /// <summary>
        /// The index is the position in m_fields, which after Get follows the sorted order;
        /// anything outside 0 to Count-1 throws INVALID_ARGUMENT.
        /// </summary>
        public TdbFieldDesign GetFieldByIndex(int index) {
            if (index < 0 || index >= this.m_fields.Count) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            return this.m_fields[index];
        }

        /// <summary>
        /// Trims and upper-cases both sides, so " title " finds "TITLE". Like GetFieldById, it
        /// returns the stored object itself.
        /// </summary>
        public TdbFieldDesign GetFieldByName(string name) {
            string uppName = name.Trim().ToUpper();
            foreach (TdbFieldDesign fip in this.m_fields) {
                if (fip.Name.Trim().ToUpper().Equals(uppName)) return fip;
            }
            return null;
        }

        /// <summary>
        /// GroupNumber must be positive; the stored group object itself is returned, or null when
        /// none matches.
        /// </summary>
        public TdbFieldGroupDesign GetFieldGroupById(int id) {
            if (id <= 0) throw new TdbException(TdbError.INVALID_ARGUMENT);
            foreach (TdbFieldGroupDesign fgip in this.m_fieldGroups) {
                if (fgip.GroupNumber == id) return fgip;
            }
            return null;
        }

        /// <summary>
        /// Position in m_fieldGroups; a group replaced by sinkNode stage 4 moves to the end, so
        /// positions follow reply order.
        /// </summary>
        public TdbFieldGroupDesign GetFieldGroupByIndex(int index) {
            if (index < 0 || index >= this.m_fieldGroups.Count) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            return this.m_fieldGroups[index];
        }

        /// <summary>
        /// Trims and upper-cases both names before comparing, as GetFieldByName does.
        /// </summary>
        public TdbFieldGroupDesign GetFieldGroupByName(string name) {
            string uppName = name.Trim().ToUpper();
            foreach (TdbFieldGroupDesign fgip in this.m_fieldGroups) {
                if (fgip.GroupName.Trim().ToUpper().Equals(uppName)) return fgip;
            }
            return null;
        }

        /// <summary>
        /// Needs no loaded name: the SYSTEM_REQ carries only the restriction type, the text and the
        /// two flags.
        /// </summary>
        public void ValidateRestriction(int type, string rest, bool pattern, bool fileref) {
            XmlDocument req = DOMUtils.createRequest(Session, "SYSTEM_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("OP", "CHK_REST");
            DOMUtils.setIntegerAttr(root, "TYPE", type);
            root.SetAttribute("RESTRICTION", rest);
            DOMUtils.setBooleanAttr(root, "PATTERN", pattern);
            DOMUtils.setBooleanAttr(root, "FILEREF", fileref);
            this.xmlTransaction(req, "SYSTEM_RES", this);
        }

        /// <summary>
        /// Sends one field under FIELDS together with this design's name and TYPE; the field is not
        /// added to m_fields.
        /// </summary>
        public void ValidateField(TdbFieldDesign field) {
            if (this.ControlObject.Name.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("TYPE", this.DesignType);
            root.SetAttribute("OP", "VALFIELD");
            XmlElement fl = req.CreateElement("FIELDS");
            field.serialize(fl);
            root.AppendChild(fl);
            this.xmlTransaction(req, "BASE_RES", this);
        }

        /// <summary>
        /// Unlike Get, this does not call init first, so values the reply does not carry keep what
        /// was loaded before.
        /// </summary>
        public void Status(string name) {
            if (name == null || name.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("OP", "STATUS");
            root.SetAttribute("NAME", name);
            this.xmlTransaction(req, "BASE_RES", this, this);
        }

        public void Status() { this.Status(this.ControlObject.Name); }

        /// <summary>
        /// The reply is written to a DOMFileSink for the given file and encoding instead of into
        /// this object; OWNER is always requested.
        /// </summary>
        public void Export(string db, string filename, bool full, bool incfiles, System.Text.Encoding enc) {
            if (db == null || db.Length == 0 || filename == null || filename.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("OP", "EXPORT");
            root.SetAttribute("NAME", db);
            DOMUtils.setBooleanAttr(root, "FULL", full);
            DOMUtils.setBooleanAttr(root, "FILES", incfiles);
            DOMUtils.setBooleanAttr(root, "OWNER", true);
            this.xmlTransaction(req, "BASE_RES", this, new DOMFileSink(filename, enc), null, true);
        }

        /// <summary>
        /// Passes a null encoding, which goes straight to DOMFileSink.
        /// </summary>
        public void Export(string filename, bool full, bool incfiles) {
            this.Export(this.ControlObject.Name, filename, full, incfiles, null);
        }

        /// <summary>
        /// Exports the current database with FULL and FILES both true.
        /// </summary>
        public void Export(string filename) {
            this.Export(this.ControlObject.Name, filename, true, true, null);
        }

        /// <summary>
        /// PrepareImport builds the request with its last argument false; the reply goes to the
        /// control object, and the design is not reloaded.
        /// </summary>
        public void Import(string filename, string name) {
            XmlDocument req = this.PrepareImport("BASE_REQ", filename, name, false);
            this.xmlTransaction(req, "BASE_RES", this, this.ControlObject);
        }

        /// <summary>
        /// Same request built with its last argument true. The one-argument overload below uses the
        /// current Name.
        /// </summary>
        public void ImportUpdate(string filename, string name) {
            XmlDocument req = this.PrepareImport("BASE_REQ", filename, name, true);
            this.xmlTransaction(req, "BASE_RES", this, this.ControlObject);
        }

        public void ImportUpdate(string filename) {
            this.ImportUpdate(filename, this.ControlObject.Name);
        }

        /// <summary>
        /// Returns before checking the name when nothing is dirty, so an empty name with a clean
        /// design passes silently.
        /// </summary>
        public void Put(string name) {
            if (!this.m_dirty) return;
            if (name == null || name.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", name);
            root.SetAttribute("OP", "PUT");
            root.SetAttribute("TYPE", this.DesignType);
            this.writeGeneralProperties(root);
            // Separators are sent only when they report Dirty.
            if (this.m_ts.Dirty) this.m_ts.serialize(root);
            // Only rules with IsOutgoing are written, so rules added with AddForeignKey stay out
            // of the request.
            XmlElement irls = req.CreateElement("INTEGRITY_RULES");
            foreach (TdbIntegrityRule rule in this.m_rules) {
                if (rule.IsOutgoing) {
                    XmlElement re = req.CreateElement("RULE");
                    re.SetAttribute("KEY", rule.Key);
                    re.SetAttribute("LINKDB", rule.LinkDatabase);
                    re.SetAttribute("LINKFLD", rule.LinkField);
                    re.SetAttribute("DELETE", TdbIntegrityRule.ActionName(rule.OnDelete));
                    re.SetAttribute("UPDATE", TdbIntegrityRule.ActionName(rule.OnUpdate));
                    irls.AppendChild(re);
                }
            }
            root.AppendChild(irls);
            XmlElement fdef = req.CreateElement("FIELDS");
            // Every stored field is serialized, including those added with AddField that still
            // have Number 0.
            foreach (TdbFieldDesign fdd in this.m_fields) {
                fdd.serialize(fdef);
            }
            root.AppendChild(fdef);
            XmlElement fgdef = req.CreateElement("FIELD_GROUPS");
            foreach (TdbFieldGroupDesign gip in this.m_fieldGroups) {
                gip.serialize(fgdef);
            }
            root.AppendChild(fgdef);
            this.xmlTransaction(req, "BASE_RES", this, this.ControlObject);
            // Cleared only after the transaction returns; if it throws, the design stays dirty and
            // a later Put sends it again.
            this.m_dirty = false;
        }

        public void Put() { this.Put(this.ControlObject.Name); }

        /// <summary>
        /// Sends the GENERAL element, separators and outgoing rules but no fields or groups, and
        /// leaves m_dirty set, so a later Put still sends everything.
        /// </summary>
        public void PutProperties(string db) {
            if (!this.m_dirty) return;
            if (db == null || db.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", db);
            root.SetAttribute("OP", "PUT");
            root.SetAttribute("TYPE", this.DesignType);
            this.writeGeneralProperties(root);
            if (this.m_ts.Dirty) this.m_ts.serialize(root);
            XmlElement irls = req.CreateElement("INTEGRITY_RULES");
            foreach (TdbIntegrityRule rule in this.m_rules) {
                if (rule.IsOutgoing) {
                    XmlElement re = req.CreateElement("RULE");
                    re.SetAttribute("KEY", rule.Key);
                    re.SetAttribute("LINKDB", rule.LinkDatabase);
                    re.SetAttribute("LINKFLD", rule.LinkField);
                    re.SetAttribute("DELETE", TdbIntegrityRule.ActionName(rule.OnDelete));
                    re.SetAttribute("UPDATE", TdbIntegrityRule.ActionName(rule.OnUpdate));
                    irls.AppendChild(re);
                }
            }
            root.AppendChild(irls);
            this.xmlTransaction(req, "BASE_RES", this, this.ControlObject);
        }

        public void PutProperties() { this.PutProperties(this.ControlObject.Name); }

        /// <summary>
        /// Returns quietly when nothing is dirty or there are no fields; m_dirty is left set
        /// afterwards.
        /// </summary>
        public void PutFields() {
            if (!this.m_dirty || this.m_fields.Count == 0) return;
            if (this.ControlObject.Name.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("OP", "PUT");
            root.SetAttribute("TYPE", this.DesignType);
            XmlElement fdef = req.CreateElement("FIELDS");
            foreach (TdbFieldDesign fdd in this.m_fields) {
                fdd.serialize(fdef);
            }
            root.AppendChild(fdef);
            this.xmlTransaction(req, "BASE_RES", this, this.ControlObject);
        }

        /// <summary>
        /// The field must have a positive Number and match a stored field by its Equals; otherwise
        /// INVALID_ARGUMENT is thrown with the field's name.
        /// </summary>
        public void PutField(TdbFieldDesign field) {
            if (this.ControlObject.Name.Length == 0 || field.Number <= 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            TdbFieldDesign temp = null;
            foreach (TdbFieldDesign tmp in this.m_fields) {
                if (tmp.Equals(field)) {
                    temp = tmp;
                    break;
                }
            }
            if (temp == null) {
                throw new TdbException(TdbError.INVALID_ARGUMENT, null, field.Name);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("OP", "PUT");
            root.SetAttribute("TYPE", this.DesignType);
            XmlElement fdef = req.CreateElement("FIELDS");
            field.serialize(fdef);
            root.AppendChild(fdef);
            this.xmlTransaction(req, "BASE_RES", this, this.ControlObject);
            // Only after the server accepts the field are its values copied into the stored one;
            // the caller's object is not stored.
            temp.CopyFrom(field);
        }

        /// <summary>
        /// Same guard as PutFields; all groups are sent under the UPDFIELDGRP operation, and
        /// m_dirty is left set.
        /// </summary>
        public void PutFieldGroups() {
            if (!this.m_dirty || this.m_fieldGroups.Count == 0) return;
            if (this.ControlObject.Name.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("OP", "UPDFIELDGRP");
            root.SetAttribute("TYPE", this.DesignType);
            XmlElement fgd = req.CreateElement("FIELD_GROUPS");
            foreach (TdbFieldGroupDesign fgdd in this.m_fieldGroups) {
                fgdd.serialize(fgd);
            }
            root.AppendChild(fgd);
            this.xmlTransaction(req, "BASE_RES", this, this.ControlObject);
        }

        /// <summary>
        /// Finds the stored group by GroupNumber alone and throws with the group's name when none
        /// matches.
        /// </summary>
        public void PutFieldGroup(TdbFieldGroupDesign fgroup) {
            if (this.ControlObject.Name.Length == 0 || fgroup.GroupNumber <= 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            TdbFieldGroupDesign temp = null;
            foreach (TdbFieldGroupDesign tmp in this.m_fieldGroups) {
                if (tmp.GroupNumber == fgroup.GroupNumber) {
                    temp = tmp;
                    break;
                }
            }
            if (temp == null) {
                throw new TdbException(TdbError.INVALID_ARGUMENT, null, fgroup.GroupName);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("OP", "UPDFIELDGRP");
            root.SetAttribute("TYPE", this.DesignType);
            XmlElement fgd = req.CreateElement("FIELD_GROUPS");
            fgroup.serialize(fgd);
            root.AppendChild(fgd);
            this.xmlTransaction(req, "BASE_RES", this, this.ControlObject);
            // After the server accepts the group, four properties are copied into the stored
            // group; its GroupNumber stays as it was.
            temp.GroupName = fgroup.GroupName;
            temp.Description = fgroup.Description;
            temp.GroupType = fgroup.GroupType;
            temp.Fields = fgroup.Fields;
        }

        /// <summary>
        /// Deletes on the server only; the local design keeps what it holds.
        /// </summary>
        public void Delete(string name) {
            if (name == null || name.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", name);
            root.SetAttribute("OP", "DELETE");
            root.SetAttribute("TYPE", this.DesignType);
            this.xmlTransaction(req, "BASE_RES", this);
        }

        public void Delete() { this.Delete(this.ControlObject.Name); }

        /// <summary>
        /// The check uses the Number indexer, so the field must still be in m_fields with that
        /// number.
        /// </summary>
        public void RemoveField(TdbFieldDesign field) {
            if (this.ControlObject.Name.Length == 0 || field.Number <= 0 || this[field.Number] == null) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("OP", "DELFIELD");
            root.SetAttribute("TYPE", this.DesignType);
            DOMUtils.setIntegerAttr(root, "NR", field.Number);
            this.xmlTransaction(req, "BASE_RES", this, this.ControlObject);
            // Removal and Number reset happen only after the server accepts DELFIELD.
            // m_fields.Remove matches by the field's Equals, and the caller's object is the one
            // set to 0.
            this.m_fields.Remove(field);
            field.Number = 0;
        }

        /// <summary>
        /// Unlike RemoveField, this does not first check that the group is held locally.
        /// </summary>
        public void RemoveFieldGroup(TdbFieldGroupDesign fgroup) {
            if (this.ControlObject.Name.Length == 0 || fgroup.GroupNumber <= 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("OP", "DELFIELDGRP");
            root.SetAttribute("TYPE", this.DesignType);
            DOMUtils.setIntegerAttr(root, "NR", fgroup.GroupNumber);
            this.xmlTransaction(req, "BASE_RES", this, this.ControlObject);
            this.m_fieldGroups.Remove(fgroup);
            fgroup.GroupNumber = 0;
        }

        /// <summary>
        /// Sends RENAME with the reply going to the control object; this method does not set Name
        /// itself.
        /// </summary>
        public void Rename(string newname) {
            if (newname == null || newname.Length == 0 || this.ControlObject.Name.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("OP", "RENAME");
            root.SetAttribute("NEWNAME", newname);
            this.xmlTransaction(req, "BASE_RES", this, this.ControlObject);
        }

        /// <summary>
        /// The target name is the argument if non-empty, else the loaded Name, else "*". For
        /// example, ChangeMgr("B") with no name loaded sends NAME "*" and TO "B".
        /// </summary>
        public void ChangeMgr(string newmgr, string oldmgr, string name) {
            if (newmgr == null || newmgr.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            string onam;
            if (name != null && name.Length > 0) onam = name;
            else if (this.ControlObject.Name.Length > 0) onam = this.ControlObject.Name;
            else onam = "*";
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", onam);
            root.SetAttribute("OP", "NEWMGR");
            // FROM is sent only when an old manager is given.
            if (oldmgr != null && oldmgr.Length > 0) root.SetAttribute("FROM", oldmgr);
            root.SetAttribute("TO", newmgr);
            this.xmlTransaction(req, "BASE_RES", this);
        }

        public void ChangeMgr(string newmgr, string oldmgr) {
            this.ChangeMgr(newmgr, oldmgr, null);
        }

        public void ChangeMgr(string newmgr) {
            this.ChangeMgr(newmgr, null, null);
        }

        /// <summary>
        /// Shared by Index, SubmitBatchJob and the obsolete wrappers. It returns the server's job
        /// id only when one is requested, otherwise 0.
        /// </summary>
        private int do_index(string db, bool reindex, bool batchjob, bool requestJobId) {
            if (db == null || db.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "TASK_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", db);
            root.SetAttribute("OP", "INDEX");
            DOMUtils.setBooleanAttr(root, "REINDEX", reindex);
            DOMUtils.setBooleanAttr(root, "BATCH", batchjob);
            DOMUtils.setBooleanAttr(root, "JOB_ID", requestJobId);
            // A JobRequestSink takes the reply so its JobId can be read back.
            if (requestJobId) {
                JobRequestSink jrs = new JobRequestSink();
                this.xmlTransaction(req, "TASK_RES", this, jrs, null, false);
                return jrs.JobId;
            } else {
                this.xmlTransaction(req, "TASK_RES", this);
                return 0;
            }
        }

        /// <summary>
        /// INDEX and REINDEX go through do_index as a batch job with a job id and need no form.
        /// Other types need a loaded name and a form that is not blank after trimming.
        /// </summary>
        public int SubmitBatchJob(TdbBatchJobType jobtype, string tform) {
            if (jobtype == TdbBatchJobType.INDEX || jobtype == TdbBatchJobType.REINDEX) {
                return this.do_index(this.ControlObject.Name, (jobtype == TdbBatchJobType.REINDEX), true, true);
            }
            string trimmedForm = (tform == null) ? "" : tform.Trim();
            if (this.ControlObject.Name.Length == 0 || trimmedForm.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            // LOAD sends OP LOAD; every other type reaching here sends LOADIX. LOAD_REINDEX with
            // form " X " sends OP LOADIX, TFORM "X" and REINDEX true.
            string command = (jobtype == TdbBatchJobType.LOAD) ? "LOAD" : "LOADIX";
            XmlDocument req = DOMUtils.createRequest(Session, "TASK_REQ");
            XmlElement root = req.DocumentElement;
            DOMUtils.setBooleanAttr(root, "JOB_ID", true);
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("OP", command);
            root.SetAttribute("TFORM", trimmedForm);
            if (jobtype == TdbBatchJobType.LOAD_REINDEX) {
                DOMUtils.setBooleanAttr(root, "REINDEX", true);
            }
            JobRequestSink jrs = new JobRequestSink();
            this.xmlTransaction(req, "TASK_RES", this, jrs, null, false);
            return jrs.JobId;
        }

        /// <summary>
        /// Requests no job id, so nothing is returned.
        /// </summary>
        public void Index(bool reindex, bool batchjob) {
            this.do_index(this.ControlObject.Name, reindex, batchjob, false);
        }

        /// <summary>
        /// Indexes as a batch job without reindexing.
        /// </summary>
        [Obsolete("The Index() method is obsolete. Please use Index(bool,bool) instead.")]
        public void Index() {
            this.do_index(this.ControlObject.Name, false, true, false);
        }

        /// <summary>
        /// Reindexes as a batch job.
        /// </summary>
        [Obsolete("The Reindex() method is obsolete. Please use Index(bool,bool) instead.")]
        public void Reindex() {
            this.do_index(this.ControlObject.Name, true, true, false);
        }

        /// <summary>
        /// The form is not trimmed here, unlike SubmitBatchJob, so a form of only spaces passes the
        /// check.
        /// </summary>
        public void Load(string tform) {
            if (this.ControlObject.Name.Length == 0 || tform == null || tform.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "TASK_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("OP", "LOAD");
            root.SetAttribute("TFORM", tform);
            this.xmlTransaction(req, "TASK_RES", this);
        }

        /// <summary>
        /// Same as Load but sends OP LOADIX.
        /// </summary>
        public void LoadAndIndex(string tform) {
            if (this.ControlObject.Name.Length == 0 || tform == null || tform.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "TASK_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("OP", "LOADIX");
            root.SetAttribute("TFORM", tform);
            this.xmlTransaction(req, "TASK_RES", this);
        }

        /// <summary>
        /// Same as LoadAndIndex with REINDEX true.
        /// </summary>
        public void LoadAndReindex(string tform) {
            if (this.ControlObject.Name.Length == 0 || tform == null || tform.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "TASK_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("OP", "LOADIX");
            DOMUtils.setBooleanAttr(root, "REINDEX", true);
            root.SetAttribute("TFORM", tform);
            this.xmlTransaction(req, "TASK_RES", this);
        }

        /// <summary>
        /// Sends COPY; the reply goes to newobj, while this object's own name is unchanged.
        /// </summary>
        public void Copy(string newname, TdbControlObject newobj) {
            if (this.ControlObject.Name.Length == 0 || newname == null || newname.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("OP", "COPY");
            root.SetAttribute("NEWNAME", newname);
            root.SetAttribute("TYPE", this.DesignType);
            this.xmlTransaction(req, "BASE_RES", this, newobj);
        }

        /// <summary>
        /// Same as Copy but sends OP CLONE.
        /// </summary>
        public void DeepCopy(string newname, TdbControlObject newobj) {
            if (this.ControlObject.Name.Length == 0 || newname == null || newname.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("OP", "CLONE");
            root.SetAttribute("NEWNAME", newname);
            root.SetAttribute("TYPE", this.DesignType);
            this.xmlTransaction(req, "BASE_RES", this, newobj);
        }

        /// <summary>
        /// Both actions must be set, and Undefined is rejected for either. The rule is added locally
        /// only after the server accepts it. It is stored as not outgoing, so Put and PutProperties
        /// never send it.
        /// </summary>
        public void AddForeignKey(string key, string linkdb, string linkfld, TdbIntegrityType on_update, TdbIntegrityType on_delete) {
            if (this.ControlObject.Name.Length == 0 ||
                key == null || key.Length == 0 || linkdb == null || linkdb.Length == 0 ||
                linkfld == null || linkfld.Length == 0 || on_update == TdbIntegrityType.Undefined || on_delete == TdbIntegrityType.Undefined) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("OP", "VALFORKEY");
            root.SetAttribute("KEY", key);
            root.SetAttribute("LINKDB", linkdb);
            root.SetAttribute("LINKFLD", linkfld);
            root.SetAttribute("UPDATE", TdbIntegrityRule.ActionName(on_update));
            root.SetAttribute("DELETE", TdbIntegrityRule.ActionName(on_delete));
            this.xmlTransaction(req, "BASE_RES", this);
            TdbIntegrityRule temp = new TdbIntegrityRule();
            temp.Key = key;
            temp.LinkDatabase = linkdb;
            temp.LinkField = linkfld;
            temp.IsOutgoing = false;
            temp.OnUpdate = on_update;
            temp.OnDelete = on_delete;
            this.m_rules.Add(temp);
        }

        public void DeleteForeignKey(string key) {
            if (this.ControlObject.Name.Length == 0 || key == null || key.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("OP", "DELFORKEY");
            root.SetAttribute("KEY", key);
            // An error with Code 0 is swallowed and the local rules are still removed; any other
            // code is rethrown before anything local changes.
            try { this.xmlTransaction(req, "BASE_RES", this); }
            catch (TdbException dberr) {
                if (dberr.Code != 0) throw dberr;
            }
            // A probe rule with only Key and IsOutgoing set, used for matching in the loops below.
            TdbIntegrityRule temp = new TdbIntegrityRule();
            temp.Key = key;
            temp.IsOutgoing = false;
            // List.Remove drops only the first match, hence the loop. TdbIntegrityRule.Equals
            // compares Key and IsOutgoing: the rules AddForeignKey added go first, then those Get
            // read as outgoing.
            while (this.m_rules.Contains(temp)) {
                this.m_rules.Remove(temp);
            }
            temp.IsOutgoing = true;
            while (this.m_rules.Contains(temp)) {
                this.m_rules.Remove(temp);
            }
        }

        /// <summary>
        /// After the server clears the keys, every local rule is dropped, outgoing ones included.
        /// </summary>
        public void DeleteForeignKeys() {
            if (this.ControlObject.Name.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("OP", "CLRFORKEYS");
            this.xmlTransaction(req, "BASE_RES", this);
            this.m_rules.Clear();
        }

        /// <summary>
        /// The reply goes to the given sink rather than to this object; phase is sent as a number.
        /// </summary>
        public void Diagnose(TdbErrorCheckSink sink, int phase) {
            if (this.ControlObject.Name.Length == 0 || sink == null) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("OP", "DIAGNOSE");
            DOMUtils.setIntegerAttr(root, "PHASE", phase);
            this.xmlTransaction(req, "BASE_RES", this, sink);
        }

        /// <summary>
        /// Uses phase 0.
        /// </summary>
        public void Diagnose(TdbErrorCheckSink sink) {
            this.Diagnose(sink, 0);
        }

        /// <summary>
        /// Returns at once when the context reports complete, so a caller can keep calling with the
        /// same context; each call sends one step.
        /// </summary>
        public void Compress(TdbCompressionContext ctx, bool all) {
            if (ctx.IsComplete) return;
            if (this.ControlObject.Name.Length == 0 || ctx.NewName.Length == 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            XmlDocument req = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement root = req.DocumentElement;
            root.SetAttribute("NAME", this.ControlObject.Name);
            root.SetAttribute("OP", "COMPRESS");
            DOMUtils.setBooleanAttr(root, "KEEP", ctx.KeepRecordIds);
            // With all set, one ALL request does the whole job. Otherwise the first call sends
            // INIT with the new name, and later calls send CONT with the context's handle.
            if (all) {
                root.SetAttribute("TYPE", "ALL");
                root.SetAttribute("NEW", ctx.NewName);
            } else if (!ctx.IsStarted) {
                root.SetAttribute("TYPE", "INIT");
                root.SetAttribute("NEW", ctx.NewName);
            } else {
                root.SetAttribute("TYPE", "CONT");
                root.SetAttribute("HANDLE", ctx.Context);
            }
            this.xmlTransaction(req, "BASE_RES", this, ctx);
            // The context is the sink for the reply, and IsComplete is read again right after;
            // when a stepwise run completes, a closing END request with the same handle follows.
            if (!all && ctx.IsComplete) {
                req = DOMUtils.createRequest(Session, "BASE_REQ");
                root = req.DocumentElement;
                root.SetAttribute("NAME", this.ControlObject.Name);
                root.SetAttribute("OP", "COMPRESS");
                root.SetAttribute("TYPE", "END");
                root.SetAttribute("HANDLE", ctx.Context);
                this.xmlTransaction(req, "BASE_RES", this);
            }
        }

        /// <summary>
        /// Each reply element arrives here with the stage that was passed along; a null arg counts
        /// as stage 0. Names are matched exactly and case-sensitively, and unknown names are
        /// ignored.
        /// </summary>
        public void sinkNode(XmlNode node, object arg) {
            string name = node.Name;
            int stage = (arg == null) ? 0 : ((int)arg);
            switch (stage) {
                case 0:
                    if (name.Equals("GENERAL")) {
                        DOMUtils.sinkChildren(node, this, 1);
                        break;
                    }
                    if (name.Equals("INTEGRITY_RULES")) {
                        DOMUtils.sinkChildren(node, this, 3);
                        break;
                    }
                    if (name.Equals("INDEXING")) {
                        DOMUtils.sinkChildren(node, this.m_ts, null);
                        break;
                    }
                    if (name.Equals("FIELDS")) {
                        DOMUtils.sinkChildren(node, this, 2);
                        break;
                    }
                    if (name.Equals("FIELD_GROUPS")) {
                        DOMUtils.sinkChildren(node, this, 4);
                        break;
                    }
                    if (name.Equals("COUNT")) {
                        // int.Parse throws when the first child is missing or is not an integer.
                        this.m_count = int.Parse(node.FirstChild.Value);
                        break;
                    }
                    if (name.Equals("LAST_UPDATE")) {
                        this.m_lastUpdate = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("LAST_INDEX")) {
                        this.m_lastIndex = DOMUtils.getField(node);
                        break;
                    }
                    // When the caller is not the owner, the parent of OWNER is passed through
                    // stage 1, so general-property elements at the same level as OWNER are read as
                    // well.
                    if (name.Equals("OWNER")) {
                        this.m_isOwner = ((XmlElement)node).GetAttribute("VALUE").Equals("T");
                        this.ControlObject.Owner = DOMUtils.getField(node);
                        if (!this.m_isOwner) {
                            DOMUtils.sinkChildren(node.ParentNode, this, 1);
                        }
                        break;
                    }
                    // Each flag is true only for the attribute text "T".
                    if (name.Equals("DEFRAG")) {
                        this.m_bafDefrag = ((XmlElement)node).GetAttribute("BAF").Equals("T");
                        this.m_bifDefrag = ((XmlElement)node).GetAttribute("BIF").Equals("T");
                        this.m_vifDefrag = ((XmlElement)node).GetAttribute("VIF").Equals("T");
                        break;
                    }
                    break;
                // Stage 1 reads one general property per element, mirroring what
                // writeGeneralProperties writes.
                case 1:
                    if (name.Equals("BAF")) {
                        this.m_bafFile = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("BIF")) {
                        this.m_bifFile = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("VIF")) {
                        this.m_vifFile = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("LOG")) {
                        this.m_logFile = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("SEARCH")) {
                        this.m_wordChars = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("LOAD_ASE_PRE")) {
                        this.m_baffitAsePre = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("LOAD_ASE_POST")) {
                        this.m_baffitAsePost = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("PID")) {
                        this.m_pidField = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("CHARSET")) {
                        this.m_charSet = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("LANG")) {
                        this.m_language = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("APPL_ID")) {
                        this.m_applId = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("REPORT")) {
                        this.m_outputFormat = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("EFORM")) {
                        this.m_entryForm = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("RID")) {
                        this.m_ridField = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("RECNR")) {
                        this.m_counterField = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("FOLDING")) {
                        this.m_foldingClass = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("COMMENT")) {
                        this.m_comment = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("SUB_QUE")) {
                        this.m_submitQueue = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("SUB_ASE_PRE")) {
                        this.m_submitAsePre = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("SUB_ASE_POST")) {
                        this.m_submitAsePost = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("CONTAINER")) {
                        this.m_container = DOMUtils.getField(node);
                        break;
                    }
                    if (name.Equals("XML")) {
                        this.m_xmlEnabled = DOMUtils.getBooleanField(node);
                        break;
                    }
                    if (name.Equals("GRAPH")) {
                        this.m_graphEnabled = DOMUtils.getBooleanField(node);
                        break;
                    }
                    if (name.Equals("CONNECTOR")) {
                        this.m_connectorEnabled = DOMUtils.getBooleanField(node);
                        break;
                    }
                    // Read back only as ON or OFF; ENABLE and DISABLE never come from a reply.
                    if (name.Equals("CRYPTED")) {
                        this.m_encrypted = DOMUtils.getBooleanAttr(node, "VALUE", false) ? CryptStatus.ON : CryptStatus.OFF;
                        break;
                    }
                    // Exact text match: "max" in lower case becomes Segment_None, while "WORD"
                    // becomes 3.
                    if (name.Equals("CHINESE")) {
                        string val = DOMUtils.getField(node);
                        if (val.Equals("MAX"))
                            this.m_chinese = TdbDatabaseDesign.Segment_Max;
                        else if (val.Equals("ALL"))
                            this.m_chinese = TdbDatabaseDesign.Segment_All;
                        else if (val.Equals("WORD"))
                            this.m_chinese = TdbDatabaseDesign.Segment_Word;
                        else
                            this.m_chinese = TdbDatabaseDesign.Segment_None;
                        break;
                    }
                    if (name.Equals("REORG")) {
                        this.m_autoReorg = DOMUtils.getBooleanField(node);
                        break;
                    }
                    if (name.Equals("AUDIT")) {
                        this.m_audit = DOMUtils.getBooleanField(node);
                        break;
                    }
                    if (name.Equals("LOG_DEL")) {
                        this.m_logDeletes = DOMUtils.getBooleanField(node);
                        break;
                    }
                    // Replaces all submit option bits at once.
                    if (name.Equals("SUB_OPT")) {
                        this.m_submitOpt = DOMUtils.getIntegerField(node);
                        break;
                    }
                    break;
                // Each child of FIELDS becomes a new field, added in reply order; Get sorts the
                // list afterwards.
                case 2:
                    TdbFieldDesign field = new TdbFieldDesign();
                    DOMUtils.sinkChildren(node, field, null);
                    this.m_fields.Add(field);
                    break;
                // TYPE "OUTGOING" marks a rule as outgoing, and any other value marks it incoming.
                // Action names are turned back into types by TdbIntegrityRule.ActionType.
                case 3:
                    XmlElement el = (XmlElement)node;
                    TdbIntegrityRule rule = new TdbIntegrityRule();
                    rule.IsOutgoing = el.GetAttribute("TYPE").Equals("OUTGOING");
                    rule.Key = el.GetAttribute("KEY");
                    rule.LinkDatabase = el.GetAttribute("LINKDB");
                    rule.LinkField = el.GetAttribute("LINKFLD");
                    rule.OnDelete = TdbIntegrityRule.ActionType(el.GetAttribute("DELETE"));
                    rule.OnUpdate = TdbIntegrityRule.ActionType(el.GetAttribute("UPDATE"));
                    this.m_rules.Add(rule);
                    break;
                // A group whose name (ignoring case, current culture) or number matches the one
                // just read is removed first, only the first such match, and the new one goes at
                // the end, so a replaced group changes position.
                case 4:
                    TdbFieldGroupDesign tmp = new TdbFieldGroupDesign();
                    DOMUtils.sinkChildren(node, tmp, null);
                    for (int i = 0; i < this.m_fieldGroups.Count; i++) {
                        TdbFieldGroupDesign fg = this.m_fieldGroups[i];
                        if (fg.GroupName.Equals(tmp.GroupName, StringComparison.CurrentCultureIgnoreCase) || fg.GroupNumber == tmp.GroupNumber) {
                            this.m_fieldGroups.RemoveAt(i);
                            break;
                        }
                    }
                    this.m_fieldGroups.Add(tmp);
                    break;
                // Sorts the field list in place.
                case 99:
                    this.m_fields.Sort();
                    break;
            }
        }

        /// <summary>
        /// Sets all string properties to "" except the submit queue, clears the four collections,
        /// and resets the flags it lists. The graph, connector, defrag and owner flags are not
        /// touched here; only a reply sets them.
        /// </summary>
        private void init() {
            this.m_bafFile = "";
            this.m_bifFile = "";
            this.m_vifFile = "";
            this.m_logFile = "";
            this.m_wordChars = "";
            this.m_baffitAsePre = "";
            this.m_baffitAsePost = "";
            this.m_pidField = "";
            this.m_charSet = "";
            this.m_language = "";
            this.m_applId = "";
            this.m_outputFormat = "";
            this.m_entryForm = "";
            this.m_ridField = "";
            this.m_counterField = "";
            this.m_foldingClass = "";
            this.m_comment = "";
            this.m_submitQueue = this.Session.DefaultQueueName;
            this.m_submitAsePre = "";
            this.m_submitAsePost = "";
            this.m_lastIndex = "";
            this.m_lastUpdate = "";
            this.m_container = "";
            this.m_xmlEnabled = false;
            this.m_autoReorg = true;
            this.m_audit = false;
            this.m_logDeletes = false;
            // 0x5 sets bits 0x1 and 0x4: notify on completion and keep logfile on, print logfile
            // off.
            this.m_submitOpt = 0x5;
            this.m_count = 0;
            this.m_chinese = TdbDatabaseDesign.Segment_None;
            this.m_encrypted = CryptStatus.OFF;
            this.m_fields.Clear();
            this.m_fieldGroups.Clear();
            this.m_ts.Clear();
            this.m_rules.Clear();
        }

        /// <summary>
        /// Builds the GENERAL element for Put and PutProperties. Every property is written even
        /// when empty, except the three file names.
        /// </summary>
        private void writeGeneralProperties(XmlElement root) {
            XmlDocument xdoc = root.OwnerDocument;
            XmlElement sel = xdoc.CreateElement("GENERAL");
            if (this.m_bafFile.Length > 0) DOMUtils.appendField(sel, "BAF", this.m_bafFile);
            if (this.m_bifFile.Length > 0) DOMUtils.appendField(sel, "BIF", this.m_bifFile);
            if (this.m_vifFile.Length > 0) DOMUtils.appendField(sel, "VIF", this.m_vifFile);
            DOMUtils.appendField(sel, "LOG", this.m_logFile);
            DOMUtils.appendField(sel, "SEARCH", this.m_wordChars);
            DOMUtils.appendField(sel, "LOAD_ASE_PRE", this.m_baffitAsePre);
            DOMUtils.appendField(sel, "LOAD_ASE_POST", this.m_baffitAsePost);
            DOMUtils.appendField(sel, "PID", this.m_pidField);
            DOMUtils.appendField(sel, "CHARSET", this.m_charSet);
            DOMUtils.appendField(sel, "LANG", this.m_language);
            DOMUtils.appendField(sel, "APPL_ID", this.m_applId);
            DOMUtils.appendField(sel, "REPORT", this.m_outputFormat);
            DOMUtils.appendField(sel, "EFORM", this.m_entryForm);
            DOMUtils.appendField(sel, "RID", this.m_ridField);
            DOMUtils.appendField(sel, "RECNR", this.m_counterField);
            DOMUtils.appendField(sel, "FOLDING", this.m_foldingClass);
            DOMUtils.appendField(sel, "COMMENT", this.m_comment);
            DOMUtils.appendField(sel, "SUB_QUE", this.m_submitQueue);
            DOMUtils.appendField(sel, "SUB_ASE_PRE", this.m_submitAsePre);
            DOMUtils.appendField(sel, "SUB_ASE_POST", this.m_submitAsePost);
            DOMUtils.appendField(sel, "CONTAINER", this.m_container);
            DOMUtils.appendField(sel, "XML", this.m_xmlEnabled);
            DOMUtils.appendField(sel, "GRAPH", this.m_graphEnabled);
            DOMUtils.appendField(sel, "CONNECTOR", this.m_connectorEnabled);
            DOMUtils.appendField(sel, "REORG", this.m_autoReorg);
            DOMUtils.appendField(sel, "AUDIT", this.m_audit);
            DOMUtils.appendField(sel, "LOG_DEL", this.m_logDeletes);
            DOMUtils.appendField(sel, "SUB_OPT", this.m_submitOpt);
            // VALUE is "T" for ENABLE or ON; only ENABLE also adds the key, encrypted with the
            // session codec, as the element's text.
            XmlElement crpt = xdoc.CreateElement("CRYPTED");
            crpt.SetAttribute("VALUE", (this.m_encrypted == CryptStatus.ENABLE || this.m_encrypted == CryptStatus.ON) ? "T" : "F");
            if (this.m_encrypted == CryptStatus.ENABLE) {
                crpt.AppendChild(xdoc.CreateTextNode(this.Session.SessionCodec.encrypt(Base64.getInstance(TdbBase64Version.V620), this.m_encKey)));
            }
            sel.AppendChild(crpt);
            // Segment_None and any number outside 1 to 3 are written as NONE.
            if (this.m_chinese == TdbDatabaseDesign.Segment_Max) {
                DOMUtils.appendField(sel, "CHINESE", "MAX");
            } else if (this.m_chinese == TdbDatabaseDesign.Segment_Word) {
                DOMUtils.appendField(sel, "CHINESE", "WORD");
            } else if (this.m_chinese == TdbDatabaseDesign.Segment_All) {
                DOMUtils.appendField(sel, "CHINESE", "ALL");
            } else {
                DOMUtils.appendField(sel, "CHINESE", "NONE");
            }
            root.AppendChild(sel);
        }

        /// <summary>
        /// OFF and ON are what a reply sets; writeGeneralProperties treats ENABLE like ON and
        /// DISABLE like OFF in VALUE.
        /// </summary>
        private enum CryptStatus {
            OFF = 0,
            ON = 1,
            ENABLE = 2,
            DISABLE = 3
        }

        private TdbTextSeparators m_ts;
        private TdbOutputFormatList m_oforms;
        private TdbEntryFormList m_eforms;
        private List<TdbIntegrityRule> m_rules;
        private List<TdbFieldDesign> m_fields;
        private List<TdbFieldGroupDesign> m_fieldGroups;
        /// <summary>
        /// String properties, all set to "" by init except m_submitQueue, which takes the session's
        /// default queue.
        /// </summary>
        private string m_bafFile, m_bifFile, m_vifFile, m_logFile, m_wordChars, m_baffitAsePre, m_baffitAsePost, m_pidField, m_charSet, m_language, m_applId;
        private string m_outputFormat, m_entryForm, m_ridField, m_counterField, m_foldingClass, m_comment, m_submitQueue, m_submitAsePre, m_submitAsePost, m_lastIndex, m_lastUpdate, m_container, m_encKey;
        /// <summary>
        /// m_dirty is set by every setter and by indexer writes that find a match; only a
        /// successful Put clears it.
        /// </summary>
        private bool m_dirty, m_isOwner, m_xmlEnabled, m_graphEnabled, m_connectorEnabled, m_autoReorg, m_audit, m_logDeletes, m_bafDefrag, m_bifDefrag, m_vifDefrag;
        /// <summary>
        /// m_submitOpt holds the 0x1, 0x2 and 0x4 submit bits; m_chinese holds one of the Segment_
        /// constants; m_count comes from COUNT.
        /// </summary>
        private int m_submitOpt, m_count, m_chinese;
        private CryptStatus m_encrypted;
    }
}
