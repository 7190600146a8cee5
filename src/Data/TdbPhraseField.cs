namespace TelraNo.Trip.Obsaria.Data
{
	using System;

	//******************** TdbPhraseField class ********************

	/// <summary>
	/// (Alphabetic) Phrase field.
	/// </summary>
	[CLSCompliant(true)]
	public class TdbPhraseField : TdbStructuredField
	{
		/// <summary>
		/// Construct a new TdbPhraseField with the
		/// specified field template.
		/// For internal use only.
		/// </summary>
		/// <param name="tmpl">field template
		/// </param>
		public TdbPhraseField(TdbFieldTemplate tmpl)
			: base(tmpl,0)
		{
		}

		/// <summary>
		/// Construct a new TdbPhraseField with the
		/// specified field template and size.
		/// For internal use only.
		/// </summary>
		/// <param name="tmpl">field template
		/// </param>
		internal TdbPhraseField(TdbFieldTemplate tmpl, int size)
			: base(tmpl, size)
		{
		}

		/// <summary>
		/// Construct a new TdbPhraseField with the
		/// specified name and field template.
		/// </summary>
		/// <param name="name">name of the field
		/// </param>
		public TdbPhraseField(String name)
			: this(new TdbFieldTemplate(name))
		{
		}

		/// <summary>
		/// Field type: Phrase field.
		/// </summary>
		/// <returns> field type
		/// </returns>
		/// <since> TRIP 1.1
		/// </since>
		public override TdbFieldType Type
		{
			// This is the only member the phrase field overrides. It adds no value check or locale
			// conversion here, and each template constructor passes the size straight to the base.
			get { return TdbFieldType.PhraseField; }
		}
	}
}
