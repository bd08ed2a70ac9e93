/*
 * Resolves a reference shifted by row and column offsets and optionally resized. It then returns
 * either the values of the resulting box or its cell references. GetVarNames does all argument
 * reading and bounds checks. Evaluate reads the values or passes the box to the range aggregator,
 * and ReadResolution returns one TCellRef or a pair of corners.
 */
using System;

namespace FlexCel.Core
{
	internal class TargetRuntime : TFunctionToken
	{
		internal TargetRuntime(int MoreOptions, TParsedTokenKind InsertBanner, TFunctionAndCache IsCLSCompliant):
			base(MoreOptions, InsertBanner, IsCLSCompliant)
		{

		}

		/// <summary>
		/// Arguments come off the list last first: column count, row count, column offset, row
		/// offset, then the reference. Results come back through the ref parameters as first sheet,
		/// last sheet, top row, left column, bottom row and right column. Any error is returned;
		/// null means success.
		/// </summary>
		private object GetVarNames(TParsedTokenList Option, TFormulaCellContext LineEnd, TEvalState CodeValue2, TEvaluationId SourceFooValue, out ExcelFile IsTypeBuilder, out ExcelFile FooterView, ref int ShowRequestId, ref int Saturation, ref int SizeLimit, ref int BeforeRequest, ref int SpaRoom5, ref int LastSendTime)
		{
			IsTypeBuilder = null;
			FooterView = null;
			int JITtimeUsg;
			int ImportModes = 0;
			int IsExpander = 0;
            TFlxFormulaErrorValue OrderBox;
			int HIT2;

			if (FArgCount>4)
			{
				object Pg = Option.EvaluateNext(LineEnd, CodeValue2, SourceFooValue);
				if (Pg is TFlxFormulaErrorValue) return Pg;

				if (!(Pg is ValueParser))
				{
					if (!TParsedToken.SpecTestSub(Pg, out ImportModes, out OrderBox)) return OrderBox;
					if (ImportModes == 0) return TFlxFormulaErrorValue.ErrRef;
				}
			}

			IsExpander = 0;
			if (FArgCount>3)
			{
				object Pg = Option.EvaluateNext(LineEnd, CodeValue2, SourceFooValue);
				if (Pg is TFlxFormulaErrorValue) return Pg;

				if (!(Pg is ValueParser))
				{
					if (!TParsedToken.SpecTestSub(Pg, out IsExpander, out OrderBox)) return OrderBox;
					if (IsExpander == 0) return TFlxFormulaErrorValue.ErrRef;
				}
			}

			object Rm = Option.EvaluateNext(LineEnd, CodeValue2, SourceFooValue);
			if (Rm is TFlxFormulaErrorValue) return Rm;
			object[,] RmA = Rm as object[,];
			// An offset given as an array uses only its top-left element.
			if (RmA != null && RmA.GetLength(0) > 0 && RmA.GetLength(1) > 0) Rm = RmA[0, 0];
			if (!TParsedToken.SpecTestSub(Rm, out JITtimeUsg, out OrderBox)) return OrderBox;

			object D3 = Option.EvaluateNext(LineEnd, CodeValue2, SourceFooValue);
			if (D3 is TFlxFormulaErrorValue) return D3;
			object[,] D3A = D3 as object[,];
			if (D3A != null && D3A.GetLength(0) > 0 && D3A.GetLength(1) > 0) D3 = D3A[0, 0];
			if (!TParsedToken.SpecTestSub(D3, out HIT2, out OrderBox)) return OrderBox;

			// A negative column count reaches leftward: the column offset moves back by |n|-1 and
			// the count becomes positive.
			if (ImportModes < 0)
			{
				JITtimeUsg += ImportModes + 1;
				ImportModes = Math.Abs(ImportModes);
			}

			// Example: row count -3 with row offset 5 from row 10 gives an offset of 3, so the top
			// row is 13 and the bottom row is 15. That is the three rows ending at row 15.
			if (IsExpander < 0)
			{
				HIT2 += IsExpander + 1;
				IsExpander = Math.Abs(IsExpander);
			}

            TCellRef Tr;
            TCellRef Bt;
            object[,] Bx;
			TFlxFormulaErrorValue Rp = TParsedToken.Listen(Option, LineEnd, CodeValue2, SourceFooValue, out Tr, out Bt, out Bx, false);
			// Listen signals success with 255; any other value is returned as the error.
			if (Rp != (TFlxFormulaErrorValue) 255) return Rp;

			// Without an explicit count, the far corner moves by the same offsets and keeps the
			// reference's size; with one, it is counted from the new top-left. Each coordinate
			// must stay between 1 and the maximum plus one, or the result is #REF!.
			SizeLimit = Tr.GetterRole + HIT2;
			if (SizeLimit < 1 || SizeLimit > FlxConsts.Max_Rows + 1) return TFlxFormulaErrorValue.ErrRef;

			BeforeRequest = Tr.Scrollable + JITtimeUsg;
			if (BeforeRequest < 1 || BeforeRequest > FlxConsts.Max_Columns + 1) return TFlxFormulaErrorValue.ErrRef;

			SpaRoom5 = Bt.GetterRole + HIT2;
			if (IsExpander != 0) SpaRoom5 = SizeLimit + IsExpander - 1;
			if (SpaRoom5 < 1 || SpaRoom5 > FlxConsts.Max_Rows + 1) return TFlxFormulaErrorValue.ErrRef;

			LastSendTime = Bt.Scrollable + JITtimeUsg;
			if (ImportModes != 0) LastSendTime = BeforeRequest + ImportModes - 1;
			if (LastSendTime < 1 || LastSendTime > FlxConsts.Max_Columns + 1) return TFlxFormulaErrorValue.ErrRef;

			IsTypeBuilder = Tr.Defaulto;
			FooterView = Bt.Defaulto;
			ShowRequestId = Tr.FireMethod;
			Saturation = Bt.FireMethod;

			return null;
		}

		internal override object Evaluate(TParsedTokenList DayData, TFormulaCellContext OnDeserialized, TRangeAggregator SearchMode, TEvalState UtcIssued, TEvaluationId SkipDbVerify)
		{
			ExcelFile Ef;
			ExcelFile Et;

			int ProxyHost = 0;
			int JITtimeCycles = 0;
			int JITtimeUsg = 0;
			int ImportModes = 0;
			int IsExpander = 0;
			int EnableSql = 0;

			// These locals change meaning after the call: JITtimeUsg is the top row, EnableSql the
			// left column, IsExpander the bottom row and ImportModes the right column, unlike in
			// GetVarNames.
			object Cr = GetVarNames(DayData, OnDeserialized, UtcIssued, SkipDbVerify, out Ef, out Et, ref ProxyHost, ref JITtimeCycles,ref JITtimeUsg, ref EnableSql, ref IsExpander, ref ImportModes);
			if (Cr != null) return Cr;

			if (Ef!=Et) return TFlxFormulaErrorValue.ErrValue;

			// When the context's CurrentSearch is set and the aggregator is not a CryptoKey,
			// values are read here and both sheets must match. The array gets one slot per row and
			// column of the box after RunTests; for example, rows 3–4 and columns 2–4 give 2×3.
			if (OnDeserialized.CurrentSearch && !(SearchMode is CryptoKey))
			{
				if (ProxyHost != JITtimeCycles) return TFlxFormulaErrorValue.ErrValue;
				TParsedToken.RunTests(ref ProxyHost, ref JITtimeCycles, ref JITtimeUsg, ref EnableSql, ref IsExpander, ref ImportModes);
				object[,] R = new object[IsExpander - JITtimeUsg + 1, ImportModes - EnableSql + 1];
				for (int i = 0; i < R.GetLength(0); i ++)
				{
					for (int j=0; j<R.GetLength(1); j++)
					{
						R[i,j] = Ef.Adjust(ProxyHost, JITtimeUsg + i, EnableSql + j, -1, UtcIssued, SkipDbVerify);
						// Once StateDef is set on the evaluation state, reading stops and the
						// result is #N/A.
						if (UtcIssued.StateDef) return TFlxFormulaErrorValue.ErrNA;
					}
				}
				return TParsedToken.SetFullName(R);
			}
			else
			{
				// Otherwise a copy of the context is pointed at the first sheet and workbook, and
				// the whole box goes to the range aggregator.
				TFormulaCellContext P = OnDeserialized.XorOperator();
				P.Sheet = ProxyHost;
				P.GetItemById(Ef);

				return SearchMode.AsHandled(P, "", ProxyHost, JITtimeCycles, JITtimeUsg, EnableSql, IsExpander, ImportModes, UtcIssued, SkipDbVerify);
			}
		}

		internal override object ReadResolution(TParsedTokenList HasOutModifier, TFormulaCellContext LogPath, TEvalState NullableEnum, TEvaluationId IsCheckable)
		{
			ExcelFile Ef;
			ExcelFile Et;

			int ProxyHost = 0;
			int JITtimeCycles = 0;
			int JITtimeUsg = 0;
			int ImportModes = 0;
			int IsExpander = 0;
			int EnableSql = 0;

			object Cr = GetVarNames(HasOutModifier, LogPath, NullableEnum, IsCheckable, out Ef, out Et, ref ProxyHost, ref JITtimeCycles, ref JITtimeUsg, ref EnableSql, ref IsExpander, ref ImportModes);
			if (Cr != null) return Cr;

			// A one-cell box on one sheet and workbook becomes a single TCellRef. Anything larger,
			// or anything spanning sheets or workbooks, becomes a pair of corner references.
			if (Ef == Et && ProxyHost == JITtimeCycles && JITtimeUsg == IsExpander && EnableSql == ImportModes)
				return new TCellRef(Ef, ProxyHost, JITtimeUsg, EnableSql);
			else
				return new TCellRef[]
			{
				new TCellRef(Ef, ProxyHost, JITtimeUsg, EnableSql),
				new TCellRef(Et, JITtimeCycles, IsExpander, ImportModes)
			};
		}
	}
}
