/*
 * Posts an XML document to an HTTP endpoint and parses the reply as XML, for two kinds of server
 * endpoint. XmlHttpRequest holds a target URI, fixed when the object is built, and a session
 * cookie that successive XmlApi calls on the same instance share. WebService and GridRouter only
 * pick the URI path and default port, and report their interface type. Network failures, non-OK
 * statuses and unparsable replies reach the caller as TdbException. Close and Reconnect do
 * nothing, and a non-null notification sink is refused.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;
using netApiTrip = TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Comms {		
	#region XmlHttpRequest class
	internal class XmlHttpRequest {
		#region Private static fields
		private static Encoding m_utf8 = Encoding.UTF8;
		#endregion

		#region Private fields
		/// <summary>
		/// Null until a reply sets a cookie starting with JSESSIONID=, so the first request carries
		/// no Cookie header.
		/// </summary>
		private string m_cookie;
		private Uri m_uri;
		#endregion

		#region Protected constructor
		/// <summary>
		/// The URI is read once here, so a later change to the builder does not affect requests.
		/// </summary>
		protected XmlHttpRequest (UriBuilder bld) { m_uri = bld.Uri; }
		#endregion

		#region Public property - IsConnected
		/// <summary>
		/// Returns true whether or not any request has been made.
		/// </summary>
		public bool IsConnected { get { return true; } }
		#endregion

		#region Public method - XmlApi
		public XmlDocument XmlApi (XmlDocument req) {
			try {
				HttpWebRequest msg = (HttpWebRequest)WebRequest.Create (m_uri);
				msg.Method = "POST";
				msg.ContentType = "text/xml; charset=utf-8";

				// Sends back the whole Set-Cookie value stored from an earlier reply, which keeps
				// the server session.
				if (m_cookie != null) msg.Headers.Add ("Cookie", m_cookie);

				MemoryStream buffer = new MemoryStream ();
				XmlTextWriter writer = new XmlTextWriter (buffer, m_utf8);
				req.WriteContentTo (writer);
				writer.Flush();

				// The body is serialized into memory first, so its length is known before the
				// request stream is opened.
				msg.ContentLength = buffer.Length;
				buffer.WriteTo (msg.GetRequestStream());

				HttpWebResponse rsp = (HttpWebResponse)msg.GetResponse();

				if (rsp.StatusCode != HttpStatusCode.OK) { rsp.Close(); throw new TdbException (TdbError.TRANSPORT_ERROR); }

				string set_cookie = rsp.Headers["Set-Cookie"];
				// Other cookies are ignored, and the stored value is replaced by each later
				// JSESSIONID reply.
				if (set_cookie != null && set_cookie.StartsWith ("JSESSIONID=")) m_cookie = set_cookie;

				XmlDocument doc = new XmlDocument();
				try { doc.Load (rsp.GetResponseStream()); }
				catch (XmlException ex) { throw new TdbException (TdbError.MALFORMED_RESPONSE, ex); }
				finally {
					// Closes the reply whether or not parsing succeeded.
					rsp.Close();
				}

				return doc;
			}
			catch (SystemException ex) {
				// A status that GetResponse refuses comes with its response, which is closed here.
				(ex as WebException)?.Response?.Close();
				throw new TdbException (TdbError.TRANSPORT_ERROR, ex);
			}
		}
		#endregion
	}
	#endregion

	#region WebService class
	internal class WebService : XmlHttpRequest, netApiTrip.TdbHostInterface {
		#region Public constructors
		public WebService (string server) : this (server, 80) { }

		public WebService (string server, int port) : base (
			new UriBuilder ("http", server, port, "/tripxpi/ws")) { }
		#endregion

		#region Public property - InterfaceType
		public netApiTrip.TdbInterfaceType InterfaceType { get { return netApiTrip.TdbInterfaceType.WEB; } }
		#endregion

		#region Public methods - Close, Reconnect
		public void Close() { }
		public void Reconnect() { }
		#endregion

		#region Public property - KernelVersion
		/// <summary>
		/// Each read returns a new array of four zeros.
		/// </summary>
		public int[] KernelVersion { get { return new int[4]; } }
		#endregion
		
		#region Public property - NotificationSink
		public netApiTrip.TdbNotificationSink NotificationSink {
			get { return null; }
			// Setting null is accepted and does nothing, because the getter already reports null.
			set { if (value != null) throw new TdbException (TdbError.UNSUPPORTED,
				"The NotificationSink property cannot be used for web service sessions."); }
		}
		#endregion
		
	}
	#endregion
	
	#region GridRouter class
	internal class GridRouter : XmlHttpRequest, netApiTrip.TdbHostInterface {
		#region Public constructors
		public GridRouter (string server) : this (server, 80) { }

		public GridRouter (string server, int port) : base (
			new UriBuilder ("http", server, port, "/tripgrid/router")) { }
		#endregion

		#region Public property - InterfaceType
		public netApiTrip.TdbInterfaceType InterfaceType { get { return netApiTrip.TdbInterfaceType.GRID; } }
		#endregion

		#region Public methods - Close, Reconnect
		public void Close() { }
		public void Reconnect() { }
		#endregion

		#region Public property - KernelVersion
		public int[] KernelVersion { get { return new int[4]; } }
		#endregion
		
		#region Public property - NotificationSink
		public netApiTrip.TdbNotificationSink NotificationSink {
			get { return null; }
			set { if (value != null) throw new TdbException (TdbError.UNSUPPORTED,
				"The NotificationSink property cannot be used for grid sessions."); }
		}
		#endregion
		
	}
	#endregion
}
