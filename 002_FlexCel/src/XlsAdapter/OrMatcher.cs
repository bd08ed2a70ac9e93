namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The options of a sheet that the xls file keeps in one 16-bit word (page breaks shown, dialog
	/// sheet, outline settings, fit to page, scroll sync and transition settings), and the xlsx file
	/// in the sheet's properties. A value type: the sheet options hold it as a field and set it up
	/// in place.
	/// </summary>
	internal struct OrMatcher
	{
		/// <summary>Automatic page breaks are shown (bit 0).</summary>
		internal bool NoEmailContent;
		/// <summary>The sheet is a dialog sheet (bit 4).</summary>
		internal bool IncludesFilter;
		/// <summary>Outline styles are applied (bit 5).</summary>
		internal bool TestDupEmail;
		/// <summary>Summary rows are below their detail (bit 6).</summary>
		internal bool GlowEffect;
		/// <summary>Summary columns are right of their detail (bit 7).</summary>
		internal bool CurBufPages;
		/// <summary>The sheet is printed fit to pages (bit 8).</summary>
		internal bool MAKEREF;
		/// <summary>Outline symbols are shown (bit 10).</summary>
		internal bool TestScopes;
		/// <summary>Horizontal scrolling is synchronized between windows (bit 12).</summary>
		internal bool Unidentified;
		/// <summary>Vertical scrolling is synchronized between windows (bit 13).</summary>
		internal bool StringInequal;
		/// <summary>Formulas are evaluated with the transition rules (bit 14).</summary>
		internal bool MouseHovering;
		/// <summary>Formulas are entered with the transition rules (bit 15).</summary>
		internal bool FailedCount;

		/// <summary>
		/// Sets the options of a new sheet: page breaks and outline symbols shown, summaries below
		/// and right of their detail, everything else off.
		/// </summary>
		internal void ToMongoCommit()
		{
			OptionFlags = 0x04C1;
		}

		/// <summary>
		/// The options as the 16-bit word of the xls file.
		/// </summary>
		internal int OptionFlags
		{
			get
			{
				int result = 0;
				if (NoEmailContent) result |= 0x0001;
				if (IncludesFilter) result |= 0x0010;
				if (TestDupEmail) result |= 0x0020;
				if (GlowEffect) result |= 0x0040;
				if (CurBufPages) result |= 0x0080;
				if (MAKEREF) result |= 0x0100;
				if (TestScopes) result |= 0x0400;
				if (Unidentified) result |= 0x1000;
				if (StringInequal) result |= 0x2000;
				if (MouseHovering) result |= 0x4000;
				if (FailedCount) result |= 0x8000;
				return result;
			}
			set
			{
				NoEmailContent = (value & 0x0001) != 0;
				IncludesFilter = (value & 0x0010) != 0;
				TestDupEmail = (value & 0x0020) != 0;
				GlowEffect = (value & 0x0040) != 0;
				CurBufPages = (value & 0x0080) != 0;
				MAKEREF = (value & 0x0100) != 0;
				TestScopes = (value & 0x0400) != 0;
				Unidentified = (value & 0x1000) != 0;
				StringInequal = (value & 0x2000) != 0;
				MouseHovering = (value & 0x4000) != 0;
				FailedCount = (value & 0x8000) != 0;
			}
		}
	}
}
