using System;

namespace TelraNo.Trip.Obsaria
{
  /// <summary>
  /// Values count up from 100 in declaration order, so TRIPruntime is 101 and TRIPnlp is 112.
  /// Insert new members only at the end, or every later value shifts.
  /// </summary>
  [CLSCompliant(true)]
  public enum TdbProduct
  {
    /// <summary>
    /// The complete TRIP product suite
    /// </summary>
    TRIPsystem  = 100,
    /// <summary>
    /// Smallest TRIP package. Provides environment for database search
    /// with our proprietary user interface.
    /// </summary>
    TRIPruntime,
    /// <summary>
    /// TRIPruntime extended with library functionality for managing
    /// clusters and distribution of databases.
    /// </summary>
    TRIPhighway,
    /// <summary>
    /// Default client
    /// </summary>
    TRIPclient,
    /// <summary>
    /// Graphic application for browsing text trees and compiling dictionaries.
    /// </summary>
    TRIPview,
    /// <summary>
    /// XML interface to TRIP databases according to DXSL specification.
    /// </summary>
    TRIPxml,
    /// <summary>
    /// An early scripting language  for TRIP database management.
    /// </summary>
    TRIPagent,
    /// <summary>
    /// Java Toolket for TRIP.
    /// </summary>
    TRIPjtk,
    /// <summary>
    /// Module for performing full text BLOB searches in an Microsoft SQL rdbms.
    /// </summary>
    TRIPsql,
    /// <summary>
    /// Module for hosting databases of TCL class type.
    /// </summary>
    TRIPclass,
    /// <summary>
    /// Beta module for managing TRIP resources.
    /// </summary>
    TRIPgrid,
    /// <summary>
    /// This corresponds to the TRIP 8 command line client.
    /// </summary>
    TRIPviewC,


		/// <summary>
		/// Natural Language Processing extension to TRIP.
		/// </summary>
		TRIPnlp,
  }
}
