using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The built-in cell styles of Excel, by the index that the style records of a file give them
	/// (STYLE and STYLEEX, TextType and AccountDebited): their names, the index of a name, and the
	/// group each one is shown in. The outline styles (1 and 2) come in seven levels, named
	/// RowLevel_1 to RowLevel_7 and ColLevel_1 to ColLevel_7 for levels 0 to 6.
	/// </summary>
	internal static partial class UnCheckedExpr
	{
		#region Names
		private const int RowLevelStyle = 1;
		private const int ColLevelStyle = 2;
		private const int MaxOutlineLevel = 7;

		private static readonly string[] Names =
		{
			"Normal", "RowLevel_", "ColLevel_", "Comma", "Currency", "Percent", "Comma [0]", "Currency [0]",
			"Hyperlink", "Followed Hyperlink", "Note", "Warning Text", "Emphasis 1", "Emphasis 2", "Emphasis 3",
			"Title", "Heading 1", "Heading 2", "Heading 3", "Heading 4", "Input", "Output", "Calculation",
			"Check Cell", "Linked Cell", "Total", "Good", "Bad", "Neutral",
			"Accent1", "20% - Accent1", "40% - Accent1", "60% - Accent1",
			"Accent2", "20% - Accent2", "40% - Accent2", "60% - Accent2",
			"Accent3", "20% - Accent3", "40% - Accent3", "60% - Accent3",
			"Accent4", "20% - Accent4", "40% - Accent4", "60% - Accent4",
			"Accent5", "20% - Accent5", "40% - Accent5", "60% - Accent5",
			"Accent6", "20% - Accent6", "40% - Accent6", "60% - Accent6",
			"Explanatory Text"
		};
		#endregion

		#region Lookup
		/// <summary>
		/// True when index is the index of a built-in style.
		/// </summary>
		internal static bool NewTestEvent(int index)
		{
			return index >= 0 && index < Names.Length;
		}

		/// <summary>
		/// The name of the built-in style index; level is the outline level (0 based) of the outline
		/// styles and is not used by the others.
		/// </summary>
		internal static string AddUrlSegment(int index, int level)
		{
			if (!NewTestEvent(index)) XlsMessages.ThrowException(XlsErr.ErrInternal);
			if (index == RowLevelStyle || index == ColLevelStyle) return Names[index] + (level + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
			return Names[index];
		}

		/// <summary>
		/// The index of the built-in style called name (case is ignored, as Excel does), with its
		/// outline level; -1 when name is no built-in style.
		/// </summary>
		internal static int RegisterVar(string name, out int level)
		{
			level = 0;
			if (name == null) return -1;
			for (int i = 0; i < Names.Length; i++)
			{
				if (i == RowLevelStyle || i == ColLevelStyle)
				{
					if (name.Length != Names[i].Length + 1 || !name.StartsWith(Names[i], StringComparison.OrdinalIgnoreCase)) continue;
					int n = name[name.Length - 1] - '0';
					if (n < 1 || n > MaxOutlineLevel) continue;
					level = n - 1;
					return i;
				}

				if (string.Equals(name, Names[i], StringComparison.OrdinalIgnoreCase)) return i;
			}
			return -1;
		}

		/// <summary>
		/// The group of the style gallery that the built-in style index is shown in; the outline and
		/// emphasis styles, which the gallery does not show, and the styles that are not built in are
		/// custom.
		/// </summary>
		internal static TStyleCategory MixedMethod(int index)
		{
			switch (index)
			{
				case 0: case 26: case 27: case 28:
					return TStyleCategory.GoodBadNeutral;
				case 3: case 4: case 5: case 6: case 7:
					return TStyleCategory.NumberFormat;
				case 8: case 9: case 10: case 11: case 20: case 21: case 22: case 23: case 24: case 53:
					return TStyleCategory.DataModel;
				case 15: case 16: case 17: case 18: case 19: case 25:
					return TStyleCategory.TitleAndHeading;
			}
			if (index >= 29 && index <= 52) return TStyleCategory.Themed;
			return TStyleCategory.Custom;
		}
		#endregion
	}
}
