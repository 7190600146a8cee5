/*
 * Control object kinds use codes between 65 and 90 with gaps, plus Unknown as zero. Casting an
 * unlisted integer such as 73 gives an unnamed value.
 */
using System;

namespace TelraNo.Trip.Obsaria
{

  [CLSCompliant(true)]
  public enum TdbControlObjectType
  {
    Unknown = 0,
    Access = 65,
    ProxyCluster = 66,
    Cluster = 67,
    Base = 68,
    EntryForm = 69,
    OutputFormat = 70,
    Group = 71,
    Host = 72,
    Field = 76,
    ProxyClusterMember = 77,
    Procedure = 80,
    ProxyReplicaSet = 82,
    SearchForm = 83,
    Thesaurus = 84,
    User = 85,
    Category = 86,
    StopList = 88,
    Container = 89,
    Subsystem = 90,
  }

}
