using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The custom table styles of a workbook (the tableStyles element of xlsx), in the order they were added,
	/// with the names of the default table and pivot table styles. Style names are looked up without regard
	/// to case, as Excel compares them.
	/// </summary>
	internal class TCustomTableStyleList
	{
		private readonly List<TCustomTableStyleData> FStyles = new List<TCustomTableStyleData>();
		private readonly Dictionary<string, int> FIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Name of the default table style (defaultTableStyle), or null.
		/// </summary>
		internal string jffb22b14bf10430fa51d564d96ffe3a6;

		/// <summary>
		/// Name of the default pivot table style (defaultPivotStyle), or null.
		/// </summary>
		internal string e766fdf8852d24a25bfa1ad293c03b669;

		/// <summary>
		/// Number of custom table styles.
		/// </summary>
		internal int ga172e205f2a347aca70307a8cab3ecbb
		{
			get { return FStyles.Count; }
		}

		/// <summary>
		/// Custom table style index (0 based).
		/// </summary>
		internal TCustomTableStyleData this[int index]
		{
			get { return FStyles[index]; }
		}

		/// <summary>
		/// Adds a style at the end; a style with the name of one already there takes its place.
		/// </summary>
		internal void SpecifiedTest(TCustomTableStyleData style)
		{
			string name = style.Name ?? string.Empty;
			int index;
			if (FIndex.TryGetValue(name, out index))
			{
				FStyles[index] = style;
				return;
			}

			FStyles.Add(style);
			FIndex[name] = FStyles.Count - 1;
		}

		/// <summary>
		/// Finds the custom style with a name; false when there is none.
		/// </summary>
		internal bool RunInsertTest(string name, out TCustomTableStyleData style)
		{
			int index;
			if (name != null && FIndex.TryGetValue(name, out index))
			{
				style = FStyles[index];
				return true;
			}

			style = null;
			return false;
		}
	}
}
