/*
 * Holds control objects fetched from the server through an XML request and response exchange. A
 * subclass constructor builds a request document and passes it, with the expected response type,
 * to request. request stores both and calls Refresh, which empties the list and hands the pair to
 * xmlTransaction with this list as the node sink. Each OBJECT node that reaches sinkNode becomes a
 * new object, which is kept if shouldIncludeObject allows it. The indexer, Get and Add work with
 * copies, but enumeration yields the stored objects themselves.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Collections;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Control
{
	[CLSCompliant(true)]
	public class TdbControlObjectList : TdbMessageProvider, DOMSink, IEnumerable<TdbControlObject>
	{
		/// <summary>
		/// The stored request and response type let Refresh resend the same exchange.
		/// </summary>
		private XmlDocument m_last;
		private List<TdbControlObject> m_data;
		private string m_type;
		
		public TdbControlObjectList(TdbSession session, TdbInterfaceType type) : base(session, type)
		{
			m_data = new List<TdbControlObject>();
			m_type = "";
		}
		
		/// <summary>
		/// Copies every object of the source but no request, so Refresh on the copy throws until
		/// request is called.
		/// </summary>
		public TdbControlObjectList(TdbControlObjectList from) : base(from.Session, from.Session.SessionType)
		{
			m_data = new List<TdbControlObject>();
			foreach (TdbControlObject ob in from) {
				m_data.Add(new TdbControlObject(ob));
			}
			m_last = null;
		}

		public IEnumerator<TdbControlObject> GetEnumerator()
		{
			return m_data.GetEnumerator();
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable) m_data).GetEnumerator();
		}
		
		public int Count
		{
			get { return m_data.Count; }
		}

		public TdbControlObject this[int index]
		{
			get { return new TdbControlObject(m_data[index]); }
		}

		protected void request(XmlDocument req, string type)
		{
			m_last = req;
			m_type = type;
			// Refresh clears the list and fills it again through sinkNode.
			Refresh();
		}

		public void Refresh()
		{
			// With no stored request there is nothing to resend. This covers a list built by the
			// copy constructor.
			if (m_last == null) {
				throw new TdbException(TdbError.INVALID_ARGUMENT);
			} else {
				m_data.Clear();
				xmlTransaction(m_last, m_type, this, this);
			}
		}
		
		public void Clear()
		{
			m_data.Clear();			
		}
		
		public bool Contains(TdbControlObject ob)
		{
			return m_data.Contains(ob);
		}
		
		public bool Contains(string name, TdbControlObjectType type)
		{
			return Contains(new TdbControlObject(name, type));
		}
		
		public bool Contains(string name)
		{
			return Contains(name, TdbControlObjectType.Unknown);
		}
		
		public TdbControlObject Get(string name, TdbControlObjectType type) {
			TdbControlObject dummy = new TdbControlObject();
			dummy.Name = name;
			dummy.ObjectType = type;
			// IndexOf compares against the probe using the control object's own equality. A hit
			// comes back as a copy through the indexer, and a miss gives null.
			int i = m_data.IndexOf(dummy);
			if (i >= 0) {
				return this[i];
			}
			return null;
		}
		
		public void Add(TdbControlObject ob)
		{
			m_data.Add(new TdbControlObject(ob));
		}
		
		public void Add(TdbControlObjectList objs)
		{
			foreach (TdbControlObject ob in objs) {
				m_data.Add(new TdbControlObject(ob));
			}
		}
		
		/// <summary>
		/// Applies the transformer to each stored object in list order and returns the results in a
		/// new untyped list of the same length.
		/// </summary>
		public IList Transform(TdbTransformer tx)
		{
			ArrayList result = new ArrayList();
			foreach (TdbControlObject ob in m_data) {
				result.Add(tx.Transform(ob));
			}
			return result;
		}
		
		/// <summary>
		/// Filter hook for subclasses; the default keeps every parsed object.
		/// </summary>
		internal virtual bool shouldIncludeObject(TdbControlObject ob)
		{
			return true;
		}
		
		public void sinkNode(XmlNode node, Object arg)
		{
			// Currently type of the object is set as OBJECT.
			// If the XML syntax changes, this has to be changed.
			if (node.Name.Equals("OBJECT")) {
				TdbControlObject obj = new TdbControlObject();
				obj.sinkNode(node, arg);
				if (shouldIncludeObject(obj)) {
					m_data.Add(obj);
				}
			}
		}
	}
}
