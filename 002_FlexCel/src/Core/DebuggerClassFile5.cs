/*
 * Builds arrays for two functions. WidgetId grows a range or array to a requested row and column
 * count, copying the source into the top-left corner and filling the new cells with a padding
 * value that defaults to #N/A. BranchesSample builds a fresh array by resolving a ScriptBundle
 * once per cell with that cell's 1-based row and column numbers. Both read their arguments one by
 * one through EvaluateNext and return a formula error as soon as one argument fails.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class WidgetId: TFunctionToken
	{
		internal WidgetId(int minVersion, TParsedTokenKind trace, TFunctionAndCache sparklyPinata)
			:base(minVersion, trace, sparklyPinata)
		{
		}
		internal override object Evaluate(TParsedTokenList start, TFormulaCellContext sink, TRangeAggregator currentSlice, TEvalState cnvHyper, TEvaluationId ge)
		{
			// The padding value is read only with four or more arguments; it is stored as it
			// comes, so even an error value becomes padding rather than the result.
			object naret = TFlxFormulaErrorValue.ErrNA;
			if (ArgCount > 3)
			{
				naret = start.EvaluateNext(sink, cnvHyper, ge);
			}

			bool widthIsData = false;
			int widthSrc = 0;
			// With three or more arguments the next value is the column count; TMissingArg keeps
			// the source width.
			if (ArgCount > 2)
			{
				object o1 = start.EvaluateNext(sink, cnvHyper, ge);
				if (o1 is TFlxFormulaErrorValue) return o1;

				if (!(o1 is TMissingArg))
				{
					TFlxFormulaErrorValue err;
					int intVal;
					if (!TParsedToken.SpecTestSub(o1, out intVal, out err)) return err;
					widthSrc = intVal;

					widthIsData = true;
				}
			}

			bool heightIsData = false;
			int heightSrc = 0;
			{
				// The row count is always read; TMissingArg keeps the source height.
				object o2 = start.EvaluateNext(sink, cnvHyper, ge);
				if (o2 is TFlxFormulaErrorValue) return o2;

				if (!(o2 is TMissingArg))
				{
					TFlxFormulaErrorValue err;
					int intVal;
					if (!TParsedToken.SpecTestSub(o2, out intVal, out err)) return err;
					heightSrc = intVal;

					heightIsData = true;
				}
			}

			

			object[,] val;
			TCellRef me; TCellRef setter; 
			// The source is read last, either as a reference (me, setter) or as an array (val).
			TFlxFormulaErrorValue result = TParsedToken.GetStackValue(start, sink, cnvHyper, ge, out me, out setter, out val, TFlxFormulaErrorValue.ErrRef, true, true, false);
			if (result != (TFlxFormulaErrorValue)255) return result;
		
			int width, height;
			object resultError;
			// TestRgba yields the source height and width, or the error to return.
			if (!TParsedToken.TestRgba(me, setter, val, out height, out width, out resultError, TFlxFormulaErrorValue.ErrRef)) return resultError;

			if (width <= 0 || height <= 0) return TFlxFormulaErrorValue.ErrValue;

			//some checks.
			if (!widthIsData) widthSrc = width;
			if (!heightIsData) heightSrc = height;
			// Counts may only grow the source: a 3-row source with a row count of 2 gives #VALUE.
			// Omitted counts equal the source size and always pass.
			if (width > widthSrc || height > heightSrc) return TFlxFormulaErrorValue.ErrValue;

			int ret_width = widthIsData? widthSrc : width;
			int ret_height = heightIsData? heightSrc : height;

			// Example: a 2x3 source with row count 4 and no column count gives a 4x3 result whose
			// last two rows hold the padding.
			object[,] ret = new object[ret_height, ret_width];

			if (me != null)
			{
				int row = me.GetterRole;
				int col = me.Scrollable;
				for (int r = 0; r < ret_height; r++)
					for (int c = 0; c < ret_width; c++)
					{
						// Cells inside the source size are read through me.Defaulto.Adjust, offset
						// from the reference's first cell; the others get the padding.
						if (r < height && c < width)
						{
							object node = me.Defaulto.Adjust(me.FireMethod, row + r, col + c, -1, cnvHyper, ge);
							ret[r, c] = node;
						}
						else ret[r, c] = naret;
					}
			}
			else
			{
				for (int r = 0; r < ret_height; r++)
					for (int c = 0; c < ret_width; c++)
					{
						if (r < height && c < width)
						{
							// Array sources are copied by index from val.
							object node = val[r, c];
							ret[r, c] = node;
						}
						else ret[r, c] = naret;
					}
			}

			return ret;
		}

	}

	internal sealed class BranchesSample: TFunctionToken
	{
		internal BranchesSample(int minVersion, TParsedTokenKind trace, TFunctionAndCache sparklyPinata)
			:base(minVersion, trace, sparklyPinata)
		{
		}
		internal override object Evaluate(TParsedTokenList start, TFormulaCellContext sink, TRangeAggregator currentSlice, TEvalState cnvHyper, TEvaluationId ge)
		{

			// The first value read must be a ScriptBundle, otherwise #VALUE.
			ScriptBundle me = start.EvaluateNext(sink, cnvHyper, ge) as ScriptBundle;
			if (me == null) return TFlxFormulaErrorValue.ErrValue;


			// The next value sets the second dimension of the result; a missing argument means 1,
			// and zero or a negative number means #VALUE.
			int height = 1;
			{
				object o1 = start.EvaluateNext(sink, cnvHyper, ge);
				if (o1 is TFlxFormulaErrorValue) return o1;

				if (!(o1 is TMissingArg))
				{
					TFlxFormulaErrorValue err;
					int intVal;
					if (!TParsedToken.SpecTestSub(o1, out intVal, out err)) return err;
					height = intVal;
				}
			}

			if (height <= 0) return TFlxFormulaErrorValue.ErrValue;

			// The third value sets the first dimension, with the same default and checks.
			int width = 1;
			{
				object o2 = start.EvaluateNext(sink, cnvHyper, ge);
				if (o2 is TFlxFormulaErrorValue) return o2;

				if (!(o2 is TMissingArg))
				{
					TFlxFormulaErrorValue err;
					int intVal;
					if (!TParsedToken.SpecTestSub(o2, out intVal, out err)) return err;
					width = intVal;
				}
			}

			if (width <= 0) return TFlxFormulaErrorValue.ErrValue;

			// Example: a third value of 2 and a second value of 3 give a 2x3 array.
			object[,] ret = new object[width, height];
			for (int r = 0; r < width; r++)
				for (int c = 0; c < height; c++)
				{
					// Each cell passes its 1-based position (r + 1, c + 1) as a two-entry
					// GetCommand array to NullSafeTrim before the bundle is resolved, so ret[1, 2]
					// is computed with 2 and 3.
					GetCommand[] opt = new GetCommand[2];
					opt[0] = new GetCommand(null, r + 1);
					opt[1] = new GetCommand(null, c + 1);
					cnvHyper.VersionField.NullSafeTrim(opt);
					try
					{
						// The resolved value is stored as is, without the TParsedToken.Answer step
						// that ColorJob applies.
						ret[r, c] = me.ResolvePrefix(sink, currentSlice, cnvHyper, ge);
					}
					finally
					{
						// Running in finally pairs each NullSafeTrim call with GetSessionID even
						// when ResolvePrefix throws.
						cnvHyper.VersionField.GetSessionID();
					}
				}
				
			return ret;
		}
	}
}
