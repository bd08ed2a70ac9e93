/*
 * Maps hyperlinks for one sheet and records where internal links point. MDCTest1 stores each
 * hyperlink of the active sheet whose top-left cell lies in a given range, keyed by
 * PixelateEffect.Equals2 of top and left. It also scans the links on every sheet: links to a cell
 * on the active sheet go into FirstPunct, and links to a defined name go into Warnings as escaped
 * "sheet-name" keys. DerefWraps and Global then answer lookups against those two sets.
 */
using System;

using System.Globalization;
using FlexCel.Core;
using System.Text;
using System.Collections.Generic;

namespace FlexCel.Render
{
	/// <summary>
	/// Used to store hyperlinks. It returns a map from top, left coordinates of the url to the index in the sheet.
	/// </summary>
	internal class Filenative : Dictionary<long, int>
	{
		private HashSet<TCellAddress> FirstPunct = new HashSet<TCellAddress>();
		/// <summary>
		/// Case-insensitive, so two keys that differ only in letter case count as the same name.
		/// </summary>
		private HashSet<string> Warnings = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		internal void MDCTest1(ExcelFile HandleColumn, TXlsCellRange MatchCaseText)
		{
			string UnpackQuaternion = HandleColumn.SheetName;
			// Counts down from HyperLinkCount to 1, so when two links start on the same cell the
			// lower index is written last and wins.
			for (int RefMap = HandleColumn.HyperLinkCount; RefMap > 0; RefMap--)
			{
				TXlsCellRange SourceBody = HandleColumn.GetHyperLinkCellRange(RefMap);
				// Only the top-left cell is tested, so a link that starts outside the range is
				// skipped even if it reaches into it.
				if (SourceBody.Top >= MatchCaseText.Top && SourceBody.Top <= MatchCaseText.Bottom && SourceBody.Left >= MatchCaseText.Left && SourceBody.Left <= MatchCaseText.Right)
				{
					this[PixelateEffect.Equals2(SourceBody.Top, SourceBody.Left)] = RefMap;
				}

				// Link targets are gathered for every link, whether or not its cell is inside the
				// range.
				UpdateBookmark(HandleColumn, RefMap, UnpackQuaternion);
			}

			// The loop switches ActiveSheet on the clone, leaving HandleColumn's active sheet
			// unchanged.
			ExcelFile Dsn = HandleColumn.LightClone();
			for (int i = 1; i <= Dsn.SheetCount; i++)
			{
				if (i == HandleColumn.ActiveSheet) continue;
				Dsn.ActiveSheet = i;
				for (int RefMap = Dsn.HyperLinkCount; RefMap > 0; RefMap--)
				{
					// KeyMap is still the active sheet's name, so only cell targets on that sheet
					// are kept.
					UpdateBookmark(Dsn, RefMap, UnpackQuaternion);
				}
			
			}
		}

		private void UpdateBookmark(ExcelFile Resolved, int RawValue, string KeyMap)
		{
			THyperLink XF = Resolved.GetHyperLink(RawValue);

			if (XF.LinkType != THyperLinkType.CurrentWorkbook || String.IsNullOrEmpty(XF.TextMark)) return;
			TCellAddress AFile = new TCellAddress();
			if (AFile.TrySetCellRef(XF.TextMark))
			{
				// Stored with the sheet upper-cased and both absolute flags false, so DerefWraps
				// lookups must build the address the same way.
				if (string.Equals(AFile.Sheet, KeyMap, StringComparison.OrdinalIgnoreCase))
				{
					FirstPunct.Add(new TCellAddress(AFile.Sheet.ToUpperInvariant(), AFile.Row, AFile.Col, false, false));
				}

			}
			else
			{
				string An, Sh;
				// Name targets are kept whatever sheet they resolve to.
				if (NamedArgs(Resolved, XF.TextMark, out An, out Sh))
				{
					Warnings.Add(An);
				}

			}
		}

		internal bool DerefWraps(TCellAddress SubProperty1)
		{
			return FirstPunct.Contains(SubProperty1);
		}

		/// <summary>
		/// Letters and digits pass through unchanged, '_' is doubled, and any other character
		/// becomes '_' + hex code + '_'. For example, "My Sheet" becomes "My_20_Sheet" and "a_b"
		/// becomes "a__b". The output never contains '-', which keeps the separator used in the
		/// keys unambiguous.
		/// </summary>
		private static string AddRange(string GroupHeight)
		{
			StringBuilder BeforeDismount = new StringBuilder();

			for (int i = 0; i < GroupHeight.Length; i++)
			{
				char Exif = GroupHeight[i];
				if (Exif >= '0' && Exif <= '9')
				{
					BeforeDismount.Append(Exif);
				}
				else if (Exif >= 'A' && Exif <= 'Z')
				{
					BeforeDismount.Append(Exif);

				}
				else if (Exif >= 'a' && Exif <= 'z')
				{
					BeforeDismount.Append(Exif);

				}
				else if (Exif == '_')
				{
					BeforeDismount.Append("__");
				}
				else
				{
                    BeforeDismount.Append("_");
                    BeforeDismount.AppendFormat(CultureInfo.InvariantCulture, "{0:X}", (ushort)Exif);
                    BeforeDismount.Append("_");
				}
			}

			return BeforeDismount.ToString();
		}

		/// <summary>
		/// Example: ("Sheet 1", "My_Name") gives "Sheet_20_1-My__Name".
		/// </summary>
		internal static string AddSubClassMap(string MemberFinder, string Siblings)
		{
            return AddRange(MemberFinder) + "-" + AddRange(Siblings);
		}


		/// <summary>
		/// The column passes through TCellAddress.EncodeColumn and is followed by the row number.
		/// </summary>
		internal static string EncryptWith(string LastExpr, int CommandTimeout, int ScriptArgs)
		{
			return AddRange(LastExpr) + "-" + TCellAddress.EncodeColumn(ScriptArgs) + CommandTimeout.ToString(CultureInfo.InvariantCulture);
		}

		internal bool Global(string MagicDate, string FilterSettings)
		{
			return Warnings.Contains(AddSubClassMap(MagicDate, FilterSettings));
		}

		/// <summary>
		/// Returns false if the text has no parsable name, the sheet is unknown, the name is
		/// missing, or the name's sheet lies outside 1..SheetCount.
		/// </summary>
		internal bool NamedArgs(ExcelFile RootUrl, string Channels, out string IsExpanded, out string JobDetail)
		{
			IsExpanded = null;
			JobDetail = "";
			string TypeVariables;
			if (!TCellAddress.TryParseSheet(Channels, out JobDetail, out TypeVariables)) return false;

			TXlsNamedRange TestOfTypeA;
			// Without a sheet prefix, a name scoped to the active sheet is preferred over a global
			// one.
			if (string.IsNullOrEmpty(JobDetail))
			{
				TestOfTypeA = RootUrl.GetNamedRange(TypeVariables, -1, RootUrl.ActiveSheet);
				if (TestOfTypeA == null) TestOfTypeA = RootUrl.GetNamedRange(TypeVariables, -1, 0); //Global name

			}
			else
			{
				int JobName = RootUrl.GetSheetIndex(JobDetail, false);
				if (JobName < 1 || JobName > RootUrl.SheetCount) return false;
				TestOfTypeA = RootUrl.GetNamedRange(TypeVariables, -1, JobName); //This gets worksheet scoped names.	
			}

			if (TestOfTypeA == null) return false;
			if (TestOfTypeA.SheetIndex < 1 || TestOfTypeA.SheetIndex > RootUrl.SheetCount) return false;
			// The key uses the sheet the name refers to, which can differ from the sheet written
			// in the link.
			JobDetail = RootUrl.GetSheetName(TestOfTypeA.SheetIndex);
			IsExpanded = AddSubClassMap(JobDetail, TypeVariables);

			return true;
		}
	}
}
