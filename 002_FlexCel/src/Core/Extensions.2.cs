/*
 * Single-argument worksheet functions, each a sealed subclass overriding one hook that its base
 * class calls for each value. Numeric functions receive a double and text functions receive a
 * string. Each returns either a double or a TFlxFormulaErrorValue for input outside its domain.
 * The bool argument is ignored, except by the date parser, which passes it to FlxDateTime.ToOADate
 * as the 1904 date flag.
 */
using System;

namespace FlexCel.Core
{
	#region Degrees
	internal sealed class EchoModel : MongoIndex
	{
        internal EchoModel(TParsedTokenKind sentinel, TFunctionAndCache data) : base(sentinel, data)
		{
		}
		
		protected override object WrappedLines(double value, bool flag)
		{
			const double Pi = 3.141592653589793;
			// Converts radians to degrees, so Pi/2 gives 90.
			return value / Pi * 180;
		}
	}
    #endregion
    #region Cos
    internal sealed class Negotiator : MongoIndex
    {
        internal Negotiator(TParsedTokenKind sentinel, TFunctionAndCache data)
            : base(sentinel, data)
        {
        }

        protected override object WrappedLines(double value, bool flag)
        {
            return Math.Cos(value);
        }
	}
    #endregion
    #region Acot
    internal sealed class MvxVerbs : MongoIndex
    {
        internal MvxVerbs(TParsedTokenKind sentinel, TFunctionAndCache data)
            : base(sentinel, data)
        {
        }

        protected override object WrappedLines(double value, bool flag)
        {
            double result;
            result = Math.Atan(value);

            // Computes the arccotangent as Pi/2 minus the arctangent, so 1 gives Pi/4 and 0 gives
            // Pi/2. A NaN or infinite intermediate becomes #NUM!.
            return !double.IsInfinity(result) && !double.IsNaN(result) ? Math.PI / 2 - result : (object)TFlxFormulaErrorValue.ErrNum;
        }
	}
    #endregion
    #region Acosh

    internal sealed class NullLog : MongoIndex
    {
        internal NullLog(TParsedTokenKind sentinel, TFunctionAndCache data)
            : base(sentinel, data)
        {
        }

        protected override object WrappedLines(double value, bool flag)
        {
            // Two separate roots avoid overflowing value*value-1 for huge inputs; below 1 a root
            // is NaN, so it is #NUM!.
            if (value < 1) return TFlxFormulaErrorValue.ErrNum;
            // At exactly 1 the product of roots is 0, so the result is log(1) = 0.
            return Math.Log(value + Math.Sqrt(value + 1) * Math.Sqrt(value - 1));
        }
	}
    #endregion

    #region Acoth

    internal sealed class CV_SIGNATURE : MongoIndex
    {
        internal CV_SIGNATURE(TParsedTokenKind sentinel, TFunctionAndCache data)
            : base(sentinel, data)
        {
        }

        protected override object WrappedLines(double value, bool flag)
        {
            // Inverse hyperbolic cotangent is defined only for |value| > 1: 3 gives ln(4/2)/2 ≈
            // 0.3466, and anything from -1 to 1 yields #NUM!.
            return (Math.Abs(value) <= 1) ? (object)TFlxFormulaErrorValue.ErrNum : Math.Log((1 + value) / (value - 1)) / 2;
        }
    }
    #endregion
    #region Len
    internal sealed class BecomeUnknown : OpenIdElement
    {
        internal BecomeUnknown(TParsedTokenKind sentinel, TFunctionAndCache data) : base(sentinel, data)
        {
        }

        protected override object Reload(string text, bool flag)
        {
                // Length counts UTF-16 code units, so "abc" gives 3.0.
                return (double)text.Length;
        }
	}
    #endregion
    #region DateValue
    internal sealed class FileFormat : OpenIdElement
	{
	    internal FileFormat(TParsedTokenKind sentinel, TFunctionAndCache data) : base(sentinel, data)
		{
		}
		
		protected override object Reload(string text, bool dates1904)
		{
            DateTime dt;
            // Floor drops the time-of-day fraction of the serial number, and text that cannot be
            // parsed into a DateTime returns #VALUE!.
            return AsyncSemaphore.GetJson(text, out dt) ? Math.Floor(FlxDateTime.ToOADate(dt, dates1904)) : (object)TFlxFormulaErrorValue.ErrValue;
        }
	}
	#endregion
}
