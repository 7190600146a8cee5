using System;
using System.Xml.Serialization;
using TelraNo.Trip.Obsaria.Data;
using TelraNo.Trip.Obsaria.Utils;
using System.Xml;

namespace TelraNo.Trip.Obsaria.Graph
{
	/// <summary>
	/// The result from a Graph Query.
	/// </summary>
	[CLSCompliant(true)]
	public class TdbGraphQueryResult : DOMSink
	{
		readonly TdbGraph graph;
		/// <summary>Total number of records in the answer to the query</summary>
		int recordCount;
		/// <summary>The search set identifier of the result</summary>
		int searchId;
		/// <summary>If the query result is a graph the graph is returned as a TdbGraphSet</summary>
		TdbSubGraph graphSet;
		/// <summary>
		/// The query result is returned as a TdbSearchSet. In the case
		/// that the query result is a graph this TdbSearchSet will be a TdbGraphRecordSet .
		/// </summary>
		TdbSearchSet searchSet;

		internal TdbGraphQueryResult(TdbGraph graph)
		{
			this.graph = graph;
		}

		/// <summary>
		/// Gets the total number of records in the answer to the query
		/// </summary>
		/// <returns>Total number of records in the answer.</returns>
		public int RecordCount => this.recordCount;


		/// <summary>
		/// Gets the search set id of this query.
		/// </summary>
		/// <returns>The search id of this query.</returns>
		public int SearchId => this.searchId;


		/// <summary>
		/// Gets if the query returned an edge set (graph). The edge set is then available through ToGraphSet
		/// and can be queried using TdbSubGraph methods.
		/// </summary>
		public bool IsEdgeSet => (graphSet != null);


		/// <summary>
		/// Gets if the query returned vertices. In this case the
		/// results of the query are a search set that can be queried using ToSearchSet.
		/// </summary>
		public bool IsVertexSet => (!IsEdgeSet);


		/// <summary>
		/// Gets the result of a query that returned an edge set (graph). ToGraphSet may only be called if IsEdgeSet is true.
		/// </summary>
		/// <returns>The TdbSubGraph of the result.</returns>
		public TdbGraphSet ToGraphSet()
		{
			return graphSet;
		}


        /// <summary>
        /// For a query that retuned vertices ToSearchSet returns a search set that contains the results. If a query returned
        /// an edge set, ToSearchSet returns a TdbGraphRecordSet of those edges.
        /// </summary>
        public TdbSearchSet ToSearchSet()
		{
			return searchSet;
		}


        /// <summary>
        /// Reads the RESULT attributes of a query reply; the graph set is built only when SET_TYPE
        /// is GRAPH, compared without case.
        /// </summary>
        public void sinkNode(XmlNode node, object arg)
		{
			string settype = DOMUtils.getStringAttr(node, "SET_TYPE");
			// The search id comes from GRAPH_SET even for vertex results, so SearchId and the
			// search set below use the same number in both cases.
			searchId = DOMUtils.getIntegerAttr(node, "GRAPH_SET");
			recordCount = DOMUtils.getIntegerAttr(node, "COUNT");

			if ((settype != null) && (settype.Equals("GRAPH", StringComparison.InvariantCultureIgnoreCase)))
			{
				// The subgraph parses the same node again and throws if SET_TYPE is not exactly
				// "GRAPH", so a reply whose type differs only in case is rejected here.
				graphSet = new TdbSubGraph(graph);
				graphSet.sinkNode(node, null);
			}

			// Always set, so ToSearchSet works for edge results as well as vertex results.
			searchSet = graph.ToSearchSet(searchId);
		}
	}
}
