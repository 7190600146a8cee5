/*
 * Holds a single graph notification kind, PATH_SNAPSHOT, which is zero and therefore the default.
 */
namespace TelraNo.Trip.Obsaria.Graph
{
  public enum TdbGraphNotificationType
  {
		PATH_SNAPSHOT = 0,
  }
}
