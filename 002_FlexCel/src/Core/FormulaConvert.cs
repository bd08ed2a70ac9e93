/*
 * Implements spreadsheet functions for the formula evaluator. One is a two-pass variance whose
 * divisor is the value count minus a fixed offset, and a subclass returns its square root. The
 * others are two-argument bitwise functions over 48-bit integers. The variance pass gathers a
 * count and sum, rewinds the token list, then sums squared deviations from the mean. The bitwise
 * base class reads and range-checks both arguments and broadcasts them cell by cell when either is
 * an array, handing each integer pair to an abstract operation.
 */
using System;


#region FormulaConverters
namespace FlexCel.Core
{
	#region CaptureStream
	internal class CaptureStream : CStringId
	{
        #region Variables
        /// <summary>
        /// Subtracted from the value count to form the divisor: with values 2 and 4, an offset of 1
        /// gives 2/1 = 2 and an offset of 0 gives 2/2 = 1.
        /// </summary>
        private readonly int CorrelationId;
        #endregion

		protected CaptureStream(TParsedTokenKind ListItemValue, TFunctionAndCache NewScreenshot, int IsCompound) : base(ListItemValue, NewScreenshot)
		{
            CorrelationId = IsCompound;
		}

		/// <summary>
		/// Called per argument value during CalcNewSizes; errors are passed back unchanged and
		/// non-double values are ignored.
		/// </summary>
		protected override object GetFieldSig (object Authenticator, BaseAuto IsByRef)
		{
			if (Authenticator is TFlxFormulaErrorValue)
			{
				return Authenticator;
			}

			DropData data = IsByRef as DropData;
			if (Authenticator is Double)			
			{
				// The first pass counts and sums; the second pass, with LeafFlag cleared by
				// Evaluate, only adds squared deviations from the stored mean.
				if (data.LeafFlag)
				{
                    data.EmptyBuffer = checked(data.EmptyBuffer + 1);
					data.ImportSym += (double) Authenticator;
				}
				else
				{
					double d = (double) Authenticator - data.GetAllUrl;
					data.OptionsRequest += d * d;
				}
			}
			return null;
		}

        internal override object Evaluate(TParsedTokenList SizeLimit, TFormulaCellContext HasClrType, TRangeAggregator IsNestedFamily, TEvalState RBracketToken, TEvaluationId SecretColumn)
        {
            DropData data = new DropData();

            // Start position of the arguments, saved so the second pass can reread the same
            // arguments.
            int ns = SizeLimit.AssignTest();

            object varianceResult = CalcNewSizes(SizeLimit, data, HasClrType, RBracketToken, SecretColumn);
            if (varianceResult != null) return varianceResult;

            // A count not above the offset would give a zero or negative divisor, so it yields a
            // division error instead.
            if (checked(data.EmptyBuffer - CorrelationId) <= 0) return TFlxFormulaErrorValue.ErrDiv0;

            data.GetAllUrl = data.ImportSym / data.EmptyBuffer;
            data.OptionsRequest = 0;
            data.LeafFlag = false;

            // Rewinding is required; otherwise the second pass would find no arguments and the
            // squared sum would stay zero.
            SizeLimit.FillProperties(ns);
            varianceResult = CalcNewSizes(SizeLimit, data, HasClrType, RBracketToken, SecretColumn);
            if (varianceResult != null) return varianceResult;

            return data.OptionsRequest / checked(data.EmptyBuffer - CorrelationId);
        }
	}
	#endregion

	#region StdDev
	internal sealed class PanoramaGroup: CaptureStream
	{
		internal PanoramaGroup(TParsedTokenKind NameFullPath, TFunctionAndCache IsRemoveOn, int HasOverrides): base(NameFullPath, IsRemoveOn, HasOverrides)
		{

		}


        internal override object Evaluate(TParsedTokenList Overwrite, TFormulaCellContext AddNewLayer, TRangeAggregator SubCategory, TEvalState FooDependency, TEvaluationId LongPrimitive)
        {
            object o = base.Evaluate(Overwrite, AddNewLayer, SubCategory, FooDependency, LongPrimitive);
            // Errors from the variance pass are returned unchanged; only numeric results are
            // rooted.
            if (o is double) return Math.Sqrt((double)o);
            return o;
        }
	}
	#endregion

	#region Bitwise
	internal abstract class NotNullAdapter: TFunctionToken
	{
        #region Variables
        /// <summary>
        /// Equals 281474976710655, the largest value both bitwise arguments may take.
        /// </summary>
        internal const long MaxYear = (Int64)(1L << 48) - 1; //2^48 -1. 
		/// <summary>
		/// Index 0 holds the first argument's limit and index 1 the second's; FNoName and
		/// ExternalIpJson use the same indexing.
		/// </summary>
		internal long[] ASSIGN;
        internal long[] FNoName;
		internal bool[] ExternalIpJson;
        #endregion

		protected abstract object MoveViewUp(long CairoColor, long PrimaryMail);

		internal NotNullAdapter(TParsedTokenKind CorType, TFunctionAndCache Methodk, long LineStrings, long NewItems, long Deletions, long Dependencies, bool GenericType, bool Durable): base(2, CorType, Methodk)
		{
            FNoName = new long[]{LineStrings, Deletions};
            ASSIGN = new long[] {NewItems, Dependencies};
            ExternalIpJson = new bool[]{GenericType, Durable};
		}

        internal override object Evaluate(TParsedTokenList DisplayText, TFormulaCellContext HasMethods, TRangeAggregator CloseAll, TEvalState CompiledType, TEvaluationId ListingContext)
        {
            object[][,] o = new object[2][,];

            long d = 0;
            object r = TParsedToken.CreateResult(DisplayText, HasMethods, CompiledType, ListingContext, ExternalIpJson[0], FNoName[0], ASSIGN[0], ref d, out o[0]);
            if (r != null) return r;
            long e = 0;
            r = TParsedToken.CreateResult(DisplayText, HasMethods, CompiledType, ListingContext, ExternalIpJson[1], FNoName[1], ASSIGN[1], ref e, out o[1]);
            if (r != null) return r;

            // If either argument is an array, both are brought to a common size and the operation
            // runs per cell.
            if (o[0] != null || o[1] != null)
            {
                int rows = 1;
                int cols = 1;
                TParsedToken.MakeLevelsAuto(ref o[0], ref o[1], d, e, ref rows, ref cols);

                object[,] res = new object[rows, cols];

				long[] cd = new long[2];
                for (int ro = 0; ro < res.GetLength(0); ro++)
                    for (int ri = 0; ri < res.GetLength(1); ri++)
                    {
                        bool incomplete = false;
                        for (int ii = 0; ii < o.Length; ii++)
                        {
                            // A cell whose argument cannot be read as an in-range integer is left
                            // as GoPartial sets it, and MoveViewUp is skipped for it.
                            if (!TParsedToken.GoPartial(ExternalIpJson[ii], FNoName[ii], ASSIGN[ii], ref res, ref o[ii], ro, ri, out cd[ii]))
                            {
                                incomplete = true;
                                break;
                            }
                        }

                        if (!incomplete) res[ro, ri] = MoveViewUp(cd[0], cd[1]);
                    }
                return TParsedToken.SetFullName(res);
            }

            return MoveViewUp(d, e);
        }
	}

    internal class Kernel: NotNullAdapter
    {
        /// <summary>
        /// Both arguments must lie in 0..MaxYear, and the result is their bitwise OR.
        /// </summary>
        internal Kernel(TParsedTokenKind Nester, TFunctionAndCache RawString): base(Nester, RawString, 0, NotNullAdapter.MaxYear, 0, NotNullAdapter.MaxYear, false, false)
        {
        }

        protected override object MoveViewUp(long LoginValidator, long BlobName)
        {
            return LoginValidator | BlobName;
        }
    }

    internal class JsonProperty: NotNullAdapter
    {
        /// <summary>
        /// The first argument is a shift count in -53..53; the second is a value in 0..MaxYear.
        /// </summary>
        internal JsonProperty(TParsedTokenKind ByteValue, TFunctionAndCache IntRange): base(ByteValue, IntRange, -53, 53, 0, NotNullAdapter.MaxYear, true, false)
        {
        }


        protected override object MoveViewUp(long DayEntryHTML, long AllModifiers)
        {
            // A negative count shifts left: (-3, 1) gives 1 << 3 = 8, while (2, 8) gives 8 >> 2 =
            // 2.
            if (DayEntryHTML < 0) return AllModifiers << (int)(-DayEntryHTML);
            return AllModifiers >> (int)DayEntryHTML;
        }
    }

	#endregion
}
#endregion
