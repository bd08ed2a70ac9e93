using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// The words of the template language: the marks that open and close a tag, the delimiters
	/// inside it, the names of the tags and of their parameters, the marks of band names and the
	/// keywords of the config sheet. Tag names are matched in upper case, parameters and band
	/// marks ignoring case.
	/// </summary>
	internal static class ReportTag
	{
		#region Delimiters
		/// <summary>
		/// Opens a tag, as in &lt;#Orders.Name&gt;.
		/// </summary>
		internal const string StrOpen = "<#";

		/// <summary>
		/// Closes a tag.
		/// </summary>
		internal const string StrClose = ">";

		/// <summary>
		/// Opens a tag inside a hyperlink, where the # is written escaped.
		/// </summary>
		internal const string StrOpenHLink = "<%23";

		/// <summary>
		/// Opens a tag inside a hyperlink where both characters are written escaped.
		/// </summary>
		internal const string StrOpenHLink2 = "%3C%23";

		/// <summary>
		/// Closes a tag opened with <see cref="StrOpenHLink2"/>.
		/// </summary>
		internal const string StrCloseHLink = "%3E";

		internal const char StrOpenParen = '(';
		internal const char StrCloseParen = ')';
		internal const char StrQuote = '"';

		/// <summary>
		/// Separates the parameters of a tag, the fields of a relationship and the arguments of a config call.
		/// </summary>
		internal const char ParamDelim = ';';

		/// <summary>
		/// Separates a table from its field: Orders.Name.
		/// </summary>
		internal const string DbSeparator = ".";

		/// <summary>
		/// Encloses a table or field name that holds the separator or blanks: [Order Details].Name.
		/// </summary>
		internal const string StrDbStart = "[";
		internal const string StrDbEnd = "]";

		/// <summary>
		/// Separates the two tables, and the two fields of each pair, of a relationship on the config sheet.
		/// </summary>
		internal const string RelationshipSeparator = "->";
		#endregion

		#region Special fields
		/// <summary>
		/// All the fields of the table, one for each column.
		/// </summary>
		internal const string StrFullDs = "*";

		/// <summary>
		/// The captions of all the fields of the table.
		/// </summary>
		internal const string StrFullDsCaptions = "**";

		/// <summary>
		/// The number of records of the table.
		/// </summary>
		internal const string StrRowCountColumn = "#RowCount";

		/// <summary>
		/// The position of the current record, starting at 0.
		/// </summary>
		internal const string StrRowPosColumn = "#RowPos";
		#endregion

		#region Bands
		/// <summary>
		/// Start and end of the name of a band that inserts cells and moves them down: __Orders__.
		/// </summary>
		internal const string RowRange1 = "__";
		internal const string RowRange2 = "__";

		/// <summary>
		/// Start and end of the name of a band that inserts whole rows: R_Orders_R.
		/// </summary>
		internal const string RowFull1 = "R_";
		internal const string RowFull2 = "_R";

		/// <summary>
		/// Start and end of the name of a band that inserts cells and moves them right: II_Orders_II.
		/// </summary>
		internal const string ColRange1 = "II_";
		internal const string ColRange2 = "_II";

		/// <summary>
		/// Start and end of the name of a band that inserts whole columns: I_Orders_I.
		/// </summary>
		internal const string ColFull1 = "I_";
		internal const string ColFull2 = "_I";

		/// <summary>
		/// Suffix of a band name whose last row is deleted after filling: __Orders__X.
		/// </summary>
		internal const string StrDeleteLastRow = "X";

		/// <summary>
		/// Suffix of a band name that does not insert cells, optionally followed by a number; also a range type.
		/// </summary>
		internal const string StrDontInsertRanges = "N";

		/// <summary>
		/// Gives a second name to a band over the same table, after its end mark: __Orders__.2.
		/// </summary>
		internal const string StrDataSetAlias = ".";

		/// <summary>
		/// Ends the band part of a name anywhere in it; what follows is only an alias.
		/// </summary>
		internal const string StrDataSetAlias2 = "..";

		/// <summary>
		/// Names of ranges whose rows or columns are kept on one page: KeepRows_1_Name.
		/// </summary>
		internal const string KeepRowsTogether = "KeepRows_";
		internal const string KeepColsTogether = "KeepCols_";
		internal const string StrEndKeepTogether = "_";
		#endregion

		#region Switches of the config sheet
		internal const string StrConfigSheet = "Config";
		internal const string StrDebug = "Debug";
		internal const string StrDebugIntelligentPageBreaks = "DebugIntelligentPageBreaks";
		internal const string StrErrorsInResultFile = "ErrorsInResultFile";
		internal const string StrAbsoluteReferences = "AbsoluteReferences";
		internal const string StrSemiAbsoluteReferences = "SemiAbsoluteReferences";
		#endregion

		#region Parameters
		internal const string StrShow = "Show";
		internal const string StrHide = "Hide";
		internal const string StrVeryHide = "VeryHidden";
		internal const string StrAutofit = "Autofit";

		internal const string StrAutofitOn = "On";
		internal const string StrAutofitOff = "Off";
		internal const string StrKeepAutofit = "Keep";
		internal const string StrDontKeepAutofit = "DontKeep";
		internal const string StrAutofitModeFirst = "First";
		internal const string StrAutofitModeLast = "Last";
		internal const string StrAutofitModeNone = "None";
		internal const string StrAutofitModeBalanced = "Balanced";

		internal const string StrAlignLeft = "Left";
		internal const string StrAlignCenter = "Center";
		internal const string StrAlignRight = "Right";
		internal const string StrAlignTop = "Top";
		internal const string StrAlignBottom = "Bottom";

		internal const string StrInRow = "InRow";
		internal const string StrInCol = "InCol";
		internal const string StrDontGrow = "DontGrow";
		internal const string StrDontShrink = "DontShrink";

		internal const string StrStaticInclude = "Static";
		internal const string StrDynamicInclude = "Dynamic";
		internal const string StrCopyRows = "R";
		internal const string StrCopyCols = "C";
		internal const string StrCopyRowsAndCols = "RC";

		internal const string StrDefinedGlobal = "Global";
		internal const string StrDefinedLocal = "Local";

		internal const string StrFullDelete = "Full";
		internal const string StrRelativeDelete = "Relative";

		internal const string StrAggSum = "Sum";
		internal const string StrAggMin = "Min";
		internal const string StrAggMax = "Max";
		internal const string StrAggAvg = "Avg";
		internal const string StrAggCount = "Count";
		#endregion

		#region Tags
		/// <summary>
		/// Name of the tag that swaps the series of the charts in a sheet.
		/// </summary>
		internal const string SwapSeries = "SWAP SERIES";

		/// <summary>
		/// Starts a comment tag: everything after it is the comment.
		/// </summary>
		private const string StrComment = "//";

		private static readonly Dictionary<string, TValueType> Tags = CreateTags();

		private static Dictionary<string, TValueType> CreateTags()
		{
			Dictionary<string, TValueType> result = new Dictionary<string, TValueType>(StringComparer.Ordinal);
			result.Add(StrComment, TValueType.Comment);
			result.Add("IF", TValueType.IF);
			result.Add("IFS", TValueType.IFS);
			result.Add("SWITCH", TValueType.SWITCH);
			result.Add("INCLUDE", TValueType.Include);
			result.Add("EQUAL", TValueType.Equal);
			result.Add("DELETE SHEET", TValueType.DeleteSheet);
			result.Add("SHEET VISIBLE", TValueType.SheetVisible);
			result.Add(StrConfigSheet.ToUpperInvariant(), TValueType.ConfigSheet);
			result.Add("DELETE RANGE", TValueType.DeleteRange);
			result.Add("DELETE ROW", TValueType.DeleteRow);
			result.Add("DELETE COL", TValueType.DeleteCol);
			result.Add("FORMAT CELL", TValueType.FormatCell);
			result.Add("FORMAT ROW", TValueType.FormatRow);
			result.Add("FORMAT COL", TValueType.FormatCol);
			result.Add("FORMAT RANGE", TValueType.FormatRange);
			result.Add("HPAGEBREAK", TValueType.HPageBreak);
			result.Add("VPAGEBREAK", TValueType.VPageBreak);
			result.Add("EVALUATE", TValueType.Evaluate);
			result.Add("IMGSIZE", TValueType.ImgSize);
			result.Add("IMGPOS", TValueType.ImgPos);
			result.Add("IMGFIT", TValueType.ImgFit);
			result.Add("IMGDELETE", TValueType.ImgDelete);
			result.Add("LOOKUP", TValueType.Lookup);
			result.Add("ARRAY", TValueType.Array);
			result.Add("REGEX", TValueType.Regex);
			result.Add("MERGE RANGE", TValueType.MergeRange);
			result.Add("FORMULA", TValueType.Formula);
			result.Add("COLUMN WIDTH", TValueType.ColumnWidth);
			result.Add("ROW HEIGHT", TValueType.RowHeight);
			result.Add("HTML", TValueType.Html);
			result.Add("REF", TValueType.Ref);
			result.Add("AUTOFIT SETTINGS", TValueType.AutofitSettings);
			result.Add("DEFINED", TValueType.Defined);
			result.Add("DEFINED FORMAT", TValueType.DefinedFormat);
			result.Add("PREPROCESS", TValueType.Preprocess);
			result.Add("AUTO PAGE BREAKS", TValueType.AutoPageBreaks);
			result.Add("AGGREGATE", TValueType.Aggregate);
			result.Add("LIST", TValueType.List);
			result.Add("DBVALUE", TValueType.DbValue);
			result.Add("HYPERLINK", TValueType.Hyperlink);
			result.Add(SwapSeries, TValueType.SwapChartSeries);
			return result;
		}

		/// <summary>
		/// Finds the kind of a tag from its name, already trimmed and in upper case, without the
		/// parameters. A name that starts with the comment mark is a comment whatever follows.
		/// Returns false when the name is no tag (a field, an expression or a user function).
		/// </summary>
		internal static bool TryGetTag(string tagName, out TValueType tagType)
		{
			if (tagName != null)
			{
				if (Tags.TryGetValue(tagName, out tagType)) return true;
				if (tagName.StartsWith(StrComment, StringComparison.Ordinal))
				{
					tagType = TValueType.Comment;
					return true;
				}
			}

			tagType = TValueType.Comment;
			return false;
		}
		#endregion

		#region Config sheet
		/// <summary>
		/// Text of a keyword of the config sheet. Callers compare it ignoring case.
		/// </summary>
		internal static string ConfigTag(ConfigTagEnum tag)
		{
			switch (tag)
			{
				case ConfigTagEnum.SQL: return "SQL";
				case ConfigTagEnum.SQLParam: return "#";
				case ConfigTagEnum.Split: return "SPLIT";
				case ConfigTagEnum.Top: return "TOP";
				case ConfigTagEnum.AtLeast: return "ATLEAST";
				case ConfigTagEnum.UserTable: return "USER TABLE";
				case ConfigTagEnum.NRows: return "ROW";
				case ConfigTagEnum.Columns: return "COLUMN";
				case ConfigTagEnum.Join: return "JOIN";
				case ConfigTagEnum.Union: return "UNION";
				case ConfigTagEnum.Relationship: return "RELATIONSHIP";
				case ConfigTagEnum.Distinct: return "DISTINCT";
			}
			throw new ArgumentOutOfRangeException("tag");
		}

		/// <summary>
		/// Reads one part of a format defined on the config sheet, such as "Font" or
		/// "BorderExterior", and marks that part in apply. The names are those of
		/// <see cref="ApplyFormatTagEnum"/>, ignoring case. BorderExterior applies the borders
		/// to the outside of the range only, and sets exteriorBorders. An unknown name throws,
		/// citing the whole definition.
		/// </summary>
		internal static void TryReduce(string applyPart, string formatDef, TFlxApplyFormat apply, ref bool exteriorBorders)
		{
			string name = applyPart.Trim();
			ApplyFormatTagEnum part;
			if (name.Length == 0 || char.IsDigit(name[0]) || name[0] == '-' || name[0] == '+'
				|| !Enum.TryParse(name, true, out part) || !Enum.IsDefined(typeof(ApplyFormatTagEnum), part))
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidApplyTag, name, formatDef);
				return;
			}

			switch (part)
			{
				case ApplyFormatTagEnum.All: apply.SetAllMembers(true); break;
				case ApplyFormatTagEnum.Border: apply.Borders.SetAllMembers(true); break;
				case ApplyFormatTagEnum.BorderLeft: apply.Borders.Left = true; break;
				case ApplyFormatTagEnum.BorderRight: apply.Borders.Right = true; break;
				case ApplyFormatTagEnum.BorderTop: apply.Borders.Top = true; break;
				case ApplyFormatTagEnum.BorderBottom: apply.Borders.Bottom = true; break;
				case ApplyFormatTagEnum.BorderExterior:
					apply.Borders.SetAllMembers(true);
					exteriorBorders = true;
					break;
				case ApplyFormatTagEnum.Font: apply.Font.SetAllMembers(true); break;
				case ApplyFormatTagEnum.FontFamily: apply.Font.Name = true; apply.Font.Family = true; apply.Font.CharSet = true; break;
				case ApplyFormatTagEnum.FontSize: apply.Font.Size20 = true; break;
				case ApplyFormatTagEnum.FontColor: apply.Font.Color = true; break;
				case ApplyFormatTagEnum.FontStyle: apply.Font.Style = true; break;
				case ApplyFormatTagEnum.FontUnderline: apply.Font.Underline = true; break;
				case ApplyFormatTagEnum.NumericFormat: apply.Format = true; break;
				case ApplyFormatTagEnum.Background: apply.FillPattern.SetAllMembers(true); break;
				case ApplyFormatTagEnum.BackgroundPattern: apply.FillPattern.Pattern = true; break;
				case ApplyFormatTagEnum.BackgroundColor: apply.FillPattern.FgColor = true; apply.FillPattern.BgColor = true; apply.FillPattern.Gradient = true; break;
				case ApplyFormatTagEnum.TextAlign: apply.HAlignment = true; apply.VAlignment = true; break;
				case ApplyFormatTagEnum.TextAlignHoriz: apply.HAlignment = true; break;
				case ApplyFormatTagEnum.TextAlignVert: apply.VAlignment = true; break;
				case ApplyFormatTagEnum.Locked: apply.Locked = true; break;
				case ApplyFormatTagEnum.Hidden: apply.Hidden = true; break;
				case ApplyFormatTagEnum.TextWrap: apply.WrapText = true; break;
				case ApplyFormatTagEnum.ShrinkToFit: apply.ShrinkToFit = true; break;
				case ApplyFormatTagEnum.Rotation: apply.Rotation = true; break;
				case ApplyFormatTagEnum.TextIndent: apply.Indent = true; break;
			}
		}
		#endregion
	}
}
