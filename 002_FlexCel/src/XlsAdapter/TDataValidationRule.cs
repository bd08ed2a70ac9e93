using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// One data validation rule of a sheet and the cell ranges it applies to. A rule read from an xls
	/// file (DV record) keeps its formulas as parsed tokens, relative to the first cell of its first
	/// range; a rule read from an xlsx file keeps the formula text as it was read.
	/// </summary>
	internal class TDataValidationRule
	{
		#region Fields
		private TDataValidationDataType fValidationType;
		private TDataValidationConditionType fConditionType;
		private bool fIgnoreEmptyCells;
		private bool fInCellDropDown;
		private bool fExplicitList;
		private bool fShowErrorBox;
		private string fErrorBoxCaption;
		private string fErrorBoxText;
		private bool fShowInputBox;
		private string fInputBoxCaption;
		private string fInputBoxText;
		private TDataValidationIcon fErrorIcon;
		private TDataValidationImeMode fImeMode;

		private TParsedTokenList fFormula1;
		private TParsedTokenList fFormula2;
		private string fFormula1Text;
		private string fFormula2Text;

		private readonly List<TXlsCellRange> fRanges;
		private int fFirstRow;
		private int fFirstCol;

		/// <summary>
		/// The validation object this rule was made from, so that further ranges read for the same
		/// object join this rule instead of making a new one.
		/// </summary>
		private TDataValidationInfo fSource;
		#endregion

		internal TDataValidationRule()
		{
			fRanges = new List<TXlsCellRange>();
			fErrorIcon = TDataValidationIcon.Stop;
			fImeMode = TDataValidationImeMode.NoControl;
			fInCellDropDown = true;
		}

		#region Load
		/// <summary>
		/// Reads a DV record: the option words, the four message strings, the two formulas and the
		/// ranges the rule applies to. Formulas are read in name mode, so that relative references
		/// stay relative to the first cell of the first range.
		/// </summary>
		internal void MoveCaret(TRecordLoader loader, MiscExtensions record)
		{
			byte[] data = record.RecordData;
			int recAtts = FlexCel.Core.HexFixture.ApplyWith(data, 0);
			fValidationType = (TDataValidationDataType)(recAtts & 15);
			fErrorIcon = (TDataValidationIcon)((recAtts & 112) >> 4);
			fImeMode = (TDataValidationImeMode)(recAtts >> 11);
			fExplicitList = (recAtts & 128) != 0;
			fIgnoreEmptyCells = (recAtts & 256) != 0;
			fInCellDropDown = (recAtts & 512) == 0;

			int strAtts = FlexCel.Core.HexFixture.ApplyWith(data, 2);
			fShowInputBox = (strAtts & 4) != 0;
			fShowErrorBox = (strAtts & 8) != 0;
			fConditionType = (TDataValidationConditionType)((strAtts & 240) >> 4);

			// The strings may run into a continuation record; reading goes on from where they end.
			TXlsRecord rec = record;
			int pos = 4;
			fInputBoxCaption = ReadString(ref rec, ref pos);
			fErrorBoxCaption = ReadString(ref rec, ref pos);
			fInputBoxText = ReadString(ref rec, ref pos);
			fErrorBoxText = ReadString(ref rec, ref pos);
			data = rec.RecordData;

			TNameList names = loader.SetColor;
			TTokenCache formulaContext = names.MimeMapping.TimeSpanField;
			fFormula1 = ReadFormula(names, formulaContext, data, ref pos);
			fFormula2 = ReadFormula(names, formulaContext, data, ref pos);

			int rangeCount = FlexCel.Core.HexFixture.ApplyWith(data, pos);
			pos += 2;
			for (int i = 0; i < rangeCount; i++)
			{
				int top = FlexCel.Core.HexFixture.ApplyWith(data, pos);
				int bottom = FlexCel.Core.HexFixture.ApplyWith(data, pos + 2);
				int left = FlexCel.Core.HexFixture.ApplyWith(data, pos + 4);
				int right = FlexCel.Core.HexFixture.ApplyWith(data, pos + 6);
				pos += 8;
				// A range to the last row or column of xls is read as one to the last of the engine (FlxConsts.KeepXlsFullRanges), as TCellRangeRecord reads it.
				if (top < 65535) bottom = TIndexChecks.Test3Keys(bottom);
				if (left < 255) right = TIndexChecks.Repeat1(right);
				AddRange(new TXlsCellRange(top, left, bottom, right));
			}
		}

		/// <summary>
		/// A message stored as a single NUL character stands for no message.
		/// </summary>
		private static string ReadString(ref TXlsRecord rec, ref int pos)
		{
			string s = new TXlsString(TStringLengthType.TwoBytes, ref rec, ref pos).OperatorsMask;
			if (s == "\0") return null;
			return s;
		}

		/// <summary>
		/// The first word is the byte count of the tokens, the second is unused. A count of 0 means
		/// there is no formula.
		/// </summary>
		private static TParsedTokenList ReadFormula(TNameList names, TTokenCache formulaContext, byte[] data, ref int pos)
		{
			int len = FlexCel.Core.HexFixture.ApplyWith(data, pos);
			pos += 4;
			if (len <= 0) return null;

			bool hasSubtotal;
			bool hasAggregate;
			TParsedTokenList result = PixelateEffect.TestJavaScript(names, -1, -1, data, pos, len, true, formulaContext, out hasSubtotal, out hasAggregate);
			pos += len;
			return result;
		}
		#endregion

		#region From a TDataValidationInfo
		/// <summary>
		/// Makes a rule from the validation read from an xlsx file. The formula text is kept as it
		/// is, relative to firstCell (or to the first range when firstCell is null).
		/// </summary>
		internal static TDataValidationRule FromInfo(TDataValidationInfo info, TXlsCellRange range, bool isBiff8, TCellRef firstCell)
		{
			if (isBiff8)
			{
				// Formulas of an xls file can't be longer than 255 characters.
				if (info.FirstFormula != null && info.FirstFormula.Length > 255) XlsMessages.ThrowException(XlsErr.ErrDataValidationFmla1TooLong, info.FirstFormula);
				if (info.SecondFormula != null && info.SecondFormula.Length > 255) XlsMessages.ThrowException(XlsErr.ErrDataValidationFmla2TooLong, info.SecondFormula);
			}

			TDataValidationRule result = new TDataValidationRule();
			result.fSource = info;
			result.fValidationType = info.ValidationType;
			result.fConditionType = info.Condition;
			result.fIgnoreEmptyCells = info.IgnoreEmptyCells;
			result.fInCellDropDown = info.InCellDropDown;
			result.fExplicitList = info.ExplicitList;
			result.fShowErrorBox = info.ShowErrorBox;
			result.fErrorBoxCaption = info.ErrorBoxCaption;
			result.fErrorBoxText = info.ErrorBoxText;
			result.fShowInputBox = info.ShowInputBox;
			result.fInputBoxCaption = info.InputBoxCaption;
			result.fInputBoxText = info.InputBoxText;
			result.fErrorIcon = info.ErrorIcon;
			result.fImeMode = info.ImeMode;
			result.fFormula1Text = string.IsNullOrEmpty(info.FirstFormula) ? null : info.FirstFormula;
			result.fFormula2Text = string.IsNullOrEmpty(info.SecondFormula) ? null : info.SecondFormula;

			result.AddRange(range);
			if (firstCell != null)
			{
				result.fFirstRow = firstCell.GetterRole;
				result.fFirstCol = firstCell.Scrollable;
			}
			return result;
		}

		internal bool CameFrom(TDataValidationInfo info)
		{
			return fSource != null && ReferenceEquals(fSource, info);
		}
		#endregion

		#region Ranges
		internal void AddRange(TXlsCellRange range)
		{
			if (range == null) return;
			if (fRanges.Count == 0)
			{
				fFirstRow = range.Top;
				fFirstCol = range.Left;
			}
			fRanges.Add(range);
		}

		internal TXlsCellRange[] GetRanges()
		{
			return fRanges.ToArray();
		}
		#endregion

		#region Sheet copied
		/// <summary>
		/// A copy of this rule for the sheet copy of context: the same settings and ranges, and its token
		/// formulas copied and made for the copy context, as the formulas of the conditional formats are. Into another
		/// workbook, formulas kept as text (read from xlsx) are parsed in their own workbook first, so that they are made
		/// for the copy too.
		/// </summary>
		internal TDataValidationRule CopyFor(TCopyContext context)
		{
			if (context.Conditional != context.ScssOption) ParseText(context.Conditional, false);
			TDataValidationRule result = new TDataValidationRule();
			result.fValidationType = fValidationType;
			result.fConditionType = fConditionType;
			result.fIgnoreEmptyCells = fIgnoreEmptyCells;
			result.fInCellDropDown = fInCellDropDown;
			result.fExplicitList = fExplicitList;
			result.fShowErrorBox = fShowErrorBox;
			result.fErrorBoxCaption = fErrorBoxCaption;
			result.fErrorBoxText = fErrorBoxText;
			result.fShowInputBox = fShowInputBox;
			result.fInputBoxCaption = fInputBoxCaption;
			result.fInputBoxText = fInputBoxText;
			result.fErrorIcon = fErrorIcon;
			result.fImeMode = fImeMode;
			result.fFormula1 = CopyFormula(fFormula1, context);
			result.fFormula2 = CopyFormula(fFormula2, context);
			result.fFormula1Text = fFormula1Text;
			result.fFormula2Text = fFormula2Text;
			foreach (TXlsCellRange range in fRanges) result.AddRange((TXlsCellRange)range.Clone());
			return result;
		}

		private static TParsedTokenList CopyFormula(TParsedTokenList formula, TCopyContext context)
		{
			if (formula == null) return null;
			TParsedTokenList result = formula.Reshow();
			PixelateEffect.SetBoundary(result, context);
			return result;
		}
		#endregion

		#region Cells inserted, deleted or moved
		/// <summary>
		/// Cells (0-based range) are inserted rowCount times down and colCount times across, or deleted when the counts
		/// are negative: the ranges move as the cells do and the formulas follow, as the conditional formats' do
		/// (TCondFmt.AvailableSeats: ranges first, then the formulas, from the first cell the rule had).
		/// </summary>
		internal void Shift(TXlsCellRange range, int rowCount, int colCount, TCopyContext builder)
		{
			ParseText(builder, false);
			int firstRow = fFirstRow, firstCol = fFirstCol;
			ChangeRanges(ranges => ranges.TestTwoInt32s(range, rowCount, colCount, builder));
			ShiftFormulas(range, firstRow, firstCol, rowCount, colCount, builder);
		}

		/// <summary>
		/// Range (0-based) is inserted at (destRow, destCol) as insertMode says and copied there: the rule moves with the
		/// inserted cells, and its ranges inside range are copied into the new cells unless copyMode is None, as the
		/// conditional formats' (TCondFmt.RudeAbort).
		/// </summary>
		internal void InsertAndCopy(TXlsCellRange range, int destRow, int destCol, int rowCount, int colCount, TRangeCopyMode copyMode, TFlxInsertMode insertMode, TCopyContext builder)
		{
			if (insertMode != TFlxInsertMode.NoneDown && insertMode != TFlxInsertMode.NoneRight) Shift(range.InsertText(destRow, destCol, insertMode), rowCount, colCount, builder);
			if (copyMode == TRangeCopyMode.None) return;
			int top = 0, bottom = 0, left = 0, right = 0;
			ChangeRanges(ranges => ranges.ValidateState(range, destRow, destCol, rowCount, colCount, ref top, ref bottom, ref left, ref right));
		}

		/// <summary>
		/// Range (0-based) moves so that its top left cell lands on (destRow, destCol): the ranges inside it move with it,
		/// those in the cells it lands on go, and the formulas follow the moved cells (TCondFmt.FileUpdated).
		/// </summary>
		internal void Move(TXlsCellRange range, int destRow, int destCol, TCopyContext builder)
		{
			ParseText(builder, false);
			int firstRow = fFirstRow, firstCol = fFirstCol;
			ChangeRanges(ranges => ranges.JRawValue(range, destRow, destCol, builder));
			MoveFormulas(range, firstRow, firstCol, destRow, destCol, builder);
		}

		/// <summary>
		/// Cells were inserted or deleted (negative counts) on another sheet: the references of the formulas to it follow.
		/// </summary>
		internal void ShiftOnOtherSheet(TXlsCellRange range, int rowCount, int colCount, TCopyContext builder)
		{
			ParseText(builder, true);
			ShiftFormulas(range, fFirstRow, fFirstCol, rowCount, colCount, builder);
		}

		/// <summary>
		/// Range of another sheet moved to (destRow, destCol): the references of the formulas to it follow.
		/// </summary>
		internal void MoveOnOtherSheet(TXlsCellRange range, int destRow, int destCol, TCopyContext builder)
		{
			ParseText(builder, true);
			MoveFormulas(range, fFirstRow, fFirstCol, destRow, destCol, builder);
		}

		/// <summary>
		/// The formulas, read as the formulas of the first cell (firstRow, firstCol), follow inserted or deleted cells.
		/// </summary>
		private void ShiftFormulas(TXlsCellRange range, int firstRow, int firstCol, int rowCount, int colCount, TCopyContext builder)
		{
			if (fFormula1 != null) PixelateEffect.AddAcceptType(fFormula1, range, firstRow, firstCol, rowCount, colCount, 0, 0, builder, true, null);
			if (fFormula2 != null) PixelateEffect.AddAcceptType(fFormula2, range, firstRow, firstCol, rowCount, colCount, 0, 0, builder, true, null);
		}

		/// <summary>
		/// The formulas, read as the formulas of the first cell (firstRow, firstCol), follow moved cells.
		/// </summary>
		private void MoveFormulas(TXlsCellRange range, int firstRow, int firstCol, int destRow, int destCol, TCopyContext builder)
		{
			if (fFormula1 != null) PixelateEffect.ShiftLeftTest(fFormula1, range, firstRow, firstCol, destRow, destCol, builder, null);
			if (fFormula2 != null) PixelateEffect.ShiftLeftTest(fFormula2, range, firstRow, firstCol, destRow, destCol, builder, null);
		}

		/// <summary>
		/// A rule read from an xlsx file keeps its formulas as text, which no reference change reaches: they are parsed
		/// here, relative to the first cell, as the xls save parses them. With onlySheetRefs, only a formula that names
		/// a sheet is parsed, as only such a formula can refer to another sheet.
		/// </summary>
		private void ParseText(TCopyContext builder, bool onlySheetRefs) => ParseText(builder.ScssOption, onlySheetRefs);

		private void ParseText(TWorkbookGlobals workbook, bool onlySheetRefs)
		{
			bool hasSpecial = false;
			if (fFormula1 == null && fFormula1Text != null && (!onlySheetRefs || HasSheetRef(fFormula1Text)))
			{
				fFormula1 = TCondFmtRule.ParseBytes(workbook.Xls, fFormula1Text, fFirstRow, fFirstCol, true, ref hasSpecial);
				fFormula1Text = null;
			}
			if (fFormula2 == null && fFormula2Text != null && (!onlySheetRefs || HasSheetRef(fFormula2Text)))
			{
				fFormula2 = TCondFmtRule.ParseBytes(workbook.Xls, fFormula2Text, fFirstRow, fFirstCol, true, ref hasSpecial);
				fFormula2Text = null;
			}
		}

		/// <summary>
		/// Changes the ranges through the sheet's range list (the one the conditional formats keep theirs in); the first
		/// cell, from which the relative references of the formulas are written, becomes the first cell of the ranges
		/// left, as the xlsx reader takes it (TCellRangeRecordList.GetMock).
		/// </summary>
		private void ChangeRanges(Action<TCellRangeRecordList> change)
		{
			TCellRangeRecordList ranges = TCellRangeRecordList.AddOnce(MaxRangesPerRecord, true, true, false, true, GetRanges(), false);
			change(ranges);
			fRanges.Clear();
			fRanges.AddRange(ranges.TraceWindow(false));
			TCellRef first = ranges.GetMock();
			if (first == null) return;
			fFirstRow = first.GetterRole;
			fFirstCol = first.Scrollable;
		}
		#endregion

		#region Save as xls
		/// <summary>
		/// Ranges one DV record holds at most: a rule with more ranges is written as several DV
		/// records, each repeating the rule before its share of the ranges.
		/// </summary>
		private const int MaxRangesPerRecord = 432;

		private TCellRangeRecordList XlsRanges(TXlsCellRange range, out int count)
		{
			TCellRangeRecordList result = TCellRangeRecordList.AddOnce(MaxRangesPerRecord, true, true, false, true, GetRanges(), false);
			count = range == null ? result.Count : result.TestDoc(range);
			return result;
		}

		/// <summary>
		/// The tokens of a formula as an xls file stores them. A formula read from an xlsx file is
		/// parsed here, with its relative references relative to the first cell, as the xls reader
		/// reads them back.
		/// </summary>
		private static byte[] FormulaBytes(TWorkbookGlobals globals, TParsedTokenList tokens, string text, int firstRow, int firstCol, out int length)
		{
			length = 0;
			if (tokens == null && text != null)
			{
				bool hasSpecial = false;
				tokens = TCondFmtRule.ParseBytes(globals.Xls, text, firstRow, firstCol, true, ref hasSpecial);
			}
			if (tokens == null) return null;
			return TFormulaEncoder.Encode(globals.Names, tokens, TFormulaKind.StateLoaded, out length);
		}

		/// <summary>
		/// An empty message is stored as a single NUL character (read back as no message); longer
		/// text is cut to maxLen characters.
		/// </summary>
		private static TXlsString XlsMessage(string s, int maxLen)
		{
			if (string.IsNullOrEmpty(s)) s = "\0";
			return new TXlsString(TStringLengthType.TwoBytes, s.Substring(0, Math.Min(s.Length, maxLen)));
		}

		/// <summary>
		/// The part of a DV record before its ranges, in the layout <see cref="MoveCaret"/> reads.
		/// </summary>
		private byte[] XlsRuleBytes(TWorkbookGlobals globals)
		{
			int options = ((int)fValidationType & 15) | (((int)fErrorIcon & 7) << 4) | ((int)fImeMode << 11);
			if (fExplicitList) options |= 1 << 7;
			if (fIgnoreEmptyCells) options |= 1 << 8;
			if (!fInCellDropDown) options |= 1 << 9;
			int boxes = ((int)fConditionType & 15) << 4;
			if (fShowInputBox) boxes |= 1 << 2;
			if (fShowErrorBox) boxes |= 1 << 3;

			TXlsString[] texts = {
				XlsMessage(fInputBoxCaption, FlxConsts.Max_DvInputTitleLen), XlsMessage(fErrorBoxCaption, FlxConsts.Max_DvErrorTitleLen),
				XlsMessage(fInputBoxText, FlxConsts.Max_DvInputTextLen), XlsMessage(fErrorBoxText, FlxConsts.Max_DvErrorTextLen) };
			int len1, len2;
			byte[] f1 = FormulaBytes(globals, fFormula1, fFormula1Text, fFirstRow, fFirstCol, out len1);
			byte[] f2 = FormulaBytes(globals, fFormula2, fFormula2Text, fFirstRow, fFirstCol, out len2);

			int size = 4 + 4 + (f1 == null ? 0 : f1.Length) + 4 + (f2 == null ? 0 : f2.Length);
			foreach (TXlsString t in texts) size += t.OpenReadAsync();
			byte[] result = new byte[size];
			result.SetUInt16(0, options);
			result.SetUInt16(2, boxes);
			int pos = 4;
			foreach (TXlsString t in texts)
			{
				t.BuildKey(result, pos);
				pos += t.OpenReadAsync();
			}
			pos = PutFormula(result, pos, f1, len1);
			PutFormula(result, pos, f2, len2);
			return result;
		}

		/// <summary>
		/// The byte count of the tokens, an unused word, then the tokens.
		/// </summary>
		private static int PutFormula(byte[] data, int pos, byte[] formula, int length)
		{
			data.SetUInt16(pos, length);
			pos += 4;
			if (formula == null) return pos;
			formula.CopyTo(data, pos);
			return pos + formula.Length;
		}

		/// <summary>
		/// The number of DV records <see cref="WriteXls"/> writes for the ranges inside range
		/// (0-based), or for all ranges when range is null.
		/// </summary>
		internal int XlsRecordCount(TXlsCellRange range)
		{
			int count;
			TCellRangeRecordList ranges = XlsRanges(range, out count);
			return count == 0 ? 0 : ranges.CreateFolding(count);
		}

		/// <summary>
		/// The size of the DV records <see cref="WriteXls"/> writes.
		/// </summary>
		internal long XlsSize(TWorkbookGlobals globals, TXlsCellRange range)
		{
			int count;
			TCellRangeRecordList ranges = XlsRanges(range, out count);
			if (count == 0) return 0;
			return ranges.SeatRow(count, XlsRuleBytes(globals).Length);
		}

		/// <summary>
		/// Writes the rule as DV records (0x1BE) with the ranges inside range (0-based), or with all
		/// of them when range is null.
		/// </summary>
		internal void WriteXls(IXlsStreamWriter writer, TSaveData data, TXlsCellRange range)
		{
			int count;
			TCellRangeRecordList ranges = XlsRanges(range, out count);
			if (count == 0) return;
			byte[] rule = XlsRuleBytes(data.EndXPos);
			for (int i = 0; i < ranges.CreateFolding(count); i++)
			{
				writer.MakeVariable(446, (ushort)ranges.GetElementType(i, count, rule.Length));
				writer.CreatePush(rule, rule.Length);
				if (range == null) ranges.CreateUrl(writer, data, i);
				else ranges.StatusMessage5(writer, data, i, count, range);
			}
		}
		#endregion

		#region Read back
		/// <summary>
		/// Returns the rule as a TDataValidationInfo. Token formulas are written as text relative to
		/// the first cell when showRelatives is true, else relative to A1.
		/// </summary>
		internal TDataValidationInfo GetInfo(TCellList cells, bool showRelatives, FermionTerm options)
		{
			TDataValidationInfo dv = new TDataValidationInfo();
			dv.ValidationType = fValidationType;
			dv.Condition = fConditionType;
			dv.IgnoreEmptyCells = fIgnoreEmptyCells;
			dv.InCellDropDown = fInCellDropDown;
			dv.ExplicitList = fExplicitList;
			dv.ShowErrorBox = fShowErrorBox;
			dv.ErrorBoxCaption = fErrorBoxCaption;
			dv.ErrorBoxText = fErrorBoxText;
			dv.ShowInputBox = fShowInputBox;
			dv.InputBoxCaption = fInputBoxCaption;
			dv.InputBoxText = fInputBoxText;
			dv.ErrorIcon = fErrorIcon;
			dv.ImeMode = fImeMode;

			int refRow = showRelatives ? fFirstRow : 0;
			int refCol = showRelatives ? fFirstCol : 0;
			dv.FirstFormula = fFormula1 != null ? TFormulaToText.CtorsCache(fFormula1, refRow, refCol, cells, options) : fFormula1Text;
			dv.SecondFormula = fFormula2 != null ? TFormulaToText.CtorsCache(fFormula2, refRow, refCol, cells, options) : fFormula2Text;
			return dv;
		}

		/// <summary>
		/// A rule whose formulas refer to cells of another sheet can only be saved in the extension
		/// list of an xlsx file.
		/// </summary>
		internal bool NeedsExtension()
		{
			return Has3dRef(fFormula1) || Has3dRef(fFormula2) || HasSheetRef(fFormula1Text) || HasSheetRef(fFormula2Text);
		}

		private static bool Has3dRef(TParsedTokenList formula)
		{
			if (formula == null) return false;
			int oldPos = formula.AssignTest();
			try
			{
				formula.AddEdgeToSEL();
				while (!formula.AddVariables())
				{
					FlexCel.Core.TParsedTokenKind t = formula.DoDecode().CacheManager;
					if (t == FlexCel.Core.TParsedTokenKind.CellRef3d || t == FlexCel.Core.TParsedTokenKind.Area3d) return true;
				}
			}
			finally
			{
				formula.FillProperties(oldPos);
			}
			return false;
		}

		/// <summary>
		/// A "!" outside a string constant separates a sheet name from a reference.
		/// </summary>
		private static bool HasSheetRef(string formula)
		{
			if (formula == null) return false;
			bool inString = false;
			foreach (char c in formula)
			{
				if (c == '"') inString = !inString;
				else if (c == '!' && !inString) return true;
			}
			return false;
		}
		#endregion
	}
}
