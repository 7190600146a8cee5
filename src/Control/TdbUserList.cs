/*
 * Builds a USER_LIST_REQ message for a session, sends it and expects a USER_LIST_RES reply. The
 * shorter constructors differ only in their defaults: no manager filter, and SELF and ALL false
 * unless given.
 */
using System;
using System.Xml;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Control {
	[CLSCompliant(true)]
	public class TdbUserList : TdbControlObjectList {
		protected const int UserManagers = 1;
		protected const int FileManagers = 2;
		protected const int AllManagers = 3;
		public TdbUserList(TdbSession session, int filter, bool self, bool all)
			: base(session, TdbInterfaceType.PHYSICAL) {
			XmlDocument messageDoc = DOMUtils.createRequest(session, "USER_LIST_REQ");
			XmlElement messageElem = messageDoc.DocumentElement;

			// Values 1, 2 and 3 set TYPE to UM, FM and ANY; zero or a negative value leaves TYPE
			// out; any other positive value throws INVALID_ARGUMENT before anything is sent.
			if (filter > 0) {
				if (filter == TdbUserList.UserManagers) {
					messageElem.SetAttribute("TYPE", "UM");
				} else if (filter == TdbUserList.FileManagers) {
					messageElem.SetAttribute("TYPE", "FM");
				} else if (filter == TdbUserList.AllManagers) {
					messageElem.SetAttribute("TYPE", "ANY");
				} else {
					throw new TdbException(TdbError.INVALID_ARGUMENT);
				}
			}

			DOMUtils.setBooleanAttr(messageElem, "SELF", self);
			DOMUtils.setBooleanAttr(messageElem, "ALL", all);

			// Sent through the base class along with the name of the response element it expects.
			request(messageDoc, "USER_LIST_RES");
		}

		public TdbUserList(TdbSession session, bool self, bool all)
			: this(session, 0, self, all) {
		}

		public TdbUserList(TdbSession session)
			: this(session, 0, false, false) {
		}
	}
}
