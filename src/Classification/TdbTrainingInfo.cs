using System;
using System.Xml;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Classification
{

	/// <summary>
	/// TdbTrainingInfo holds the name and comment of a training set.
	/// </summary>
	[CLSCompliant(true)]
	public class TdbTrainingInfo : DOMSink
	{
		private string m_name;
		private string m_comment;

		
		/// <summary>
		/// Construct a TdbTrainingInfo
		/// </summary>
		public TdbTrainingInfo()
		{
			m_name = "";
			m_comment = "";
		}

		// Properties


		/// <summary>
		///  The normal name of a training set
		/// </summary>
		public string Name {
			get { return m_name; }
			set { m_name = value; }
		}


		/// <summary>
		///  A comment on a Training Set
		/// </summary>
		public string Comment {
			get { return m_comment; }
			set { m_comment = value; }
		}


		/// <summary>
		///  Reads the name and comment from a training info node.
		/// </summary>
		public void sinkNode(XmlNode node, object arg)
		{
			// Any other node is ignored, so the name and comment keep their earlier values, which
			// start as empty strings.
			if (node.Name.Equals("TRAINING_INFO")) {
				XmlElement e = (XmlElement)node;
				// GetAttribute returns an empty string, not null, when NAME or COMMENT is absent,
				// so both fields never hold null.
				m_name = e.GetAttribute("NAME");
				m_comment = e.GetAttribute("COMMENT");
			}
		}
	}
}
