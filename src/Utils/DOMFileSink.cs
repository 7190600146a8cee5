using System.IO;
using System.Text;
using System.Xml;

namespace TelraNo.Trip.Obsaria.Utils
{
  /// <summary>
  /// Writes the node it receives (a reply's root, for exports) to a file as an XML document.
  /// A null encoding means UTF-8.
  /// </summary>
  internal class DOMFileSink : DOMSink
  {
    private string m_filename;
    private Encoding m_encoding;

    internal DOMFileSink(string filename, Encoding encoding)
    {
      m_filename = filename;
      m_encoding = encoding ?? new UTF8Encoding(false);
    }

    public void sinkNode(XmlNode node, object arg)
    {
      XmlWriterSettings settings = new XmlWriterSettings();
      settings.Encoding = m_encoding;
      settings.Indent = true;
      using (XmlWriter writer = XmlWriter.Create(m_filename, settings))
      {
        writer.WriteStartDocument();
        node.WriteTo(writer);
      }
    }
  }
}
