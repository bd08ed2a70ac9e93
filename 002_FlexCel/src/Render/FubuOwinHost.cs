/*
 * Collects hyperlink facts for one sheet of a workbook. ResolveGetter fills the dictionary itself,
 * keyed by row and column, with the index of each hyperlink anchored inside a range. It also scans
 * every hyperlink in the workbook for internal links that point back to the current sheet,
 * recording cell targets in OnStarted and named-range targets in CompletionData. PathsEqual and
 * EmitCode read those sets, so they only give answers after ResolveGetter has run.
 */
using System; using System.Collections.Generic; using System.Text; using System.IO; using FlexCel.Core; using System.Reflection; using System.Drawing;using System.Drawing.Drawing2D; using System.Linq; using System.Linq.Expressions; using System.Diagnostics; using System.Drawing.Imaging; using System.Runtime.InteropServices; using System.Globalization; namespace FlexCel.Render { 
		internal class FubuOwinHost : Dictionary<long, int>
		{
			internal void ResolveGetter(ExcelFile InitialCatalog, TXlsCellRange RelativePath)
			{

				string SheetName = InitialCatalog.SheetName;
				// Walking from the last hyperlink down means that when two links share a top-left
				// cell, the lower index is written last and wins. Only the anchor cell is tested
				// against the range, not the link's full extent.
				for (int i = InitialCatalog.HyperLinkCount; i > 0; i--)
				{
					TXlsCellRange cr = InitialCatalog.GetHyperLinkCellRange(i);
					if (cr.Top >= RelativePath.Top && cr.Top <= RelativePath.Bottom &&
						cr.Left >= RelativePath.Left && cr.Left <= RelativePath.Right )
					{
						this[EventLogTarget.TestAsDouble(cr.Top, cr.Left)] = i;
					}
					// Every link on this sheet is checked for targets, whether or not its anchor
					// lies in the range.
					LessOrEqual(InitialCatalog, i, SheetName);
				}

				//This is to find hyperlinks that are "to" the current cell.
				var SheetClone = InitialCatalog.LightClone();
				// Sheets are switched on the clone, so ActiveSheet on InitialCatalog is left
				// alone. The current sheet is skipped because its links were handled above.
				for (int j = 1; j <= SheetClone.SheetCount; j++)
				{
					if (j == InitialCatalog.ActiveSheet) continue;
					SheetClone.ActiveSheet = j;
					for (int i = SheetClone.HyperLinkCount; i > 0; i--)
					{
						LessOrEqual(SheetClone, i, SheetName);
					}
				}
			}

			HashSet<TCellAddress> OnStarted = new HashSet<TCellAddress>();

			private void LessOrEqual(ExcelFile RotationZ, int GameObject, string Friend)
			{
				THyperLink hl = RotationZ.GetHyperLink(GameObject);
				if (hl.LinkType == THyperLinkType.CurrentWorkbook && !string.IsNullOrEmpty(hl.TextMark))
				{
					TCellAddress Ca = new TCellAddress();
					if (Ca.TrySetCellRef(hl.TextMark))
					{
						if (string.Equals(Ca.Sheet, Friend, StringComparison.OrdinalIgnoreCase))
						{
							// The address is stored with an upper-cased sheet name and both
							// absolute flags false, so a query passed to PathsEqual should build
							// its address the same way.
							OnStarted.Add(new TCellAddress(Ca.Sheet.ToUpperInvariant(), Ca.Row, Ca.Col, false, false));
						}
					}
					else
					{
						string NamedRangeSheet;
						string theKey;
						// Text that does not parse as a cell reference is tried as a named range.
						// Its label is recorded whichever sheet the range lies on.
						if (this.ReadInterfaces(RotationZ, hl.TextMark, out NamedRangeSheet, out theKey))
						{
							CompletionData.Add(NamedRangeSheet);
						}
					}
				}
			}

			internal bool PathsEqual(TCellAddress CommandNames)
			{
				return OnStarted.Contains(CommandNames);
			}

			HashSet<string> CompletionData = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			/// <summary>
			/// Escapes text to letters, digits and underscores. An underscore becomes "__", and any
			/// other character becomes "_", its UTF-16 code in upper-case hex, then "_"; for
			/// example "My Sheet" gives "My_20_Sheet". Because '-' is escaped too, the '-' that
			/// joins the parts in AddLabel and TestFeeze cannot clash with the text.
			/// </summary>
			private static string AfterInstall(string ArrowVisible)
			{
				StringBuilder Sb = new StringBuilder();
				for (int i = 0; i < ArrowVisible.Length; i++)
				{
					char Ch = ArrowVisible[i];
					if (Ch >= '0' && Ch <= '9') Sb.Append(Ch);
					else if (Ch >= 'A' && Ch <= 'Z') Sb.Append(Ch);
					else if (Ch >= 'a' && Ch <= 'z') Sb.Append(Ch);
					else
					{
						switch (Ch)
						{
							case '_':
								Sb.Append("__");
								break;
							default:
								Sb.Append("_");
								Sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X}", (ushort)Ch);
								Sb.Append("_");
								break;
						}
					}
				}
				return Sb.ToString();
			}


			internal static string AddLabel(string AllNames, string IconFile)
			{
				return AfterInstall(AllNames) + "-" + AfterInstall(IconFile);
			}

			internal static string TestFeeze(string Ignored, int IsCharSetAuto, int JoinKeyword)
			{
				return AfterInstall(Ignored) + "-" + TCellAddress.EncodeColumn(JoinKeyword) + IsCharSetAuto.ToString(CultureInfo.InvariantCulture);
			}

			internal bool EmitCode(string CronExpression, string ShouldValidate)
			{
				return CompletionData.Contains(AddLabel(CronExpression, ShouldValidate));
			}

			/// <summary>
			/// With no sheet prefix, the name is looked up on the active sheet first and then at
			/// workbook level (sheet 0). On success, QueueEndpoint is replaced by the name of the
			/// sheet the range actually lies on, and DefaultHeight gets the AddLabel key.
			/// DefaultHeight is null on every false return.
			/// </summary>
			internal bool ReadInterfaces(ExcelFile RegexValidator, string SendCallbacks, out string DefaultHeight, out string QueueEndpoint)
			{
				QueueEndpoint = "";
				DefaultHeight = null;

				string Name;
				if (!TCellAddress.TryParseSheet(SendCallbacks, out QueueEndpoint, out Name)) return false;

				TXlsNamedRange nr;
				if (string.IsNullOrEmpty(QueueEndpoint))
				{
					nr = RegexValidator.GetNamedRange(Name, -1, RegexValidator.ActiveSheet);
					if (nr == null) nr = RegexValidator.GetNamedRange(Name, -1, 0);
				}
				else
				{
					int sheetIndex = RegexValidator.GetSheetIndex(QueueEndpoint, false);
					if (sheetIndex < 1 || sheetIndex > RegexValidator.SheetCount) return false;
					nr = RegexValidator.GetNamedRange(Name, -1, sheetIndex);
				}
				if (nr == null) return false;

				if (nr.SheetIndex < 1 || nr.SheetIndex > RegexValidator.SheetCount) return false;
				QueueEndpoint = RegexValidator.GetSheetName(nr.SheetIndex);
				DefaultHeight = AddLabel(QueueEndpoint, Name);

				return true;
			}
		}
}
