// Stand-in for the text-database server (not the real product): SESSION_REQ (login, logout,
// capabilities, tokens), SYSTEM_REQ LICENSES and NULL_REQ.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;

namespace XpiServer
{
    public partial class Dispatcher
    {
        private const int AccessTokenSeconds = 3600, RefreshTokenSeconds = 86400;

        private void RegisterSession()
        {
            m_features.Add(23); // CapabilityProbe: SESSION_REQ CAPABILITIES is served
            Register("SESSION_REQ", Session);
            Register("SYSTEM_REQ", System);
            Register("NULL_REQ", (session, req, res) => { });
            RegisterControl();
            RegisterDesign();
            RegisterClusters();
            RegisterRecords();
            RegisterGrid();
            RegisterForms();
            RegisterFields();
            RegisterSearch();
            RegisterFacets();
            RegisterGraph();
        }

        // Each area registers its requests and the features it serves, in a file of its own.
        partial void RegisterControl();
        partial void RegisterDesign();
        partial void RegisterClusters();
        partial void RegisterRecords();
        partial void RegisterGrid();
        partial void RegisterForms();
        partial void RegisterFields();
        partial void RegisterSearch();
        partial void RegisterFacets();
        partial void RegisterGraph();
        // Keeps the search history of a logout with SAVE for the user's next login with RESTART.
        partial void KeepSearch(ServerSession session, XmlElement req);

        private void Session(ServerSession session, XmlElement req, XmlElement res)
        {
            switch (Op(req))
            {
                case "LOGIN":
                    User user;
                    if (!Store.Users.TryGetValue(req.GetAttribute("USER"), out user) || user.Password != req.GetAttribute("PASS"))
                        throw new XpiError(ErrBadLogin, "Invalid user name or password");
                    session.User = user;
                    KeepSearch(session, req);
                    res.SetAttribute("VERSION", KernelVersion);
                    res.SetAttribute("CHARSET", "UTF8");
                    res.SetAttribute("QUEUE", user.Queue);
                    res.SetAttribute("PID", Environment.ProcessId.ToString());
                    XmlElement rights = Add(res, "RIGHTS");
                    rights.SetAttribute("UM", TF(user.UserManager));
                    rights.SetAttribute("FM", TF(user.FileManager));
                    rights.SetAttribute("SM", TF(user.SystemManager));
                    break;
                case "LOGOUT":
                    KeepSearch(session, req);
                    session.User = null;
                    session.Closed = true;
                    break;
                case "CAPABILITIES":
                    XmlElement caps = Add(res, "CAPS");
                    foreach (int feature in m_features)
                        if (feature != 7 || session.AnswersFieldData) Add(caps, "VALUE", feature.ToString()); // 7: StreamingUpload
                    break;
                case "CREATE_TOKEN":
                    IssueTokens(session.User.Name, res);
                    break;
                case "REFRESH_TOKEN":
                    XmlElement given = req["TOKEN_REFRESH"];
                    string owner;
                    if (given == null || !Store.RefreshTokens.TryGetValue(given.InnerText, out owner))
                        throw new XpiError(ErrBadToken, "Unknown refresh token");
                    Store.RefreshTokens.Remove(given.InnerText);
                    IssueTokens(owner, res);
                    break;
                default:
                    throw new XpiError(ErrBadOperation, "Unsupported SESSION_REQ operation " + Op(req));
            }
        }

        private void IssueTokens(string user, XmlElement res)
        {
            string access = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            string refresh = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            Store.AccessTokens[access] = user;
            Store.RefreshTokens[refresh] = user;
            Add(res, "TOKEN_ACCESS", access).SetAttribute("EXPIRES_IN", AccessTokenSeconds.ToString());
            Add(res, "TOKEN_REFRESH", refresh).SetAttribute("EXPIRES_IN", RefreshTokenSeconds.ToString());
        }

        private void System(ServerSession session, XmlElement req, XmlElement res)
        {
            switch (Op(req))
            {
                case "LICENSES":
                    break; // the stand-in grants no licence
                default:
                    SystemOther(session, req, res);
                    break;
            }
        }

        // Other SYSTEM_REQ operations by OP, registered by the areas that serve them.
        private readonly Dictionary<string, Action<ServerSession, XmlElement, XmlElement>> m_systemOps =
            new Dictionary<string, Action<ServerSession, XmlElement, XmlElement>>();

        private void SystemOther(ServerSession session, XmlElement req, XmlElement res)
        {
            Action<ServerSession, XmlElement, XmlElement> handler;
            if (!m_systemOps.TryGetValue(Op(req), out handler))
                throw new XpiError(ErrBadOperation, "Unsupported SYSTEM_REQ operation " + Op(req));
            handler(session, req, res);
        }
    }
}
