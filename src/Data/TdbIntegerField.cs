using System;

namespace TelraNo.Trip.Obsaria.Data
{
	/// <summary>
	/// Integer structured field
	/// </summary>
	[CLSCompliant(true)]
	public class TdbIntegerField : TdbStructuredField
	{
		/// <summary>
		/// Creates a TdbIntegerField with the argument's name as name and no predefined size.
		/// </summary>
		public TdbIntegerField(TdbFieldTemplate tmpl) : base(tmpl, 0)
		{ }

		internal TdbIntegerField(TdbFieldTemplate tmpl, int size) : base(tmpl, size)
		{ }

		public TdbIntegerField(string name) : this(new TdbFieldTemplate(name))
		{ }

		public override TdbFieldType Type
		{
			get { return TdbFieldType.IntegerField; }
		}

		internal override void validate(string val)
		{
			// Empty text passes as valid with no parse.
			if (val.Length == 0) return;
			// Throws FormatException for non-numeric text or OverflowException outside the 64-bit
			// range; the parsed value is discarded.
			long.Parse(val);
		}
	}
}
