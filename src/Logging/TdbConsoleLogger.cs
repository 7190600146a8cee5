using System;
using System.Text;

namespace TelraNo.Trip.Obsaria.Logging
{
	//--------------------------------------------------------------------
	// Console activity logger
	//--------------------------------------------------------------------
	[CLSCompliant(true)]
	public class TdbConsoleLogger : TdbStreamLogger
	{
		//--------------------------------------------------------------------
		// Constructor
		//--------------------------------------------------------------------
		//
		//	PARAMS:		pretty -
		//						Is pretty print XML
		//
		//--------------------------------------------------------------------
		public TdbConsoleLogger(bool pretty)
			:base(Console.OpenStandardOutput(), Console.OutputEncoding, pretty, false)
		{
		}
	}
}
