/*
 * Formula function tokens, each computing one worksheet-function result from arguments taken off a
 * shared TParsedTokenList. Classes deriving from TFunctionToken read their own arguments through
 * EvaluateNext or the TParsedToken range helpers. They return a value, an object[,] array, a
 * TCellRef or a TFlxFormulaErrorValue, usually returning an argument's error as soon as it
 * appears. The ModelObject, UrlNewTarget, ModelProcessor, UserError and CharacterInput subclasses
 * override only a hook whose parameters are already doubles, longs or a single object. The range
 * helpers report success with the sentinel (TFlxFormulaErrorValue)0xff and fill either a
 * first/last TCellRef pair or an in-memory array, and the functions branch on which one came back.
 */
using System;
using FlexCel.Render;
using System.Linq.Expressions;








#pragma warning disable 1591

namespace FlexCel.Core
{
	/// <summary>
	/// Takes two arguments and returns the second value read unless it is an error, in which case
	/// the first value read takes its place; for arrays the replacement happens element by element.
	/// </summary>
	internal sealed class RootNode: TFunctionToken
	{
		internal RootNode(TParsedTokenKind rangeDowngrade, TFunctionAndCache errorExists)
			: base(2, rangeDowngrade, errorExists)
		{
		}

		internal override object Evaluate(TParsedTokenList firstUseBatch, TFormulaCellContext hostLength, TRangeAggregator iconPlacement, TEvalState inlineDescriptor, TEvaluationId driveSelector)
		{
			object val1 = firstUseBatch.EvaluateNext(hostLength, inlineDescriptor, driveSelector);
			// VerifyMatchIs returns a list position that goes back to FillProperties once both
			// values are read, and SmartBind is then called once; MoveInfo uses the same pair of
			// calls around its own reads.
			int pos = firstUseBatch.VerifyMatchIs();
			object val2 = firstUseBatch.EvaluateNext(hostLength, inlineDescriptor, driveSelector);
			firstUseBatch.FillProperties(pos);
			firstUseBatch.SmartBind();

			// Only an array second value is handled element by element. A non-array first value is
			// copied into every error slot, while an array first value supplies its own element
			// through EnumDiff at the same i, j. The array is changed in place and then returned.
			object[,] outArray = val2 as object[,];
			object[,] inArray = val1 as object[,];
			if (outArray != null)
			{
				for (int i = 0; i < outArray.GetLength(0); i++)
				{
					for (int j = 0; j < outArray.GetLength(1); j++)
					{
						if (outArray[i, j] is TFlxFormulaErrorValue)
						{
							if (inArray != null) outArray[i, j] = TParsedToken.EnumDiff(inArray, i, j);
							else outArray[i, j] = val1;
						}
					}								
				}
			}

			// A scalar error second value is replaced by the first value as a whole, which is
			// returned even if it is itself an error.
			if (val2 is TFlxFormulaErrorValue) return val1;
			return val2;

		}
	}

	/// <summary>
	/// Transposes its single range or array argument, so an R×C input becomes a C×R array wrapped
	/// by SetFullName.
	/// </summary>
	internal sealed class HtmlFeedCodec: TFunctionToken
	{
		internal HtmlFeedCodec(TParsedTokenKind videoStill, TFunctionAndCache coordsLine)
			: base(1, videoStill, coordsLine)
		{
		}

		internal override object Evaluate(TParsedTokenList uploadFromUser, TFormulaCellContext changeInfo, TRangeAggregator periodDays, TEvalState packageResolver, TEvaluationId propertySetter)
		{
			TCellRef firstAddress = null;
			TCellRef lastAddress = null;
			object[,] updatesSinceToken = null;
			// SetFontFamily fills either the first/last addresses of a range or an in-memory
			// array; any result other than the 0xff sentinel is an error and is returned at once.
			TFlxFormulaErrorValue err = TParsedToken.SetFontFamily(uploadFromUser, changeInfo, packageResolver, propertySetter, out firstAddress, out lastAddress, out updatesSinceToken, TFlxFormulaErrorValue.ErrValue, true);
			if (err != (TFlxFormulaErrorValue)(0xff)) return err;
			if (firstAddress != null)
			{
				// A range whose ends have different Defaulto objects or different FireMethod
				// values yields ErrRef.
				if (!ReferenceEquals(firstAddress.Defaulto, lastAddress.Defaulto) || firstAddress.FireMethod != lastAddress.FireMethod) return TFlxFormulaErrorValue.ErrRef;

				// A range input is rejected with ErrValue when the cell context's OnDispose flag
				// is false; array inputs skip this check.
				if (!changeInfo.OnDispose) return TFlxFormulaErrorValue.ErrValue;

				// GetterRole serves as the row and Scrollable as the column, matching the r and c
				// locals, and res swaps them. Example: rows 2..3 and columns 5..7 give a 3×2
				// array, and the cell at row 3, column 5 lands at res[0, 1].
				object[,] res = new object[lastAddress.Scrollable - firstAddress.Scrollable + 1, lastAddress.GetterRole - firstAddress.GetterRole + 1];
				for (int r = firstAddress.GetterRole; r <= lastAddress.GetterRole; r++)
				{
					for (int c = firstAddress.Scrollable; c <= lastAddress.Scrollable; c++)
					{
						res[c - firstAddress.Scrollable, r - firstAddress.GetterRole] = firstAddress.Defaulto.Adjust(firstAddress.FireMethod, r, c, -1, packageResolver, propertySetter);
						// StateDef is checked after every cell read; once it is set, the whole
						// result is dropped and ErrNA is returned instead of a partial array.
						if (packageResolver.StateDef) return TFlxFormulaErrorValue.ErrNA;
					}
				}
				return TParsedToken.SetFullName(res);
			}

			if (updatesSinceToken != null)
			{
				// Plain transpose of the array: element [r, c] moves to [c, r], so a 1×4 row
				// becomes a 4×1 column.
				object[,] coords = new object[updatesSinceToken.GetLength(1), updatesSinceToken.GetLength(0)];
				for (int r = 0; r < updatesSinceToken.GetLength(0); r++)
				{
					for (int c = 0; c < updatesSinceToken.GetLength(1); c++)
					{
						coords[c, r] = updatesSinceToken[r, c];
					}
				}
				return TParsedToken.SetFullName(coords);
			}
			// Neither a range nor an array came back, so the result is ErrRef.
			return TFlxFormulaErrorValue.ErrRef;
		}
	}

	/// <summary>
	/// Two-argument rounding to a multiple: alpha[1] is the number and alpha[0] the multiple, and
	/// both go to TestDropDups.
	/// </summary>
	internal sealed class PointerType: ModelObject
	{
		internal PointerType(TParsedTokenKind joinContext, TFunctionAndCache sharePosition)
			: base(2, joinContext, sharePosition)
		{
		}

		protected override object GetExpression(double[] alpha, bool anyOutput)
		{
			double dividend = alpha[0];
			double divisor = alpha[1];
			// A positive number with a negative multiple is rejected with ErrNum; every other sign
			// combination continues.
			if (divisor > 0.0 && dividend < 0.0) return TFlxFormulaErrorValue.ErrNum;

			if (dividend == 0.0) return 0; //Podria dar -0.0 y eso me va a romper la division.

			// Past the zero check, dividend <= 0 holds only for a negative multiple, and that
			// makes TestDropDups round the magnitude away from zero even for a negative number.
			return TestDropDups(dividend, divisor, dividend <= 0); 
		}


        /// <summary>
        /// Rounds pointDB to a multiple of |disposeFlag| and keeps the sign of pointDB. The
        /// magnitude moves away from zero when roundUp is set (diskLocation is true or pointDB is
        /// positive) and toward zero otherwise. So 7 with multiple 2 gives 8, and -7 with multiple
        /// 2 and diskLocation false gives -6. Both callers return 0 before a zero multiple can get
        /// here; the decimal division would throw DivideByZeroException on it.
        /// </summary>
        public static double TestDropDups(double disposeFlag, double pointDB, bool diskLocation)
        {
            bool roundUp = diskLocation || pointDB > 0.0;
            double evictPerc = Math.Abs(disposeFlag);

            // Numbers with a magnitude between 1e-20 and 1e20 are rounded in decimal, so multiples
            // of decimal fractions such as 0.1 avoid binary rounding error. Numbers outside that
            // band, including zero, use the double formula below.
            if (pointDB > -1e20 && pointDB < 1e20)
            {
                if (pointDB > 1e-20 || pointDB < -1e-20)
                {
                    decimal dividend = Convert.ToDecimal(pointDB);
                    decimal divisor = Convert.ToDecimal(evictPerc);
                    // Dividing by the negated multiple flips the sign, so Floor on the negative
                    // quotient grows the magnitude and Ceiling shrinks it. Multiplying by -divisor
                    // and the original sign then restores the signed result. Trace for 7 and 2
                    // with roundUp: 7 / -2 = -3.5, Floor gives -4, times -2 is 8, times Sign 1 is
                    // 8.
                    return Convert.ToDouble((roundUp ? Math.Floor(Math.Abs(dividend) / -divisor) : Math.Ceiling(Math.Abs(dividend) / -divisor)) * -divisor * Math.Sign(dividend));
                }
            }
            // Same formula in double; when pointDB is 0 the product is 0 because Math.Sign(0) is
            // 0.
            return (roundUp ? Math.Floor(Math.Abs(pointDB) / -evictPerc) : Math.Ceiling(Math.Abs(pointDB) / -evictPerc)) * -evictPerc * Math.Sign(pointDB);
        }
	}

	/// <summary>
	/// Rounding with one to three arguments, sharing TestDropDups with PointerType; the number
	/// always sits in the last array slot.
	/// </summary>
	internal sealed class BufferManager : UrlNewTarget
	{
		internal BufferManager(int unwatchAll, TParsedTokenKind applySimNames, TFunctionAndCache exitTimeUtc)
			: base(unwatchAll, applySimNames, exitTimeUtc)
		{
		}


		protected override object GetExpression(double[] cctx, bool chatty)
		{
			double range;
			double evictPerc = 1.0;
			bool roundUp = false;
			// With three values, cctx[0] is the mode flag, cctx[1] the multiple and cctx[2] the
			// number; with two, cctx[0] is the multiple. With one, only the number is present, the
			// multiple defaults to 1 and the flag to false.
			if (cctx.Length > 2)
			{
				range = cctx[2];
				evictPerc = cctx[1];
				// The flag matters only for negative numbers, since TestDropDups rounds positive
				// ones away from zero anyway: -7 with multiple 2 gives -6 when the flag is 0 and
				// -8 when it is nonzero.
				roundUp = cctx[0] != 0.0;
			}
			else if (cctx.Length > 1)
			{
				range = cctx[1];
				evictPerc = cctx[0];
			}
			else
			{
				range = cctx[0];
			}
			if (evictPerc == 0.0) return 0; //This could give -0.0 and that would break the division.
			// A zero number returns 0 without reaching TestDropDups.
			if (range == 0) return 0;

			return PointerType.TestDropDups(evictPerc, range, roundUp);

		}

	}

	/// <summary>
	/// Declares zero arguments and ignores every parameter, returning the double constant π.
	/// </summary>
	internal sealed class TemplateFile: TFunctionToken
	{
		internal TemplateFile(TParsedTokenKind xindex, TFunctionAndCache dependencies)
			: base(0, xindex, dependencies)
		{
		}

		internal override object Evaluate(TParsedTokenList httpSession, TFormulaCellContext segmentIndex, TRangeAggregator mOctave, TEvalState allocation, TEvaluationId lengthValue)
		{
			return Math.PI; //math.pi
		}
	}

	/// <summary>
	/// Counts combinations from two longs: returns ErrNum when the first is smaller than the
	/// second, and otherwise the binomial coefficient from AddImport.
	/// </summary>
	internal sealed class SpecialPath: ModelProcessor
	{
		internal SpecialPath(TParsedTokenKind descriptor, TFunctionAndCache tempos)
			: base(descriptor, tempos)
		{
		}

		protected override object AddSchema(long OnLeft, long StartCm)
		{
			if (OnLeft < StartCm) return TFlxFormulaErrorValue.ErrNum;
			return AddImport(OnLeft, StartCm);
		}


		/// <summary>
		/// Computes C(n, k) as the product of (m + i) / i for i = 1..s, where m is the larger of
		/// Auditing and StackCount - Auditing and s the smaller. Equal arguments or a zero second
		/// argument give 1 directly.
		/// </summary>
		internal static double AddImport(long StackCount, long Auditing)
		{
			if (StackCount == Auditing || Auditing == 0) return 1.0;
			long min; long substract;
			if (Auditing < StackCount - Auditing)
			{
				min = StackCount - Auditing;
				substract = Auditing;
			}
			else
			{
				min = Auditing;
				substract = StackCount - Auditing;
			}

			// rez starts at the i = 1 term. Trace for 5 and 2: min = 3, substract = 2, rez = 4,
			// then i = 2 gives 4·5/2 = 10.
			double rez = min + 1;
			for (long i = 2; i <= substract; i++)
			{
				// Multiplying before dividing keeps each step equal to C(min + i, i), so it stays
				// a whole number while the double can hold it exactly. The checked addition throws
				// OverflowException if min + i leaves the long range.
				rez =  (rez * checked(min + i)) / i;
				// Once the double overflows to infinity the loop stops and returns it instead of
				// multiplying further.
				if (Double.IsNaN(rez) || Double.IsInfinity(rez)) return rez;
			}

			return rez;
		}
	}

	/// <summary>
	/// Raises the first long to the power of the second through Math.Pow, so the result is a double
	/// and overly large results become infinity rather than throwing.
	/// </summary>
	internal sealed class Startup: ModelProcessor
	{
		internal Startup(TParsedTokenKind wayToken, TFunctionAndCache editToken)
			: base(wayToken, editToken)
		{
		}

		protected override object AddSchema(long thisOffsetX, long offsetMappings)
		{
			return Math.Pow((double)thisOffsetX, offsetMappings); 
		}
	}

	/// <summary>
	/// Returns Math.Atan of the argument, in radians within (-π/2, π/2).
	/// </summary>
	internal sealed class TwistEffect: UserError
	{
		internal TwistEffect(TParsedTokenKind pendingNode, TFunctionAndCache phoneField)
			: base(pendingNode, phoneField)
		{
		}

		protected override object GetScriptSite(double UserNamePath, bool mapPoint)
		{
            return Math.Atan(UserNamePath); 
		}

	}

	/// <summary>
	/// Computes ln(x + √(1 + x²)), the inverse hyperbolic sine; x = 0 gives 0, and x = 0.75 gives
	/// ln 2 because 0.75 + 1.25 = 2.
	/// </summary>
	internal sealed class SqliteDialect: UserError
	{
		internal SqliteDialect(TParsedTokenKind ervLogLimit, TFunctionAndCache pageHtml)
			: base(ervLogLimit, pageHtml)
		{
		}

		protected override object GetScriptSite(double XhrBuffer, bool ormMetadata)
		{
            return Math.Log(XhrBuffer + Math.Sqrt(1.0 + XhrBuffer * XhrBuffer));
		}

	}

	internal sealed class ParentMenuAuto: UserError
	{
		internal ParentMenuAuto(TParsedTokenKind VsCount, TFunctionAndCache semanticFormat)
			: base(VsCount, semanticFormat)
		{
		}

		protected override object GetScriptSite(double ctorInfo, bool phoneCountryCode)
		{
			// atanh(x) = ½·ln((1+x)/(1-x)). At |x| = 1 the logarithm gives an infinity, and above
			// 1 it gives NaN, so those inputs return #NUM!.
			if (Math.Abs(ctorInfo) >= 1) return TFlxFormulaErrorValue.ErrNum;
			// Taking two logarithms avoids forming the quotient; x = 0.5 gives (ln 1.5 − ln 0.5)/2
			// = ln 3 / 2 ≈ 0.549.
			return (Math.Log(1.0 + ctorInfo) - Math.Log(1.0 - ctorInfo)) / 2.0;

		}
	}

	/// <summary>
	/// Computes ½·ln((1+x)/(x−1)), the inverse hyperbolic cotangent, which needs |x| &gt; 1. At x =
	/// 1 the quotient divides by zero and at x = -1 it is ln 0, so both edges are rejected with
	/// ErrNum along with the interior. Example: x = 3 gives ln(4/2)/2 ≈ 0.347.
	/// </summary>
	internal sealed class ReadPage: UserError
	{
		internal ReadPage(TParsedTokenKind xlList, TFunctionAndCache oauthUrl)
			: base(xlList, oauthUrl)
		{
		}

		protected override object GetScriptSite(double ccgValues, bool spaceString)
		{
			if (Math.Abs(ccgValues) <= 1) return TFlxFormulaErrorValue.ErrNum;
			return Math.Log((1.0 + ccgValues) / (ccgValues - 1)) / 2.0;
		}
	}

	/// <summary>
	/// Hyperbolic secant, 2/(eˣ + e⁻ˣ); for large |x| one exponential overflows to infinity and the
	/// result becomes 0 rather than an error.
	/// </summary>
	internal sealed class Forwarder: UserError
	{
		internal Forwarder(TParsedTokenKind blackList, TFunctionAndCache delegateType)
			: base(blackList, delegateType)
		{
		}

		protected override object GetScriptSite(double nextPathExcluded, bool mConnection)
		{
			double t1 = Math.Exp(nextPathExcluded);
			double t2 = Math.Exp(-nextPathExcluded);
			if (t1 + t2 == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return 2.0 / (t1 + t2); 
		}
	}

	/// <summary>
	/// Cosecant, the reciprocal of Math.Sin, returning ErrDiv0 when the sine is exactly zero, as at
	/// x = 0.
	/// </summary>
	internal sealed class EFunction: UserError
	{
		internal EFunction(TParsedTokenKind unitTarget, TFunctionAndCache threadIDs)
			: base(unitTarget, threadIDs)
		{
		}

		protected override object GetScriptSite(double url, bool UrlCase)
		{
			double ccc = Math.Sin(url);
			if (ccc == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return 1.0 / ccc; 
		}

	}

	/// <summary>
	/// Converts a serial date number to its calendar year through FlxDateTime.FromOADate, passing
	/// the flag along, and returns the year as a double.
	/// </summary>
	internal sealed class MvxImage: UserError
	{
		internal MvxImage(TParsedTokenKind publicLog, TFunctionAndCache nSource)
			: base(publicLog, nSource)
		{
		}

		protected override object GetScriptSite(double parsed, bool enabled)
		{
            return (double)FlxDateTime.FromOADate(parsed, enabled).Year;
		}
	}

	/// <summary>
	/// Maps each of eight error values to a number from 1 to 8, for example ErrNum to 6; a
	/// non-error input, or any error value not among the eight, yields ErrNA.
	/// </summary>
	internal sealed class HtmlTagOutput: CharacterInput
	{
		internal HtmlTagOutput(TParsedTokenKind print, TFunctionAndCache emptyStack)
			: base(print, emptyStack)
		{
		}

		protected override object ForSourceType(object quantityResponse)
		{
			if (quantityResponse is TFlxFormulaErrorValue)
			{
				switch ((TFlxFormulaErrorValue)quantityResponse)
				{
					case TFlxFormulaErrorValue.ErrNull:
						return 1.0;
					case TFlxFormulaErrorValue.ErrDiv0:
						return 2.0;
					case TFlxFormulaErrorValue.ErrValue:
						return 3.0;
					case TFlxFormulaErrorValue.ErrRef:
						return 4.0;
					case TFlxFormulaErrorValue.ErrName:
						return 5.0;
					case TFlxFormulaErrorValue.ErrNum:
						return 6.0;
					case TFlxFormulaErrorValue.ErrNA:
						return 7.0;
					case TFlxFormulaErrorValue.ErrGettingData:
						return 8.0;
				}
			}
			return TFlxFormulaErrorValue.ErrNA;
		}
	}

	/// <summary>
	/// Runs the argument through TParsedToken.FromRgba with false and returns true when the result
	/// is anything other than a string, null included.
	/// </summary>
	internal sealed class Detail: CharacterInput
	{
		internal Detail(TParsedTokenKind continuousUpdates, TFunctionAndCache interfaceModule)
			: base(continuousUpdates, interfaceModule)
		{
		}

		protected override object ForSourceType(object pingPath)
		{
			object val = pingPath;
			val = TParsedToken.FromRgba(val, false);
			return !(val is string);
		}
	}

	/// <summary>
	/// Reports whether cells hold formulas. A single reference gives one boolean, and a two-corner
	/// area with one Defaulto and FireMethod gives a boolean array. Any other argument gives
	/// ErrName.
	/// </summary>
	internal sealed class EpochRecord: TFunctionToken
	{
		internal EpochRecord(TParsedTokenKind finalValue, TFunctionAndCache redisConfig)
			: base(1, finalValue, redisConfig)
		{
		}

		internal override object Evaluate(TParsedTokenList initialCheck, TFormulaCellContext theValue, TRangeAggregator resendCode, TEvalState type, TEvaluationId exitCode)
		{
			object address = initialCheck.CheckSetupPage(theValue, type, exitCode);
			TCellRef aref = address as TCellRef;
			if (aref != null) return NotFinalComma(aref);

			TCellRef[] grid = address as TCellRef[];
			if (grid != null && grid.Length == 2 && ReferenceEquals(grid[0].Defaulto, grid[1].Defaulto) && grid[0].FireMethod == grid[1].FireMethod) //for now combinations are not supported.
			{
				int firstInvalidAddress = grid[0].FireMethod;
				int lastInvalidAddress = grid[1].FireMethod;

				int firstRow = grid[0].GetterRole;
				int lastRow = grid[1].GetterRole;

				int firstCol = grid[0].Scrollable;
				int lastCol = grid[1].Scrollable;

				// ValidateDate adjusts the six bounds in place before the array is sized, so the
				// loops and dimensions use the adjusted values, not the raw corners.
				TParsedToken.ValidateDate(ref firstInvalidAddress, ref lastInvalidAddress, ref firstRow, ref firstCol, ref lastRow, ref lastCol);

				object[,] res = new object[lastRow - firstRow + 1, lastCol - firstCol + 1];
				// One TCellRef is reused for every cell; NotFinalComma only reads it, so changing
				// GetterRole and Scrollable between calls is enough.
				TCellRef refGrid = new TCellRef(grid[0].Defaulto, firstInvalidAddress, 0, 0);
				for (int r = firstRow; r <= lastRow; r++)
				{
					for (int c = firstCol; c <= lastCol; c++)
					{
						refGrid.GetterRole = r;
						refGrid.Scrollable = c;
						res[r - firstRow, c - firstCol] = NotFinalComma(refGrid);
					}
				}

				return res;
			}
			return TFlxFormulaErrorValue.ErrName;

		}

		/// <summary>
		/// A reference without a Defaulto counts as no formula. Otherwise the raw cell value is
		/// fetched with the xf slot set to -1 and tested for TFormula, so a cell holding a plain
		/// value gives false.
		/// </summary>
		private static object NotFinalComma(TCellRef bFile)
		{
			if (bFile.Defaulto == null) return false;
			int xf = -1;
			return bFile.Defaulto.GetCellValue(bFile.FireMethod, bFile.GetterRole, bFile.Scrollable, ref xf) is TFormula;
		}
	}

	/// <summary>
	/// Picks a cell, row, column or area out of a range or array by position. Evaluate returns
	/// values through the aggregator, while ReadResolution runs the same logic with validDate set.
	/// That path returns TCellRef objects instead and rejects array inputs.
	/// </summary>
	internal class DestinationBar: TFunctionToken //range
	{
		internal DestinationBar(int noValidate, TParsedTokenKind partNumber, TFunctionAndCache mMessage)
			: base(noValidate, partNumber, mMessage)
		{
		}

		internal override object Evaluate(TParsedTokenList immediate, TFormulaCellContext golden, TRangeAggregator datagram, TEvalState callProtection, TEvaluationId notSeries)
		{
			return IsCommandFor(immediate, golden, datagram, callProtection, ref notSeries, false);
		}

		internal override object ReadResolution(TParsedTokenList leafName, TFormulaCellContext paidKey, TEvalState systemObject, TEvaluationId handledAt)
		{
			return IsCommandFor(leafName, paidKey, ContinueType.NextPos, systemObject, ref handledAt, true);
		}

		private object IsCommandFor(TParsedTokenList providerCls, TFormulaCellContext modelRoot, TRangeAggregator parentContextId, TEvalState httpMessage, ref TEvaluationId bodyBuilder, bool validDate)
		{
			// Arguments are read in list order. With four, the first is an area number in
			// rowOffset (default 1); with three or more, the next is a column in rowSize (default
			// -1, meaning not given). Then comes a row in colOffset, which stays -1 for a
			// MongoUrl, and the range or array comes last.
			int rowOffset = 1;
			if (FArgCount > 3)
			{
				object type1 = providerCls.EvaluateNext(modelRoot, httpMessage, bodyBuilder);
				if (type1 is TFlxFormulaErrorValue) return type1;
				TFlxFormulaErrorValue err;
				if (!TParsedToken.TryHandleCut(type1, out rowOffset, out err)) return err; //error.
			}
			int rowSize = -1;
			if (FArgCount > 2)
			{
				object type2 = providerCls.EvaluateNext(modelRoot, httpMessage, bodyBuilder);
				if (type2 is TFlxFormulaErrorValue) return type2;
				TFlxFormulaErrorValue err;
				if (!TParsedToken.TryHandleCut(type2, out rowSize, out err)) return err; //error.
			}
			int colOffset = -1;
			object type3 = providerCls.EvaluateNext(modelRoot, httpMessage, bodyBuilder);
			if (type3 is TFlxFormulaErrorValue) return type3;
			TFlxFormulaErrorValue err2;
			if (!(type3 is MongoUrl) && !TParsedToken.TryHandleCut(type3, out colOffset, out err2)) return err2; //error.

			SimpleObjectC bcrr = null;
			object[,] updateAfter = null;
			// OnKeyUp reads the final argument either as a list of areas in bcrr or as an array in
			// updateAfter; anything but the 0xff sentinel is an error.
			TFlxFormulaErrorValue rangeErr = TParsedToken.OnKeyUp(providerCls, modelRoot, httpMessage, bodyBuilder, out bcrr, out updateAfter, TFlxFormulaErrorValue.ErrRef, true, true, true);
			if (rangeErr != (TFlxFormulaErrorValue)(0xff)) return rangeErr;

			if (updateAfter != null)
			{
				// An array has a single area and no reference form, so an area number other than
				// 1, or the reference path, gives ErrRef; the bitwise | evaluates both sides.
				if (!(rowOffset == 1) | validDate) return TFlxFormulaErrorValue.ErrRef;
				// With no column given, a missing row as well means the first column is used,
				// while a given row returns that whole row as a 1×n array.
				if (rowSize <= 0)
				{
					if (colOffset <= 0) rowSize = 1;
					else return this.FromResultType(updateAfter, colOffset);
				}
				// A zero or missing row with a column returns that column as an n×1 array.
				if (colOffset <= 0) return this.WithPriority(updateAfter, rowSize);
				if (colOffset > updateAfter.GetLength(0)) return TFlxFormulaErrorValue.ErrRef;
				if (rowSize > updateAfter.GetLength(1)) return TFlxFormulaErrorValue.ErrRef;
				// Both indexes are 1-based: row 2, column 1 reads updateAfter[1, 0].
				return updateAfter[colOffset - 1, rowSize - 1];
			}


			if (rowOffset < 1 || rowOffset > bcrr.Subtract) return TFlxFormulaErrorValue.ErrRef;
			// Areas are counted from the end of bcrr: with Subtract = 3, area 1 reads bcrr[2] and
			// area 3 reads bcrr[0].
			rowOffset = bcrr.Subtract - rowOffset;
			TCellRef firstAddress = bcrr[rowOffset][0];
			TCellRef lastAddress = bcrr[rowOffset][1];
			if (!ReferenceEquals(firstAddress.Defaulto, lastAddress.Defaulto) || firstAddress.FireMethod != lastAddress.FireMethod) return TFlxFormulaErrorValue.ErrRef;

			// With no column argument, a single-column area uses column 1. A multi-column area
			// must be one row, and its lone index moves to the column, so position 3 in a one-row
			// area picks its third cell.
			if (rowSize < 0)
			{
				if (firstAddress.Scrollable != lastAddress.Scrollable)
				{
					if (firstAddress.GetterRole != lastAddress.GetterRole || colOffset < 0) return TFlxFormulaErrorValue.ErrRef;
					rowSize = colOffset;
					colOffset = 1;
				}
				else rowSize = 1;
			}
			// A row that was never converted (MongoUrl) becomes 0, which keeps the full area
			// height.
			if (colOffset < 0) colOffset = 0;

			// Indexes past the area height or width give ErrRef; zero means all rows or all
			// columns.
			if (colOffset > lastAddress.GetterRole - firstAddress.GetterRole + 1) return TFlxFormulaErrorValue.ErrRef;
			if (rowSize > lastAddress.Scrollable - firstAddress.Scrollable + 1) return TFlxFormulaErrorValue.ErrRef;

			if (colOffset > 0 && rowSize > 0)
			{
				int r = firstAddress.GetterRole + colOffset - 1;
				int c = firstAddress.Scrollable + rowSize - 1;

				// With both indexes set the result is a single cell, returned as a new reference
				// for ReadResolution or as its value through Adjust.
				if (validDate) return new TCellRef(firstAddress.Defaulto, firstAddress.FireMethod, r, c);
				return firstAddress.Defaulto.Adjust(firstAddress.FireMethod, r, c, -1, httpMessage, bodyBuilder);
			}
			// Otherwise the area shrinks to one row and/or one column by moving both corners; with
			// both indexes zero the whole area is kept.
			if (colOffset > 0)
			{
				int r = firstAddress.GetterRole + colOffset - 1;
				firstAddress.GetterRole = r;
				lastAddress.GetterRole = r;
			}
			if (rowSize > 0)
			{
				int c = firstAddress.Scrollable + rowSize - 1;
				firstAddress.Scrollable = c;
				lastAddress.Scrollable = c;
			}
			if (validDate) return new TCellRef[] { firstAddress, lastAddress };
			// The values of the row, column or area are gathered by the aggregator from the
			// narrowed corners.
			return parentContextId.AddCookie(modelRoot, firstAddress.FireMethod, lastAddress.FireMethod, firstAddress.GetterRole, firstAddress.Scrollable, lastAddress.GetterRole, lastAddress.Scrollable, httpMessage, bodyBuilder);
		}


		/// <summary>
		/// Copies 1-based row baseOffset of aux into a new 1×n array; res.Length equals the column
		/// count because res has one row. Example: row 2 of a 3×4 array yields aux[1, 0..3].
		/// </summary>
		private object FromResultType(object[,] aux, int baseOffset)
		{
			if (baseOffset > aux.GetLength(0)) return TFlxFormulaErrorValue.ErrRef;
			object[,] res = new object[1, aux.GetLength(1)];
			for (int i = 0; i < res.Length; i++) res[0, i] = aux[baseOffset - 1, i];
			return res;
		}

		/// <summary>
		/// Column counterpart: copies 1-based column oldOffset into an n×1 array, or returns ErrRef
		/// when it exceeds the width.
		/// </summary>
		private object WithPriority(object[,] lOffsetRef, int oldOffset)
		{
			if (oldOffset > lOffsetRef.GetLength(1)) return TFlxFormulaErrorValue.ErrRef;
			object[,] res = new object[lOffsetRef.GetLength(0), 1];
			for (int i = 0; i < res.Length; i++) res[i, 0] = lOffsetRef[i, oldOffset - 1];
			return res;
		}


	}

	/// <summary>
	/// Finds a value's position in a lookup vector and returns the element at the same position of
	/// a result vector. With three or more arguments the result vector is read first and the lookup
	/// vector second. With two, one range or array supplies both, split by AllTriggers or
	/// EmitAddressOf.
	/// </summary>
	internal class OptionalAssign: TFunctionToken
	{
		internal OptionalAssign(int Keys, TParsedTokenKind Executing, TFunctionAndCache pxyIn)
			: base(Keys, Executing, pxyIn)
		{
		}

		internal override object Evaluate(TParsedTokenList generateMap, TFormulaCellContext sizeRange, TRangeAggregator startHandling, TEvalState timeoutValue, TEvaluationId argsModel)
		{

			TCellRef firstAddress = null;
			TCellRef lastAddress = null;
			object[,] offsetRef = null;
			if (FArgCount > 2)
			{
				TFlxFormulaErrorValue err = TParsedToken.SetFontFamily(generateMap, sizeRange, timeoutValue, argsModel, out firstAddress, out lastAddress, out offsetRef, TFlxFormulaErrorValue.ErrNA, true);
				if (err != (TFlxFormulaErrorValue)(0xff)) return err;

				if (firstAddress != null)
				{
					// A result range whose ends differ in Defaulto or FireMethod gives ErrValue.
					if (!ReferenceEquals(firstAddress.Defaulto, lastAddress.Defaulto) || firstAddress.FireMethod != lastAddress.FireMethod) return TFlxFormulaErrorValue.ErrValue;
				}
			}

			TCellRef origFirstAddress = null;
			TCellRef origLastAddress = null;
			object[,] origOffsetRef = null;
			TFlxFormulaErrorValue origErr = TParsedToken.SetFontFamily(generateMap, sizeRange, timeoutValue, argsModel, out origFirstAddress, out origLastAddress, out origOffsetRef, TFlxFormulaErrorValue.ErrNA, true);
			if (origErr != (TFlxFormulaErrorValue)(0xff)) return origErr;

			if (origFirstAddress != null)
			{
				if (!ReferenceEquals(origFirstAddress.Defaulto, origLastAddress.Defaulto) || origFirstAddress.FireMethod != origLastAddress.FireMethod) return TFlxFormulaErrorValue.ErrValue;
			}
			// Only the two-argument form splits its single source, and it does so before the
			// lookup value itself is evaluated below.
			if (FArgCount <= 2)
			{
				AllTriggers(ref origOffsetRef, ref offsetRef);
				EmitAddressOf(ref origFirstAddress, ref origLastAddress, ref firstAddress, ref lastAddress);	
			}

			object subOrd = generateMap.EvaluateNext(sizeRange, timeoutValue, argsModel);
			if (subOrd is TFlxFormulaErrorValue) return subOrd;

			object val = null;
			if (origOffsetRef != null)
			{ 
				// The search runs on the array or on the sheet cells, with the literal 1 passed to
				// both helpers; any result that is not an int becomes ErrValue.
				val = AsyncSemaphore.CopyTo(origOffsetRef, subOrd, 1, sizeRange.Dates1904);
			}
			else
			{ 
				val = AsyncSemaphore.SetEllipsize(origFirstAddress.Defaulto, origFirstAddress.FireMethod, origFirstAddress.GetterRole, origFirstAddress.Scrollable, origLastAddress.GetterRole, origLastAddress.Scrollable, subOrd, 1, timeoutValue, argsModel, true);
			}

			if (val is TFlxFormulaErrorValue) return val;
			if (!(val is int)) return TFlxFormulaErrorValue.ErrValue;
			// The found position is 1-based and becomes 0-based here.
			int pos = (int)val - 1;

			if (offsetRef != null)
			{
				bool vecIsRow = false;
				int maxLength = offsetRef.GetLength(0);
				// A result array with at most one row is read as a row vector; a taller one must
				// have exactly one column or ErrNA is returned.
				if (maxLength <= 1) 
				{
					maxLength = offsetRef.GetLength(1);
					vecIsRow = true;
				}
				else if (offsetRef.GetLength(1) != 1) 
				{
					return TFlxFormulaErrorValue.ErrNA;
				}

				// A position outside the vector gives ErrNA, for example pos 3 on a 1×3 row.
				if (pos < 0 || pos >= maxLength) return TFlxFormulaErrorValue.ErrNA;
				if (vecIsRow) return offsetRef[0, pos];
				return offsetRef[pos, 0];
			}

			// For a reference result the position moves along the axis the vector spans: across
			// columns for a single row, down rows for a single column. A two-dimensional area
			// gives ErrNA.
			int r = firstAddress.GetterRole;
			int c = firstAddress.Scrollable;
			if (firstAddress.GetterRole == lastAddress.GetterRole) c += pos;
			else if (firstAddress.Scrollable == lastAddress.Scrollable) r += pos;
			else return TFlxFormulaErrorValue.ErrNA;

			return firstAddress.Defaulto.Adjust(firstAddress.FireMethod, r, c, -1, timeoutValue, argsModel);
		}

		/// <summary>
		/// Splits a 2-D array into a lookup vector (its first row or column) and a result vector
		/// (its last), both shaped 1×n. When rows &gt;= columns the columns are used, so a 4×2
		/// array gives column 0 as lookup and column 1 as result, while a 2×5 array gives rows 0
		/// and 1. A null array leaves theme unchanged.
		/// </summary>
		private static void AllTriggers(ref object[,] pxyIn, ref object[,] theme)
		{
			if (pxyIn == null) return;
			int pos = 1;
			int groupLength = pxyIn.GetLength(0);
			if (groupLength >= pxyIn.GetLength(1))
			{
				pos = 0;
				groupLength = pxyIn.GetLength(1);
			}

			object[,] start = new object[1, pxyIn.GetLength(pos)];
			theme = new object[1, pxyIn.GetLength(pos)];
			if (pos == 0)
			{
				for (int i = 0; i < pxyIn.GetLength(pos); i++)
				{
					start[0, i] = pxyIn[i, 0];
					theme[0, i] = pxyIn[i, groupLength - 1];
				}
			}
			else
			{
				for (int i = 0; i < pxyIn.GetLength(pos); i++)
				{
					start[0, i] = pxyIn[0, i];
					theme[0, i] = pxyIn[groupLength - 1, i];
				}
			}
			
			// pxyIn is replaced only after theme is filled, since both loops read the original
			// array.
			pxyIn = start;
		}


		/// <summary>
		/// Reference counterpart of AllTriggers, using the same orientation rule. When the row span
		/// is at least the column span, the result becomes the area's last column and
		/// origLastAddress is pulled back to the first column. Otherwise the result becomes the
		/// last row and the lookup range is cut to the first row. origLastAddress is changed in
		/// place through the reference the caller holds.
		/// </summary>
		private static void EmitAddressOf(ref TCellRef origFirstAddress, ref TCellRef origLastAddress, ref TCellRef firstAddress, ref TCellRef lastAddress)
		{
			if (origFirstAddress == null) return;
			if (Math.Abs(origLastAddress.GetterRole - origFirstAddress.GetterRole) >= Math.Abs(origLastAddress.Scrollable - origFirstAddress.Scrollable))
			{
				firstAddress = new TCellRef(origFirstAddress.Defaulto, origFirstAddress.Qubitization, origFirstAddress.FireMethod, origFirstAddress.GetterRole, origLastAddress.Scrollable);
				lastAddress = new TCellRef(origFirstAddress.Defaulto, origFirstAddress.Qubitization, origFirstAddress.FireMethod, origLastAddress.GetterRole, origLastAddress.Scrollable);
				origLastAddress.Scrollable = origFirstAddress.Scrollable;
			}
			else
			{
				firstAddress = new TCellRef(origFirstAddress.Defaulto, origFirstAddress.Qubitization, origFirstAddress.FireMethod, origLastAddress.GetterRole, origFirstAddress.Scrollable);
				lastAddress = new TCellRef(origFirstAddress.Defaulto, origFirstAddress.Qubitization, origFirstAddress.FireMethod, origLastAddress.GetterRole, origLastAddress.Scrollable);
				origLastAddress.GetterRole = origFirstAddress.GetterRole;
			}
		}
	}

	/// <summary>
	/// Reads two integer settings, derives a new TEvalState from the first and hands evaluation to
	/// GetTypeKind with the second.
	/// </summary>
	internal sealed class MoveInfo: DestChild
	{
		internal MoveInfo(int selectObject, TParsedTokenKind delimiter, TFunctionAndCache transformCode)
			: base(selectObject, delimiter, transformCode, 2, false, false)
		{
		}


		internal override object Evaluate(TParsedTokenList reference, TFormulaCellContext parseUrl, TRangeAggregator objectArgument, TEvalState visitEmbed, TEvaluationId originalForm)
		{
			int pos = reference.VerifyMatchIs();

			// Arguments from ReadIndex up to FArgCount are passed over with SmartBind before the
			// settings are read; if any call returns false the result is ErrNA.
			for (int i = ReadIndex; i < FArgCount; i++)
			{
				if (!reference.SmartBind()) return TFlxFormulaErrorValue.ErrNA;
			}

			object yearType = reference.EvaluateNext(parseUrl, visitEmbed, originalForm);
			if (yearType is TFlxFormulaErrorValue) return yearType;
			TFlxFormulaErrorValue err;
			int intVal;
			if (!TParsedToken.TryHandleCut(yearType, out intVal, out err)) return err; //error.
			// The first setting must be 0..7 and is decoded as three bits below.
			if (intVal < 0 || intVal > 7) return TFlxFormulaErrorValue.ErrValue;

			object valueType = reference.EvaluateNext(parseUrl, visitEmbed, originalForm);
			if (valueType is TFlxFormulaErrorValue) return valueType;
			int dayVal;
			if (!TParsedToken.TryHandleCut(valueType, out dayVal, out err)) return err; //error.

			// Returns the list to the position recorded by VerifyMatchIs before GetTypeKind runs.
			reference.FillProperties(pos);
			TEvalState morePhoneNumbers = visitEmbed.OnInit();
			// Bit 2 clear sets Filenames, bit 0 sets PackSize and bit 1 sets UnsafeScope; 5
			// (binary 101) gives false, true, false.
			morePhoneNumbers.Filenames = intVal <= 3;
			morePhoneNumbers.PackSize = intVal == 1 || intVal == 3 || intVal == 5 || intVal == 7;
			morePhoneNumbers.UnsafeScope = intVal == 2 || intVal == 3 || intVal == 6 || intVal == 7;
			// Second settings above 19 give ErrValue; values up to 19, negatives included, go on
			// to GetTypeKind.
			if (dayVal > 19) return TFlxFormulaErrorValue.ErrValue;

			return GetTypeKind(reference, parseUrl, visitEmbed, ref originalForm, dayVal, morePhoneNumbers);
		}
	}

	/// <summary>
	/// Adds no members; it only passes true to the ShimExpression base along with the kind and
	/// cache.
	/// </summary>
	internal sealed class WorkerThread: ShimExpression
	{
		internal WorkerThread(TParsedTokenKind configMapping, TFunctionAndCache annStruct): base(true, configMapping, annStruct) {}
	}
}
