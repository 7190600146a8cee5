/*
 * Creating the object is what fetches the grid replica set list: the constructor sends
 * PROXY_REPSET_LIST_REQ and hands the PROXY_REPSET_LIST_RES reply to the base list's request.
 */
namespace TelraNo.Trip.Obsaria.Grid
{
    using System;
    using System.Xml;
    using TelraNo.Trip.Obsaria.Utils;
    using TelraNo.Trip.Obsaria.Session;
    using TelraNo.Trip.Obsaria.Control;

    [CLSCompliant(true)]
    public class TdbGridReplicaSetList : TdbControlObjectList
    {
        public TdbGridReplicaSetList(TdbSession session)
        : base(session, TdbInterfaceType.GRID)
        {
            XmlDocument xmlReq = DOMUtils.createRequest(session, "PROXY_REPSET_LIST_REQ");
            this.request(xmlReq, "PROXY_REPSET_LIST_RES");
        }
    }
}
