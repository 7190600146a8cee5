/*
 * Holds an edge set returned by a graph request: the response is passed to sinkNode, which reads
 * the RESULT node's set id and edge count into the base class, or a search set supplies both
 * directly.
 */
using System;
using TelraNo.Trip.Obsaria.Data;
using TelraNo.Trip.Obsaria.Utils;
using System.Xml;
using System.Xml.Serialization;

namespace TelraNo.Trip.Obsaria.Graph
{
	/// <summary>
	/// A subgraph of a graph. Subgraphs are returned by a graph search operation.
	/// </summary>
	[CLSCompliant(true)]
	public class TdbSubGraph : TdbGraphSet, DOMSink
	{
		internal TdbSubGraph(TdbGraph g)
			: base(g)
		{
		}

		internal TdbSubGraph(TdbGraph g, TdbSearchSet set)
			: base(g)
		{
			SetSearchData(set.SearchId, set.RecordCount);
		}


		public void sinkNode(XmlNode node, object arg)
		{
			if (node.Name.Equals("RESULT"))
			{
				int setnr = DOMUtils.getIntegerAttr(node, "GRAPH_SET", 0);
				string settype = DOMUtils.getStringAttr(node, ("SET_TYPE"));
				int setsize = DOMUtils.getIntegerAttr(node, "COUNT", 0);

				// A missing SET_TYPE is accepted, while any type other than GRAPH throws before
				// any data is stored.
				if ((settype != null) && (!settype.Equals("GRAPH")))
				{
					throw new TdbException("Graph search result did not result in a graph set");
				}

				SetSearchData(setnr, setsize);
			}
		}
	}
}
