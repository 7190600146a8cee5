// Stand-in for the text-database server (not the real product): routes each request by its
// root element name to a handler and turns a refused request into an error reply.
using System;
using System.Collections.Generic;
using System.Xml;

namespace XpiServer
{
    // A request the stand-in refuses: the reply carries RC and the message.
    public class XpiError : Exception
    {
        public readonly int Code;

        public XpiError(int code, string message) : base(message)
        {
            Code = code;
        }
    }

    public partial class Dispatcher
    {
        public const string KernelVersion = "7.2.0.0";

        public const int ErrNotLoggedIn = 1001, ErrBadLogin = 1002, ErrUnknownRequest = 1003,
            ErrBadOperation = 1004, ErrBadToken = 1005, ErrNotFound = 1006, ErrExists = 1007, ErrNoRights = 1008;

        // Handlers by request root name; each gets the session, the request root and the reply
        // root to fill.
        private readonly Dictionary<string, Action<ServerSession, XmlElement, XmlElement>> m_handlers =
            new Dictionary<string, Action<ServerSession, XmlElement, XmlElement>>();

        // Replies not named after their request: request root -> reply root.
        private readonly Dictionary<string, string> m_replyNames = new Dictionary<string, string>();

        // The TdbTripFeature numbers the stand-in serves, reported by SESSION_REQ CAPABILITIES.
        private readonly SortedSet<int> m_features = new SortedSet<int>();

        public Dispatcher(Store store)
        {
            Store = store;
            RegisterSession();
        }

        public Store Store { get; private set; }

        private void Register(string request, Action<ServerSession, XmlElement, XmlElement> handler)
        {
            m_handlers[request] = handler;
        }

        public XmlDocument Dispatch(ServerSession session, XmlDocument request)
        {
            XmlElement req = request.DocumentElement;
            string name = req.Name;
            XmlDocument reply = new XmlDocument();
            string resName;
            if (!m_replyNames.TryGetValue(name, out resName)) resName = name.EndsWith("_REQ") ? name.Substring(0, name.Length - 4) + "_RES" : name;
            XmlElement res = reply.CreateElement(resName);
            reply.AppendChild(res);
            try
            {
                Action<ServerSession, XmlElement, XmlElement> handler;
                if (!m_handlers.TryGetValue(name, out handler))
                    throw new XpiError(ErrUnknownRequest, "Unknown request " + name);
                if (session.User == null && !(name == "SESSION_REQ" && req.GetAttribute("OP") == "LOGIN"))
                    throw new XpiError(ErrNotLoggedIn, "Not logged in");
                lock (Store)
                {
                    handler(session, req, res);
                    ReportFinishedTasks(session, res);
                }
            }
            catch (XpiError e)
            {
                res.RemoveAll();
                res.SetAttribute("RC", e.Code.ToString());
                XmlElement msgs = reply.CreateElement("MSGS");
                XmlElement msg = reply.CreateElement("MSG");
                msg.SetAttribute("NR", e.Code.ToString());
                msg.InnerText = e.Message;
                msgs.AppendChild(msg);
                res.AppendChild(msgs);
            }
            return reply;
        }

        // A TCP connection closed: its session ends.
        public void Disconnect(ServerSession session)
        {
            session.Closed = true;
        }

        // ---- small helpers for handlers ----

        internal static bool Flag(XmlElement e, string name)
        {
            return e.GetAttribute(name) == "T";
        }

        internal static string TF(bool value)
        {
            return value ? "T" : "F";
        }

        internal static XmlElement Add(XmlElement parent, string name)
        {
            XmlElement e = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(e);
            return e;
        }

        internal static XmlElement Add(XmlElement parent, string name, string text)
        {
            XmlElement e = Add(parent, name);
            e.InnerText = text;
            return e;
        }

        internal static string Op(XmlElement req)
        {
            return req.GetAttribute("OP");
        }
    }
}
