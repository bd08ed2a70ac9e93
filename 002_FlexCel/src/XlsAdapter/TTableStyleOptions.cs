using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
#pragma warning disable 1591

	/// <summary>
	/// Keeps the style options of a table.
	/// </summary>
	internal class TTableStyleOptions
	{
		#region Fields
		/// <summary>
		/// Holds the style name; the other fields are the show-stripes and show-first/last-column
		/// flags, as mapped in FromTableStyle.
		/// </summary>
		internal string SourcePaths;
		internal bool Markdown;
		internal bool SizeLimit;
		internal bool LeaveImport;
		internal bool TsmapSize;
		#endregion

		#region Conversion

		/// <summary>
		/// A shallow copy is enough because every field is a string or a bool.
		/// </summary>
		public TTableStyleOptions Clone()
		{
			return (TTableStyleOptions)MemberwiseClone();
		}

		public TTableStyle ToTableStyle()
		{
			return new TTableStyle(SourcePaths, Markdown, SizeLimit, LeaveImport, TsmapSize);
		}

		public static TTableStyleOptions FromTableStyle(TTableStyle r)
		{
			return new TTableStyleOptions()
			{
				SourcePaths = r.Name,
				Markdown = r.ShowColumnStripes,
				SizeLimit = r.ShowFirstColumn,
				LeaveImport = r.ShowLastColumn,
				TsmapSize = r.ShowRowStripes
			};
		}
		#endregion

		#region Options by name
		// The fields under the names the table (TTable), the xlsx reader (tableStyleInfo) and the
		// xlsx writer use, mapped as FromTableStyle maps them.
		/// <summary>The name of the table style.</summary>
		internal string Name { get { return SourcePaths; } set { SourcePaths = value; } }
		internal bool ShowColumnStripes { get { return Markdown; } set { Markdown = value; } }
		internal bool ShowFirstColumn { get { return SizeLimit; } set { SizeLimit = value; } }
		internal bool ShowLastColumn { get { return LeaveImport; } set { LeaveImport = value; } }
		internal bool ShowRowStripes { get { return TsmapSize; } set { TsmapSize = value; } }
		#endregion

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal string p61621500ac6c4390aea211242a1e2771 => Name;
		internal bool lffb9786e7cc8467eb1fa421d8ccdf193 => ShowColumnStripes;
		internal bool j3305a7feb310490ba815661028ee9a79 => ShowFirstColumn;
		internal bool f985594151c304ee180649aa97ed21e52 => ShowLastColumn;
		internal bool o8c9f6b48dd574563804e3cc401954ffb => ShowRowStripes;
		internal TTableStyleOptions m72056f89a7dc4492a28d6c9f1c204b74() { return Clone(); }
		internal TTableStyle wfcea564476614d3fbe74882de1fc5215() { return ToTableStyle(); }
		internal static TTableStyleOptions bd3acca46693d40efab9d141bac20fb94(TTableStyle r) { return FromTableStyle(r); }
		#endregion
	}

#pragma warning restore 1591
}
