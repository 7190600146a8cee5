namespace TelraNo.Trip.Obsaria.Data
{
	using System;
	using System.Text;
	using System.Globalization;
	//******************** TdbNumberField class ********************

	/// <summary>
	/// (Numeric) Number field.
	/// </summary>
	[CLSCompliant(true)]
	public class TdbNumberField : TdbStructuredField
	{
		/// <summary>
		/// Construct a new TdbNumberField with the
		/// specified field template.
		/// For internal use only.
		/// </summary>
		/// <param name="tmpl">field template
		/// </param>
		public TdbNumberField(TdbFieldTemplate tmpl)
			: base(tmpl,0)
		{
		}

		/// <summary>
		/// Construct a new TdbNumberField with the
		/// specified field template and size.
		/// For internal use only.
		/// </summary>        
		/// <param name="tmpl">field template
		/// </param>
		internal TdbNumberField(TdbFieldTemplate tmpl, int size)
			: base(tmpl, size)
		{
		}

		/// <summary>
		/// Construct a new TdbNumberField with the
		/// specified name and field template.
		/// </summary>
		/// <param name="name">name of the field
		/// </param>
		public TdbNumberField(String name)
			: this(new TdbFieldTemplate(name))
		{
		}

		/// <summary>
		/// Field type: Number field.
		/// </summary>
		/// <returns> field type
		/// </returns>
		/// <since> TRIP 1.1
		/// </since>
		public override TdbFieldType Type
		{
			get	{ return TdbFieldType.NumberField; }
		}

		/// <summary>
		/// Check field value.
		/// Make sure the new value is actually a valid
		/// decimal number,
		/// or an empty string.
		/// </summary>
		/// <param name="val">field value as String
		/// </param>
		/// <exception cref="System.FormatException">if value is not a valid number
		/// </exception>
		/// <exception cref="System.NullReferenceException">when value is null.
		/// </exception>
		internal override void validate(String val)
		{
			// An empty string always passes, so a field can be cleared; a null value throws here.
			if (val.Length == 0)
			{
				return;
			}
			// The parsed result is discarded; only the exception for a non-numeric value matters.
			double.Parse(val);
		}

		/// <summary>
		/// Format function, converts central decimal value to local value
		/// </summary>
		/// <param name="val">value to be converted
		/// </param>
		/// <returns> converted value
		/// </returns>
		/// <exception cref="System.NullReferenceException">when value is null.
		/// </exception>
		internal override String FormatTripToLocale(String val)
		{
			int i;
			String separator = System.Globalization.CultureInfo.CurrentCulture.
					NumberFormat.NumberDecimalSeparator;
			int digits = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.
					NumberDecimalDigits;

			// Values are already in point-separated form, so no conversion is needed.
			if (separator.Equals("."))
			{
					return val;
			}
			// Only the last point becomes the local separator, and nothing is regrouped. For
			// example, "3.5" with "," and 2 decimal digits gives "3,50".
			i = val.LastIndexOf('.');
			if (i >= 0)
			{
					StringBuilder buf = new StringBuilder();
					buf.Append(val.Substring(0, i));
					buf.Append(separator);
					buf.Append(val.Substring(i + 1));
					// Pads the fraction with zeros up to the culture's decimal digits; longer
					// fractions are never cut. A value with no point is returned without padding.
					for (int j = val.Length - i - 1; j < digits; j++)
					{
							buf.Append('0');
					}
					return buf.ToString();
			}
			return val;
		}


		/// <summary>
		/// Reformat function, converts local decimal value to central value
		/// </summary>
		/// <param name="val">value to be converted
		/// </param>
		/// <returns> converted value
		/// </returns>
		internal override String FormatLocaleToTrip(String val)
		{
			int i;
			String separator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.
					NumberDecimalSeparator;

			if (separator.Equals("."))
			{
					return val;
			}
			
			// A value with no local separator is returned as is, with any group separators left
			// in.
			i = val.LastIndexOf(separator);
			if (i>=0)
			{
					StringBuilder buf = new StringBuilder();
					// Group separators are stripped only before the decimal separator. For
					// example, "1.234,5" with "." grouping gives "1234.5".
					buf.Append(RemoveGroupSeps(val.Substring(0, i)));
					buf.Append('.');
					buf.Append(val.Substring(i + 1));
					return buf.ToString();
			}

			return val;
		}

		/// <summary>
		/// Helper function, removing group separators
		/// </summary>
		/// <param name="val">String containing group separators
		/// </param>
		/// <returns> String with group separators removed
		/// </returns>
		private String RemoveGroupSeps(String val)
		{
			int i, j;
			StringBuilder buf;
			String groupSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.
					NumberGroupSeparator;

			// With no group separator defined, there is nothing to strip.
			if ((groupSeparator == null) || (groupSeparator.Length == 0))
			{
					return val;
			}
			i = j = 0;
			buf = new StringBuilder();
			// Copies the text between matches. For example, "1.234.567" gives "1234567".
			while ( (i = val.IndexOf(groupSeparator, j)) >= 0)
			{
					buf.Append(val.Substring(j, i - j));
					j = i + groupSeparator.Length;
			}
			if (j<val.Length)
			{
					buf.Append(val.Substring(j));
			}
			return buf.ToString();
		}
	}
}
