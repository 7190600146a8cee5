namespace TelraNo.Trip.Obsaria.Utils
{
	/// <summary>
	/// CPU and node description code
	/// </summary>
	internal enum TdbArchitectureType : ushort
	{
		/// <summary>
		/// X86 and X64 take the 0x10B and 0x20B codes from the PE optional-header magic numbers.
		/// </summary>
		Unknown = 0x0000,
		AnyCPU  = 0x0001,
		X86     = 0x010B,
		X64     = 0x020B,
	}
}
