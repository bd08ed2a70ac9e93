/*
 * Holds a table's column descriptions in order and fills them from the sheet and an optional table
 * definition. AssertCode takes each column's name from its header cell, or from the definition
 * when there is no header row. It checks that the name is non-empty and unique ignoring case, then
 * hands it with the definition's formulas and styles to SetColumn. SetColumn either appends a new
 * column or updates the one at the same position. The totals row cell then sets the column's
 * totals label or function and its style. NextColumnId gives ids that don't clash with existing
 * ids or ColumnN names.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The list of columns in a table.
	/// </summary>
	internal class SubSubSource
	{
		/// <summary>
		/// Adds one item.
		/// </summary>
		public void Add(StaticContent item)
		{
			tableProperties.Add(item);
		}

		/// <summary>
		/// inserts one item.
		/// </summary>
		internal void Insert(int index, StaticContent item)
		{
			tableProperties.Insert(index, item);
		}

		/// <summary>
		/// removes "count" items.
		/// </summary>
		internal void RemoveRange(int index, int count)
		{
			tableProperties.RemoveRange(index, count);
		}

		/// <summary>
		/// Index into the list.
		/// </summary>
		public StaticContent this[int index]
		{
			get
			{
				return tableProperties[index];
			}
		}

		/// <summary>
		/// Returns the number of items in the list.
		/// </summary>
		public int ErrorMessages
		{
			get
			{
				return tableProperties.Count;
			}
		}

		/// <summary>
		/// Deletes all items in the list.
		/// </summary>
		public void Clear()
		{
			tableProperties.Clear();
		}

		/// <summary>
		/// When createColumns is false, the existing list must already have one entry per column of
		/// tableRange, from HasNull to ConfigItems, or TableColumnsDontMatchRange is thrown with
		/// the table's PathPredicates.
		/// </summary>
		public void AssertCode(ExcelFile xls, TypeParser tableRange, TTableDefinition tableDef, Placemark cells, bool createColumns)
		{
			if (createColumns)
				Clear();
			else if (ErrorMessages != tableRange.ConfigItems - tableRange.HasNull + 1)
				XlsMessages.ThrowException(XlsErr.TableColumnsDontMatchRange, tableRange.PathPredicates);

			// Case-insensitive, so "Sales" and "SALES" count as the same header. Each value is the
			// cell reference where the name was first seen, used in the duplicate error.
			Dictionary<string, string> columnNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			for (int i = tableRange.HasNull; i <= tableRange.ConfigItems; i++)
			{
				StaticContent c = null;
				if (tableRange.OnKeywordRole > 0)
				{
					object data;
					int headerXf;
					ResourceLoader headerOptions = new ResourceLoader();
					headerOptions.Alternate = true;
					// Reads the header cell at row OldGossip. A rich string gives its Value and a
					// plain string is used as is; any other data leaves name null, which SetColumn
					// rejects.
					cells.SetFontStyle(tableRange.OldGossip, i, -1, out data, out headerXf, ref headerOptions);


					string name = null;
					TRichString r = data as TRichString;
					if (r != null)
					{
						name = r.Value;
					}
					else
					{
						name = data as string;
					}

					// A new column gets its 1-based position as id. -1 on existing columns makes
					// SetColumn keep their current id.
					int id = createColumns ? i - tableRange.HasNull + 1 : -1;
					TTableFormula? formula = null;
					string dataCellStyle = "";
					TTableFormula? totalsRowFormula = null;
					TTotalsRowFunction totalsRowFunction = TTotalsRowFunction.None;
					string totalsRowLabel = "";
					string totalsRowCellStyle = "";

					// Definition values override the cell-derived defaults only when the
					// definition has a column at this position; extra header columns keep the
					// defaults.
					if (tableDef != null && i - tableRange.HasNull < tableDef.ColumnCount)
					{
						TTableColumnDefinition tableColumn = tableDef.ColumnFromPos(i - tableRange.HasNull);
						id = tableColumn.Id;
						formula = tableColumn.CalculatedColumnFormula;
						dataCellStyle = tableColumn.DataCellStyle;
						totalsRowFormula = tableColumn.TotalsRowFormula;
						totalsRowFunction = tableColumn.TotalsRowFunction;
						totalsRowLabel = tableColumn.TotalsRowLabel;
						totalsRowCellStyle = tableColumn.TotalsRowCellStyle;
					}

					c = SetColumn(tableRange, createColumns, columnNames, i, name, id, formula, dataCellStyle, totalsRowFormula, totalsRowFunction, totalsRowLabel, totalsRowCellStyle);
				}
				else if (tableDef != null)
				{
					if (i - tableRange.HasNull >= tableDef.ColumnCount)
						XlsMessages.ThrowException(XlsErr.TableColumnsDontMatchRange, tableRange.PathPredicates);

					TTableColumnDefinition tableColumn = tableDef.ColumnFromPos(i - tableRange.HasNull);
					c = SetColumn(tableRange, createColumns, columnNames, i, tableColumn.Name, tableColumn.Id, tableColumn.CalculatedColumnFormula, tableColumn.DataCellStyle, tableColumn.TotalsRowFormula, tableColumn.TotalsRowFunction, tableColumn.TotalsRowLabel, tableColumn.TotalsRowCellStyle);

				}


				// The totals row cell at row CreatedMocks is read after SetColumn, so its label or
				// function replaces what the definition set.
				if (tableRange.CuisinesIndian > 0 && c != null)
				{
					int xf;
					ResourceLoader totalsOptions = new ResourceLoader();
					totalsOptions.Alternate = true;
					cells.SetFontStyle(tableRange.CreatedMocks, i, -1, out object data, out xf, ref totalsOptions);

					// A non-formula cell becomes a plain label with the function set to
					// TwoFactorApp, the value GetTotalsFunction gives for None.
					if (!(data is TFormula f))
					{
						c.CreateAlways = PartitionKind.FileHandler(data);
						c.InRemoval = QuartzThread.TwoFactorApp;
					}
					else
					{
						LoadTotalsFormula(tableRange, c, f);
					}

					// The cell format's parent style is kept as the totals style unless it is
					// empty or "Normal", compared ignoring case.
					string s = xls.GetFormat(xf).ParentStyle;
					if (!string.IsNullOrEmpty(s))
					{
						if (!string.Equals(s, "Normal", StringComparison.InvariantCultureIgnoreCase))
							c.LayerNameEntry = s;
					}
				}
			}
		}

		private StaticContent SetColumn(TypeParser tableRange, bool createColumn, Dictionary<string, string> columnNames, int col, string name, int id, TTableFormula? formula, string dataCellStyle, TTableFormula? totalsRowFormula, TTotalsRowFunction totalsRowFunction, string totalsRowLabel, string totalsRowCellStyle)
		{
			// Both checks report cells through a TCellAddress built from OldGossip + 1 and col +
			// 1.
			if (string.IsNullOrEmpty(name))
				XlsMessages.ThrowException(XlsErr.TableHeadersMustBeStrings, new TCellAddress(tableRange.OldGossip + 1, col + 1).CellRef);
			if (columnNames.TryGetValue(name, out string s0))
				XlsMessages.ThrowException(XlsErr.TableHeadersMustBeUnique, s0, new TCellAddress(tableRange.OldGossip + 1, col + 1).CellRef);

			columnNames.Add(name, new TCellAddress(tableRange.OldGossip + 1, col + 1).CellRef);
			StaticContent c;
			if (createColumn)
			{
				Add(new StaticContent());
				c = this[ErrorMessages - 1];
			}
			else
			{
				c = this[col - tableRange.HasNull]; //from 1 based to zero based.
			}

			c.FieldReadOnly = name;

			// Values that don't apply (id not above 0, null formulas, None, empty strings) leave
			// the column's current settings in place instead of clearing them.
			if (id > 0)
				c.DwHighDateTime = id;

			if (formula != null)
				c.PortCount = formula;

			// Totals row settings are applied only when RecursionDepth is 0 or less.
			if (tableRange.RecursionDepth <= 0)
			{
				if (totalsRowFormula != null)
					c.PTableFile = totalsRowFormula;
				if (totalsRowFunction != TTotalsRowFunction.None)
					c.InRemoval = GetTotalsFunction(totalsRowFunction);

				SetIfNotEmpty(ref c.CreateAlways, totalsRowLabel);
				SetIfNotEmpty(ref c.LayerNameEntry, totalsRowCellStyle);
			}

			SetIfNotEmpty(ref c.OldState, dataCellStyle);
			return c;
		}

		private void SetIfNotEmpty(ref string Target, string Value)
		{
			if (!string.IsNullOrEmpty(Value))
				Target = Value;
		}

		private QuartzThread GetTotalsFunction(TTotalsRowFunction totalsRowFunction)
		{
			switch (totalsRowFunction)
			{
				case TTotalsRowFunction.None:
					return QuartzThread.TwoFactorApp;
				case TTotalsRowFunction.Sum:
					return QuartzThread.SYMBOLS;
				case TTotalsRowFunction.Min:
					return QuartzThread.KeysPerIndex;
				case TTotalsRowFunction.Max:
					return QuartzThread.EsConnection;
				case TTotalsRowFunction.Average:
					return QuartzThread.MaxBufferPages;
				case TTotalsRowFunction.Count:
					return QuartzThread.TotalMemory;
				case TTotalsRowFunction.CountNums:
					return QuartzThread.WaitQueueSize;
				case TTotalsRowFunction.StdDev:
					return QuartzThread.ConversionDict;
				case TTotalsRowFunction.Variance:
					return QuartzThread.TestModel;
				case TTotalsRowFunction.Custom:
					return QuartzThread.DecimalCtor;
				default:
					// Any value outside the listed cases throws, instead of falling back to a
					// default function.
					throw new ArgumentOutOfRangeException("totalsRowFunction", totalsRowFunction, null);
			}
		}



		private void LoadTotalsFormula(TypeParser tableRange, StaticContent firstCell, TFormula FormDescription)
		{
			// Starts as a custom formula, and only a recognized pattern replaces it with a
			// built-in function.
			firstCell.InRemoval = QuartzThread.DecimalCtor;

			// Requires IsMultiline to be 3, a MenuAuto at position 0, a LeafBitfield for this same
			// column at position 1, and a TVirtualCellReader at position 2.
			if (FormDescription.ToplevelTypes.IsMultiline == 3)
			{
				if (FormDescription.ToplevelTypes.GivenAssetPath(2) is TVirtualCellReader
					&& IsThisColumnRef(tableRange, FormDescription.ToplevelTypes.GivenAssetPath(1) as LeafBitfield, firstCell.FieldReadOnly)
					&& FormDescription.ToplevelTypes.GivenAssetPath(0) is MenuAuto)
				{
					double functionNumber = ((MenuAuto)FormDescription.ToplevelTypes.GivenAssetPath(0)).TestNone();
					// Only codes 101-105, 107, 109 and 110 map to a function; 109 gives SYMBOLS,
					// the same value GetTotalsFunction gives for Sum. Other codes from 100 to 199,
					// like 106, leave the formula custom.
					if (functionNumber >= 100 && functionNumber < 200)
					{
						switch ((int)functionNumber)
						{
							case 101: //AVERAGE
								firstCell.InRemoval = QuartzThread.MaxBufferPages; break;
							case 102: //COUNT
								firstCell.InRemoval = QuartzThread.WaitQueueSize; break;
							case 103: //COUNTA
								firstCell.InRemoval = QuartzThread.TotalMemory; break;
							case 104: //MAX
								firstCell.InRemoval = QuartzThread.EsConnection; break;
							case 105: //MIN
								firstCell.InRemoval = QuartzThread.KeysPerIndex; break;
							case 107: //STDEV
								firstCell.InRemoval = QuartzThread.ConversionDict; break;
							case 109: //SUM
								firstCell.InRemoval = QuartzThread.SYMBOLS; break;
							case 110: //VAR
								firstCell.InRemoval = QuartzThread.TestModel; break;
						}

					}
				}
			}

			// The formula is kept only when it stays custom; a built-in function clears any
			// formula stored earlier.
			if (firstCell.InRemoval == QuartzThread.DecimalCtor)
				firstCell.Rotate90CW = new MySource(FormDescription.ToplevelTypes.LogMessages(), FormDescription.ToplevelTypes.FindEvents());
			else
				firstCell.Rotate90CW = null;
		}

		/// <summary>
		/// Returns true if the token is a reference to the given column of this table.
		/// </summary>
		/// <param name="tableRange"></param>
		/// <param name="B"></param>
		/// <param name="ColumnName"></param>
		/// <returns></returns>
		private bool IsThisColumnRef(TypeParser tableRange, LeafBitfield B, string ColumnName)
		{
			if (B == null)
				return false;
			if (B.Ethnicity != -1)
				return false;
			// A reference naming a different table fails, but one with no table name is accepted.
			if (!string.IsNullOrEmpty(B.Myself) && B.Myself != tableRange.PathPredicates)
				return false;
			TFlxFormulaErrorValue err;

			// Renders the reference as text against this table and compares it with the column
			// name. One pair of surrounding brackets is removed, so "[Sales]" matches the column
			// "Sales"; the comparison is case-sensitive.
			string formula = B.MakeParameters(true, tableRange.AddSnapshot(null), null, -1, out err);
			if (formula == null)
				return false;
			if (formula.StartsWith("[") && formula.EndsWith("]"))
				formula = formula.Substring(1, formula.Length - 2);

			if (formula != ColumnName)
				return false;

			if (err != TFlxFormulaErrorValue.ErrNoError)
				return false;
			return true;
		}

		internal string DefaultColumnName(int ColumnIndex)
		{
			return "Column" + ColumnIndex.ToString();
		}

		internal int NextColumnId()
		{
			// Starts at count + 1, then goes above any higher id and above the number after any
			// name starting with "column", ignoring case. Example: ids 1 and 2 with names
			// "Column5" and "Region" start at 3, and "Column5" raises the result to 6.
			int idCount = ErrorMessages + 1;
			for (int i = 0; i < ErrorMessages; i++)
			{
				if (this[i].DwHighDateTime >= idCount)
					idCount = this[i].DwHighDateTime + 1;

				if (this[i].FieldReadOnly.StartsWith("column", StringComparison.OrdinalIgnoreCase))
				{
					int tmpIdCount;
					if (int.TryParse(this[i].FieldReadOnly.Substring("column".Length), out tmpIdCount) && tmpIdCount >= idCount)
						idCount = tmpIdCount + 1;
				}
			}

			return idCount;
		}

		/// <summary>
		/// Contains the table columns.
		/// </summary>
		private readonly List<StaticContent> tableProperties = new List<StaticContent>();
	}
}
