using System;
using FlexCel.Core;



namespace FlexCel.XlsAdapter
{
	static class SaveAssembly
	{
        public static void BindModel(FlexCel.Core.ExcelFile Filepath,
			FlexCel.Core.TXlsCellRange PreviousPage, FlexCel.Core.TCellAddress SpecialsBag,
			bool OpeningBracket, HslFunction SensorType)
        {
			// Bottom 0 and Right 0 with no range given are replaced by the sheet's row count and
			// data column count.
			int RangeTop = 1;
			int RangeBottom = 0;
			int RangeLeft = 1;
			int RangeRight = 0;

			if (PreviousPage != null)
			{
				RangeTop = PreviousPage.Top;
				RangeBottom = PreviousPage.Bottom;
				RangeLeft = PreviousPage.Left;
				RangeRight = PreviousPage.Right;
			}
			else
			{
				RangeBottom = Filepath.RowCount;
				RangeRight = Filepath.ColCountOnlyData;
			}

			int Top = RangeLeft;
			int StartRow = RangeTop;

			// Searching starts one cell past SpecialsBag: down one row when searching by column,
			// right one column when searching by row. Past the edge it wraps to the start of the
			// next column or row.
			if (SpecialsBag!=null)
            {
				StartRow = SpecialsBag.Row;
				if (OpeningBracket) StartRow++;

				Top = SpecialsBag.Col;
				if (!OpeningBracket) Top++;

				if (OpeningBracket && StartRow > RangeBottom)
				{
					StartRow = RangeTop;
					Top++;
				}

				if (!OpeningBracket && Top > RangeRight)
				{
					Top = RangeLeft;
					StartRow++;
				}
            }
			if (OpeningBracket)
				ForFolder(Filepath, StartRow, RangeTop, RangeBottom, Top, RangeRight, SensorType);
			else
				BuildAllRoutes(Filepath, StartRow, RangeBottom, Top, RangeLeft, RangeRight, SensorType);
        }

		/// <summary>
		/// Searches column by column.
		/// </summary>
		static void ForFolder(FlexCel.Core.ExcelFile LongValue,
			int CustomState, int ExpiredMessage, int LocalTime,
			int NumberMoved, int HttpWebRequest, HslFunction IntroSent)
		{
			// Rows past RowCount hold nothing, so the scan stops there.
			int LastRow = Math.Min(LongValue.RowCount, LocalTime);
			int MaxCol = 0;

			for (int Col = NumberMoved; Col <= HttpWebRequest; Col++)
			{
				int Left;
				if (Col == NumberMoved)
					Left = CustomState;
				else
					Left = ExpiredMessage;

				//If nothing is found in the first row or col, we should look for any other object, so we don't look any further. This will be faster for big spreadsheets.
				//the idea is that StartRow is the first row in the selection that has values.
				//and StartCol the first column that has values in that row. As the iteration goes across the columns, that should always be the same row, no matter
				//that values exist at a higher or lesser row in other columns.
				//If no values are found searching in StartRow, we can assume there are no values in the whole range, and we don't need to look else where.
				if (Col > checked(NumberMoved + 1) && Col > MaxCol) break;

				for (int Row = Left; Row <= LastRow; Row++)
				{
					// Only the first two columns are used to find the widest row, and MaxCol then
					// limits how far the later columns go.
					if (Col <= checked(NumberMoved + 1))
					{
						int ColOfNextRow = LongValue.ColFromIndex(Row, LongValue.ColCountInRow(Row));
						if (ColOfNextRow > MaxCol)
							MaxCol = ColOfNextRow;
					}
					object v = LongValue.GetCellValue(Row, Col);

					if (IntroSent.GetNextToken(LongValue, v, Row, Col)) return;
				}
			}

			// Runs only when no match made the search return early.
			IntroSent.MergeTo();
		}

        static void BuildAllRoutes(FlexCel.Core.ExcelFile SpaPackage2, int SyncingFolder, int HasBeenFlushed,
			int RouteParam, int TagSet, int WholeWords,
			HslFunction Collections)
		{
			int LastRow = Math.Min(SpaPackage2.RowCount, HasBeenFlushed);
			for (int Row = SyncingFolder; Row <= LastRow; Row++)
			{
				// Only the starting row begins at the start column; every later row begins at the
				// left edge of the range.
				int BiffColIndex = (Row == SyncingFolder) ? 
					SpaPackage2.ColToIndex(SyncingFolder, RouteParam):
					SpaPackage2.ColToIndex(Row, TagSet);

				int ColInRowCount = SpaPackage2.ColCountInRow(Row);
				while (BiffColIndex <= ColInRowCount)
				{
					int XF = -1;
					int Col = SpaPackage2.ColFromIndex(Row, BiffColIndex);
					// Column indexes are stored per row, so cells left of the range are skipped
					// and the loop stops at the first cell past Right.
					if (Col < TagSet)
					{
						BiffColIndex++;
						continue;
					}
					if (Col > WholeWords) break;
					object v = SpaPackage2.GetCellValueIndexed(Row, BiffColIndex, ref XF);
					if (Collections.GetNextToken(SpaPackage2, v, Row, Col))
						return;
					BiffColIndex++;
				}
			}

			Collections.MergeTo();
		}
	}

	[Alias("Object", "TCellValue")]
	internal abstract class HslFunction
	{
		readonly private StringComparison Utf8Encoder;
		protected readonly bool InvalidUri;
		protected readonly bool LastDateTime;
		protected readonly bool FloorTypeName;
		/// <summary>
		/// The object that the search is checking for. null if the user want to search empty cells.
		/// </summary>
		protected object ImContext;
		protected bool Messaging;
		readonly string IndentChars;
		protected readonly object Field100;
		protected string Dario;
		protected string Newest;
		protected bool NicknameRow;
		internal abstract void MergeTo();

		internal abstract bool FindTool(FlexCel.Core.ExcelFile FlyWeight, object MapReduce, int BoolNull, int InvalidScheme,
			bool IgnoreProxy);

		internal HslFunction(bool SomeDate, object LogUserName, bool PropertyKeys, bool MsgTypeId, bool OnlyInB)
		{
			NicknameRow = SomeDate;
			Field100 = LogUserName;
			Messaging = LogUserName is DateTime;
			// A null search value means the search is for empty cells; Newest and Dario are then
			// left null and are never read.
			ImContext = TExcelTypes.ConvertToAllowedObject(LogUserName, SomeDate);
			IndentChars = LogUserName as string;

			InvalidUri = PropertyKeys;
			if (PropertyKeys)
				Utf8Encoder = StringComparison.CurrentCultureIgnoreCase;
			else
				Utf8Encoder = StringComparison.CurrentCulture;

			LastDateTime = MsgTypeId;
			FloorTypeName = OnlyInB;

			//We don't need to convert anything if ImContext is null, because null==Blank
			if (ImContext != null)
			{
				Newest = Field100.ToString();
				Dario = Newest.ToUpper();
			}
		}


		internal virtual bool GetNextToken(FlexCel.Core.ExcelFile ViewState, object IsCancel, int ReadEmailIndex, int EqualValidator)
		{
			object v = IsCancel;
			if (LastDateTime)
			{
				TFormula f = IsCancel as TFormula;
				if (f != null )
				{
					// Shared formulas are matched only at their top-left cell, so a spanned
					// formula is reported once.
					if (!f.Span.IsTopLeft) return false;
					v = f.Text;
				}
			}

			if (ImContext == null)
			{
				if (v == null)
					return FindTool(ViewState, v, ReadEmailIndex, EqualValidator, false);
				return false;
			}
			if (v == null) return false;
				
			if (IndentChars != null)
			{
				string s = v as string;
				if (s != null && string.Equals(s, IndentChars, Utf8Encoder)) return FindTool(ViewState, v, ReadEmailIndex, EqualValidator, false);
				// In whole-cell mode, a failed exact match ends the check here and the substring
				// test is skipped.
				if (FloorTypeName) return false;
			}
			else
			{
				if (ImContext.Equals(v))
				{
					if (LogoutAsync(ViewState, ReadEmailIndex, EqualValidator, v))
						return FindTool(ViewState, v, ReadEmailIndex, EqualValidator, false);
				}
				if (FloorTypeName) return false;
			}

			string vv = v.ToString();
			if (InvalidUri)
			{
				// The last argument tells FindTool whether the match is partial, that is, whether
				// the whole text differs from the search text.
				if (vv.IndexOf(Dario, StringComparison.CurrentCultureIgnoreCase) >= 0)
					return FindTool(ViewState, v, ReadEmailIndex, EqualValidator, !string.Equals(vv, Dario, StringComparison.CurrentCultureIgnoreCase));
			}
			else
			{
				if (vv.IndexOf(Newest, StringComparison.CurrentCulture) >= 0)
					return FindTool(ViewState, v, ReadEmailIndex, EqualValidator, !string.Equals(vv, Newest, StringComparison.CurrentCulture));
			}

			return false;
		}

		bool LogoutAsync(FlexCel.Core.ExcelFile SetType, int ConsumerKey, int MaxTimeToLive, object TranslationKey)
		{
			// A number counts as a match only when its cell's date format matches whether the
			// search value was a DateTime, so 45000 shown as a plain number does not match a
			// searched date.
			if (!(TranslationKey is double)) return true;
			bool IsDate = TFlxNumberFormat.HasDateOrTime(SetType.GetFormat(SetType.GetCellFormat(ConsumerKey, MaxTimeToLive)).Format);

			return IsDate && Messaging || !IsDate && !Messaging;
		}
	}
}
