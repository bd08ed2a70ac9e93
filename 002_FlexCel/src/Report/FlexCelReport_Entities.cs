/*
 * Turns named ranges and, optionally, Excel tables on the active sheet into a tree of report
 * bands, then binds each band to its dataset. MakeDelete drives the work: CreateNullable parses
 * each name through GetAliases, OutlineType and FromJson, and collects keep-together markers along
 * the way. Overlapping bands are then nested by RedirectToUrl or rejected with an exception.
 * FindNodeByPath runs last and resolves data from the root downward. TwoTags and GetStatusAfter
 * serve later stages: the first runs a band's deferred actions, the second creates data-only child
 * bands on demand.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;
using System.Globalization;
using System.Linq.Expressions;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Report
{
	public partial class FlexCelReport: Component
	{
		/// <summary>
		/// Sorts the deferred actions and runs them in reverse sorted order. Two growth trackers,
		/// anchored at the band's left column and top row, live on the band only while the actions
		/// run.
		/// </summary>
		private void TwoTags(TBand band, TDeferredActionList bandTags)
		{
			bandTags.Sort();
			band.StateLocked = new TBandGrowth(band.Range.Left);
			band.PreJitGrant = new TBandGrowth(band.Range.Top);
			for (int j = bandTags.Count - 1; j >= 0; j--)
			{
				// The target area is rebuilt on every pass because actions can change
				// InsertedRows, InsertedCols or the trackers.
				TWaitingCoords area = new TWaitingCoords(0, 0, band.InsertedRows + band.StateLocked.ToChar(band.Range.Right), band.InsertedCols + band.PreJitGrant.ToChar(band.Range.Bottom), band.Range.Bottom, band.Range.Right);
				TDeferredAction tag = bandTags[j];
				if (tag != null)
				{
					tag.Execute(OldOffset, area, band);
				}
			}
			// Clearing the trackers afterwards keeps them from leaking into later processing of
			// the band.
			band.StateLocked = null;
			band.PreJitGrant = null;
		}

		/// <summary>
		/// Parses a name of the form tag1 + dataset + tag2 + optional suffix and writes the dataset
		/// part into dataSetName. It returns true when the name ends at tag2, when the suffix
		/// equals StrDeleteLastRow (which sets deleteLastRow), or when the suffix starts with
		/// StrDontInsertRanges (specialBehaviour becomes -1, or the number that follows it).
		/// </summary>
		private static bool OutlineType(string rangeName, string tag1, string tag2, ref string dataSetName, out bool deleteLastRow, out int specialBehaviour)
		{
			specialBehaviour = 0;
			deleteLastRow = false;

			string name = rangeName;
			// The alias suffix is cut off before parsing, so an alias never becomes part of the
			// dataset name or the suffix.
			int aliasPos = rangeName.LastIndexOf(tag2 + ReportTag.StrDataSetAlias, StringComparison.OrdinalIgnoreCase);
			if (aliasPos > 0)
			{
				name = rangeName.Substring(0, aliasPos + tag2.Length);
			}
			else
			{
				aliasPos = rangeName.LastIndexOf(ReportTag.StrDataSetAlias2, StringComparison.OrdinalIgnoreCase);
				if (aliasPos > 0)
				{
					name = rangeName.Substring(0, aliasPos);
				}
			}

			int tagPos = name.LastIndexOf(tag2, StringComparison.Ordinal);

			// tagPos >= tag1.Length makes sure the last tag2 comes after the prefix, so the
			// substring length below is never negative.
			if (name.Length > tag1.Length + tag2.Length &&
				string.Equals(name.Substring(0, tag1.Length), tag1, StringComparison.Ordinal) && tagPos > 0 && tagPos >= tag1.Length)
			{
				dataSetName = name.Substring(tag1.Length, tagPos - tag1.Length);

				if (tagPos + tag2.Length == name.Length)
				{
					return true;
				}

				string suffix = name.Substring(tagPos + tag2.Length);
				if (string.Equals(suffix, ReportTag.StrDeleteLastRow, StringComparison.OrdinalIgnoreCase))
				{
					deleteLastRow = true;
					return true;
				}

				if (suffix.StartsWith(ReportTag.StrDontInsertRanges, StringComparison.OrdinalIgnoreCase))
				{
					specialBehaviour = -1;
					if (suffix.Length > ReportTag.StrDontInsertRanges.Length)
					{
						double value = 1.0;
						string numberStr = suffix.Substring(ReportTag.StrDontInsertRanges.Length);
						// The number is parsed with the invariant culture and truncated to int. If
						// it can't be parsed, the value stays -1.
						if (!string.IsNullOrEmpty(numberStr) && BaseType.TryParseNumber(numberStr, CultureInfo.InvariantCulture, out value))
						{
							specialBehaviour = (int)value;
						}
					}
					return true;
				}
				return false;

			}

			return false;
		}
		/// <summary>
		/// Tries the four prefix pairs in a fixed order: full columns, full rows, column range, row
		/// range. The first match sets the band type. A negative specialBehaviour selects the
		/// matching NoInsert type, and only the two "full" kinds set makeNullable.
		/// </summary>
		private static bool GetAliases(string masterAlias, ref string defaultAlias, ref TBandType flowStep, out int specialBehaviour, out bool addUnderscore, out bool makeNullable)
		{
			specialBehaviour = 0;
			makeNullable = false;

			// Drops the text before the first "!". The "!" itself stays at the start of the name.
			if (masterAlias.IndexOf("!", StringComparison.Ordinal) >= 0) masterAlias = masterAlias.Remove(0, masterAlias.IndexOf("!", StringComparison.Ordinal));

			if (OutlineType(masterAlias, ReportTag.ColFull1, ReportTag.ColFull2, ref defaultAlias, out addUnderscore, out specialBehaviour))
			{
				if (specialBehaviour < 0)
					flowStep = TBandType.ColumnsNoInsert;
				else
					flowStep = TBandType.FullColumns;
				makeNullable = true;
				return true;
			};

			if (OutlineType(masterAlias, ReportTag.RowFull1, ReportTag.RowFull2, ref defaultAlias, out addUnderscore, out specialBehaviour))
			{
				if (specialBehaviour < 0)
					flowStep = TBandType.RowsNoInsert;
				else
					flowStep = TBandType.FullRows;
				makeNullable = true;
				return true;
			};

			if (OutlineType(masterAlias, ReportTag.ColRange1, ReportTag.ColRange2, ref defaultAlias, out addUnderscore, out specialBehaviour))
			{
				if (specialBehaviour < 0)
					flowStep = TBandType.ColumnsNoInsert;
				else
					flowStep = TBandType.ColumnRange;
        return true;
			};

			if (OutlineType(masterAlias, ReportTag.RowRange1, ReportTag.RowRange2, ref defaultAlias, out addUnderscore, out specialBehaviour))
			{
				if (specialBehaviour < 0)
					flowStep = TBandType.RowsNoInsert;
				else
					flowStep = TBandType.RowRange;
				return true;
			}

			// Reached only when no pair matched. The out flag is reset here because the last
			// OutlineType call may have left its own value in it.
			addUnderscore = false;
			return false;
		}

		/// <summary>
		/// Reads the digit count after a keep-together tag. For example, tag + "12" +
		/// StrEndKeepTogether gives sides = 12. The name is rejected if it has no digits, more than
		/// 8 digits, or any non-digit.
		/// </summary>
		private static bool FromJson(string masterAlias, string tag, out int sides)
		{
			sides = 0;

			if (masterAlias.IndexOf("!", StringComparison.Ordinal) >= 0) masterAlias = masterAlias.Remove(0, masterAlias.IndexOf('!'));

			if (!masterAlias.StartsWith(tag, StringComparison.OrdinalIgnoreCase)) return false;

			int start = tag.Length;
			int endPos = masterAlias.IndexOf(ReportTag.StrEndKeepTogether, start, StringComparison.Ordinal);
			if (endPos <= start) return false;

			string digits = masterAlias.Substring(start, endPos - start);
			if (digits.Length < 1 || digits.Length > 8) return false;
			foreach (char ch in digits)
			{
				if (!char.IsDigit(ch)) return false;
				// With at most 8 digits the value stays below 10^8, so the checked arithmetic
				// cannot overflow.
				sides = checked(sides * 10 + ch - '0');
			}
			return true;
		}

		/// <summary>
		/// Collects candidate bands as direct children of rootBand, then nests each band inside an
		/// earlier sibling it overlaps, where that is allowed.
		/// </summary>
		private void MakeDelete(TBand rootBand, System.Collections.Generic.List<TKeepTogetherRange> keepRowsTogether, System.Collections.Generic.List<TKeepTogetherRange> keepColsTogether)
		{
			int namedRangeCount = OldOffset.NamedRangeCount;

			for (int i = 1; i <= namedRangeCount; i++)
			{
				TXlsNamedRange r = OldOffset.GetNamedRange(i);
				string y;
				CreateNullable(rootBand, keepRowsTogether, keepColsTogether, r, r.Name, r.SheetIndex, false, out y);
			}

			if (UseExcelTablesAsBands)
			{
				int tableCount = OldOffset.TableCountInSheet;
				for (int i = 1; i <= tableCount; i++)
				{
					TTableDefinition td = OldOffset.GetTable(i);
					TXlsCellRange r = td.Range;
					// The last table row is always excluded, and so are the header and totals rows
					// when present. For example, rows 1–10 with both give Top 2, Bottom 8.
					r.Bottom -= 1;
					if (td.HasHeaderRow) r.Top += 1;
					if (td.HasTotalsRow) r.Bottom -= 1;
					
					string newBandName;
					if (CreateNullable(rootBand, keepRowsTogether, keepColsTogether, r, td.Name, OldOffset.ActiveSheet, true, out newBandName))
					{
						if (r.Bottom < r.Top) FlxMessages.ThrowException(FlxErr.ErrReportTableNeedsTwoRows, td.Name);
						if (!string.IsNullOrEmpty(newBandName) && RenameExcelTablesUsedAsBands)
						{
							OldOffset.RenameTable(td.Name, newBandName);
						}
					}
				}
			}

			rootBand.Children.Sort();
			int count = rootBand.Children.Count;
			List<TBand> injectedBands = new List<TBand>();
			// Walks backward so that removing child i never shifts the indexes of children not yet
			// visited. Each band is compared only with siblings sorted before it.
			for (int i = count - 1; i > 0; i--)
			{
				TBand band = rootBand.Children[i];

				for (int j = i - 1; j >= 0; j--)
				{
					TBand otherBand = rootBand.Children[j];
					switch (CSharp779.OnShutdown(band.Range, otherBand.Range))
					{
						case RouterDialog.OverlayPrivate:
							break;
						
						case RouterDialog.Diagnostic:
							// RedirectToUrl sets j to -1, which ends the inner loop once the band
							// has been moved.
							RedirectToUrl(rootBand, i, band, out j, otherBand);
							break;
						
						case RouterDialog.NoStream:
							if (CSharp779.OnShutdown(band.Range, otherBand.Range) == RouterDialog.OverlayPrivate)
							{
								RedirectToUrl(rootBand, i, band, out j, otherBand);
								break;
							}
							if (band.TagType == otherBand.TagType)
								FlxMessages.ThrowException(FlxErr.ErrEqualRanges, otherBand.Tag, band.Tag, FromDirectory(otherBand, band), FromDirectory(band, otherBand));

							FlxMessages.ThrowException(FlxErr.ErrIntersectingRanges, otherBand.Tag, band.Tag);
							break;
						
						default:
							// Nesting is allowed here only when PrintMagnitude accepts the pair.
							// The outer band is recorded so it can be marked as injected later.
							if (PrintMagnitude(band, otherBand))
							{
								injectedBands.Add(otherBand);
								band.HasInjectedBand = true;
								RedirectToUrl(rootBand, i, band, out j, otherBand);
							}
							else 
								FlxMessages.ThrowException(FlxErr.ErrIntersectingRanges, otherBand.Tag, band.Tag);
							break;
					}
				}
			}

			// Marks every injected band and all of its ancestors with the band that was injected.
			for (int i = 0; i < injectedBands.Count; i++)
			{
				for (TBand band = injectedBands[i]; band != null; band = band.Parent)
					band.InjectedBand = injectedBands[i];
			}

			// Data binding must happen after nesting, because each band resolves its data relative
			// to its final parent.
			FindNodeByPath(rootBand);
		}

		/// <summary>
		/// Creates and attaches a band when the name matches a band pattern and is on the active
		/// sheet. Other non-table names may instead add a keep-together entry, and in that case the
		/// method still returns false.
		/// </summary>
		private bool CreateNullable(TBand parentBand, System.Collections.Generic.List<TKeepTogetherRange> keepRowsTogether, System.Collections.Generic.List<TKeepTogetherRange> keepColsTogether, TXlsCellRange range, string rangeName, int sheetIndex, bool isTable, out string bandName)
		{
			bandName = string.Empty;
			bool makeNullable;
			int specialBehaviour;
			TBandType bandType = TBandType.UNSUPPORTED;

			if (sheetIndex != OldOffset.ActiveSheet) return false;
			bool deleteLastRow;
			int keepCount;
			if (GetAliases(rangeName, ref bandName, ref bandType, out specialBehaviour, out deleteLastRow, out makeNullable))
			{
				// Tables always get the delete-last-row flag, which matches the row removed from
				// their range above.
				TBand band = new TBand(AllBands, null, parentBand, range, rangeName, bandType, deleteLastRow || isTable, bandName, makeNullable);

				// A negative specialBehaviour only signals a NoInsert type, so it is stored as 0.
				if (specialBehaviour < 0)
					band.YOrigin = 0;
				else
					band.YOrigin = specialBehaviour;

				parentBand.Children.Add(band);
		        
				return true;
			}

			if (isTable) return false;

			if (FromJson(rangeName, ReportTag.KeepRowsTogether, out keepCount))
			{
				keepRowsTogether.Add(new TKeepTogetherRange(range.Top, range.Bottom, keepCount));
			}
			else if (FromJson(rangeName, ReportTag.KeepColsTogether, out keepCount))
			{
				keepColsTogether.Add(new TKeepTogetherRange(range.Left, range.Right, keepCount));

			}

			return false;
		}

		private static bool PrintMagnitude(TBand band, TBand otherBand)
		{
			return TryConnect(otherBand, band);
		}

		/// <summary>
		/// Accepts only when new1 has a GetNegotiator type and new2 has a HasNewEndpoint type.
		/// new1's X span must contain new2's, and new2's Y span must contain new1's.
		/// </summary>
		private static bool TryConnect (TBand new1, TBand new2)
		{
			if (!GetNegotiator(new1.TagType)) return false;

			if (!HasNewEndpoint(new2.TagType)) return false;

			if (new1.X1 > new2.X1) return false;
			if (new1.X2 < new2.X2) return false;
			if (new2.Y1 > new1.Y1) return false;
			if (new2.Y2 < new1.Y2) return false;


			return true;
		}

		/// <summary>
		/// Builds error text showing the band's tag with its range grown by one row or column,
		/// depending on the band type. At the sheet limit, the range is shrunk by one instead.
		/// </summary>
		private static string FromDirectory(TBand band, TBand otherBand)
		{
			if (HasNewEndpoint(band.TagType))
			{

				if (band.Range.Bottom < FlxConsts.Max_Rows + 1)
				{
					return band.Tag + " = " + new TCellAddress(band.Range.Top, band.Range.Left, true, true).CellRef + ":" + new TCellAddress(band.Range.Bottom + 1, band.Range.Right, true, true).CellRef;
				}
				else
				{
					return otherBand.Tag + " = " + new TCellAddress(band.Range.Top, band.Range.Left, true, true).CellRef + ":" + new TCellAddress(band.Range.Bottom - 1, band.Range.Right, true, true).CellRef;
				}
			}
			else
			{
				if (band.Range.Right < FlxConsts.Max_Columns + 1)
				{
					return band.Tag + " = " + new TCellAddress(band.Range.Top, band.Range.Left, true, true).CellRef + ":" + new TCellAddress(band.Range.Bottom, band.Range.Right + 1, true, true).CellRef;
				}
				else
				{
					return otherBand.Tag + " = " + new TCellAddress(band.Range.Top, band.Range.Left, true, true).CellRef + ":" + new TCellAddress(band.Range.Bottom, band.Range.Right - 1, true, true).CellRef;
				}
			}
		}

		/// <summary>
		/// Moves the band from the list at index into masterBand's children and updates both parent
		/// links.
		/// </summary>
		private static void RedirectToUrl(TBand parentBand, int index, TBand band, out int exitIndex, TBand masterBand)
		{
			band.Parent = masterBand;
			band.MapParent = band.Parent;
			masterBand.Children.Add(band);
			parentBand.Children.RemoveAt(index);
			exitIndex = -1;
		}

		/// <summary>
		/// Binds data recursively, parent before children, because a child's data is resolved
		/// against its master's data.
		/// </summary>
		private void FindNodeByPath(TBand band)
		{
			TReportDataSet table = null;
			int cnt = 0;
			TSplitRowsTable splitLink = null;
			if (band.Path.Length > 0)
			{
				TBand master = band.Parent;
				bool found;
				table = OnLoggingIn(band.Path, false, band.Tag, out found);
				if (!found)
				{
					// When no registered dataset matches, the dataset is derived from the parent
					// band.
					table = MarkReachable(band);
				}

				if (table == null)
				{
					// A band with no resolvable data still stays in the tree, as DataOnly.
					band.TagType = TBandType.DataOnly;
				}
				else
					band.Data = table.IListRemove(master, Event1, Stdout);
			}

			if (table != null) splitLink = band.Data.SplitTable;

			for (int i = 0; i < band.Children.Count; i++)
			{
				FindNodeByPath(band.Children[i]);
				// The matching child's data is linked into the split table. Exactly one child may
				// match, which is checked below.
				if (splitLink != null && string.Equals(splitLink.FMessage, band.Children[i].Path, StringComparison.OrdinalIgnoreCase))
				{
					TBandData detailSource = band.Children[i].Data;
					splitLink.FSeed = detailSource;
					cnt++;
				}
			}

			if (splitLink != null && cnt != 1)
			{
				FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOneAndOnlyOneDetail, table.DataName, splitLink.FMessage);
			}
		}

		/// <summary>
		/// Registers a virtual table from the parent's data, if one can be built, and then looks
		/// the path up again.
		/// </summary>
		private TReportDataSet MarkReachable(TBand band)
		{
			if (band.Parent != null)
			{
				VirtualDataTable table = TReportDataSet.WriteLeb128(band.Parent, band.Path, null);
				if (table != null)
				{
					Label6.TestHint(table.TableName, new TReportDataSet(table.TableName, table, string.Empty, string.Empty, string.Empty, true, true, this));
				}
			}

			return Destroy(band.Path, false, band.Tag);
		}

		/// <summary>
		/// Returns a DataOnly band for a dataset named inside an expression, creating and
		/// registering the dataset from the master when it is missing. If none can be built, it
		/// throws.
		/// </summary>
		internal TBand GetStatusAfter(TBand master, string dataSetName, string expression)
		{
			TReportDataSet entity = SetReplayData(dataSetName);
			if (entity == null)
			{
				VirtualDataTable table = TReportDataSet.WriteLeb128(master, dataSetName, null);
				if (table == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dataSetName, expression);
				entity = new TReportDataSet(dataSetName, table, null, null, null, true, true, this);
				Label6.TestHint(dataSetName, entity);
			}
			// The 1×1 range at A1 is a fixed placeholder, because the band is not tied to any
			// cells.
			TBand result = new TBand(AllBands, entity.IListRemove(master, Event1, Stdout), master, new TXlsCellRange(1, 1, 1, 1), dataSetName, TBandType.DataOnly, false, dataSetName, false);
			if (master != null) master.Children.Add(result);
			return result;
		}
	}
}
