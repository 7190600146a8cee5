/*
 * Defines a callback for walking XML: sinkNode receives one node plus an extra argument whose
 * meaning each implementer defines.
 */
using System.Xml;

namespace TelraNo.Trip.Obsaria.Utils
{
  public interface DOMSink
  {
		void sinkNode(XmlNode node, object arg);
  }
}
