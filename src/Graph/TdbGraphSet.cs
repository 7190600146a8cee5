using System;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using TelraNo.Trip.Obsaria.Data;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;
using System.Collections.Generic;

namespace TelraNo.Trip.Obsaria.Graph
{
	/// <summary>
	/// A set/subset of edges in a graph
	/// </summary>
	[CLSCompliant(true)]
	public abstract class TdbGraphSet
	{
		// the graph the search set is related to
		private TdbGraph m_graph;
		// the searchset id
		private int m_setNumber;
		// the number of edges in the set
		private int m_size;
		// the search set
		private TdbSearchSet m_set;

		internal TdbGraphSet(TdbGraph g)
		{
			m_graph = g;
			m_setNumber = 0;
			m_set = null;
			m_size = 0;
		}


		/// <summary>
		/// Return the graph related to the graph set.
		/// </summary>
		/// <returns>The graph.</returns>
		public TdbGraph Graph => m_graph;


		/// <summary>
		/// Return the Search Set Id describing the current graph set.
		/// </summary>
		/// <returns>The search set id.</returns>
		public int SearchId => this.m_setNumber;


        /// <summary>
        /// Return the total number of edges in the graph set.
        /// </summary>
        /// <returns>The TdbGraphSet size.</returns>
        public int EdgeCount => this.m_size;


        /// <summary>
        /// Get the edge on position index
        /// </summary>
        public TdbGraphRecord this[int index]
		{
			// The index is passed straight to the lazily loaded search set; a record that is not a
			// graph record throws and reports its index.
			get
			{
				TdbRecord rec = SearchSet[index];
				if (rec is TdbGraphRecord)
				{
					return (TdbGraphRecord)rec;
				}
				else
				{
					throw new TdbException(String.Format("The record at index {0} is not a graph record", index));
				}
			}
		}


        /// <summary>
        /// Set the searchset number and size of the search set
        /// </summary>
        internal void SetSearchData(int setid, int setsize)
		{
			// Clears any cached set so the SearchSet property reloads it for the new id.
			m_setNumber = setid;
			m_size = setsize;
			m_set = null;
		}


		internal void SetSearchData(TdbSearchSet ss)
		{
			m_set = ss;
			if (ss != null)
			{
				m_setNumber = ss.SearchId;
				m_size = ss.RecordCount;
			}
			else
			{
				m_setNumber = 0;
				m_size = 0;
			}
		}


        /// <summary>
        /// Set ids start at 1; zero means no set has been attached yet.
        /// </summary>
        internal bool IsValid => (m_setNumber > 0);


        /// <summary>
        /// Create a new (sub)graph containing all edges in the graph that have a vertex
        /// in the given search set as source node. All edges and nodes not in the search set are ignored.
        /// </summary>
        /// <param name="searchSet">The search set containing the source vertices..</param>
        /// <returns>The resulting subgraph.</returns>
        public TdbGraphSet Source(int searchSet)
		{
			// Passing 0 for the target makes Find send TARGET_SET_TYPE UNIVERSE, so no target
			// restriction applies.
			return Find(searchSet, false, "", "", 0, false, "", null, true);
		}


        /// <summary>
        /// Create a new (sub)graph containing all edges in the graph that have a vertex
        /// in the given search set as target node. All edges and nodes not in the search set are ignored.
        /// </summary>
        /// <param name="searchSet">The search set containing the target vertices.</param>
        /// <returns>The resulting subgraph</returns>
        public TdbGraphSet Target(int searchSet)
		{
			return Find(0, false, "", "", searchSet, false, "", null, true);
		}


        /// <summary>
        /// Create a new (sub)graph containing all edges in the graph that are connected
        /// directly to a vertex in the current set of edges.
        /// </summary>
        /// <param name="edge">The edge type name to follow.</param>
        /// <param name="targetSet">The search set already visited vertices.</param>
        /// <returns>The resulting subgraph</returns>
		public TdbGraphSet Follow(string edge, int targetSet)
		{
			// With no visited set, only the edge type restricts the result, taken from the current
			// set. The edge is read without a null check, so a null edge throws here.
			if (targetSet == 0 && edge.Length > 0)
			{
				return Find(0, false, "", edge, 0, false, "", null, true);
			}
			else if (targetSet > 0)
			{
				// The current edge set becomes the source (type GRAPH), and the result is not
				// limited to the current set.
				return Find(SearchId, true, "", edge, targetSet, false, "", null, false);
			}
			else
			{
				// A negative targetSet, or zero with an empty edge name, returns this set
				// unchanged.
				return this;
			}
		}


		/// <summary>
		/// Create a new (sub)graph containing all edges in the graph that are connected
		/// directly to a vertex in the current set of edges.
		/// </summary>
		/// <param name="edge">The edge type name to follow.</param>
		/// <param name="sourceSet">The search set already visited vertices.</param>
		/// <returns>The resulting subgraph</returns>
		public TdbGraphSet Backtrack(string edge, int sourceSet)
		{
			if (sourceSet == 0 && edge.Length > 0)
			{
				return Find(0, false, "", edge, 0, false, "", null, true);
			}
			else if (sourceSet > 0)
			{
				// Mirror of Follow: the current edge set is the target and the visited set is the
				// source.
				return Find(sourceSet, false, "", edge, SearchId, true, "", null, false);
			}
			else
			{
				return this;
			}
		}


        /// <summary>
        /// Core graph find method, used by the other find methods.
        /// </summary>
        internal TdbGraphSet Find(int sourceRestrictionSet, bool graphSourceSet, string sourceVertexType, string edge,
            int targetRestrictionSet, bool graphTargetSet, string targetVertexType, TdbGraphSet exclusionSet, bool resultsFromCurrentSetOnly)
		{
			XmlDocument doc = DOMUtils.createRequest(m_graph.Session, "GRAPH_REQ");
			XmlElement root = doc.DocumentElement;

			root.SetAttribute("OP", "FIND");
			DOMUtils.setIntegerAttr(root, "SOURCE_SET", sourceRestrictionSet);
			DOMUtils.setIntegerAttr(root, "TARGET_SET", targetRestrictionSet);
			root.SetAttribute("BASE", m_graph.GraphDatabaseName);

			if (resultsFromCurrentSetOnly)
			{
				DOMUtils.setIntegerAttr(root, "GRAPH_SET", SearchId);
			}

			if ((edge != null) && (edge.Length > 0))
			{
				root.SetAttribute("EDGE", edge);
			}

			// A restriction set id of 0 or less always maps to UNIVERSE, whatever the graph flag
			// says.
			if (sourceRestrictionSet > 0 && !graphSourceSet)
			{
				root.SetAttribute("SOURCE_SET_TYPE", "NORMAL");
			}
			else if (sourceRestrictionSet > 0 && graphSourceSet)
			{
				root.SetAttribute("SOURCE_SET_TYPE", "GRAPH");
			}
			else
			{
				root.SetAttribute("SOURCE_SET_TYPE", "UNIVERSE");
			}

			if (targetRestrictionSet > 0 && !graphTargetSet)
			{
				root.SetAttribute("TARGET_SET_TYPE", "NORMAL");
			}
			else if (targetRestrictionSet > 0 && graphTargetSet)
			{
				root.SetAttribute("TARGET_SET_TYPE", "GRAPH");
			}
			else
			{
				root.SetAttribute("TARGET_SET_TYPE", "UNIVERSE");
			}

			if ((sourceVertexType != null) && (sourceVertexType.Length > 0))
			{
				root.SetAttribute("SOURCE_NODE_TYPE", sourceVertexType);
			}

			if ((targetVertexType != null) && (targetVertexType.Length > 0))
			{
				root.SetAttribute("TARGET_NODE_TYPE", targetVertexType);
			}

			// Only the exclusion set's id is sent, so an exclusion set that was never filled sends
			// 0.
			if (exclusionSet != null)
			{
				DOMUtils.setIntegerAttr(root, "EXCLUSION_SET", exclusionSet.SearchId);
			}

			TdbSubGraph result = new TdbSubGraph(m_graph);
			// The subgraph fills itself from the RESULT node and throws if the server did not
			// return a graph set.
			m_graph.Transact(doc, result, null);
			return result;
		}


		/// <summary>
		/// Resolves the target vertex set of the edge set.
		/// </summary>
		/// <returns>A search set containing target vertices</returns>
		public TdbSearchSet ResolveTargets()
		{
			XmlDocument doc = DOMUtils.createRequest(m_graph.Session, "GRAPH_REQ");
			XmlElement root = doc.DocumentElement;

			root.SetAttribute("OP", "RESOLVE");
			root.SetAttribute("BASE", m_graph.GraphDatabaseName);
			DOMUtils.setIntegerAttr(root, "GRAPH_SET", SearchId);
			DOMUtils.setBooleanAttr(root, "GET_TARGET", true);

			TdbGraphResolverSink result = new TdbGraphResolverSink();
			m_graph.Transact(doc, result, null);
			// Only the set id from the reply is used; the count is read again when the search set
			// is built.
			return m_graph.ToSearchSet(result.SearchId);
		}


        /// <summary>
        /// Resolves the source vertex set of the edge set.
        /// </summary>
        /// <returns>A search set containing source vertices</returns>
        public TdbSearchSet ResolveSources()
		{
			XmlDocument doc = DOMUtils.createRequest(m_graph.Session, "GRAPH_REQ");
			XmlElement root = doc.DocumentElement;

			root.SetAttribute("OP", "RESOLVE");
			root.SetAttribute("BASE", m_graph.GraphDatabaseName);
			DOMUtils.setIntegerAttr(root, "GRAPH_SET", SearchId);
			DOMUtils.setBooleanAttr(root, "GET_TARGET", false);

			TdbGraphResolverSink result = new TdbGraphResolverSink();
			m_graph.Transact(doc, result, null);
			return m_graph.ToSearchSet((result.SearchId));
		}


		/// <summary>
		/// Find all vertex sets which are target of a transitive links from source
		/// nodes in the parameter and the graph set in the given graph.
		/// </summary>
		/// <param name="sourceSet"></param>
		/// <param name="targetSet"></param>
		/// <param name="edgeNames"></param>
		/// <param name="maxDepth"></param>
		/// <param name="reverse"></param>
		/// <param name="allEdges"></param>
		/// <returns>A TdbSubGraph with results</returns>
		public TdbGraphSet Transitive(int sourceSet, int targetSet, string[] edgeNames, int maxDepth, bool reverse, bool allEdges)
		{
			XmlDocument doc = DOMUtils.createRequest(m_graph.Session, "GRAPH_REQ");
			XmlElement root = doc.DocumentElement;

			root.SetAttribute("OP", "TRANSITIVE");
			root.SetAttribute("BASE", m_graph.GraphDatabaseName);
			DOMUtils.setIntegerAttr(root, "MAX_DEPTH", maxDepth);
			DOMUtils.setBooleanAttr(root, "REVERSE", reverse);
			DOMUtils.setBooleanAttr(root, "ALL_EDGES", allEdges);
			DOMUtils.setIntegerAttr(root, "GRAPH_SET", SearchId);
			DOMUtils.setIntegerAttr(root, "SOURCE_SET", sourceSet);
			DOMUtils.setIntegerAttr(root, "TARGET_SET", targetSet);
			// Null or empty edge names produce an empty CONDITION attribute.
			root.SetAttribute("CONDITION", GetEdgeNamesCondition(edgeNames));

			TdbSubGraph result = new TdbSubGraph(m_graph);
			m_graph.Transact(doc, result, null);

			return result;
		}


        /// <summary>
        /// Selects results from the current graph set based on a query string.
        /// </summary>
        public TdbGraphQueryResult Query(string expression)
		{
			XmlDocument doc = DOMUtils.createRequest(m_graph.Session, "GRAPH_REQ");
			XmlElement root = doc.DocumentElement;

			root.SetAttribute("BASE", m_graph.GraphDatabaseName);
			root.SetAttribute("OP", "QUERY");
			root.SetAttribute("QUERY", expression);
			DOMUtils.setIntegerAttr(root, "GRAPH_SET", SearchId);

			TdbGraphQueryResult resultHndl = new TdbGraphQueryResult(m_graph);
			m_graph.Transact(doc, resultHndl, null);

			return resultHndl;
		}


		/// <summary>
		/// Find paths between source vertices in the graphset from the graph in the start search set
		/// target vertices in the target search set. Only edges of certain types are considered when
		/// looking for paths.
		/// </summary>
		/// <param name="startSet">the search set id of the start vertex search set.</param>
		/// <param name="edgeNames">the edges that should be considered as path links</param>
		/// <param name="targetSet">the search set id of the target vertex search set.</param>
		/// <param name="maxDepth">max number of edges between vertices</param>
		/// <returns>the paths</returns>
		/// <param name="reverse">if set to <c>true</c> [reverse].</param>
		public TdbGraphPath[] FindPaths(int startSet, string[] edgeNames, int targetSet,
				int maxDepth, bool reverse)
		{
			int pathCount = 0;

			XmlDocument doc = DOMUtils.createRequest(m_graph.Session, "GRAPH_REQ");
			XmlElement root = doc.DocumentElement;

			root.SetAttribute("BASE", m_graph.GraphDatabaseName);
			root.SetAttribute("OP", "GET_PATHS");
			root.SetAttribute("ALGORITHM", "ALL");

			// Always 0 here; maxDepth is passed through unchanged.
			DOMUtils.setIntegerAttr(root, "MAX_PATHS", pathCount);
			DOMUtils.setIntegerAttr(root, "MAX_DEPTH", maxDepth);
			DOMUtils.setIntegerAttr(root, "SOURCE_SET", startSet);
			DOMUtils.setIntegerAttr(root, "GRAPH_SET", SearchId);
			DOMUtils.setIntegerAttr(root, "TARGET_SET", targetSet);
			DOMUtils.setBooleanAttr(root, "REVERSE", reverse);
			root.SetAttribute("CONDITION", GetEdgeNamesCondition(edgeNames));

			TdbGraphPathSink result = new TdbGraphPathSink(m_graph.Session);
			m_graph.Transact(doc, result, null);

			return result.Paths;
		}


		/// <summary>
		/// Find ONE shortest path between source vertices in the graphset from the graph in the start search set
		/// target vertices in the target search set. Only edges of certain types are considered when
		/// looking for paths.
		/// </summary>
		/// <returns>The shortest path.</returns>
		/// <param name="startSet">Start set.</param>
		/// <param name="edgeNames">Edge names.</param>
		/// <param name="targetSet">Target set.</param>
		public TdbGraphPath ShortestPath(int startSet, string[] edgeNames, int targetSet)
		{
			XmlDocument doc = DOMUtils.createRequest(m_graph.Session, "GRAPH_REQ");
			XmlElement root = doc.DocumentElement;

			root.SetAttribute("BASE", m_graph.GraphDatabaseName);
			root.SetAttribute("OP", "GET_PATHS");
			root.SetAttribute("ALGORITHM", "SHORTEST");

			DOMUtils.setIntegerAttr(root, "MAX_PATHS", 1);
			// Depth 0 is sent for every shortest-path search.
			DOMUtils.setIntegerAttr(root, "MAX_DEPTH", 0);
			DOMUtils.setIntegerAttr(root, "SOURCE_SET", startSet);
			DOMUtils.setIntegerAttr(root, "GRAPH_SET", SearchId);
			DOMUtils.setIntegerAttr(root, "TARGET_SET", targetSet);
			root.SetAttribute("CONDITION", GetEdgeNamesCondition(edgeNames));

			TdbGraphPathSink result = new TdbGraphPathSink(m_graph.Session);
			m_graph.Transact(doc, result, null);

			TdbGraphPath[] paths = result.Paths;
			// An empty reply gives null, not an exception.
			if (paths.Length == 0)
			{
				return null;
			}
			else
			{
				return paths[0];
			}
		}


        /// <summary>
        ///  Merge two graph sets to one containing all edges from the graph in current.
        ///  </summary>
        /// <param name="otherSet">the set to merge with current set</param>
        /// <returns>A graph set containining the merged edges</returns>
        public TdbGraphSet Merge(TdbGraphSet otherSet)
		{
			// Builds a query that unions the two set ids. Example: sets 4 and 9 give "{_FIN}
			// {_SXX}=4 {_ORX} {_SXX}=9".
			TdbSearchSet mergedSet = m_graph.Execute("{_FIN} {_SXX}=" + this.m_setNumber.ToString() + " {_ORX} {_SXX}=" + otherSet.m_setNumber.ToString());
			return new TdbSubGraph(m_graph, mergedSet);
		}


		internal TdbGraphPath[] ToSimplePaths(int from, int to)
		{
			// Positions start at 1, and a bound below 1 means open-ended. Example: from 0, to 0,
			// size 5 gives range 1..5 and capacity 5.
			int rangeFrom = from < 1 ? 1 : from;
			int rangeTo = to < 1 ? m_size : to;
			int outputSize = rangeTo - rangeFrom + 1;

			// Capacity is kept between 0 and m_size, so a reversed or oversized range still gives
			// a valid list size.
			if (outputSize < 1)
				outputSize = 0;
			else if (outputSize > m_size)
				outputSize = m_size;

			TdbRecord template = new TdbRecord(m_graph.Session);
			template.AddToTemplate("NAME");
			template.AddToTemplate("WEIGHT");
			template.AddToTemplate("S_DB");
			template.AddToTemplate("S_RID");
			template.AddToTemplate("S_UUID");
			template.AddToTemplate("T_DB");
			template.AddToTemplate("T_RID");
			template.AddToTemplate("T_UUID");

			TdbRecordSet recordSet = new TdbRecordSet(m_graph.Session);
			recordSet.SearchSet = m_setNumber;
			recordSet.From = rangeFrom;
			recordSet.To = rangeTo;
			recordSet.RetrievalTemplate = template;
			recordSet.Get();

			List<TdbGraphPath> result = new List<TdbGraphPath>(outputSize);
			foreach (var rec in recordSet.Records)
			{
				TdbComponent component = rec.Head;
				TdbGraphPath path = new TdbGraphPath(m_graph.Session);

				// Empty record ids or weights become 0 instead of failing to parse; non-empty
				// values must still parse, or they throw.
				string strVal = component.GetField("S_RID").ToString();
				if (strVal.Length > 0)
				{
					path.AddVertex(component.GetField("S_DB").ToString(), int.Parse(strVal));
				}
				else
				{
					path.AddVertex(component.GetField("S_DB").ToString(), 0);
				}

				strVal = component.GetField("WEIGHT").ToString();
				if (strVal.Length > 0)
				{
					// The weight is parsed as the record writes it: invariant culture, with sign
					// and exponent.
					path.AddEdge(component.GetField("NAME").ToString(), double.Parse(strVal, NumberStyles.Float, CultureInfo.InvariantCulture));
				}
				else
				{
					path.AddEdge(component.GetField("NAME").ToString(), 0.0);
				}

				strVal = component.GetField("T_RID").ToString();
				if (strVal.Length > 0)
				{
					path.AddVertex(component.GetField("T_DB").ToString(), int.Parse(strVal));
				}
				else
				{
					path.AddVertex(component.GetField("T_DB").ToString(), 0);
				}

				result.Add(path);
			}

			return result.ToArray();
		}



		private string GetEdgeNamesCondition(string[] edgeNames)
		{
			StringBuilder conditionBuilder = new StringBuilder();

			if (edgeNames != null && edgeNames.Length > 0)
			{
				int multicount = 0;
				foreach (string name in edgeNames)
				{
					if (name != null)
					{
						string edgeName = name.Trim();
						if (edgeName.Length > 0)
						{
							if (conditionBuilder.Length > 0)
							{
								conditionBuilder.Append(" {_ORX} ");
							}

							conditionBuilder.Append("NAME=");

							// A name with '#' or '$' after its first character is sent without
							// quotes. Example: ["a", "b"] gives "( NAME='a' {_ORX} NAME='b' )".
							if (edgeName.IndexOf('#') > 0 || edgeName.IndexOf('$') > 0)
							{
								conditionBuilder.Append(edgeName);
							}
							else
							{
								conditionBuilder.Append("'");
								conditionBuilder.Append(edgeName);
								conditionBuilder.Append("'");
							}

							++multicount;
						}
					}
				}

				// Parentheses are added only when more than one name remains, so the OR chain
				// stays grouped when joined with other terms.
				if (multicount > 1)
				{
					conditionBuilder.Insert(0, "( ");
					conditionBuilder.Append(" )");
				}
			}

			return conditionBuilder.ToString();
		}


		internal TdbSearchSet SearchSet
		{
			get
			{
				// The set is loaded on first use and cached; with no valid id it stays null.
				if ((m_set == null) && (m_setNumber > 0))
				{
					m_set = m_graph.ToSearchSet(m_setNumber);
				}
				return m_set;
			}
		}
	}


	internal class TdbGraphResolverSink : DOMSink
	{
		private int m_setnr;
		private int m_setsize;

		internal TdbGraphResolverSink()
		{
			m_setnr = 0;
			m_setsize = 0;
		}


		/// <summary>
		/// Current search set.
		/// </summary>
		/// <returns>The search id.</returns>
		internal int SearchId => this.m_setnr;


        internal int RecordCount => this.m_setsize;


        public void sinkNode(XmlNode node, object arg)
		{
			if (node.Name.Equals("RESULT"))
			{
				m_setnr = DOMUtils.getIntegerAttr(node, "GRAPH_SET", 0);
				string settype = DOMUtils.getStringAttr(node, ("SET_TYPE"));
				m_setsize = DOMUtils.getIntegerAttr(node, ("COUNT"), 0);

				// A missing SET_TYPE is accepted; any value other than exactly "NORMAL" throws.
				if ((settype != null) && (!settype.Equals("NORMAL")))
				{
					throw new TdbException("Graph resolve operation search result did not result in a regular search set");
				}
			}
		}
	}


	internal class TdbGraphPathSink : DOMSink
	{
		TdbSession session;
		int totalCount = 0;
		List<TdbGraphPath> paths = new List<TdbGraphPath>();

		internal TdbGraphPathSink(TdbSession s)
		{
			session = s;
		}


        /// <summary>
        /// TotalCount.
        /// </summary>
        /// <returns>The count.</returns>
        internal int TotalCount => this.totalCount;


		/// <summary>
		/// Gets the paths.
		/// </summary>
		/// <value>The paths.</value>
        internal TdbGraphPath[] Paths => paths.ToArray();


        private double ParseWeightAttr(XmlNode node, string name)
		{
			double weight = 0.0;
			string weightStr = DOMUtils.getStringAttr(node, "WEIGHT");
			if (weightStr != null && weightStr.Length > 0)
			{
				weight = double.Parse(weightStr, CultureInfo.InvariantCulture);
			}
			return weight;
		}


		public void sinkNode(XmlNode node, object arg)
		{
			TdbGraphPath path = null;

			string nodeName = node.Name;

			// The PATH handler passes its new path down as arg, so EDGE and VERTEX nodes append to
			// it. Outside a PATH, path stays null.
			if (arg != null && arg is TdbGraphPath)
			{
				path = (TdbGraphPath)arg;
			}

			if (nodeName.Equals("SUMMARY"))
			{
				totalCount = DOMUtils.getIntegerAttr(node, "COUNT", 0);
			}
			else if (nodeName.Equals("PATH"))
			{
				// The parsed path weight is not stored anywhere.
				double pathWeight = ParseWeightAttr(node, "WEIGHT");
				path = new TdbGraphPath(session);
				DOMUtils.sinkChildren(node, this, path);

				// Paths with length 0 are dropped.
				if (path.Length > 0)
				{
					paths.Add(path);
				}
			}
			else if (nodeName.Equals("EDGE", StringComparison.CurrentCultureIgnoreCase))
			{
				string name = DOMUtils.getStringAttr(node, "NAME");
				double weight = ParseWeightAttr(node, "WEIGHT");
				path.AddEdge(name, weight);
			}
			else if (nodeName.Equals("VERTEX", StringComparison.CurrentCultureIgnoreCase))
			{
				string db = DOMUtils.getStringAttr(node, "BASE");
				int id = DOMUtils.getIntegerAttr(node, "ID");
				path.AddVertex(db, id);
			}
		}
	}
}
