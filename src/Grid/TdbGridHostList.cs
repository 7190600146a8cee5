/*
 * Creating the object is what fetches the grid host list: the constructor sends
 * PROXY_HOST_LIST_REQ and hands the PROXY_HOST_LIST_RES reply to the base list's request.
 */
namespace TelraNo.Trip.Obsaria.Grid
{
    using System;
    using System.Xml;
    using TelraNo.Trip.Obsaria.Utils;
    using TelraNo.Trip.Obsaria.Session;
    using TelraNo.Trip.Obsaria.Control;

    [CLSCompliant(true)]
    public class TdbGridHostList : TdbControlObjectList
    {
        public TdbGridHostList(TdbSession session)
        : base(session, TdbInterfaceType.GRID)
        {
            XmlDocument xmlReq = DOMUtils.createRequest(session, "PROXY_HOST_LIST_REQ");
            this.request(xmlReq, "PROXY_HOST_LIST_RES");
        }
    }
}
