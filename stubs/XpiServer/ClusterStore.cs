// Stand-in for the text-database server (not the real product): what the store keeps of
// clusters, file-manager locations and finished background tasks.
using System;
using System.Collections.Generic;
using System.Xml;

namespace XpiServer
{
    // A cluster: a named list of databases (or thesauri) searched together.
    public class Cluster
    {
        public string Name, Owner, Comment = "", ExtendedType = "USER";
        public readonly List<string> Members = new List<string>();
    }

    // A file-manager location: LEVEL 'P' privileged, 'G' group, 'N' unprivileged.
    public class Location
    {
        public string Name, Path;
        public char Level;
    }

    // A background task that has finished and is still to be reported to its user. Ready turns
    // true once the request that finished it has been answered.
    public class FinishedTask
    {
        public int JobId;
        public string Message, File;
        public bool Ready;
    }

    public partial class Store
    {
        public readonly Dictionary<string, Cluster> Clusters = new Dictionary<string, Cluster>(StringComparer.OrdinalIgnoreCase);
        public readonly List<Location> Locations = new List<Location>();
        // User name -> tasks finished for that user, oldest first.
        public readonly Dictionary<string, List<FinishedTask>> FinishedTasks =
            new Dictionary<string, List<FinishedTask>>(StringComparer.OrdinalIgnoreCase);

        partial void LoadClusterSeed(XmlElement seed)
        {
            foreach (XmlElement e in seed.SelectNodes("LOCATION"))
                Locations.Add(new Location { Name = e.GetAttribute("NAME"), Path = e.GetAttribute("PATH"), Level = e.GetAttribute("LEVEL")[0] });
        }
    }
}
