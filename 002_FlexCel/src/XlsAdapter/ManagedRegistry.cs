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
	internal class ManagedRegistry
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

		private JpegFormat fFormula1;
		private JpegFormat fFormula2;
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

		internal ManagedRegistry()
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
		internal void MoveCaret(FakeTableIndex loader, MiscExtensions record)
		{
			byte[] data = record.StateField;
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
			LinearBase rec = record;
			int pos = 4;
			fInputBoxCaption = ReadString(ref rec, ref pos);
			fErrorBoxCaption = ReadString(ref rec, ref pos);
			fInputBoxText = ReadString(ref rec, ref pos);
			fErrorBoxText = ReadString(ref rec, ref pos);
			data = rec.StateField;

			PropertyCase names = loader.SetColor;
			CustomNonce formulaContext = names.MimeMapping.TimeSpanField;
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
				AddRange(new TXlsCellRange(top, left, bottom, right));
			}
		}

		/// <summary>
		/// A message stored as a single NUL character stands for no message.
		/// </summary>
		private static string ReadString(ref LinearBase rec, ref int pos)
		{
			string s = new ObjectWriter(ProjectionMode.BitwiseOrRole, ref rec, ref pos).OperatorsMask;
			if (s == "\0") return null;
			return s;
		}

		/// <summary>
		/// The first word is the byte count of the tokens, the second is unused. A count of 0 means
		/// there is no formula.
		/// </summary>
		private static JpegFormat ReadFormula(PropertyCase names, CustomNonce formulaContext, byte[] data, ref int pos)
		{
			int len = FlexCel.Core.HexFixture.ApplyWith(data, pos);
			pos += 4;
			if (len <= 0) return null;

			bool hasSubtotal;
			bool hasAggregate;
			JpegFormat result = PixelateEffect.TestJavaScript(names, -1, -1, data, pos, len, true, formulaContext, out hasSubtotal, out hasAggregate);
			pos += len;
			return result;
		}
		#endregion

		#region From a TDataValidationInfo
		/// <summary>
		/// Makes a rule from the validation read from an xlsx file. The formula text is kept as it
		/// is, relative to firstCell (or to the first range when firstCell is null).
		/// </summary>
		internal static ManagedRegistry FromInfo(TDataValidationInfo info, TXlsCellRange range, bool isBiff8, ConversionType firstCell)
		{
			if (isBiff8)
			{
				// Formulas of an xls file can't be longer than 255 characters.
				if (info.FirstFormula != null && info.FirstFormula.Length > 255) XlsMessages.ThrowException(XlsErr.ErrDataValidationFmla1TooLong, info.FirstFormula);
				if (info.SecondFormula != null && info.SecondFormula.Length > 255) XlsMessages.ThrowException(XlsErr.ErrDataValidationFmla2TooLong, info.SecondFormula);
			}

			ManagedRegistry result = new ManagedRegistry();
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
		/// formulas copied and made for the copy context, as the formulas of the conditional formats are.
		/// </summary>
		internal ManagedRegistry CopyFor(OAuthWorkflow context)
		{
			ManagedRegistry result = new ManagedRegistry();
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

		private static JpegFormat CopyFormula(JpegFormat formula, OAuthWorkflow context)
		{
			if (formula == null) return null;
			JpegFormat result = formula.Reshow();
			PixelateEffect.SetBoundary(result, context);
			return result;
		}
		#endregion

		#region Read back
		/// <summary>
		/// Returns the rule as a TDataValidationInfo. Token formulas are written as text relative to
		/// the first cell when showRelatives is true, else relative to A1.
		/// </summary>
		internal TDataValidationInfo GetInfo(DtoType cells, bool showRelatives, FermionTerm options)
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
			dv.FirstFormula = fFormula1 != null ? OptionalNode.CtorsCache(fFormula1, refRow, refCol, cells, options) : fFormula1Text;
			dv.SecondFormula = fFormula2 != null ? OptionalNode.CtorsCache(fFormula2, refRow, refCol, cells, options) : fFormula2Text;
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

		private static bool Has3dRef(JpegFormat formula)
		{
			if (formula == null) return false;
			int oldPos = formula.AssignTest();
			try
			{
				formula.AddEdgeToSEL();
				while (!formula.AddVariables())
				{
					FlexCel.Core.TracedNode t = formula.DoDecode().CacheManager;
					if (t == FlexCel.Core.TracedNode.CellRef3d || t == FlexCel.Core.TracedNode.Area3d) return true;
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
