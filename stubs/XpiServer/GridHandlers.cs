// Stand-in for the text-database server (not the real product): the grid router's PROXY_*
// requests: clusters, hosts, replica sets, system properties and PROXY_FETCH_REQ, which runs the
// fetch over the member databases of a grid cluster and merges the results.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace XpiServer
{
    public partial class Dispatcher
    {
        partial void RegisterGrid()
        {
            Register("PROXY_CLUSTER_LIST_REQ", (session, req, res) => GridObjects(res, Store.GridClusters, "B"));
            Register("PROXY_REPSET_LIST_REQ", (session, req, res) => GridObjects(res, Store.ReplicaSets, "R"));
            Register("PROXY_HOST_LIST_REQ", (session, req, res) =>
            {
                foreach (GridHost host in Store.GridHosts.Values)
                {
                    XmlElement ob = Add(res, "OBJECT");
                    ob.SetAttribute("TYPE", "H");
                    ob.SetAttribute("NAME", host.Address);
                }
            });
            Register("PROXY_CLUSTER_REQ", (session, req, res) => GridGroupRequest(session, req, res, Store.GridClusters, "B"));
            Register("PROXY_REPSET_REQ", (session, req, res) => GridGroupRequest(session, req, res, Store.ReplicaSets, "R"));
            Register("PROXY_HOST_REQ", GridHostRequest);
            Register("PROXY_SYSPROPS_REQ", GridProperties);
            Register("PROXY_FETCH_REQ", ProxyFetch);
        }

        private static void GridObjects(XmlElement res, Dictionary<string, GridGroup> groups, string type)
        {
            foreach (GridGroup g in groups.Values) GridObject(res, g, type);
        }

        private static void GridObject(XmlElement res, GridGroup g, string type)
        {
            XmlElement ob = Add(res, "OBJECT");
            ob.SetAttribute("TYPE", type);
            ob.SetAttribute("NAME", g.Name);
            ob.SetAttribute("OWNER", g.Owner);
            ob.SetAttribute("COMMENT", g.Comment);
        }

        private static GridGroup FindGridGroup(Dictionary<string, GridGroup> groups, string name)
        {
            GridGroup g;
            if (!groups.TryGetValue(name, out g)) throw new XpiError(ErrNotFound, "No such grid object: " + name);
            return g;
        }

        private static void FreeGridName(Dictionary<string, GridGroup> groups, string name)
        {
            if (name.Length == 0) throw new XpiError(ErrBadOperation, "A name is needed");
            if (groups.ContainsKey(name)) throw new XpiError(ErrExists, name + " exists");
        }

        // Grid clusters (type B: members of TYPE PHYSICAL with HOST and BASE, or REPLICA with the
        // NAME of a replica set) and replica sets (type R: members with HOST and BASE).
        private void GridGroupRequest(ServerSession session, XmlElement req, XmlElement res, Dictionary<string, GridGroup> groups, string type)
        {
            string name = req.GetAttribute("NAME");
            bool cluster = type == "B";
            GridGroup g;
            switch (Op(req))
            {
                case "CREATE":
                    FreeGridName(groups, name);
                    g = new GridGroup { Name = name, Owner = session.User.Name };
                    foreach (XmlNode node in req.ChildNodes)
                        if (node.NodeType == XmlNodeType.Text) g.Comment += node.Value;
                    groups[name] = g;
                    GridObject(res, g, type);
                    break;
                case "DELETE":
                    groups.Remove(FindGridGroup(groups, name).Name);
                    break;
                case "RENAME":
                    g = FindGridGroup(groups, name);
                    string newName = req.GetAttribute("NEWNAME");
                    FreeGridName(groups, newName);
                    groups.Remove(g.Name);
                    groups[newName] = g;
                    // Clusters name their replica-set members.
                    if (!cluster)
                        foreach (GridGroup c in Store.GridClusters.Values)
                            foreach (GridMember m in c.Members)
                                if (string.Equals(m.Set, g.Name, StringComparison.OrdinalIgnoreCase)) m.Set = newName;
                    g.Name = newName;
                    GridObject(res, g, type);
                    break;
                case "GET":
                    g = FindGridGroup(groups, name);
                    GridObject(res, g, type);
                    foreach (GridMember m in g.Members)
                    {
                        XmlElement e = Add(res, "MEMBER");
                        if (cluster) e.SetAttribute("TYPE", m.Set != null ? "REPLICA" : "PHYSICAL");
                        if (m.Set != null) e.SetAttribute("NAME", m.Set);
                        else
                        {
                            e.SetAttribute("HOST", m.Host);
                            e.SetAttribute("BASE", m.Base);
                        }
                    }
                    break;
                case "PUT":
                    g = FindGridGroup(groups, name);
                    List<GridMember> members = new List<GridMember>();
                    foreach (XmlElement e in req.SelectNodes("MEMBER"))
                    {
                        string kind = cluster ? e.GetAttribute("TYPE") : "PHYSICAL";
                        if (kind == "REPLICA")
                            members.Add(new GridMember { Set = FindGridGroup(Store.ReplicaSets, e.GetAttribute("NAME")).Name });
                        else if (kind == "PHYSICAL")
                            members.Add(new GridMember { Host = FindGridHost(e.GetAttribute("HOST")).Address, Base = Store.Database(e.GetAttribute("BASE")).Name });
                        else throw new XpiError(ErrBadOperation, "Unknown member type " + kind);
                    }
                    g.Members.Clear();
                    g.Members.AddRange(members);
                    GridObject(res, g, type);
                    break;
                default:
                    throw new XpiError(ErrBadOperation, "Unsupported " + req.Name + " operation " + Op(req));
            }
        }

        private GridHost FindGridHost(string address)
        {
            GridHost host;
            if (!Store.GridHosts.TryGetValue(address, out host)) throw new XpiError(ErrNotFound, "No such host: " + address);
            return host;
        }

        // A host is named by NAME, or by ADDRESS in a PUT (which adds or replaces it). Its
        // publications are the databases on it that the clusters hold, directly or through a
        // replica set.
        private void GridHostRequest(ServerSession session, XmlElement req, XmlElement res)
        {
            GridHost host;
            switch (Op(req))
            {
                case "PUT":
                    string address = req.GetAttribute("ADDRESS");
                    if (address.Length == 0) throw new XpiError(ErrBadOperation, "A host needs an address");
                    host = new GridHost { Address = address, IniFile = req.GetAttribute("INIFILE") };
                    host.Port = RecordInt(req, "PORT", 0);
                    host.Timeout = RecordInt(req, "TIMEOUT", 0);
                    Store.GridHosts[address] = host;
                    GridHostElement(res, host);
                    break;
                case "GET":
                    host = FindGridHost(req.GetAttribute("NAME"));
                    GridHostElement(res, host);
                    foreach (GridGroup c in Store.GridClusters.Values)
                        foreach (GridMember m in ClusterDatabases(c))
                            if (string.Equals(m.Host, host.Address, StringComparison.OrdinalIgnoreCase))
                            {
                                XmlElement pub = Add(res, "PUB");
                                pub.SetAttribute("BASE", m.Base);
                                pub.SetAttribute("CLUSTER", c.Name);
                            }
                    break;
                case "DELETE":
                    Store.GridHosts.Remove(FindGridHost(req.GetAttribute("NAME")).Address);
                    break;
                default:
                    throw new XpiError(ErrBadOperation, "Unsupported PROXY_HOST_REQ operation " + Op(req));
            }
        }

        private static void GridHostElement(XmlElement res, GridHost host)
        {
            XmlElement e = Add(res, "HOST");
            e.SetAttribute("ADDRESS", host.Address);
            e.SetAttribute("INIFILE", host.IniFile);
            e.SetAttribute("PORT", host.Port.ToString());
            e.SetAttribute("TIMEOUT", host.Timeout.ToString());
        }

        // The physical members of a cluster, with those of its replica sets.
        private List<GridMember> ClusterDatabases(GridGroup cluster)
        {
            List<GridMember> list = new List<GridMember>();
            foreach (GridMember m in cluster.Members)
            {
                GridGroup set;
                if (m.Set == null) list.Add(m);
                else if (Store.ReplicaSets.TryGetValue(m.Set, out set)) list.AddRange(set.Members);
            }
            return list;
        }

        // GET lists the properties; PUT sets each PROPERTY's VALUE, or removes it with DELETE="T".
        private void GridProperties(ServerSession session, XmlElement req, XmlElement res)
        {
            switch (Op(req))
            {
                case "GET":
                    foreach (KeyValuePair<string, string> p in Store.GridProperties)
                    {
                        XmlElement e = Add(res, "PROPERTY");
                        e.SetAttribute("NAME", p.Key);
                        e.SetAttribute("VALUE", p.Value);
                    }
                    break;
                case "PUT":
                    foreach (XmlElement e in req.SelectNodes("PROPERTY"))
                    {
                        string name = e.GetAttribute("NAME");
                        if (name.Length == 0) throw new XpiError(ErrBadOperation, "A property needs a name");
                        if (Flag(e, "DELETE")) Store.GridProperties.Remove(name);
                        else Store.GridProperties[name] = e.GetAttribute("VALUE");
                    }
                    break;
                default:
                    throw new XpiError(ErrBadOperation, "Unsupported PROXY_SYSPROPS_REQ operation " + Op(req));
            }
        }

        // Runs the fetch over each database the RECORDS BASE names (a grid cluster's databases, each
        // once, or one database), then takes the FROM/TO range of the merged records.
        private void ProxyFetch(ServerSession session, XmlElement req, XmlElement res)
        {
            XmlElement domain = req["DOMAIN"];
            XmlElement records = domain == null ? null : domain["RECORDS"];
            string name = records == null ? "" : records.GetAttribute("BASE");
            if (name.Length == 0) throw new XpiError(ErrBadOperation, "No database or cluster given");
            GridGroup cluster;
            List<string> bases = Store.GridClusters.TryGetValue(name, out cluster)
                ? ClusterDatabases(cluster).Select(m => m.Base).Distinct(StringComparer.OrdinalIgnoreCase).ToList()
                : new List<string> { Store.Database(name).Name };
            List<XmlElement> found = new List<XmlElement>();
            long recs = 0, hits = 0;
            foreach (string db in bases)
            {
                XmlElement one = (XmlElement)req.CloneNode(true);
                XmlElement range = one["DOMAIN"]["RECORDS"];
                range.SetAttribute("BASE", db);
                range.RemoveAttribute("FROM");
                range.RemoveAttribute("TO");
                XmlElement part = res.OwnerDocument.CreateElement("SCRATCH");
                RecordFetch(session, one, part);
                foreach (XmlElement e in part.ChildNodes.OfType<XmlElement>().ToList())
                {
                    if (e.Name != "SUMMARY") found.Add(e);
                    else
                    {
                        recs += RecordInt(e, "RECS", 0);
                        hits += RecordInt(e, "HITS", 0);
                    }
                }
            }
            int first = Math.Max(1, RecordInt(records, "FROM", 1));
            int to = RecordInt(records, "TO", int.MaxValue);
            int ordinal = first;
            foreach (XmlElement e in found.Skip(first - 1).Take(Math.Max(0, to - first + 1)))
            {
                if (e.HasAttribute("ORDINAL")) e.SetAttribute("ORDINAL", (ordinal++).ToString());
                res.AppendChild(e);
            }
            RecordSummary(res, recs, hits);
        }
    }
}
