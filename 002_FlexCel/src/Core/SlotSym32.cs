/*
 * Fills a rows×columns array with random numbers between a lower bound (from) and an upper bound
 * (mult), reading up to five arguments from the last back to the first: a whole-number flag, mult,
 * from, the column count and the row count. The flag and both bounds may each be an array, whose
 * element for each result cell is read in place of the scalar, and an element that cannot be read
 * gives #N/A in that cell. One Random held by the token produces every value.
 */
using System;

namespace FlexCel.Core
{

	internal class SlotSym32: TFunctionToken
	{
		/// <summary>
		/// One generator per token instance, shared by all cells of every evaluation of it.
		/// </summary>
		private readonly Random Rnd = new Random();

		internal SlotSym32(int INIT_NUM_SIZE, TParsedTokenKind activePane, TFunctionAndCache evaluatorList)
			:
			base(INIT_NUM_SIZE, activePane, evaluatorList)
		{

		}

		internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context, TRangeAggregator castTask, TEvalState stopOption, TEvaluationId mode)
		{
			bool intOutput = false;
			object[,] topValuesMat = null;
			if (FArgCount >= 5)
			{
				object eTopValues = args.EvaluateNext(context, stopOption, mode);
				if (eTopValues is TFlxFormulaErrorValue) return eTopValues;
				// The flag is either an array, read per cell below, or a single value converted
				// into intOutput.
				if (!(eTopValues is ServiceAdded) && !TParsedToken.IsBaseProperty(eTopValues, out topValuesMat) && !TParsedToken.UpdateSeats(eTopValues, out intOutput)) return TFlxFormulaErrorValue.ErrValue;
			}

			double mult = 1;
			object[,] multMat = null;
			if (FArgCount>=4)
			{
				object eMult = args.EvaluateNext(context, stopOption, mode);
				if (eMult is TFlxFormulaErrorValue) return eMult;
				if (!(eMult is ServiceAdded) && !TParsedToken.IsBaseProperty(eMult, out multMat) && !TParsedToken.Whitespace(eMult, out mult, context.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

			double from = 0;
			object[,] fromMat = null;
			if (FArgCount >= 3)
			{
				object eFrom = args.EvaluateNext(context, stopOption, mode);
				if (eFrom is TFlxFormulaErrorValue) return eFrom;
				if (!(eFrom is ServiceAdded) && !TParsedToken.IsBaseProperty(eFrom, out fromMat) && !TParsedToken.Whitespace(eFrom, out from, context.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

			// This checks only the scalar bounds. Array bounds are checked for each cell
			// below.
			if (fromMat == null && multMat == null && from > mult) return TFlxFormulaErrorValue.ErrValue;

			if (intOutput)
			{
				// In whole-number mode scalar bounds must be integers, e.g. 1.5 fails.
				if (Math.Round(from) != from || Math.Round(mult) != mult) return TFlxFormulaErrorValue.ErrValue;
			}

			int xLen = 1;
			if (FArgCount >= 2)
			{
				object eColumns = args.EvaluateNext(context, stopOption, mode);
				if (eColumns is TFlxFormulaErrorValue) return eColumns;
				if (!(eColumns is ServiceAdded))
				{
					if (!TParsedToken.SpecTestSub(eColumns, out xLen, out TFlxFormulaErrorValue ffe)) return ffe;
					if (xLen < 1) return TFlxFormulaErrorValue.ErrValue;
				}
			}

			int yLen = 1;
			if (FArgCount >= 1)
			{
				object eRows = args.EvaluateNext(context, stopOption, mode);
				if (eRows is TFlxFormulaErrorValue) return eRows;
				if (!(eRows is ServiceAdded))
				{
					if (!TParsedToken.SpecTestSub(eRows, out yLen, out TFlxFormulaErrorValue ffe)) return ffe;

					if (yLen < 1) return TFlxFormulaErrorValue.ErrValue;
				}
			}

			// Rows and columns default to 1, giving a single-cell array.
			object[,] ret = new object[yLen, xLen];
			for (int i = 0; i < yLen; i++)
				for (int j = 0; j < xLen; j++)
				{
					// Array arguments overwrite intOutput, from and mult for this cell, and the
					// first one that cannot be read decides the #N/A.
					if (topValuesMat != null && !TParsedToken.UpdateSeats(TParsedToken.EnumDiff(topValuesMat, i, j), out intOutput)) ret[i, j] = TFlxFormulaErrorValue.ErrNA;
					else if (fromMat != null && !TParsedToken.Whitespace(TParsedToken.EnumDiff(fromMat, i, j), out from, context.Dates1904)) ret[i, j] = TFlxFormulaErrorValue.ErrNA;
					else if (multMat != null && !TParsedToken.Whitespace(TParsedToken.EnumDiff(multMat, i, j), out mult, context.Dates1904)) ret[i, j] = TFlxFormulaErrorValue.ErrNA;
					else if (from > mult) ret[i, j] = TFlxFormulaErrorValue.ErrValue;
					else
					{
						if (intOutput)
						{
							if (Math.Round(from) != from || Math.Round(mult) != mult)
							{
								ret[i, j] = TFlxFormulaErrorValue.ErrValue;
								continue;
							}
						}

						// Whole-number mode widens the span by one and floors, so from 1 and mult
						// 6 give 1..6 with equal odds; otherwise the value lies in [from, mult).
						double v = intOutput ? Math.Floor(from + Rnd.NextDouble() * (mult - from + 1)) : from + Rnd.NextDouble() * (mult - from);

						ret[i, j] = v;
						// Keeps the stored result inside [from, mult].
						if (v < from) ret[i, j] = from;
						if (v > mult) ret[i, j] = mult;
					}
				}

			return ret;
		}
	}
}
