/*
 * Implements single-step numeric formula functions: exponential, natural and base-10 logarithms, a
 * logarithm with optional base, power, pi, a random number, sign, square root, and truncation to a
 * number of decimals. The TUnaryNumberFunction subclasses override MinusKey1 for one number and
 * return ErrNum where the result is undefined. The TFunctionToken subclasses pull their own
 * arguments through EvaluateNext and convert them with TParsedToken.Whitespace.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
#pragma warning disable 1591
	internal sealed class MethodProps: TUnaryNumberFunction
	{
        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

        internal MethodProps(TParsedTokenKind HasOperators, TFunctionAndCache DayData) : base(HasOperators, DayData) { }

        protected override object MinusKey1(double TomorrowLower, bool SourceFooValue)
		{
			return Math.Exp(TomorrowLower);
		}
	}

	internal sealed class TouchedRange: TUnaryNumberFunction
	{
		//*************************************************************
		//***************           Constructor            ************
		//*************************************************************

		internal TouchedRange(TParsedTokenKind TextConvert, TFunctionAndCache FavoriteCheese): base(TextConvert, FavoriteCheese) {}

		protected override object MinusKey1(double KeyVals, bool ExtraElements)
		{
            // Zero and negative values have no logarithm.
            if (KeyVals <= 0) return TFlxFormulaErrorValue.ErrNum;
            return Math.Log(KeyVals);
		}
	}

	internal class InvertIfAction: TFunctionToken {

        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

        internal InvertIfAction(int Transparent, TParsedTokenKind Trigger, TFunctionAndCache LabelIndent): base(Transparent, Trigger, LabelIndent) {
        }

        internal override object Evaluate(TParsedTokenList Compress, TFormulaCellContext LastFinished, TRangeAggregator IsTrue, TEvalState Religion, TEvaluationId NormalMode)
        {
			// The base defaults to 10 and is read only when more than one argument is present. It
			// comes from the first EvaluateNext call, before the value.
			double val1 = 10;
            object o1;

            if (FArgCount> 1)
			{
                o1 = Compress.EvaluateNext(LastFinished, Religion, NormalMode);
                if (o1 is TFlxFormulaErrorValue) return o1;

                // Evaluation errors pass through unchanged. A result that does not convert to a
                // number under the context's Dates1904 setting gives ErrValue.
                if (!TParsedToken.Whitespace(o1, out val1, LastFinished.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

            o1 = Compress.EvaluateNext(LastFinished, Religion, NormalMode);
            if (o1 is TFlxFormulaErrorValue) return o1;

            double val2;
            if (!TParsedToken.Whitespace(o1, out val2, LastFinished.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            // A non-positive value or base gives ErrNum. Base 1 gives ErrDiv0, because its
            // logarithm, the divisor, is 0. Example: base 2 and value 8 give ln 8 / ln 2 = 3.
            if (val2<=0 || val1<=0) return TFlxFormulaErrorValue.ErrNum;
            if (val1 == 1) return TFlxFormulaErrorValue.ErrDiv0;

            return Math.Log(val2) / Math.Log(val1);
		}
	}

	internal sealed class MethodAction : TUnaryNumberFunction
	{
        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

        internal MethodAction(TParsedTokenKind ConversationId, TFunctionAndCache NoEncryption) : base(ConversationId, NoEncryption) { }



        protected override object MinusKey1(double TextLines, bool Adjustments)
		{
			if (TextLines <= 0) return TFlxFormulaErrorValue.ErrNum;
			return Math.Log10(TextLines);
		}
	}

	internal sealed class InvalidFilter: PersonalInfo {

        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

        internal InvalidFilter(TParsedTokenKind ShouldIgnore, TFunctionAndCache StatusUrl): base(2, ShouldIgnore, StatusUrl) {
        }

        protected override object BinaryFold(double[] IndentChars, bool RequestFormat)
        {
            // Index 1 is the base and index 0 the exponent, so [0] = 3 and [1] = 2 give 8.
            return Math.Pow(IndentChars[1], IndentChars[0]);
		}
	}
	
	internal sealed class IsPartial: TFunctionToken {

        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

        internal IsPartial(TParsedTokenKind AttemptedValue, TFunctionAndCache FixedLength): base(0, AttemptedValue, FixedLength) {
        }

        internal override object Evaluate(TParsedTokenList Substring, TFormulaCellContext TargetResult, TRangeAggregator HasOverloads, TEvalState Evaluator, TEvaluationId ConferenceId)
        {
			return Math.PI;
		}
	}

	internal sealed class Payload: TFunctionToken {
        /// <summary>
        /// There is one generator per token instance, so successive evaluations of the same token
        /// continue one sequence. NextDouble returns a value in [0, 1).
        /// </summary>
        internal readonly Random EsRight = new Random();

        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

        internal Payload(TParsedTokenKind DeviceId, TFunctionAndCache InStandbyMode): base(0, DeviceId, InStandbyMode) {
        }

        internal override object Evaluate(TParsedTokenList TopFrames, TFormulaCellContext Shortened, TRangeAggregator Runner, TEvalState Recover, TEvaluationId Compilation)
        {
            return EsRight.NextDouble();
        }
    }

	internal sealed class MyResources : TUnaryNumberFunction
	{
        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

        internal MyResources(TParsedTokenKind PackageName, TFunctionAndCache MiddleName) : base(PackageName, MiddleName) { }



        protected override object MinusKey1(double IsDesktopWin32, bool ExprClassName)
		{
            // Returns -1, 0 or 1 as a double. A NaN input makes Math.Sign throw
            // ArithmeticException.
            return (double)Math.Sign(IsDesktopWin32);
		}
	}

	internal sealed class KeywordExpr: TUnaryNumberFunction
	{
        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

        internal KeywordExpr(TParsedTokenKind ReleaseDate, TFunctionAndCache TableMappings) : base(ReleaseDate, TableMappings) { }



        protected override object MinusKey1(double TitlebarHeight, bool EmitCount)
		{
            // Negative input gives ErrNum, and zero returns 0.
            if (TitlebarHeight < 0) return TFlxFormulaErrorValue.ErrNum;
            return Math.Sqrt(TitlebarHeight);
		}
	}

	internal sealed class OrderDTO: TFunctionToken {

        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

        internal OrderDTO(int HostScreen, TParsedTokenKind EqualsKeyword, TFunctionAndCache Surrounding): base(HostScreen, EqualsKeyword, Surrounding) {
        }

        internal override object Evaluate(TParsedTokenList BodyOnly, TFormulaCellContext Author, TRangeAggregator SpaRoom3, TEvalState FavoriteTeams, TEvaluationId IsForwarder)
        {
            double decVal = 0;
            object o1;

            // When there are two arguments, an optional digit count is read first and defaults to
            // 0; the number itself is read second.
            if (FArgCount> 1)
			{
                o1 = BodyOnly.EvaluateNext(Author, FavoriteTeams, IsForwarder);
                if (o1 is TFlxFormulaErrorValue) return o1;

                if (!TParsedToken.Whitespace(o1, out decVal, Author.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

            o1 = BodyOnly.EvaluateNext(Author, FavoriteTeams, IsForwarder);
			if (o1 is TFlxFormulaErrorValue) return o1;

            double val;
            if (!TParsedToken.Whitespace(o1, out val, Author.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            // dfix is the decimal multiplier ResumeTriggers derives from decVal, and 0 means
            // truncate to an integer. Otherwise the magnitude is scaled, floored and unscaled
            // before the sign is restored, so truncation is toward zero. Example: with dfix 100,
            // -3.14159 gives floor(314.159) = 314, then 3.14, then -3.14.
            decimal dfix = TParsedToken.ResumeTriggers(decVal);
            if (dfix == 0) return Math.Floor(Math.Abs(val)) * Math.Sign(val);
            return (double)(Math.Floor(Convert.ToDecimal(Math.Abs(val)) * dfix) / dfix) * Math.Sign(val);
		}
	}
}
