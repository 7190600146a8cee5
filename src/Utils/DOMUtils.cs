/*
 * Builds request documents and reads reply values. Scalars sit in attributes, and fields are child
 * elements whose text is the value. Numbers are written and parsed with the invariant culture.
 * Booleans are written as XpiNames.True or XpiNames.False and read back through isTrue. The
 * readers return a default, not an exception, when an attribute is missing or its text does not
 * parse.
 */
using System;
using System.Globalization;
using System.Xml;

using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Utils
{
  /// <summary>
  /// Helpers for building requests and reading replies: attributes carry scalars, booleans
  /// travel as "T"/"F", and "fields" are child elements whose text is the value.
  /// </summary>
  internal static class DOMUtils
  {
    /// <summary>
    /// A new request document whose root element is <paramref name="root"/>.
    /// </summary>
    internal static XmlDocument createRequest(TdbSession session, string root)
    {
      // The document holds only the root element and no XML declaration; callers append fields to
      // that root.
      XmlDocument doc = new XmlDocument();
      doc.AppendChild(doc.CreateElement(root));
      return doc;
    }

    internal static XmlDocument parseFile(string filename)
    {
      XmlDocument doc = new XmlDocument();
      doc.Load(filename);
      return doc;
    }

    internal static void sinkChildren(XmlNode node, DOMSink sink, object arg)
    {
      // A null node or sink makes this a no-op.
      if (node == null || sink == null) return;
      // Only element children reach the sink, so text and comment nodes are skipped; each element
      // gets the same arg.
      foreach (XmlNode child in node.ChildNodes)
        if (child.NodeType == XmlNodeType.Element) sink.sinkNode(child, arg);
    }

    internal static string getStringAttr(XmlNode node, string name)
    {
      // Non-element nodes have null Attributes, so they yield null, just as a missing attribute
      // does.
      XmlAttribute attr = node.Attributes == null ? null : node.Attributes[name];
      return attr == null ? null : attr.Value;
    }

    internal static int getIntegerAttr(XmlNode node, string name)
    {
      // A missing or unparsable attribute reads as 0, the same as a real 0.
      return getIntegerAttr(node, name, 0);
    }

    internal static int getIntegerAttr(XmlNode node, string name, int dflt)
    {
      int value;
      string text = getStringAttr(node, name);
      // For example, " 42 " gives 42, while "4.2", "abc" or "2147483648" (an int overflow) gives
      // dflt.
      return text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)
        ? value : dflt;
    }

    internal static long getLongAttr(XmlNode node, string name, long dflt)
    {
      long value;
      string text = getStringAttr(node, name);
      return text != null && long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)
        ? value : dflt;
    }

    internal static bool getBooleanAttr(XmlNode node, string name, bool dflt)
    {
      string text = getStringAttr(node, name);
      // Text here is not trimmed before isTrue. So " 1", "F", "0" and "yes" all read false
      // whatever dflt is.
      return text == null || text.Length == 0 ? dflt : isTrue(text);
    }

    internal static void setIntegerAttr(XmlElement elem, string name, long value)
    {
      elem.SetAttribute(name, value.ToString(CultureInfo.InvariantCulture));
    }

    internal static void setBooleanAttr(XmlElement elem, string name, bool value)
    {
      elem.SetAttribute(name, value ? XpiNames.True : XpiNames.False);
    }

    internal static XmlElement appendField(XmlNode parent, string name, string value)
    {
      // The parent may be the document itself, whose OwnerDocument is null; this lets the root be
      // appended too.
      XmlDocument doc = parent is XmlDocument ? (XmlDocument)parent : parent.OwnerDocument;
      XmlElement elem = doc.CreateElement(name);
      // A null value leaves an empty element, which getField reads back as "".
      if (value != null) elem.InnerText = value;
      parent.AppendChild(elem);
      return elem;
    }

    internal static XmlElement appendField(XmlNode parent, string name, bool value)
    {
      return appendField(parent, name, value ? XpiNames.True : XpiNames.False);
    }

    internal static XmlElement appendField(XmlNode parent, string name, long value)
    {
      return appendField(parent, name, value.ToString(CultureInfo.InvariantCulture));
    }

    internal static string getField(XmlNode node)
    {
      // Joins the text of all descendants and does not trim it, unlike the boolean and integer
      // readers.
      return node.InnerText;
    }

    internal static bool getBooleanField(XmlNode node)
    {
      return isTrue(node.InnerText.Trim());
    }

    internal static int getIntegerField(XmlNode node)
    {
      int value;
      // Empty or unparsable text reads as 0.
      return int.TryParse(node.InnerText.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)
        ? value : 0;
    }

    private static bool isTrue(string text)
    {
      // The match with XpiNames.True is case-sensitive, "true" matches in any case, and "1" is
      // also accepted.
      return text == XpiNames.True || text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
    }
  }
}
