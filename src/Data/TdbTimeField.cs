using System;

namespace TelraNo.Trip.Obsaria.Data {
	/// <summary>
	/// Time field type.
	/// </summary>
	[CLSCompliant(true)]
	public class TdbTimeField : TdbStructuredField {
		/// <summary>
		/// Creates a time field.
		/// </summary>
		/// <param name="tmpl">Data field template</param>
		public TdbTimeField(TdbFieldTemplate tmpl) : base(tmpl,0) {}

		/// <summary>
		/// Public constructors always pass a size of zero; only code within this assembly can give
		/// the base another size.
		/// </summary>
		internal TdbTimeField(TdbFieldTemplate tmpl,int size) : base(tmpl,size) {}

		/// <summary>
		/// Creates a time field.
		/// </summary>
		/// <param name="name">Name of field</param>
		public TdbTimeField(string name) : this(new TdbFieldTemplate(name)) {}

		/// <summary>
		/// See <see cref="TdbField.Type"/>.
		/// </summary>
		public override TdbFieldType Type	{
			// Always TimeField, whatever the template or size.
			get { return TdbFieldType.TimeField; }
		}
	}
}
