using System;
using System.Text;
using System.IO;

namespace TelraNo.Trip.Obsaria.Logging
{

	//--------------------------------------------------------------------
	// Log file activity logger
	//--------------------------------------------------------------------
	[CLSCompliant(true)]
	public class TdbFileLogger : TdbStreamLogger
	{
		//--------------------------------------------------------------------
		// Constructor
		//--------------------------------------------------------------------
		//
		//	PARAMS:		filename -
		//						Log file name
		//						pretty -
		//						Is pretty print XML
		//
		//--------------------------------------------------------------------
		public TdbFileLogger(string filename, bool pretty)
			:base(new FileStream(filename, FileMode.Append, FileAccess.Write, FileShare.ReadWrite),
			      Encoding.UTF8, pretty, true)
		{
		}
	}
}
