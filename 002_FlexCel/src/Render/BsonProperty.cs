using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Globalization;
#if (MONOTOUCH || ANDROID)
using Font = System.Drawing.FlexCelFont;
using Bitmap = FlexCel.Core.FlexCelImage;
using FlxChartTextVerticalAlignment = FlexCel.Core.TFlxChartTextVerticalAlignment;
#else
using System.Drawing;
using FlxChartTextVerticalAlignment = System.Drawing.StringAlignment;
#endif

#pragma warning disable 1591

namespace FlexCel.Render
{
	#region BsonProperty
	/// <summary>
	/// Keeps track of the hyperlinks in a sheet and of the cells and named ranges that internal hyperlinks point to.
	/// </summary>
	internal class BsonProperty: Dictionary<long, int>
	{

		#region Methods
		#region Internal
		/// <summary>
		/// Maps the hyperlinks inside the range to their cells, and collects the targets of the internal hyperlinks in all sheets of the workbook.
		/// </summary>
		/// <param name="xls"></param>
		/// <param name="range"></param>
		internal void AtomNonDigits(ExcelFile xls, TXlsCellRange range)
		{
			string thisSheet = xls.SheetName;
			for (int i = xls.HyperLinkCount; i >0 ; i--)
			{
				TXlsCellRange l = xls.GetHyperLinkCellRange(i);
				if (l.Top >= range.Top && l.Top <= range.Bottom && l.Left >= range.Left && l.Left <= range.Right)
				{
					this[Topics.LoadFullName(l.Top, l.Left)] = i;
				}
				
				ResourceTypeIs(xls, i, thisSheet);
			}

			ExcelFile lightCopy = xls.LightClone();
			for (int i = 1; i <= lightCopy.SheetCount; i++)
			{
				if (i == xls.ActiveSheet) continue; //already done it
				lightCopy.ActiveSheet = i;
				for (int j = lightCopy.HyperLinkCount; j > 0; j--)
				{
					ResourceTypeIs(lightCopy, j, thisSheet);
				}
			}

		}

		

		/// <summary>
		/// Adds the cell or named range a hyperlink points to, if it is in the current workbook.
		/// </summary>
		private void ResourceTypeIs(ExcelFile xls, int hyperlink, string thisSheet)
		{
			THyperLink l = xls.GetHyperLink(hyperlink);
			if (l.LinkType == THyperLinkType.CurrentWorkbook && !string.IsNullOrEmpty(l.TextMark))
			{
				TCellAddress c = new TCellAddress();
				if (c.TrySetCellRef(l.TextMark))
				{
					if (string.Equals(c.Sheet, thisSheet, StringComparison.OrdinalIgnoreCase))
						textMarksInSheet.Add(new TCellAddress(c.Sheet.ToUpperInvariant(), c.Row, c.Col, false, false));
				}
				else
				{

					string sheet;
					string ucaseName;
					if (EventEntry(xls, l.TextMark, out sheet, out ucaseName))
					{
						tableHyperlinks.Add(sheet);
					}
				}
			}
		}

		internal bool WithOverrides(TCellAddress address)
		{
			return textMarksInSheet.Contains(address);
		}

		private static string DeleteImpl(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c >= '0' && c <= '9') sb.Append(c);
				else if (c >= 'A' && c <= 'Z') sb.Append(c);
				else if (c >= 'a' && c <= 'z') sb.Append(c);
				else if (c == '_') sb.Append("__");
				else
				{
					sb.Append("_");
					sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X}", (ushort)c);
					sb.Append("_");
				}
			}
			return sb.ToString();
		}


		internal static string EvaluateAll(string actualSheetName, string ucaseName)
		{
			return DeleteImpl(actualSheetName) + "-" + DeleteImpl(ucaseName);
		}

		internal static string MarkType(string sheetName, int row, int col)
		{
			return DeleteImpl(sheetName) + "-" + TCellAddress.EncodeColumn(col) + row.ToString(CultureInfo.InvariantCulture);
		}

		
		#endregion




		/// <summary>
		/// Returns true if a Named Range is the target of a hyperlink in the workbook.
		/// </summary>
		/// <param name="actualSheetName"></param>
		/// <param name="ucaseName">Name. Must be already in upper case.</param>
		/// <returns></returns>
		internal bool EnumProperties(string actualSheetName, string ucaseName)
		{
			return tableHyperlinks.Contains(EvaluateAll(actualSheetName, ucaseName));
		}


		internal bool EventEntry(ExcelFile xls, string name,  out string sheet, out string ucaseName)
		{
			ucaseName = "";
			sheet = null;
			string v;
			if (!TCellAddress.TryParseSheet(name, out ucaseName, out v))
			{
				return false;
			}

			TXlsNamedRange range;
			if (string.IsNullOrEmpty(ucaseName))
			{
				range = xls.GetNamedRange(v, -1, xls.ActiveSheet);
				if (range == null) range = xls.GetNamedRange(v, -1, 0);				
			}
			else
			{
				int ix = xls.GetSheetIndex(ucaseName, false);
				if (ix < 1 || ix > xls.SheetCount) return false;
				range = xls.GetNamedRange(v, -1, ix);
			}

			if (range == null) 
				return false;

			if (range.SheetIndex < 1 || range.SheetIndex > xls.SheetCount) return false;

			ucaseName = xls.GetSheetName(range.SheetIndex);

			sheet = EvaluateAll(ucaseName, v);
			return true;
		}

		#endregion

		private readonly HashSet<TCellAddress> textMarksInSheet = new HashSet<TCellAddress>();
		private readonly HashSet<string> tableHyperlinks = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
	}
	#endregion

}
