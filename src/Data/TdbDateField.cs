using System;

namespace TelraNo.Trip.Obsaria.Data
{
    /// <summary>
    /// This class defines the date structured field type.
    /// </summary>
	// @ingroup backward_compat
	/// <version>   @pver@. </version>
	[CLSCompliant(true)]
	public class TdbDateField : TdbStructuredField
	{
		/// <summary>
		/// Creates a new instance of Date field with the specified field template.
		/// </summary>
		/// <param name="tmpl">	The template to use for this Date field. </param>
		public TdbDateField(TdbFieldTemplate tmpl) : base(tmpl, 0)
		{
		}

		/// <summary>
		/// Creates a new instance of Date field with specified field size and field template.
		/// </summary>
		/// <param name="tmpl">	The template this field should conform to. </param>
		/// <param name="size"> An initial field size. </param>
		internal TdbDateField(TdbFieldTemplate tmpl, int size) : base(tmpl, size)
		{
		}

		/// <summary>
		/// Creates a new instance of Date field with a default template.
		/// Field name is given by <paramref name="name"/>, and the type is always Date.
		/// </summary>
		/// <param name="name">	A field name. </param>
		public TdbDateField(string name) : this(new TdbFieldTemplate(name))
		{
		}

		/// <summary>
		/// Retrieves the type.
		/// </summary>
		/// <value> The type. </value>
		public override TdbFieldType Type { get { return TdbFieldType.DateField; } }
	}
}
