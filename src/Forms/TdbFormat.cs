/*
 * Manages one named form of type FormType on the server: creating, deleting, fetching, exporting,
 * saving, importing, copying and renaming it. Each operation builds a FORM_REQ XML document, sets
 * OP, TYPE and NAME on its root, and passes it to xmlTransaction expecting FORM_RES. HasVirtualDb
 * decides addressing: when it is true no BASE attribute is sent and the overloads that take a
 * database name reject the call, and when it is false a database name is required. The form text
 * lives in m_lines and the name, database, owner and comment live in ControlObject. Get fills
 * m_lines through sinkNode, and Create and Put send m_lines as L elements.
 */
using System;
using System.Xml;
using TelraNo.Trip.Obsaria.Utils;
using System.Text;
using Encoding = System.Text.Encoding;
using System.Collections.Generic;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Forms {
	/// <summary>
	/// Abstract base for form kinds; subclasses supply FormType and HasVirtualDb, which every
	/// request and argument check here consults.
	/// </summary>
	[CLSCompliant (true)]
	public abstract class TdbFormat : TdbSerializableObject, DOMSink {
		
		/// <summary>
		/// Error code carried by every TdbException this class throws for a missing or mismatched
		/// argument.
		/// </summary>
		private const int BadParam = TdbError.INVALID_ARGUMENT;
		
		// form text lines
		private List<string> m_lines;
		/// <summary>
		/// Set by every property setter; Put sends nothing unless it is true.
		/// </summary>
		private bool m_dirty;
		
		/// <summary>
		/// True means forms are addressed by name alone: BASE is omitted and the dbname overloads
		/// throw BadParam.
		/// </summary>
		internal abstract bool HasVirtualDb { get; }
		
		/// <summary>
		/// Value written to the TYPE attribute of every request.
		/// </summary>
		internal abstract string FormType { get; }
		
		/// <summary>
		/// Starts with a fresh TdbControlObject, so Name, Database and Comment hold whatever that
		/// type defaults to.
		/// </summary>
		protected TdbFormat (TdbSession session, TdbInterfaceType type) : this (session, new TdbControlObject (), type) { }
		
		protected TdbFormat (TdbSession session, TdbControlObject ob, TdbInterfaceType type) 
			: base (session, type, ob)
		{
			m_lines = new List<string>();
			m_dirty = false;
		}
		
		public string Owner {
			get { return ControlObject.Owner; }
			set { ControlObject.Owner = value; m_dirty = true; }
		}
		
		public string Database {
			get { return ControlObject.Database; }
			set { ControlObject.Database = value; m_dirty = true; }
		}
		
		public string Name {
			get { return ControlObject.Name; }
			set { ControlObject.Name = value; m_dirty = true; }
		}
		
		/// <summary>
		/// The getter returns a copy, so editing the returned list neither changes m_lines nor sets
		/// m_dirty; assign Content to change the text.
		/// </summary>
		public IList<string> Content {
			get { return new List<string>(m_lines); }
			set {
				m_lines.Clear();
				m_lines.AddRange (value);
				m_dirty = true;
			}
		}
		
		public string Comment {
			get { return ControlObject.Comment; }
			set { ControlObject.Comment = value; m_dirty = true; }
		}
		
		// create
		public void Create (string frmname, string dbname)
		{
			// The explicit dbname overload is only valid for a form kind that needs a database.
			if (frmname == null || frmname.Length == 0
			    || dbname == null || dbname.Length == 0 
			    || HasVirtualDb)
				throw new TdbException (BadParam);
			
			XmlDocument xml = mkCreate (frmname, dbname);
			xmlTransaction (xml, "FORM_RES", this, ControlObject);
		}
		
		public void Create (string frmname)
		{
			if (frmname == null || frmname.Length == 0 || !HasVirtualDb)
				throw new TdbException (BadParam);

			XmlDocument xml = mkCreate (frmname, null);
			xmlTransaction (xml, "FORM_RES", this, ControlObject);
		}
		
		public void Create ()
		{
			// Uses the stored name and database; the database is ignored when HasVirtualDb is
			// true.
			if (ControlObject.Name.Length == 0
			    || (ControlObject.Database.Length == 0 && !HasVirtualDb))
				throw new TdbException (BadParam);
			
			XmlDocument xml = mkCreate (ControlObject.Name, HasVirtualDb ? null : ControlObject.Database);
			xmlTransaction (xml, "FORM_RES", this, ControlObject);
		}
		
		/// <summary>
		/// Builds a CREATE request whose body carries the current m_lines and comment, so set
		/// Content and Comment before calling Create.
		/// </summary>
		private XmlDocument mkCreate (string frmname, string dbname)
		{
			XmlDocument xml = DOMUtils.createRequest (Session, "FORM_REQ");
			XmlElement formElem = xml.DocumentElement;
			formElem.SetAttribute ("TYPE", FormType);
			formElem.SetAttribute ("NAME", frmname);
			if (dbname != null) formElem.SetAttribute ("BASE", dbname);
			formElem.SetAttribute ("OP", "CREATE");
			
			// One L element per line, in list order; an empty m_lines yields no L elements.
			foreach (string line in m_lines) {
				XmlElement lineElem = xml.CreateElement ("L");
				lineElem.AppendChild (xml.CreateTextNode (line));
				formElem.AppendChild (lineElem);
			}
			
			// The COMMENT element is always sent, even when there are no lines.
			XmlElement commElem = xml.CreateElement ("COMMENT");
			commElem.AppendChild (xml.CreateTextNode (ControlObject.Comment));
			formElem.AppendChild (commElem);
			
			return xml;
		}
		
		// remove
		public void Delete (string frmname, string dbname)
		{
			if (frmname == null || frmname.Length == 0
			    || dbname == null || dbname.Length == 0 || HasVirtualDb)
				throw new TdbException (BadParam);
			
			XmlDocument xml = mkRemove (frmname, dbname);
			xmlTransaction (xml, "FORM_RES", this);
		}
		
		public void Delete (string frmname)
		{
			if (frmname == null || frmname.Length == 0 || !HasVirtualDb)
				throw new TdbException (BadParam);

			XmlDocument xml = mkRemove (frmname, null);
			xmlTransaction (xml, "FORM_RES", this);
		}
		
		public void Delete ()
		{
			if (ControlObject.Name.Length == 0)
				throw new TdbException (BadParam);
			// The database check applies only when forms live in a real database.
			if (!HasVirtualDb && ControlObject.Database.Length == 0)
				throw new TdbException (BadParam);

			XmlDocument xml = mkRemove (ControlObject.Name, HasVirtualDb ? null : ControlObject.Database);
			xmlTransaction (xml, "FORM_RES", this);
		}
		
		private XmlDocument mkRemove (string frmname, string dbname)
		{
			XmlDocument xml = DOMUtils.createRequest (Session, "FORM_REQ");
			XmlElement formElem = xml.DocumentElement;
			formElem.SetAttribute ("TYPE", FormType);
			formElem.SetAttribute ("NAME", frmname);
			if (dbname != null) formElem.SetAttribute ("BASE", dbname);
			formElem.SetAttribute ("OP", "DELETE");
			
			return xml;
		}
		
		// get
		public void Get (string frmname, string dbname)
		{
			if (frmname == null || frmname.Length == 0
			    || dbname == null || dbname.Length == 0 || HasVirtualDb)
				throw new TdbException (BadParam);
			
			XmlDocument xml = mkGet (frmname, dbname);
			// This object is the sink, so the returned L nodes go through sinkNode. They are
			// appended to m_lines, which is cleared first.
			m_lines.Clear();
			// Passing this as the sink routes returned L and COMMENT nodes to sinkNode, which
			// appends to the just-cleared m_lines.
			xmlTransaction (xml, "FORM_RES", this, this);
			// Name and database are recorded only after xmlTransaction returns, so a later Put,
			// Delete or Rename targets the fetched form.
			ControlObject.Name = frmname;
			ControlObject.Database = dbname;
		}
		
		public void Get(string frmname)
		{
			if (frmname == null || frmname.Length == 0 || !HasVirtualDb)
				throw new TdbException (BadParam);

			XmlDocument xml = mkGet (frmname, null);
			m_lines.Clear();
			xmlTransaction (xml, "FORM_RES", this, this);
			ControlObject.Name = frmname;
		}
		
		public void Get ()
		{
			string frmname = ControlObject.Name;
			string dbname = HasVirtualDb ? null : ControlObject.Database;
			// When HasVirtualDb is true dbname is null, so only the name is checked.
			if (frmname.Length == 0 || (dbname != null && dbname.Length == 0))
				throw new TdbException (BadParam);
			
			XmlDocument xml = mkGet (frmname, dbname);
			m_lines.Clear();
			xmlTransaction (xml, "FORM_RES", this, this);
		}
		
		private XmlDocument mkGet (string frmname, string dbname)
		{
			XmlDocument xml = DOMUtils.createRequest (Session, "FORM_REQ");
			XmlElement formElem = xml.DocumentElement;
			formElem.SetAttribute ("OP", "GET");
			formElem.SetAttribute ("NAME", frmname);
			formElem.SetAttribute ("TYPE", FormType);
			if (dbname != null) formElem.SetAttribute ("BASE", dbname);
			return xml;
		}
		
		// export
		public void Export (string filename, string frmname, string dbname, Encoding enc)
		{
			if (filename == null || filename.Length == 0 
			    || frmname == null || frmname.Length == 0 
			    || dbname == null || dbname.Length == 0
			    || HasVirtualDb)
				throw new TdbException (BadParam);
			
			// The response is streamed to the file sink instead of this object, so m_lines and
			// Comment stay unchanged by an export.
			DOMFileSink fileSink = new DOMFileSink (filename, enc);
			XmlDocument xml = mkExport (frmname, dbname);
			xmlTransaction (xml, "FORM_RES", this, fileSink, null, true);
		}
		
		public void Export(string filename, string frmname, Encoding enc)
		{
			if (filename == null || filename.Length == 0 || frmname == null || frmname.Length == 0 || !HasVirtualDb)
				throw new TdbException (BadParam);

			DOMFileSink fileSink = new DOMFileSink (filename, enc);
			XmlDocument xml = mkExport (frmname, null);
			xmlTransaction (xml, "FORM_RES", this, fileSink, null, true);
		}
		
		public void Export (string filename, Encoding enc)
		{
			if (filename == null || filename.Length == 0 || ControlObject.Name.Length == 0)
				throw new TdbException (BadParam);
			if (!HasVirtualDb && ControlObject.Database.Length == 0)
				throw new TdbException (BadParam);

			DOMFileSink fileSink = new DOMFileSink (filename, enc);
			XmlDocument xml = mkExport (ControlObject.Name, HasVirtualDb ? null : ControlObject.Database);
			xmlTransaction (xml, "FORM_RES", this, fileSink, null, true);
		}
		
		private XmlDocument mkExport (string frmname, string dbname)
		{
			XmlDocument xml = DOMUtils.createRequest (Session, "FORM_REQ");
			XmlElement formElem = xml.DocumentElement;
			
			formElem.SetAttribute ("OP", "EXPORT");
			formElem.SetAttribute ("TYPE", FormType);
			formElem.SetAttribute ("NAME", frmname);
			if (dbname != null) formElem.SetAttribute ("BASE", dbname);
			return xml;
		}
		
		// put
		public void Put ()
		{
			// Returns silently when no property setter has run since construction, so a freshly
			// fetched form is not written back.
			if (!m_dirty) return;
			
			string dbname = ControlObject.Database;
			string frmname = ControlObject.Name;
			if (frmname.Length == 0 || (!HasVirtualDb && dbname.Length == 0))
				throw new TdbException (BadParam);

			XmlDocument xml = DOMUtils.createRequest (Session, "FORM_REQ");
			XmlElement formElem = xml.DocumentElement;
			
			formElem.SetAttribute ("OP", "PUT");
			formElem.SetAttribute ("NAME", frmname);
			formElem.SetAttribute ("TYPE", FormType);
			// Apart from BASE, the request layout matches mkCreate with OP set to PUT.
			if (!HasVirtualDb)
				formElem.SetAttribute ("BASE", dbname);

			foreach (string line in m_lines) {
				XmlElement lineElem = xml.CreateElement ("L");
				lineElem.AppendChild (xml.CreateTextNode (line));
				formElem.AppendChild (lineElem);
			}
			
			XmlElement commElem = xml.CreateElement ("COMMENT");
			commElem.AppendChild (xml.CreateTextNode (ControlObject.Comment));
			formElem.AppendChild (commElem);
			
			xmlTransaction (xml, "FORM_RES", this, ControlObject);
		}
		
		// import
		private void Import (string filename, string frmname, string dbname)
		{
			// The database is required only for real-database form kinds; with HasVirtualDb true a
			// null dbname passes and doImport omits BASE.
			if (filename == null || filename.Length == 0 
			    || frmname == null || frmname.Length == 0) 
				throw new TdbException (BadParam);
			if (!HasVirtualDb) {
				if (dbname == null || dbname.Length == 0)
				    throw new TdbException (BadParam);
			}

			doImport (filename, dbname, frmname, false);
		}
		
		private void Import (string filename, string frmname)
		{
			// Mirrors the virtual-database overloads elsewhere: valid only when HasVirtualDb is
			// true.
			if (filename == null || filename.Length == 0 
			    || !HasVirtualDb 
			    || frmname == null || frmname.Length == 0)
				throw new TdbException (BadParam);

			doImport (filename, null, frmname, false);
		}
		
		/// <summary>
		/// Same checks as Import, but passes update = true to doImport.
		/// </summary>
		public void ImportUpdate (string filename, string frmname, string dbname)
		{
			if (filename == null || filename.Length == 0
			    || frmname == null || frmname.Length == 0) 
				throw new TdbException (BadParam);
			if (!HasVirtualDb) {
				if (dbname == null || dbname.Length == 0)
				    throw new TdbException (BadParam);
			}

			doImport (filename, dbname, frmname, true);
		}
		
		public void ImportUpdate (string filename, string frmname)
		{
			if (filename == null || filename.Length == 0 || frmname == null || frmname.Length == 0 || !HasVirtualDb)
				throw new TdbException (BadParam);

			doImport (filename, null, frmname, true);
		}
		
		public void ImportUpdate (string filename)
		{
			if (filename == null || filename.Length == 0)
				throw new TdbException (BadParam);

			// Database is passed even for virtual form kinds; doImport then skips the BASE
			// attribute, so the value has no effect.
			string frmname = ControlObject.Name;
			string dbname = ControlObject.Database;
			if ((!HasVirtualDb && dbname.Length == 0) || frmname.Length == 0)
				throw new TdbException (BadParam);
			doImport (filename, dbname, frmname, true);
		}
		
		// copy
		public void Copy (string newdb, string newname, TdbControlObject ob)
		{
			// The target database is required only when HasVirtualDb is false; the source is
			// always the stored name and database.
			if (newname == null || newname.Length == 0 
			    || (!HasVirtualDb && (newdb == null || newdb.Length == 0)))
				throw new TdbException (BadParam);
			string srcdb = ControlObject.Database;
			string srcname = ControlObject.Name;
			if ((!HasVirtualDb && srcdb.Length == 0) || srcname.Length == 0)
				throw new TdbException (BadParam);

			XmlDocument xml = DOMUtils.createRequest (Session, "FORM_REQ");
			XmlElement formElem = xml.DocumentElement;
			
			formElem.SetAttribute ("OP", "COPY");
			formElem.SetAttribute ("NAME", srcname);
			formElem.SetAttribute ("TYPE", FormType);
			if (!HasVirtualDb)
				formElem.SetAttribute ("BASE", srcdb);

			// Destination goes in a child TO element, while the root's NAME and BASE name the
			// source.
			XmlElement toElem = xml.CreateElement ("TO");
			if (!HasVirtualDb)
				toElem.SetAttribute ("BASE", newdb);
			toElem.SetAttribute ("NAME", newname);

			formElem.AppendChild (toElem);
			
			// The response goes to the caller-supplied ob instead of this form's ControlObject.
			xmlTransaction (xml, "FORM_RES", this, ob);
		}
		
		// rename
		public void Rename (string newname)
		{
			if (newname == null || newname.Length == 0)
				throw new TdbException (BadParam);
			string db = ControlObject.Database;
			string frmname = ControlObject.Name;
			if ((!HasVirtualDb && db.Length == 0) || frmname.Length == 0)
				throw new TdbException (BadParam);

			XmlDocument xml = DOMUtils.createRequest (Session, "FORM_REQ");
			XmlElement formElem = xml.DocumentElement;
			
			formElem.SetAttribute ("OP", "RENAME");
			formElem.SetAttribute ("NAME", frmname);
			// The root's NAME is the current name and NEWNAME is the target.
			formElem.SetAttribute ("NEWNAME", newname);
			formElem.SetAttribute ("TYPE", FormType);
			if (!HasVirtualDb)
				formElem.SetAttribute ("BASE", db);
			
			xmlTransaction (xml, "FORM_RES", this, ControlObject);
		}
		
		/// <summary>
		/// Receives response nodes during Get, Get(name) and Get(name, db); only L and COMMENT are
		/// handled and other nodes are ignored.
		/// </summary>
		public void sinkNode (XmlNode node, object arg)
		{
			string nodename = node.Name;
			XmlNode childNode = node.FirstChild;

			// form lines
			if (nodename.Equals ("L"))
			{
				// An L node with no text child still adds an empty string, so blank lines keep
				// their place: L nodes with the text a, none, then b give ["a", "", "b"].
				if (node.ChildNodes.Count > 0 && childNode != null)
				    m_lines.Add (childNode.Value);
				else
				    m_lines.Add ("");
			}
				
			// comments
			else if (nodename.Equals ("COMMENT") && node.ChildNodes.Count > 0 && childNode != null)
			    ControlObject.Comment = childNode.Value;
		}
		
		private void doImport (string filename, string db, string frmname, bool update)
		{
			// Repeats the database check so every import path rejects a missing database for
			// non-virtual form kinds.
			if (!HasVirtualDb) {
				if (db == null || db.Length == 0) {
					throw new TdbException (BadParam);
				}
			}

			// PrepareImport builds the request from the file, name and update flag; BASE and TYPE
			// are added to its root afterwards.
			XmlDocument xml = PrepareImport ("FORM_REQ", filename, frmname, update);

			XmlElement formElem = xml.DocumentElement;
			if (!HasVirtualDb) {
				formElem.SetAttribute ("BASE", db);
			}
			formElem.SetAttribute ("TYPE", FormType);
			
			xmlTransaction (xml, "FORM_RES", this, ControlObject);
		}
	}
}
