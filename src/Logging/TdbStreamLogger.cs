/*
 * Writes an optional text prefix and an optional XML document to one output stream in a fixed
 * encoding, indented when the pretty flag is set, and flushes the stream after every call. The
 * stream is closed only by the finalizer, and only when the close flag was passed as true.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;

namespace TelraNo.Trip.Obsaria.Logging
{
	
	//--------------------------------------------------------------------
	// Stream activity logger
	//--------------------------------------------------------------------
	[CLSCompliant(true)]
	public class TdbStreamLogger : TdbActivityLogger
	{
		private Encoding	m_enc;
		private Stream	m_stm;
		/// <summary>
		/// Encoded once in the output encoding, so the line break after each document uses the same
		/// byte form as the text around it.
		/// </summary>
		private byte[]	m_crlf;
		private bool		m_pretty;
		/// <summary>
		/// When false, the finalizer leaves the stream open, so whoever passed it in keeps
		/// ownership.
		/// </summary>
		private bool		m_close;

		//--------------------------------------------------------------------
		// Constructor
		//--------------------------------------------------------------------
		//
		//	PARAMS:		stm -
		//						Output stream
		//						enc -
		//						Output character encoding
		//						pretty -
		//						Is pretty print XML
		//						close -
		//						Should close when releasing stream
		//
		//--------------------------------------------------------------------
		public TdbStreamLogger(Stream stm, Encoding enc, bool pretty, bool close)
		{
			m_stm = stm;
			m_enc = enc;
			m_pretty = pretty;
			m_close = close;
			m_crlf = m_enc.GetBytes("\r\n");
		}
		
		//--------------------------------------------------------------------
		// Destructor
		//--------------------------------------------------------------------
		~TdbStreamLogger()
		{
			if (m_close && m_stm != null)
				m_stm.Close();
		}

		//--------------------------------------------------------------------
		// Write transaction log
		//--------------------------------------------------------------------
		//
		//	PARAMS:		prefix -
		//						Message prefix
		//						doc -
		//						XML document
		//
		//--------------------------------------------------------------------
		public void WriteLog(string prefix, XmlDocument doc)
		{
			if (prefix != null) {
				byte[] bytes = m_enc.GetBytes(prefix);
				m_stm.Write(bytes, 0, bytes.Length);
			}

			if(doc != null) {
				// A new writer is built on each call and is flushed but never closed, so the
				// shared stream stays open for later calls.
				XmlTextWriter					writer = new XmlTextWriter(m_stm, m_enc);
				if (m_pretty)
				{
					writer.Formatting = Formatting.Indented;
					writer.Indentation = 4;
					writer.IndentChar = ' ';
				}
				// Double quotes are set on every call, pretty or not, so attribute quoting is the
				// same in both modes.
				writer.QuoteChar = '"';
				doc.WriteContentTo(writer);
				writer.Flush();
				// Written after the writer's flush, so the line break lands after the document's
				// bytes rather than inside the writer's buffer.
				m_stm.Write(m_crlf, 0, m_crlf.Length);
			}

			// Runs even when both arguments are null, in which case nothing is written.
			m_stm.Flush();
		}
	}
}
