/*
 * Applies a ScriptBundle to each column (SystemInit) or each row (AXmlParser) of a range or array
 * and collects one value per slice. ColorJob.Evaluate reads the bundle, then the source, and sizes
 * a single-row or single-column result through Rebuild. For each slice it builds the slice with
 * Compensate, passes it to NullSafeTrim, resolves the bundle and stores the answer with
 * GetPointer. A bundle result that is still an array makes the whole call return ErrCalc.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal abstract class ColorJob: TFunctionToken
	{
		protected abstract object[,] Rebuild(int height, int width);
		protected abstract object Compensate(TFormulaCellContext source, TEvalState cnvHyper, TEvaluationId ge, TCellRef me, TCellRef setter, object[,] srcVal, int variant);
		protected abstract void GetPointer(object[,] ret, int p, object val);

		internal ColorJob(int minVersion, TParsedTokenKind trace, TFunctionAndCache sparklyPinata)
			:base(minVersion, trace, sparklyPinata)
		{
		}

		internal override object Evaluate(TParsedTokenList start, TFormulaCellContext sink, TRangeAggregator currentSlice, TEvalState cnvHyper, TEvaluationId ge)
		{
			ScriptBundle src = start.EvaluateNext(sink, cnvHyper, ge) as ScriptBundle;
			if (src == null) return TFlxFormulaErrorValue.ErrValue;

			object[,] val;
			TCellRef me; TCellRef setter;
			TFlxFormulaErrorValue result = TParsedToken.GetStackValue(start, sink, cnvHyper, ge, out me, out setter, out val, TFlxFormulaErrorValue.ErrRef, true, true, false);
			if (result != (TFlxFormulaErrorValue)255) return result;

			int start_row, start_col;
			object resultResult;
			// Yields the source row and column counts handed to Rebuild, or the result to return
			// when it fails.
			if (!TParsedToken.IsInReplace2(me, setter, val, out start_row, out start_col, out resultResult))return resultResult;

			object[,] ret = Rebuild(start_row, start_col);

			// q is the length of the result's non-unit dimension, so SystemInit on a 4x3 source
			// gives a 1x3 result and q = 3; a 1x1 result gives q = 1.
			int q = ret.GetLength(0) == 1 ? ret.GetLength(1) : ret.GetLength(0);
			for (int i = 0; i < q; i++)
			{
				GetCommand[] copt = new GetCommand[1];
				// The slice is the single GetCommand entry passed to NullSafeTrim before the
				// bundle is resolved.
				copt[0] = new GetCommand(null, Compensate(sink, cnvHyper, ge, me, setter, val, i));
				cnvHyper.VersionField.NullSafeTrim(copt);
				try
				{
					object r = TParsedToken.Answer(src.ResolvePrefix(sink, currentSlice, cnvHyper, ge));

					// A value still an array after Answer ends the whole evaluation with ErrCalc,
					// discarding slots already filled.
					if (r is object[,]) return TFlxFormulaErrorValue.ErrCalc;


					GetPointer(ret, i, r);
				}
				finally
				{
					// Being in finally, GetSessionID is paired with NullSafeTrim also on the early
					// ErrCalc return.
					cnvHyper.VersionField.GetSessionID();
				}
			}

			return ret;
		}

	}

	internal sealed class SystemInit: ColorJob
	{
		internal SystemInit(int minVersion, TParsedTokenKind trace, TFunctionAndCache sparklyPinata)
			:base(minVersion, trace, sparklyPinata)
		{
		}
		protected override object[,] Rebuild(int height, int width)
		{
			// One output cell per source column; the height is not needed.
			return new object[1, width];
		}

		protected override object Compensate(TFormulaCellContext source, TEvalState cnvHyper, TEvaluationId ge, TCellRef me, TCellRef setter, object[,] srcVal, int p)
		{
			// Array source: copies column p into an N x 1 array.
			if (srcVal != null)
			{
				object[,] myVal = new object[srcVal.GetLength(0), 1];
				for (int i = 0; i < srcVal.GetLength(0); i++)
				{
					myVal[i, 0] = srcVal[i, p];
				}

				return myVal;
			}

			// Reference source: reads rows me to setter of column me.Scrollable + p, so rows 2 to
			// 5 give a 4x1 slice.
			object[,] valRow = new object[setter.GetterRole - me.GetterRole + 1, 1];
			for (int i = 0; i < valRow.GetLength(0); i++)
			{
				object crap = me.Defaulto.Adjust(me.FireMethod, me.GetterRole + i, me.Scrollable + p, -1, cnvHyper, ge);
				valRow[i, 0] = crap;
			}

			return valRow;
		}

		protected override void GetPointer(object[,] ret, int p, object val)
		{
			// Slice p's result goes to column p of the single output row.
			ret[0, p] = val;
		}

	}

	internal sealed class AXmlParser: ColorJob
	{
		internal AXmlParser(int minVersion, TParsedTokenKind trace, TFunctionAndCache sparklyPinata)
			:base(minVersion, trace, sparklyPinata)
		{
		}
		protected override object[,] Rebuild(int height, int width)
		{
			// One output cell per source row; the width is not needed.
			return new object[height, 1];
		}

		protected override object Compensate(TFormulaCellContext source, TEvalState cnvHyper, TEvaluationId ge, TCellRef me, TCellRef setter, object[,] srcVal, int p)
		{
			// Array source: copies row p into a 1 x N array.
			if (srcVal != null)
			{
				object[,] myVal = new object[1, srcVal.GetLength(1)];
				for (int i = 0; i < srcVal.GetLength(1); i++)
				{
					myVal[0, i] = srcVal[p, i];
				}

				return myVal;
			}

			// Reference source: reads columns me to setter of row me.GetterRole + p.
			object[,] valRow = new object[1, setter.Scrollable - me.Scrollable + 1];
			for (int i = 0; i < valRow.GetLength(1); i++)
			{
				object crap = me.Defaulto.Adjust(me.FireMethod, me.GetterRole + p, me.Scrollable + i, -1, cnvHyper, ge);
				valRow[0, i] = crap;
			}

			return valRow;
		}

		protected override void GetPointer(object[,] ret, int p, object val)
		{
			// Slice p's result goes to row p of the single output column.
			ret[p, 0] = val;
		}
	}
}
