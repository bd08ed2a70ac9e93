using System;
using System.IO;
using FlexCel.Core;

#if (WPF)
using System.Windows.Media;
using System.Windows.Controls;
using SysColor = System.Windows.Media.Color;
using SysColors = System.Windows.Media.Colors;
using SysPointF = System.Windows.Point;
using SysRectangleF = System.Windows.Rect;
using SysImage = System.Windows.Media.ImageSource;
#else
using System.Drawing;
using SysColor = System.Drawing.Color;
using SysColors = System.Drawing.Color;
using SysPointF = System.Drawing.PointF;
using SysRectangleF = System.Drawing.RectangleF;
using SysImage = System.Drawing.Image;
#endif
namespace FlexCel.XlsAdapter
{
    #region container
    internal class UnboxCast
	{
		#region Variables
		private readonly TextReader m_CSVReader;
		#endregion

		#region .ctor
		internal UnboxCast(TextReader CSVReader)
		{
			m_CSVReader=CSVReader;
		}
		#endregion

		internal int ConvertTypeAs()
		{
			return m_CSVReader.Read();
		}

		internal string PassesSource()
		{
			return m_CSVReader.ReadLine();
		}

	} //class

    internal static class SpecialType
    {
        internal static void SegmentEquals(TextReader reader, ExcelFile xls, int[] columnWidths,
            int firstRow, int firstCol, ColumnImportType[] columnFormats, string[] dateFormats)
        {
            string[] sheetNames = null;
            if (xls.VirtualMode)
            {
                sheetNames = new string[] { xls.SheetName };
                VirtualCellStartReadingEventArgs args = new VirtualCellStartReadingEventArgs(xls);
                xls.OnVirtualCellStartReading(xls, args);
                if (args.NextSheet != sheetNames[0]) return;
            }

            int Row = firstRow - 1;
            UnboxCast CSVReader = new UnboxCast(reader);
            while (true)
            {
                string data_line = CSVReader.PassesSource();
                if (data_line == null) { return; } //EOF.
                Row++;

                int Col = firstCol;
                int start = 0;
                for (int i = 0; i < columnWidths.Length; i++)
                {
                    if (data_line.Length <= start)
                    {
                        break;
                    }

                    int len = Math.Min(columnWidths[i], data_line.Length - start);
                    string local = data_line.Substring(start, len);
                    start += len;

                    if (columnFormats != null && i < columnFormats.Length)
                    {
                        switch (columnFormats[i])
                        {
                            case ColumnImportType.Skip:
                                continue;

                            case ColumnImportType.Text:
                                if (!QueryViewModel.ReadHeader(xls, Row, Col, local, sheetNames)) return;
                                Col++;
                                continue;
                        }
                    }
                    if (!QueryViewModel.ApplyWith(xls, Row, Col, local, dateFormats, sheetNames)) return;
                    Col++;
                }
            }
        }

        private static int SumOfQueries(TextWriter writer, THFlxAlignment align, int textLength, int columns, int totalWidth)
        {
            int largeWidth = columns - textLength;
            switch (align)
            {
                case THFlxAlignment.center:
                    int smallwidth = (totalWidth - textLength) / 2;
                    if (smallwidth < 0)
                    {
                        writer.Write(new string(' ', largeWidth));
                        return 0;
                    }
                    else
                    {
                        writer.Write(new string(' ', columns - totalWidth + smallwidth));
                        return totalWidth - smallwidth - textLength;
                    }

                case THFlxAlignment.right:
                    writer.Write(new string(' ', largeWidth));
                    return 0;
            }
            return largeWidth;
        }

        public static THFlxAlignment Combinator(TCellType cellType, TFlxFormat format)
        {
            switch (format.HAlignment)
            {
                case THFlxAlignment.general:
                    return GetPopReceipt(cellType);

                case THFlxAlignment.center:
                case THFlxAlignment.center_across_selection:
                    return THFlxAlignment.center;

                case THFlxAlignment.right:
                    return THFlxAlignment.right;

                default:
                    return THFlxAlignment.left;
            }
        }

        private static THFlxAlignment GetPopReceipt(TCellType cellType)
        {
            switch (cellType)
            {
                case TCellType.Bool:
                case TCellType.Error:
                    return THFlxAlignment.center;

                case TCellType.String:
                case TCellType.Unknown:
                    return THFlxAlignment.left;

                case TCellType.Number:
                    return THFlxAlignment.right;
            }

            return THFlxAlignment.right;
        }
        internal static void DetectLoops(TextWriter writer, ExcelFile xls, TXlsCellRange range, int[] columnWidths,
									int charactersForFirstColumn,
									bool exportHidden, bool keepFormat)
		{
			if (range==null)
			{
				range=new TXlsCellRange(1, 1, xls.RowCount, xls.GetColCount(xls.ActiveSheet, false));
			}
			for (int r= range.Top; r<= range.Bottom; r++)
			{
				if (exportHidden || !xls.GetRowHidden(r))
				{
					int id=0;
					double topcolwidth=xls.GetColWidth(range.Left);
					string mergedText=string.Empty;
					int distance = 0;
					bool mergeRight = false;
					THFlxAlignment mergeAlign = THFlxAlignment.general;
					TCellType mergeType = TCellType.Unknown;

					int len = 0;
					for (int c= range.Left; c<= range.Right; c++)
					{
						if ((exportHidden || !xls.GetColHidden(c)))
						{
							string s=xls.GetStringFromCell(r, c).ToString();
							TFlxFormat format=null;
							if (keepFormat) format = xls.GetCellVisibleFormatDef(r, c);

							if (string.IsNullOrEmpty(s)) s = mergedText; //if it is merged, always treat emtpy strings as preceding text.

							int columns =0;
							if (columnWidths == null)
							{
								if (charactersForFirstColumn <= 0) columns = s.Length;
								else
								{
									if (topcolwidth <= 0) columns = 0;
									else
									{
									    columns =(int)Math.Round(charactersForFirstColumn*(double) xls.GetColWidth(c)/topcolwidth);
									}
								}
							}
							else
							{
								if (id>= columnWidths.Length) break;
								columns = columnWidths[id];
							}

							id++;

							if (mergeRight) len += columns;
							else len = columns;

							if (s.Length == 0) distance += columns; //will merge this text after the actual values are found.
							else
							{
								//everything here only is done if the cell is not empty.
								THFlxAlignment align = THFlxAlignment.left;
								TCellType viewType;

								if (mergeRight)
								{
									align = mergeAlign;
									viewType = mergeType;
								}
								else
								{
									object cellValue = xls.GetCellValue(r, c);
									TFormula f = cellValue as TFormula;
									if (f != null) cellValue = TExcelTypes.BinaryText(f.Result);

									viewType = TExcelTypes.ObjectToCellType(cellValue);
									if (keepFormat && format != null && mergedText.Length == 0)
									{
										align = FlexCel.XlsAdapter.SpecialType.Combinator(viewType, format);
									}
								}

								if (align == THFlxAlignment.left)
								{
									writer.Write(new string(' ', distance));
								}
								else
								{
									TXlsCellRange merged = xls.CellMergedBounds(r, c);
									mergeRight = merged.Right > c;
									if (merged.Right > c)
									{
										distance +=columns;
										if (c != merged.Left) continue; //If this cell is merged with something else continue. Merged strings will be base on the last.
										mergedText = s;
										mergeAlign = align;
										mergeType = viewType;
										continue;
									}
									else
									{
										if (merged.Right > merged.Left)
										{
											s = mergedText;
											mergedText = string.Empty;
										}
										mergeAlign = THFlxAlignment.left;
										mergeType = TCellType.Unknown;
										mergeRight = false;
										columns += distance;
									}
								}

								distance = 0;

								if (s.Length > columns)
								{
									if (keepFormat && align == THFlxAlignment.right)
									{
										if (viewType == TCellType.Number) writer.Write(new string('#', columns));
										else writer.Write(s.Substring(s.Length - columns)); ;
									}
									else writer.Write(s.Substring(0, columns));
									if (keepFormat && align != THFlxAlignment.right) mergedText = s.Substring(columns);
								}
								else
								{
									int d = columns - s.Length;
									if (keepFormat && mergedText.Length == 0) d = FlexCel.XlsAdapter.SpecialType.SumOfQueries(writer, align, s.Length, columns, len);
									writer.Write(s);
									writer.Write(new string(' ', d));
									mergedText = string.Empty; //if string is similar it shouldn't merge again.
								}
							}
						}
					}
					if (keepFormat && mergedText.Length > 0) writer.Write(mergedText);

					mergedText = string.Empty;
					writer.Write(SearchMode.IsHealthy);
				}
			}
		}
    }

    internal class RootContext : TypeRefProps
    {
        private readonly TXlsCellRange m_Range;
		private readonly int m_DestRow, m_DestCol;
		private readonly int m_RowCount;
		private readonly int m_ColCount;
		private readonly int m_ColOffset;
		private readonly int m_RowOffset;
		[Borrower]
        private readonly ClientMap m_Context;
        private readonly bool m_ExternalMode;
        private readonly bool m_SemiAbsoluteMode;
        [Borrower]
        private readonly GlobalData m_Tracker;
		private readonly bool m_CheckInside;
        internal RootContext(TXlsCellRange range, int rowCount, int colCount, int rowOffset, 
			int colOffset, ClientMap context, 
			bool externalMode, bool semiAbsoluteMode, int destRow, int destCol, 
			GlobalData tracker) 
        {
            m_Range = range;
			m_DestRow = destRow;
			m_DestCol = destCol;
			m_RowCount = rowCount;
			m_ColCount = colCount;
			m_RowOffset = rowOffset;
			m_ColOffset = colOffset;
			m_Context = context;
            m_ExternalMode = externalMode;
            m_SemiAbsoluteMode = semiAbsoluteMode;
			m_CheckInside = context.Callvirt;
			m_Tracker = tracker;
        }

        #region Overrides
		protected override void SerializeNull(Client3 token, out bool isSelfReference)
		{
			isSelfReference = false;

			if (m_Context.PrimaryKey != null)
			{
				if (!ReferenceEquals(m_Context.ThirdOne, m_Context.PrimaryKey))
				{
				    int index = m_Context.ThirdOne.HoldItem(token.HoistedThis, m_Context);
					if (index < 0) //not found
					{
						token.HoistedThis = m_Context.ThirdOne.ChainResolver(m_Context.TYPEDBYREF.MaxVersion, 0xFFFF);
						return;
					}
					if (index == 0xFFFF)
					{
						token.HoistedThis = index;
						return;
					}

					token.HoistedThis = index;
					if (m_Tracker != null)
					{
						m_Tracker.IsSystemStream(m_Context.ThirdOne.CloseNamespace(index));
						return;
					}
				}
				else
				{
					//recursive or non recursive search in the same table.
					int index = m_Context.PrimaryKey.DeleteFolder(token.HoistedThis);
					isSelfReference = index == m_Context.SpecialName;
					if (m_ExternalMode && index == m_Context.InlineArg)
						token.HoistedThis = m_Context.PrimaryKey.ChainResolver(m_Context.OpenSocial.MaxVersion, m_Context.SpecialName);

					if (m_Tracker != null) m_Tracker.IsSystemStream(m_Context.ThirdOne.CloseNamespace(token.HoistedThis));
				}
			}
		}

        private bool FindExisting(int sheet, HttpMessage token, StateMachine entry)
		{
			for(int i= m_Context.BaseDirectory.NameList - 1; i>=0; i--)
			{
				StateMachine existing = m_Context.BaseDirectory[i];
				if (sheet== existing.ContactName && string.Equals(existing.CurrentQueue, entry.CurrentQueue, StringComparison.OrdinalIgnoreCase))
				{
					token.UiDispatcher = i+1;
					return true;
				}
			}

			return false;
		}

		protected override void FormatSpeed(HttpMessage token)
		{
			if (m_Context.PrimaryKey != null && m_Context.CanPage != null)
			{
				StateMachine entry = m_Context.CanPage[token.UiDispatcher -1];
				int sheet = entry.ContactName;
				if (!ReferenceEquals(m_Context.PrimaryKey, m_Context.ThirdOne))
				{
					if (!FindExisting(m_Context.CodeSettings, token, entry))
					{
						int newSheet = m_Context.CodeSettings;
						if (entry.ContactName < 0)
						{
							if (entry.FaqBlank || entry.LastLineEnd.HasClrType == 0) newSheet = entry.ContactName;
						}
						StateMachine newEntry = StateMachine.AdvanceStage(entry.CurrentQueue, newSheet);
						int index;
						if (m_Context.BaseDirectory.FixRootDest(newEntry, out index))
						{
							m_Context.BaseDirectory[index] = entry.AppendToStream(newSheet, m_RowOffset, m_ColOffset, m_Context);
						}
						token.UiDispatcher = index+1;
						return;
					}
				}
				else if (m_ExternalMode)
				{
					if(sheet == m_Context.InlineArg || sheet < 0) FindExisting(m_Context.SpecialName, token, entry);
				}
			}
		}

		private void AdjustOutside(ModelDto2 token)
		{
			if (m_Context.PrimaryKey != null && !ReferenceEquals(m_Context.PrimaryKey, m_Context.ThirdOne))
			{
				int index = token.UiDispatcher;
				token.HoistedThis = m_Context.ThirdOne.GenerateHmac(token.HoistedThis, ref index, m_Context);
				token.UiDispatcher = index;
			}
		}

        protected override void RecordLogging(ModelDto2 token)
        {
            int code = token.HoistedThis;
            if (m_Context.PrimaryKey != null)
            {
                if (m_Context.PrimaryKey.EnableAsync(code))
                {
                    FormatSpeed(token);
                    bool isSelfReference;
                    SerializeNull(token, out isSelfReference);
                    return;
                }
                AdjustOutside(token);
            }
        }

		protected override void ForOverArray(Reflector token)
		{
			if (m_ExternalMode || !ReferenceEquals(m_Context.PingByte, m_Context.TheMimetypes)) //Identity must be the same to check the range.
			{
				token.Condition = m_Context.PingByte.QueueNotFound.GetTextOrSpeak(token.Condition);
				return;
			}
			else if (m_Context.SpecialName == m_Context.CodeSettings)
			{
				if (m_RowOffset != 0 || m_ColOffset != 0)
				{
					token.Condition = m_Context.PingByte.QueueNotFound.GetAclImpl(token.Condition, m_Range.Offset(m_Range.Top + m_RowOffset, m_Range.Left + m_ColOffset));
				}
			}
		}

		private void AdjustReference(FlexCel.Core.Event2 token, ref int value, int offset, int maxValue, bool isAbsolute, bool inside)
		{
			if (token.SkipReason && !isAbsolute) return;

			if (!(m_SemiAbsoluteMode && isAbsolute) || inside)
			{
				token.OnSending(ref value, -1, offset, maxValue, true);
			}
		}

        protected override void AppendDispose(PintaCore token, bool relativeToDest)
		{
			int row = token.Slice;
			int col = token.Converters;
			if (relativeToDest)
			{
				bool rowRelative = token.SkipReason && !token.RightWidth;
				bool colRelative = token.SkipReason && !token.TransactionId;
				if (rowRelative) row = FlexCel.Core.Event2.DownloadItem(m_DestRow + row, AttachedEvent.MainClass);
				if (colRelative) col = FlexCel.Core.Event2.TestIncDouble(m_DestCol + col, AttachedEvent.MainClass);

				bool destRowInside = m_DestRow >= m_Range.Top && m_Range.HasCol(m_DestCol);
				bool destColInside = m_DestCol >= m_Range.Left && m_Range.HasRow(m_DestRow);
				bool rowInside = row >= m_Range.Top && m_Range.HasCol(col);
				bool colInside = col >= m_Range.Left && m_Range.HasRow(row);
				row = TypeRefProps.OnManager(token, ref token.Slice, row, m_Range.Top, m_RowCount * m_Range.RowCount, m_DestRow, rowRelative, rowInside, destRowInside, FlxConsts.Max_Rows, true);
				int newCol = token.Converters;
				col = TypeRefProps.OnManager(token, ref newCol, col, m_Range.Left, m_ColCount * m_Range.ColCount, m_DestCol, colRelative, colInside, destColInside, FlxConsts.Max_Columns, true);
				token.Converters = (short)newCol;
			}

			bool inside = m_CheckInside && m_Range.HasRow(row) && m_Range.HasCol(col);

		    AdjustReference(token, ref token.Slice, m_RowOffset, FlxConsts.Max_Rows, token.RightWidth, inside);
			int adjustedCol = token.Converters;
			AdjustReference(token, ref adjustedCol, m_ColOffset, FlxConsts.Max_Columns, token.TransactionId, inside);
			token.Converters = (short)adjustedCol;

			if (m_Tracker != null)
			{
				m_Tracker.GetUsing(token.Slice);
				m_Tracker.TransformLock(token.Converters);
			}
		}

        protected override void GDCTest1(SqlCeDialect token, bool relativeToDest)
		{
			int row1 = token.NotResolved;
			int row2 = token.CtorAttributes;
			int col1 = token.NoContent204;
			int col2 = token.PixAutoHide;
			if (relativeToDest)
			{
				bool row1Relative = token.SkipReason && !token.InvalidFlags;
				bool col1Relative = token.SkipReason && !token.Available;
				bool row2Relative = token.SkipReason && !token.DiagObject;
				bool col2Relative = token.SkipReason && !token.ReplyAction;
				if (row1Relative) row1 = FlexCel.Core.Event2.DownloadItem(m_DestRow + row1, AttachedEvent.MainClass);
				if (col1Relative) col1 = FlexCel.Core.Event2.TestIncDouble(m_DestCol + col1, AttachedEvent.MainClass);
				if (row2Relative) row2 = FlexCel.Core.Event2.DownloadItem(m_DestRow + row2, AttachedEvent.MainClass);
				if (col2Relative) col2 = FlexCel.Core.Event2.TestIncDouble(m_DestCol + col2, AttachedEvent.MainClass);

				bool colsInside = m_Range.HasCol(col1) && m_Range.HasCol(col2);
				if (colsInside && m_RowCount < 0) token.SetMainQueue(m_DestRow, m_RowCount, m_Range);
				if (m_RowCount > 0)
				{
					bool destInside = m_DestRow >= m_Range.Top && m_Range.HasCol(m_DestCol);
					bool row1Inside = row1 >= m_Range.Top && colsInside;
					bool row2Inside = row2 >= m_Range.Top && row2 != FlxConsts.Max_Rows && colsInside;
					row1 = TypeRefProps.OnManager(token, ref token.NotResolved, row1, m_Range.Top, m_RowCount * m_Range.RowCount, m_DestRow, row1Relative, row1Inside, destInside, FlxConsts.Max_Rows, true);
					row2 = TypeRefProps.OnManager(token, ref token.CtorAttributes, row2, m_Range.Top, m_RowCount * m_Range.RowCount, m_DestRow, row2Relative, row2Inside, destInside, FlxConsts.Max_Rows, true);
				}

				bool rowsInside = m_Range.HasRow(row1) && m_Range.HasRow(row2);
				if (rowsInside && m_ColCount < 0) token.CreateThunk(m_DestCol, m_ColCount, m_Range);
				if (m_ColCount > 0)
				{
					bool destInside = m_DestCol >= m_Range.Left && m_Range.HasRow(m_DestRow);
					bool col1Inside = col1 >= m_Range.Left && rowsInside;
					bool col2Inside = col2 >= m_Range.Left && col2 != FlxConsts.Max_Columns && rowsInside;
					int newCol1 = token.NoContent204;
					col1 = TypeRefProps.OnManager(token, ref newCol1, col1, m_Range.Left, m_ColCount * m_Range.ColCount, m_DestCol, col1Relative, col1Inside, destInside, FlxConsts.Max_Columns, true);
					token.NoContent204 = (short)newCol1;
					int newCol2 = token.PixAutoHide;
					col2 = TypeRefProps.OnManager(token, ref newCol2, col2, m_Range.Left, m_ColCount * m_Range.ColCount, m_DestCol, col2Relative, col2Inside, destInside, FlxConsts.Max_Columns, true);
					token.PixAutoHide = (short)newCol2;
				}
			}

			bool inside1 = m_CheckInside && m_Range.HasRow(row1) && m_Range.HasCol(col1);
			bool inside2 = m_CheckInside && m_Range.HasRow(row2) && m_Range.HasCol(col2);

			AdjustReference(token, ref token.NotResolved, m_RowOffset, FlxConsts.Max_Rows, token.InvalidFlags, inside1);
			int adjustedCol1 = token.NoContent204;
			AdjustReference(token, ref adjustedCol1, m_ColOffset, FlxConsts.Max_Columns, token.Available, inside1);
			token.NoContent204 = (short)adjustedCol1;
			AdjustReference(token, ref token.CtorAttributes, m_RowOffset, FlxConsts.Max_Rows, token.DiagObject, inside2);
			int adjustedCol2 = token.PixAutoHide;
			AdjustReference(token, ref adjustedCol2, m_ColOffset, FlxConsts.Max_Columns, token.ReplyAction, inside2);
			token.PixAutoHide = (short)adjustedCol2;

			if (m_Tracker != null)
			{
				m_Tracker.GetUsing(token.NotResolved);
				m_Tracker.GetUsing(token.CtorAttributes);
				m_Tracker.TransformLock(token.NoContent204);
				m_Tracker.TransformLock(token.PixAutoHide);
			}
		}

        protected override void AddGotoOrigin(BookSearchItem token, TableMapping table, bool flag)
        {
            token.CreatePopup();
            token.EnqueueTask();
        }

        protected override void TrySubscribe(CompletionList token)
        {
            AdjustMovedCell(ref token.DebugTypeCache, ref token.ReloadTimer);
        }

        protected override void SortArray(SparkleSpinner token)
        {
            AdjustMovedCell(ref token.OnKey, ref token.LogBox);
        }

        #endregion

        #region Private Methods
        private void AdjustMovedCell(ref int row, ref int col)
		{
			if (m_Tracker != null) m_Tracker.Ident = -2;
			if (m_Context.InlineArg != m_Context.SpecialName || m_ExternalMode) return;

			if (row >= m_Range.Top && m_Range.HasCol(col))
			{
				TypeRefProps.CreateCommand(ref row, m_Range.Top, m_RowCount * m_Range.RowCount, FlxConsts.Max_Rows, true);
			}
			TypeRefProps.CreateCommand(ref row, -1, m_RowOffset, FlxConsts.Max_Rows, true);

			if (col >= m_Range.Left && m_Range.HasRow(row))
			{
				TypeRefProps.CreateCommand(ref col, m_Range.Left, m_ColCount * m_Range.ColCount, FlxConsts.Max_Columns, true);
			}
			TypeRefProps.CreateCommand(ref col, -1, m_ColOffset, FlxConsts.Max_Columns, true);
        }
        #endregion
    }
    #endregion

    #region Auxiliary
	internal static class EmittedLinkTo
	{
		internal static void GetContexts(TXlsCellRange range, TXlsCellRange sourceRange, int rowCount, int colCount, int minRows)
		{
			int startRow = range.Top;
			int endRow = range.Bottom;

			//Range can be outside of copied area. Adjust it.
			AdjustStart(ref range.Top, sourceRange.Top, FlxConsts.Max_Rows, sourceRange.RowCount, rowCount, XlsErr.ErrTooManyRows, sourceRange.Left, sourceRange.Right, range.Left, range.Right);
			AdjustEnd(ref range.Bottom, sourceRange.Top, range.Top + minRows, FlxConsts.Max_Rows, sourceRange.RowCount, rowCount, sourceRange.Left, sourceRange.Right, range.Left, range.Right);
			AdjustStart(ref range.Left, sourceRange.Left, FlxConsts.Max_Columns, sourceRange.ColCount, colCount, XlsErr.ErrTooManyColumns, sourceRange.Top, sourceRange.Bottom, startRow, endRow);
			AdjustEnd(ref range.Right, sourceRange.Left, range.Left, FlxConsts.Max_Columns, sourceRange.ColCount, colCount, sourceRange.Top, sourceRange.Bottom, startRow, endRow);
		}

        private static void AdjustStart(ref int n, int start, int maxValue, int size, int count, XlsErr error, int otherStart, int otherEnd, int rangeOtherStart, int rangeOtherEnd)
		{
			if (rangeOtherStart < otherStart || rangeOtherEnd > otherEnd) return; //Doesn't overlap

			//Bounds of cells that must be translated.
			if (n >= start)
			{
                n += size * count;

				if (n > maxValue) MongoUrl.BuildResult(error, new object[] { n + 1, maxValue + 1 });
				
				if (n < start) n = start;

				if (n<0) n = 0;
			}
		}

        private static void AdjustEnd(ref int n, int start, int minValue, int maxValue, int size, int count, int otherStart, int otherEnd, int rangeOtherStart, int rangeOtherEnd)
		{
			if (rangeOtherStart < otherStart || rangeOtherEnd > otherEnd) return;
            if (n >= start)
            {
                if (n < maxValue || count >= 0) n += size * count;
                if (n > maxValue) n = maxValue;
                if (n < minValue) n = minValue;
            }
		}

        internal static void ConvertNum(TXlsCellRange range, TXlsCellRange sourceRange, int destRow, int destCol)
		{
			//range outside
			if (range.Top < sourceRange.Top || range.Bottom > sourceRange.Bottom || range.Left < sourceRange.Left || range.Right > sourceRange.Right) return;
			int rowDelta = destRow - sourceRange.Top;
			int colDelta = destCol - sourceRange.Left;
            MoveBy(ref range.Top, rowDelta, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
            MoveBy(ref range.Bottom, rowDelta, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
            MoveBy(ref range.Left, colDelta, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
            MoveBy(ref range.Right, colDelta, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
		}

        private static void MoveBy(ref int value, int delta, int maxValue, XlsErr error)
		{
			value += delta;
			if (value > maxValue) MongoUrl.BuildResult(error, new object[] { value + 1, maxValue + 1 });
		}
	}
    #endregion
}
