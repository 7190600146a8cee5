/*
 * Pairs a control object with the session and interface type kept by its base, and builds import
 * request documents from a file.
 */
using System;
using System.Net.Sockets;
using System.Xml;

using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Session
{
	[CLSCompliant(true)]
	public class TdbSerializableObject : TdbMessageProvider, TdbControlObjectProvider
	{
		private TdbControlObject m_ob;

		public
		TdbSerializableObject (TdbSession session, TdbInterfaceType type, TdbControlObject ob) :
			base (session, type)
		{
			m_ob = ob;
		}

		public TdbControlObject ControlObject
		{
			get { return m_ob; }
		}

		protected
		XmlDocument PrepareImport (string type, string filename, string name, bool update)
		{
			// A null or empty filename or name fails with INVALID_ARGUMENT before any file is
			// parsed.
			if (filename == null || filename.Length == 0 || name == null || name.Length == 0)
				throw new TdbException (TdbError.INVALID_ARGUMENT);

			XmlDocument ReqDoc = DOMUtils.createRequest (Session, type);

			XmlElement dst = ReqDoc.DocumentElement;
			/* Copy everything but owner from the imported file */

			for (XmlNode x = DOMUtils.parseFile (filename).DocumentElement.FirstChild; x != null; x = x.NextSibling)
				if (!x.Name.Equals ("OWNER"))
					dst.AppendChild (ReqDoc.ImportNode (x, true));

			// Only child nodes are copied from the file, so NAME, OP and UPDATE on the request
			// root come from the arguments, not the file's root.
			dst.SetAttribute ("NAME", name);
			dst.SetAttribute ("OP", "IMPORT");

			DOMUtils.setBooleanAttr (dst, "UPDATE", update);

			return ReqDoc;
		}
	}
}
