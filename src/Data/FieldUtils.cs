using System;
using System.Text;
using System.Xml;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Data
{
	/// <summary>
	/// Helpers the field classes share to write their FIELD, P and SUB elements and to read the text
	/// of fetched P and SUB elements. The update flag picks the UPDATE or INSERT name of a tag.
	/// </summary>
	internal static class FieldUtils
	{
		/// <summary>
		/// A FIELD element named after the template. It is returned unattached; the caller adds
		/// its values and appends it.
		/// </summary>
		internal static XmlElement CreateField(XmlDocument req, TdbFieldTemplate tmpl, bool update)
		{
			XmlElement field = req.CreateElement(update ? XpiNames.UpdateValuesField : XpiNames.InsertRecordField);
			field.SetAttribute(XpiNames.Name, tmpl.Name);
			return field;
		}

		/// <summary>
		/// A P element holding one paragraph of a text field.
		/// </summary>
		internal static XmlElement CreateParagraph(XmlDocument req, string text, bool update)
		{
			XmlElement p = req.CreateElement(update ? XpiNames.UpdateValuesParagraph : XpiNames.InsertRecordParagraph);
			p.AppendChild(req.CreateTextNode(text));
			return p;
		}

		/// <summary>
		/// A SUB element holding one value of a structured field.
		/// </summary>
		internal static XmlElement CreateSubfield(XmlDocument req, string value, bool update)
		{
			XmlElement sub = req.CreateElement(update ? XpiNames.UpdateValuesSubfield : XpiNames.InsertRecordSubfield);
			sub.AppendChild(req.CreateTextNode(value));
			return sub;
		}

		/// <summary>
		/// The text of a fetched P or SUB element, with the text of its child elements. The original
		/// reading wraps each HIT in the template's hit markup; the other reading is the plain text.
		/// differs tells that the two readings are not the same.
		/// </summary>
		internal static string TextValue(TdbFieldTemplate tmpl, XmlNode node, bool original, out bool differs)
		{
			StringBuilder text = new StringBuilder();
			differs = false;
			appendText(tmpl, node, original, text, ref differs);
			return text.ToString();
		}

		private static void appendText(TdbFieldTemplate tmpl, XmlNode node, bool original, StringBuilder text, ref bool differs)
		{
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Text || child.NodeType == XmlNodeType.CDATA
					|| child.NodeType == XmlNodeType.SignificantWhitespace || child.NodeType == XmlNodeType.Whitespace)
				{
					text.Append(child.Value);
				}
				else if (child.NodeType == XmlNodeType.Element)
				{
					// Markup around hits is added only when the template has some.
					bool mark = child.Name == XpiNames.FetchResponseHit && tmpl != null
						&& (!String.IsNullOrEmpty(tmpl.BeforeHits) || !String.IsNullOrEmpty(tmpl.AfterHits));
					if (mark) differs = true;
					if (mark && original) text.Append(tmpl.BeforeHits);
					appendText(tmpl, child, original, text, ref differs);
					if (mark && original) text.Append(tmpl.AfterHits);
				}
			}
		}
	}
}
