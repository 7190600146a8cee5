using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Data
{
	/// <summary>
	/// Runs the document converter (TRIPcof) as a child process for one job. The converter reads
	/// the document by HTTP from a TdbHttpServer, connects back to a loopback port given on its
	/// command line and sends its results as TripCofPacket packets (or posts its output to a
	/// second TdbHttpServer) until it closes the connection.
	/// </summary>
	/// <remarks>
	/// The converter program is named by the TRIPCOF environment variable, or found as "tripcof"
	/// on the path.
	/// </remarks>
	internal class TdbCofLauncher
	{
		private const int TimeoutSeconds = 60;

		private TdbSession m_session;
		private string m_adapter = "";
		private string m_text = "";

		/// <summary>
		/// The session may be null (a field made without a record); the converter then counts as
		/// TRIPxam.
		/// </summary>
		internal TdbCofLauncher(TdbSession session)
		{
			m_session = session;
		}

		/// <summary>
		/// Name of the converter adapter to try first; empty for the converter's own choice.
		/// </summary>
		internal string PreferredAdapter
		{
			get { return m_adapter; }
			set { m_adapter = (value == null) ? "" : value; }
		}

		/// <summary>
		/// True when the converter is TRIPview, which locates hits itself; TRIPxam needs the hit
		/// words as well.
		/// </summary>
		internal bool IsTripView
		{
			get { return m_session != null && m_session.IsLicensedFor(TdbProduct.TRIPview); }
		}

		internal int ExtractedTextLength
		{
			get { return m_text.Length; }
		}

		internal string ExtractedText
		{
			get { return m_text; }
		}

		/// <summary>
		/// Extracts the text of a document. keepLayout keeps the document's line breaks.
		/// </summary>
		internal void ExtractText(string originalFilename, Stream data, bool keepLayout)
		{
			MemoryStream buffer = new MemoryStream();
			data.CopyTo(buffer);
			StringBuilder text = new StringBuilder();
			run(originalFilename, buffer.ToArray(), keepLayout ? "text -layout" : "text", text, null);
			m_text = text.ToString();
		}

		/// <summary>
		/// Converts a document to HTML (or MIME-encoded HTML) with the hits marked, and writes it to
		/// outputDirectory/outputFilename. A null directory means the original file's directory;
		/// a null name means the original name with .html or .mht.
		/// </summary>
		/// <param name="hitvector">Offsets and lengths of the hits, in pairs; may be null.</param>
		/// <param name="words">The hit words, for TRIPxam; may be null.</param>
		internal void HtmlConvert(string originalFilename, byte[] data, bool mimeEncoded, string outputDirectory,
			string outputFilename, List<int> hitvector, List<string> words)
		{
			StringBuilder mode = new StringBuilder(mimeEncoded ? "mhtml" : "html");
			if (hitvector != null && hitvector.Count > 0)
			{
				mode.Append(" -hits ").Append(String.Join(",", hitvector));
			}
			if (words != null && words.Count > 0)
			{
				mode.Append(" -words \"").Append(String.Join("|", words).Replace("\"", "")).Append('"');
			}
			if (outputDirectory == null)
			{
				outputDirectory = Path.GetDirectoryName(Path.GetFullPath(originalFilename));
			}
			if (outputFilename == null)
			{
				outputFilename = Path.GetFileNameWithoutExtension(originalFilename) + (mimeEncoded ? ".mht" : ".html");
			}
			using (FileStream output = new FileStream(Path.Combine(outputDirectory, outputFilename), FileMode.Create, FileAccess.Write))
			{
				run(originalFilename, data, mode.ToString(), null, output);
			}
		}

		/// <summary>
		/// One converter run: text packets go to text, binary packets and posted output to output.
		/// </summary>
		private void run(string originalFilename, byte[] data, string mode, StringBuilder text, Stream output)
		{
			TdbHttpServer input = new TdbHttpServer(new MemoryStream(data), Path.GetDirectoryName(Path.GetFullPath(originalFilename)), 0);
			TdbHttpServer posted = (output != null) ? new TdbHttpServer(output, 0) : null;
			input.Start();
			if (posted != null) posted.Start();
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Process proc = null;
			try
			{
				string program = Environment.GetEnvironmentVariable("TRIPCOF");
				ProcessStartInfo info = new ProcessStartInfo(String.IsNullOrEmpty(program) ? "tripcof" : program);
				info.Arguments = String.Format("-port {0} -input \"{1}/\" -name \"{2}\" -mode {3}{4}{5}",
					((IPEndPoint)listener.LocalEndpoint).Port, input.Url, Path.GetFileName(originalFilename), mode,
					m_adapter.Length > 0 ? " -adapter \"" + m_adapter + "\"" : "",
					posted != null ? " -output " + posted.Url + "/" : "");
				info.UseShellExecute = false;
				info.CreateNoWindow = true;
				try
				{
					proc = Process.Start(info);
				}
				catch (Exception ex)
				{
					throw new TdbException(TdbError.UNSUPPORTED, "The document converter could not be started: " + ex.Message);
				}

				if (!listener.Server.Poll(TimeoutSeconds * 1000000, SelectMode.SelectRead))
				{
					throw new TdbException(TdbError.TIMEOUT, "The document converter did not connect.");
				}
				using (Socket s = listener.AcceptSocket())
				{
					while (true)
					{
						if (!s.Poll(TimeoutSeconds * 1000000, SelectMode.SelectRead))
						{
							throw new TdbException(TdbError.TIMEOUT, "The document converter stopped answering.");
						}
						// Readable with nothing to read: the converter has closed the connection.
						if (s.Available == 0) break;

						TripCofPacket p = TripCofPacket.Read(s, proc, TimeoutSeconds);
						switch (p.Type)
						{
							case TripCofPacket.OT_HANDSHAKE:
								s.Send(TripCofPacket.CreateHandshakeResponse());
								break;
							case TripCofPacket.OT_ERROR:
								throw new TdbException(TdbError.GENERAL_ERROR, "Document converter: " + p.Message);
							case TripCofPacket.OT_TEXT:
								if (text != null) text.Append(p.Text);
								break;
							case TripCofPacket.OT_BINARY:
								if (output != null) output.Write(p.BinaryData, 0, p.BinaryData.Length);
								break;
						}
					}
				}
			}
			finally
			{
				listener.Stop();
				input.Stop();
				if (posted != null) posted.Stop();
				if (proc != null)
				{
					if (!proc.HasExited) proc.Kill();
					proc.Dispose();
				}
			}
		}
	}
}
