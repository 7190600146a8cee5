/*
 * Describes one field to fetch with a record: its name, an optional base name, a fetch mode, a
 * size hint, text to place before and after hits, and a fetch option. The fetch mode and its
 * boolean flags are kept in step by the constructors and the FetchType setter, while FieldContent
 * switches the field between carrying content and NoValue. Each constructor calls Clear first to
 * reset the defaults and then fills in its own arguments. FQName and NormalizeNames give the
 * qualified, upper-cased form of the names.
 */
namespace TelraNo.Trip.Obsaria.Data
{
	/// <exclude />
	[global::System.CLSCompliant(true)]
	public class TdbFieldTemplate
	{
		private string			m_name;
		private string			m_base;
		private string			m_before;
		private string			m_after;
		private bool			m_focus;
		private bool			m_extract;
		private bool			m_focusMergeParts;
		private bool			m_extractMergeParts;
		private bool			m_summary;
		private bool			m_fieldContent;
		private int				m_hint;
		private TdbFieldFetchType		m_mode;
		private TdbFieldFetchOption		m_fetch;


		[global::System.Obsolete("This method will removed in the next major release. Use one of the other constructors instead.")]
		public TdbFieldTemplate(string name, bool focusOrExtract, bool summary, int hint)
		{
			// Clear runs first, so the merge-parts flags are false here and only the focus,
			// summary or entire-value branches below can be reached.
			Clear();
			m_name =  name;
			m_base =  null;
			m_focus =  focusOrExtract;
			m_extract = focusOrExtract;
			m_summary =  summary;
			m_hint = hint;
			// Focus or extract overrides summary. For example, ("X", true, true, 10) drops the
			// summary and yields FocusOrExtract, and ("X", false, true, 0) yields Summary.
			if(m_focus || m_extract)
			{
				if(m_summary)
				{
					m_summary = false;
				}
			}

			if(m_focus && !m_extract)
			{
				m_mode = TdbFieldFetchType.Focus;
			}
			else if(!m_focus && m_extract)
			{
				m_mode = TdbFieldFetchType.Extract;
			}
			else if(m_focus && m_extract)
			{
				m_mode = TdbFieldFetchType.FocusOrExtract;
			}
			else if(m_summary)
			{
				m_mode = TdbFieldFetchType.Summary;
			}
			else if(m_focusMergeParts && !m_extractMergeParts)
			{
				m_mode = TdbFieldFetchType.FocusMergeParts;
			}
			else if(!m_focusMergeParts && m_extractMergeParts)
			{
				m_mode = TdbFieldFetchType.ExtractMergeParts;
			}
			else if(m_focusMergeParts && m_extractMergeParts)
			{
				m_mode = TdbFieldFetchType.FocusOrExtractMergeParts;
			}
			else
			{
				m_mode = TdbFieldFetchType.EntireValue;
			}
			m_fetch = TdbFieldFetchOption.Always;
		}

		public TdbFieldTemplate(string name, TdbFieldFetchType mode, int hint)
		{
			Clear();
			m_name =  name;
			m_base =  null;
			// The flags are derived from the mode. FocusOrExtract sets both focus and extract, and
			// FocusOrExtractMergeParts sets both merge-parts flags.
			m_focus = mode.Equals(TdbFieldFetchType.Focus) || mode.Equals(TdbFieldFetchType.FocusOrExtract) ? true : false;
			m_extract = mode.Equals(TdbFieldFetchType.Extract) || mode.Equals(TdbFieldFetchType.FocusOrExtract) ? true : false;
			m_focusMergeParts = mode.Equals(TdbFieldFetchType.FocusMergeParts) || mode.Equals(TdbFieldFetchType.FocusOrExtractMergeParts) ? true : false;
			m_extractMergeParts = mode.Equals(TdbFieldFetchType.ExtractMergeParts) || mode.Equals(TdbFieldFetchType.FocusOrExtractMergeParts) ? true : false;
			m_summary = mode.Equals(TdbFieldFetchType.Summary);
			m_mode = mode;
			m_hint = hint;
			m_fetch = TdbFieldFetchOption.Always;
		}

		public TdbFieldTemplate(string name)
		{
			Clear();
			m_name =  name;
			m_base =  null;
			m_mode = TdbFieldFetchType.EntireValue;
			m_fetch = TdbFieldFetchOption.Always;
		}

		public TdbFieldTemplate(string fieldName, string baseName)
		{
			Clear();
			m_name = fieldName;
			m_base = baseName;
			m_mode = TdbFieldFetchType.EntireValue;
			m_fetch = TdbFieldFetchOption.Always;
		}

		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}

		public string BaseName
		{
			get
			{
				return m_base;
			}
			set
			{
				m_base = value;
			}
		}

		public TdbFieldFetchType FetchType
		{
			get
			{
				return m_mode;
			}
			set
			{
				m_mode = value;
				m_focus = value.Equals(TdbFieldFetchType.Focus) || value.Equals(TdbFieldFetchType.FocusOrExtract) ? true : false;
				m_extract = value.Equals(TdbFieldFetchType.Extract) || value.Equals(TdbFieldFetchType.FocusOrExtract) ? true : false;
				m_focusMergeParts = value.Equals(TdbFieldFetchType.FocusMergeParts) || value.Equals(TdbFieldFetchType.FocusOrExtractMergeParts) ? true : false;
				m_extractMergeParts = value.Equals(TdbFieldFetchType.ExtractMergeParts) || value.Equals(TdbFieldFetchType.FocusOrExtractMergeParts) ? true : false;
				m_summary = value.Equals(TdbFieldFetchType.Summary);
				// Only NoValue marks the field as carrying no content, and every other mode
				// re-enables it.
				m_fieldContent = !value.Equals(TdbFieldFetchType.NoValue);
			}
		}

		[global::System.Obsolete("This property will removed in the next major release.")]
		public bool Focused
		{
			get
			{
				return m_focus;
			}
			set
			{
				// Setting this to true re-enables content but leaves FetchType unchanged.
				m_focus = value;
				if(value)
				{
					m_fieldContent = true;
				}
			}
		}

		[global::System.Obsolete("This property will removed in the next major release.")]
		public bool Summarized
		{
			get
			{
				return m_summary;
			}
			set
			{
				m_summary = value;
				if(value)
				{
					m_fieldContent = true;
				}
			}
		}

		public int SizeHint
		{
			get
			{
				return m_hint;
			}
			set
			{
				m_hint = value;
			}
		}

		public string BeforeHits
		{
			get
			{
				return m_before;
			}
			set
			{
				m_before = value;
			}
		}

		public string AfterHits
		{
			get
			{
				return m_after;
			}
			set
			{
				m_after = value;
			}
		}

		/// <summary>
		/// This is write-only and puts the same text before and after hits.
		/// </summary>
		public string SurroundHits
		{
			set
			{
				m_before = value;
				m_after = value;
			}
		}
		
		public bool FieldContent
		{
			get
			{
				return m_fieldContent;
			}
			set
			{
				m_fieldContent = value;
				// Turning content off resets focus, extract, summary and hint, and forces the mode
				// to NoValue.
				if(!value)
				{
					m_summary = false;
					m_focus = false;
					m_extract = false;
					m_hint = 0;
					m_mode = TdbFieldFetchType.NoValue;
				}
				// Turning content back on after NoValue restores EntireValue, while any other mode
				// is kept. For example, false then true leaves EntireValue with a hint of 0.
				if(TdbFieldFetchType.NoValue == m_mode && m_fieldContent)
				{
					m_mode = TdbFieldFetchType.EntireValue;
				}

			}
		}

		public TdbFieldFetchOption FieldFetchOption
		{
			get
			{
				return m_fetch;
			}
			set
			{
				m_fetch = value;
			}
		}

		protected internal string FQName
		{
			get
			{
				// A null or empty base gives the bare name. For example, base "DOC" and name
				// "TITLE" give "DOC.TITLE".
				if (string.IsNullOrEmpty(m_base))
				{
					return m_name;
				}
				else
				{
					return m_base + "." + m_name;
				}
			}
		}

		public void Clear()
		{
			// Name and base name are left untouched, so the constructors set them after this call.
			m_before = "";
			m_after = "";
			m_focus = false;
			m_summary = false;
			m_focusMergeParts = false;
			m_extractMergeParts = false;
			m_fieldContent = true;
			m_mode = TdbFieldFetchType.EntireValue;
			m_hint = 0;
			m_fetch = TdbFieldFetchOption.Always;
		}

		protected internal void NormalizeNames()
		{
			// A null name or base is skipped, and the others are trimmed and upper-cased with the
			// current culture, so " title " becomes "TITLE".
			if (m_name != null)
			{
				m_name = m_name.Trim().ToUpper();
			}
			if (m_base != null)
			{
				m_base = m_base.Trim().ToUpper();
			}
		}

	}
}
