using System;
using System.Collections.Generic;
using System.Xml;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Facet
{
	/// <summary>
	/// TdbFacetSet is a container-class for facet specifications, and serves as a request-handler.
	/// <br> A FacetSet instance is created by constructing a new TdbFacetSet object, and add facet
	/// specifications using the add(TdbFacet) method. When the FacetSet is filled with what
	/// we intend to fetch, we call the get() method, which will perform the requested operation,
	/// and store the result in the facet specifications themselves for later retrieval.
	/// </summary>
	/// <version>   @pver@. </version>
	public class TdbFacetSet : TdbMessageProvider, DOMSink
	{
		private List<TdbFacet> facets;
		/// <summary>
		/// Creates a new instance of TdbFacetSet, bound to <paramref name="session"/>.
		/// </summary>
		/// <param name="session">	The TdbSession to which the new MessageSender is bound. </param>
		public TdbFacetSet(TdbSession session) : base(session, TdbInterfaceType.PHYSICAL)
		{
			this.facets = new List<TdbFacet>();
		}

		/// <summary>
		/// Closes the facet set when it is collected.
		/// </summary>
		~TdbFacetSet()
		{
			Close();
		}

		/// <summary>
		/// Get item count.
		/// </summary>
		/// <returns> The size. </returns>
		public int FacetCount { get {return this.facets.Count; } }

		/// <summary>
		/// Adds a facet to this facet set.
		/// </summary>
		/// <param name="facet"> A TdbFacet object. </param>
		public void Add(TdbFacet facet)
		{
			this.facets.Add(facet);
		}

		/// <summary>
		/// Gets a stored facet.
		/// </summary>
		/// <param name="index"> The facet index. </param>
		/// <exception cref="T:System.IndexOutOfRangeException">       </exception>
		/// <returns> The facet. </returns>
		public TdbFacet GetFacet(int index)
		{
			return this.facets[index];
		}

		/// <summary>
		/// Returns the facet at index.
		/// </summary>
		/// <param name="index"> The facet index. </param>
		/// <exception cref="T:System.IndexOutOfRangeException">       </exception>
		/// <returns> The indexed facet. </returns>
		public TdbFacet this[int index] { get { return GetFacet(index); } }

		/// <summary>
		/// Calls Clear(true) to remove all maintained facets, and close any open
		/// baselines.
		/// </summary>
		public void Close()
		{
			Clear(true);
		}

		/// <summary>
		/// Removes and closes all maintained facets.
		/// </summary>
		/// <param name="removeFacets"> if set to <c>true</c> [remove facets]. </param>
		public void Clear(bool removeFacets)
		{
			foreach(TdbFacet facet in this.facets)
			{
				// Each facet's exception is ignored, so the remaining facets are still closed or
				// cleared and the list is always emptied.
				try
				{
					if(removeFacets)
						facet.Close();
					else
						facet.Clear();
				}
				catch(Exception e) { e.ToString(); }
			}
			this.facets.Clear();
		}

		/// <summary>
		/// Removes all baselines stored by all facets registered for this
		/// facet set.
		/// </summary>
		public void RemoveBaselines()
		{
			XmlDocument req = DOMUtils.createRequest(this.Session, "FACET_REQ");
			req.DocumentElement.SetAttribute("OP", "CLEAR_BASELINE");
			xmlTransaction(req, "FACET_RES", this, this);
		}

		/// <summary>
		/// Performs the actual fetching of facet information.
		/// </summary>
		/// <exception cref="T:TelraNo.Trip.Obsaria.Utils.TdbException">  </exception>
		public void Get()
		{
			// An empty set throws before any request is built, so nothing is sent to the server.
			if(this.facets.Count == 0)
				throw new TdbException(TdbError.GENERAL_ERROR, "Nothing to do - no facets added to the facet set.");

			XmlDocument req = DOMUtils.createRequest(this.Session, "FACET_REQ");
			XmlElement root =  req.DocumentElement;

			int idx = 0;
			foreach (TdbFacet facet in this.facets)
			{
				// The facet is notified before its spec is read, so the values read below reflect
				// that call.
				facet.OnDefinitionChanged(Session);

				XmlElement facetSpec = req.CreateElement("FACET_SPEC");
				// The ID is the facet's position in the list, and sinkNode uses it to route each
				// result back. Adding, removing or reordering facets before the response arrives
				// would send results to the wrong facet.
				DOMUtils.setIntegerAttr(facetSpec, "ID", idx);
				facetSpec.SetAttribute("TYPE", facet.FacetType);

				//add expressions
				if (facet.CommandCount > 0)
				{
					XmlElement exprs = req.CreateElement("COMMANDS");
					for (int i = 0; i < facet.CommandCount; i++)
					{
						TdbFacetCommand expr = facet.GetCommand(i);
						XmlElement command = req.CreateElement("COMMAND");

						// CCL-only commands carry just the expression, with no sort or baseline
						// attributes.
						if (!expr.CclOnly)
						{
					    	if (expr.SortOrder == TdbFacetSortOrder.FrequencyAscending)
						    {
								command.SetAttribute("TERM_SORT_ORDER", "FREQ");
								command.SetAttribute("TERM_SORT_DIRECTION", "ASCENDING");
						    }
							else if (expr.SortOrder == TdbFacetSortOrder.FrequencyDescending)
						    {
								command.SetAttribute("TERM_SORT_ORDER", "FREQ");
								command.SetAttribute("TERM_SORT_DIRECTION", "DESCENDING");
						    }
							else if (expr.SortOrder == TdbFacetSortOrder.ValueAscending)
						    {
								command.SetAttribute("TERM_SORT_ORDER", "TEXT");
								command.SetAttribute("TERM_SORT_DIRECTION", "ASCENDING");
						    }
							else if (expr.SortOrder == TdbFacetSortOrder.ValueDescending)
						    {
								command.SetAttribute("TERM_SORT_ORDER", "TEXT");
								command.SetAttribute("TERM_SORT_DIRECTION", "DESCENDING");
						    }
							else
							{
								// Any other order sends TEXT with no direction attribute.
								command.SetAttribute("TERM_SORT_ORDER", "TEXT");
							}

							if (expr.BaselineAtEnd)
							{
								command.SetAttribute("BASELINE_POSITION", "ATEND");
							}
							else
							{
								command.SetAttribute("BASELINE_POSITION", "INLINE");
							}
						}
						command.AppendChild(req.CreateCDataSection(expr.Expression));
						exprs.AppendChild(command);
					}
					facetSpec.AppendChild(exprs);
				}

				// A search set of zero or more takes precedence over the database. If neither is
				// set, no source attribute is written.
				if (facet.SearchSet >= 0)
				{
					DOMUtils.setIntegerAttr(facetSpec, "SEARCH_SET", facet.SearchSet);
				}
				else if (facet.Database.Length > 0)
				{
					facetSpec.SetAttribute("BASE", facet.Database);
				}

				//Reversed
				TdbFacetSortOrder sortOrder = facet.SortOrder;
				// REVERSED is "T" only for FrequencyAscending and ValueDescending. Every other
				// order sends "F".
				if (sortOrder == TdbFacetSortOrder.FrequencyAscending || sortOrder == TdbFacetSortOrder.ValueDescending)
				{
					facetSpec.SetAttribute("REVERSED", "T");
				}
				else
				{
					facetSpec.SetAttribute("REVERSED", "F");
				}

				// FROM and TO are sent only for search facets, or when the server lacks kernel
				// facet baselines.
				if (facet is TdbSearchFacet || !this.Session.SupportsFeature(TdbTripFeature.KernelFacetBaselines))
				{
					// Zero or negative limits are left out, so the server's own range applies.
					if (facet.FetchFrom > 0)
					{
						DOMUtils.setIntegerAttr(facetSpec, "FROM", facet.FetchFrom);
					}
					if (facet.FetchTo > 0)
					{
						DOMUtils.setIntegerAttr(facetSpec, "TO", facet.FetchTo);
					}
				}

				DOMUtils.setIntegerAttr(facetSpec, "TIMEOUT", facet.Timeout);

				if(facet.RegisterBaseline || facet.UseBaseline || facet.ResetBaseline)
				{
					string key = facet.BaselineKey;
					if(key == null || key.Length == 0)
						key = idx.ToString();

					facetSpec.SetAttribute("BASELINE_KEY", key);
				}

				if(facet.RegisterBaseline)
				{
					facetSpec.SetAttribute("SET_BASELINE", "T");
					DOMUtils.setIntegerAttr(facetSpec, "BASELINE_SIZE", facet.BaselineSize);
				}

				if(facet.UseBaseline)
				{
					facetSpec.SetAttribute("USE_BASELINE", "T");
				}

				if(facet.ResetBaseline)
				{
					facetSpec.SetAttribute("RESET_BASELINE", "T");
				}

				// This runs after the common attributes, so a facet type can add to or overwrite
				// them before the spec is attached.
				facet.CustomizeRequest(req, facetSpec);

				root.AppendChild(facetSpec);
				idx++;
			}

			xmlTransaction
			(
				req,
				"FACET_RES",
				this,
				this
			);
		}

        /// <summary>
        /// Handles the FACET_RES document received from request.
        /// </summary>
        /// <param name="node"> The node. </param>
        /// <param name="arg"> The argument. </param>
        public void sinkNode(XmlNode node, Object arg)
        {
            // Nodes other than FACET are ignored.
            if(node.Name.Equals("FACET"))
            {
                int idx = DOMUtils.getIntegerAttr
                (
                    node,
                    "ID",
                    -1
                );

                // A missing ID reads as -1 and fails here like any out-of-range ID.
                if(idx >= 0 && idx < this.facets.Count)
                    this.facets[idx].HandleResponse(Session, node);
                else
					throw new TdbException(-6, "Could not find facet with id " + idx);
            }
        }
	} // TdbFacetSet
} // TelraNo.Trip.Obsaria.Facet
