/*
 * Multiplies two matrices, each given either as a cell range on one sheet or as an in-memory
 * array. Evaluate fetches the operands in turn through TParsedToken.SetFontFamily and reduces each
 * to its sizes, its starting GetterRole and Scrollable positions, a sheet and a file. It checks
 * that the inner sizes agree and then fills each result cell through ReadTypeSpec, which reads the
 * items through GetSoundEx.
 */
using System;

namespace FlexCel.Core
{

	/// <summary>
	/// A function that multiplies two matrices.
	/// </summary>
	internal sealed class ListExtensions: TFunctionToken
	{
		internal ListExtensions(TParsedTokenKind CurLogger, TFunctionAndCache PrevLogger)
			: base(2, CurLogger, PrevLogger)
		{
		}

		internal override object Evaluate(TParsedTokenList f, TFormulaCellContext clr, TRangeAggregator ir, TEvalState prevCulture, TEvaluationId local)
		{
			TCellRef AValue, BValue; object[,] AMem;
			TFlxFormulaErrorValue err1 = TParsedToken.SetFontFamily(f, clr, prevCulture, local, out AValue, out BValue, out AMem, TFlxFormulaErrorValue.ErrValue, true);
			// Any value other than 255 is returned as the result.
			if (err1 != (TFlxFormulaErrorValue)255) return err1;

			int ALength = 0;
			int AHeight = 0;
			int AShift = -1;
			int AColumn = -1;
			int ASheet = -1;
			ExcelFile AEf = null;

			if (AValue != null && BValue != null)
			{
				// Both corners must share the same ExcelFile instance and the same FireMethod, or
				// the result is ErrRef. Each size is the absolute corner difference plus one, so
				// GetterRole 2 to 5 gives ALength 4.
				if ((object)AValue.Defaulto != (object)BValue.Defaulto || AValue.FireMethod != BValue.FireMethod)
					return TFlxFormulaErrorValue.ErrRef;

				ALength = checked(Math.Abs(AValue.GetterRole - BValue.GetterRole) + 1);
				AHeight = checked(Math.Abs(AValue.Scrollable - BValue.Scrollable) + 1);
				AShift = Math.Min(AValue.GetterRole, BValue.GetterRole);
				AColumn = Math.Min(AValue.Scrollable, BValue.Scrollable);
				ASheet = AValue.FireMethod;
				AEf = AValue.Defaulto;
			}

			// An array operand's dimensions replace any range sizes. Its positions stay -1 and its
			// file stays null, which GetSoundEx never uses because it reads the array instead.
			if (AMem != null)
			{
				ALength = AMem.GetLength(0);
				AHeight = AMem.GetLength(1);
			}

			TCellRef value1, value2; object[,] value;
			TFlxFormulaErrorValue err2 = TParsedToken.SetFontFamily(f, clr, prevCulture, local, out value1, out value2, out value, TFlxFormulaErrorValue.ErrValue, true);
			if (err2 != (TFlxFormulaErrorValue)255) return err2;

			int valueLength = 0;
			int valueHeight = 0;
			int valueShift = -1;
			int valueColumn = -1;
			int valueSheet = -1;
			ExcelFile valueEf = null;

			if (value1 != null && value2 != null)
			{
				if ((object)value1.Defaulto != (object)value2.Defaulto || value1.FireMethod != value2.FireMethod)
					return TFlxFormulaErrorValue.ErrRef;

				valueHeight = checked(Math.Abs(value1.Scrollable - value2.Scrollable) + 1);
				valueLength = checked(Math.Abs(value1.GetterRole - value2.GetterRole) + 1);
				valueShift = Math.Min(value1.GetterRole, value2.GetterRole);
				valueColumn = Math.Min(value1.Scrollable, value2.Scrollable);
				valueSheet = value1.FireMethod;
				valueEf = value1.Defaulto;
			}

			if (value != null)
			{
				valueLength = value.GetLength(0);
				valueHeight = value.GetLength(1);
			}


			// The second operand fetched is valueLength by valueHeight and the first is ALength by
			// AHeight, so valueHeight must equal ALength. For example, 2 by 3 times 3 by 4 gives a
			// 2 by 4 result. When neither fetch yields a range or an array, every size is 0 and
			// this returns ErrValue.
			if (valueHeight != ALength || valueLength <= 0 || AHeight <= 0)
				return TFlxFormulaErrorValue.ErrValue;

			object[,] ret = new object[valueLength, AHeight];


			for (int i = 0; i < valueLength; i++)
				for (int j = 0; j < AHeight; j++)
				{
					object sum1 = ReadTypeSpec(i, j, valueHeight, valueEf, valueSheet, valueShift, valueColumn, value, AEf, ASheet, AShift, AColumn, AMem, prevCulture, local);
					if (!(sum1 is double)) return sum1;
					ret[i, j] = (double)sum1;
				}

			return TParsedToken.SetFullName(ret);
		}

		[return:Alias("TFormulaValue")]
		private static object ReadTypeSpec(int Length, int JLength, int Height, ExcelFile PropName,
			int ValueSheet, int ValueShift, int ValueColumn, [Alias("Object", "TSingleFormulaValue")]object[,]value,
			ExcelFile PropValue, int ASheet, int AShift, int AColumn,
			[Alias("Object", "TSingleFormulaValue")]object[,] TablePropValue, TEvalState prevCulture, TEvaluationId local)
		{
			// Computes one result cell as the sum over K of value(Length, K) times A(K, JLength).
			// The first error item found is returned, and any other non-number item gives
			// ErrValue.
			double ret = 0;
			for(int K = 0; K < Height; K++)
			{
				object eValue = GetSoundEx(PropName, ValueSheet, ValueShift, ValueColumn, value, Length, K, prevCulture, local);
				if (eValue is TFlxFormulaErrorValue) return eValue;
				if (!(eValue is double)) return TFlxFormulaErrorValue.ErrValue;

				object eA = GetSoundEx(PropValue, ASheet, AShift, AColumn, TablePropValue, K, JLength, prevCulture, local);
				if (eA is TFlxFormulaErrorValue) return eA;
				if (!(eA is double)) return TFlxFormulaErrorValue.ErrValue;

				ret = ret + (double)eValue * (double)eA;
			}
			
			return ret;
		}


		private static object GetSoundEx(ExcelFile s, int RowOffset, int ColumnOffset, int SheetOffset, object[,] Mask, int i, int j, TEvalState prevCulture, TEvaluationId local)
		{
            // Despite the parameter names, Adjust receives the first int unchanged, and i and j
            // are added to the operand's minimum GetterRole and Scrollable. The checked block
            // makes those sums throw on overflow.
            if (Mask == null) return checked(s.Adjust(RowOffset, ColumnOffset + i, SheetOffset + j, -1, prevCulture, local));
			return Mask[i, j];
		}
	}
}
