using System;

namespace TelraNo.Trip.Obsaria
{
  /// <summary>
  /// Features in the host interface that the client may require.
  /// </summary>
  /// <remarks>
  /// If a client requests a features that the host interface doesn't implement,
  /// a <c>TdbException</c> is raised. To avoid this, use
  /// <c>TdbSession.SupportsFeature()</c> to see if the host interface
  /// in question supports a feature, and stop new sessions from being
  /// created on it if not.
  /// </remarks>
  /// <seealso cref='Session.TdbSession.SupportsFeature'/>
  /// <seealso cref='TdbException'/>
  [CLSCompliant(true)]
  public enum TdbTripFeature
  {
    /// <summary>
    /// Values are explicit and must stay unique, from 1 to 23 with none skipped. Add new features
    /// with the next number instead of renumbering.
    /// </summary>
    CommitAse = 1,
    DidYouMean = 2,
    FilenameForHtmlConversion = 3,
    OnDemandTermLists = 4,
    SearchComforters = 5,
    StreamingDownload = 6,
    StreamingUpload = 7,
    ExtractFromStored = 8,
    ServerSideRecordCopying = 9,
    GraphDatabases = 10,
    FQNameTemplateRetrieval = 11,
    FetchMergeParts = 12,
	FacetBaseline = 13,
    DatabaseInSearchHistory = 14,
    JsonStorage = 15,
    FormattedValueFields = 16,
    KernelFacetBaselines = 17,
    ConnectorDatabases = 18,
    LoginTickets = 19,
    BulkDatabaseDesignFetch = 20,
    ServerSessionLogging = 21,
    ListViews = 22,
    CapabilityProbe = 23,
  }

}
