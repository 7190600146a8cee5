using System;
using System.Xml;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Control;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Grid
{

	//--------------------------------------------------------------------
	// Grid cluster list context
	//--------------------------------------------------------------------
	[CLSCompliant(true)]
	public class TdbGridClusterList : TdbControlObjectList
	{
		//--------------------------------------------------------------------
		// Constructor
		//--------------------------------------------------------------------
		//
		//	PARAMS:		session -
		//						Source session
		//
		//--------------------------------------------------------------------
		public TdbGridClusterList(TdbSession session) 
			: base(session ,TdbInterfaceType.GRID)
		{
			// TRIP request
			XmlDocument requestDoc = DOMUtils.createRequest(session, "PROXY_CLUSTER_LIST_REQ");
			// Do TRIP transaction & build the cluster members list
			request(requestDoc, "PROXY_CLUSTER_LIST_RES");
		}
	}
}
