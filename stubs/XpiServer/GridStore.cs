// Stand-in for the text-database server (not the real product): what the grid router keeps:
// its clusters, hosts, replica sets and system properties. Its hosts are the stand-in itself,
// so every member database is a database of the store.
using System;
using System.Collections.Generic;

namespace XpiServer
{
    // A grid cluster member: a database on a host, or a replica set named by Set.
    public class GridMember
    {
        public string Host, Base, Set;
    }

    // A grid cluster (its members) or a replica set (its members all have Host and Base).
    public class GridGroup
    {
        public string Name, Owner, Comment = "";
        public readonly List<GridMember> Members = new List<GridMember>();
    }

    public class GridHost
    {
        public string Address, IniFile = "";
        public int Port, Timeout;
    }

    public partial class Store
    {
        public readonly Dictionary<string, GridGroup> GridClusters = new Dictionary<string, GridGroup>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, GridGroup> ReplicaSets = new Dictionary<string, GridGroup>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, GridHost> GridHosts = new Dictionary<string, GridHost>(StringComparer.OrdinalIgnoreCase);
        public readonly SortedDictionary<string, string> GridProperties = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }
}
