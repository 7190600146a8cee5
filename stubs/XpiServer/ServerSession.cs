// Stand-in for the text-database server (not the real product): the state one client session
// holds on the server.
using System;
using System.Xml;

namespace XpiServer
{
    public partial class ServerSession
    {
        // The logged-in user, null before login and after logout.
        public User User;
        public bool Closed;

        // Over TCP: sends a message to the client in the middle of a call and returns its answer.
        // Null for HTTP sessions, which take no notifications.
        public Func<XmlDocument, XmlDocument> Notifier;

        // A TCP connection of the library (its HOST hello has attributes; the kernel stand-in's
        // bare <HOST/> answers every notification CONTINUE): the only one that answers NOTIFY
        // GET_FIELD_DATA, so the only one told of StreamingUpload.
        public bool AnswersFieldData;

        // Sends NOTIFY TYPE=type, filled by fill, and returns the client's NOTIFY_RES (null without
        // a TCP connection).
        public XmlElement Notify(string type, Action<XmlElement> fill)
        {
            if (Notifier == null) return null;
            XmlDocument notify = new XmlDocument();
            XmlElement root = notify.CreateElement("NOTIFY");
            notify.AppendChild(root);
            root.SetAttribute("TYPE", type);
            if (fill != null) fill(root);
            return Notifier(notify).DocumentElement;
        }

        // Sends a comforter; true unless the client breaks the call off.
        public bool Comfort(string type, string text)
        {
            XmlElement answer = Notify(type, n => n.InnerText = text);
            return answer == null || answer.InnerText != "BREAK";
        }
    }
}
