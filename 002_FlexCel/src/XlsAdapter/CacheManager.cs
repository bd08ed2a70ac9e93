using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
#pragma warning disable 1591

	/// <summary>
	/// Keeps the style options of a table.
	/// </summary>
	internal class CacheManager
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
		public CacheManager Clone()
		{
			return (CacheManager)MemberwiseClone();
		}

		public TTableStyle ToTableStyle()
		{
			return new TTableStyle(SourcePaths, Markdown, SizeLimit, LeaveImport, TsmapSize);
		}

		public static CacheManager FromTableStyle(TTableStyle r)
		{
			return new CacheManager()
			{
				SourcePaths = r.Name,
				Markdown = r.ShowColumnStripes,
				SizeLimit = r.ShowFirstColumn,
				LeaveImport = r.ShowLastColumn,
				TsmapSize = r.ShowRowStripes
			};
		}
		#endregion
	}

#pragma warning restore 1591
}
