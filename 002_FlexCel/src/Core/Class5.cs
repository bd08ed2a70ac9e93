/*
 * Single-argument spreadsheet worksheet functions, each written as a small sealed class. The
 * numeric ones override MinusKey1 of TUnaryNumberFunction and receive a double. The text ones
 * override OnPrepared of SlowStream and receive a string. Each override returns either the result
 * value or a TFlxFormulaErrorValue to use as the formula result. Constructors only forward
 * detector and formatter to the base, and the classes share no state.
 */
using System;
using System.Globalization;

namespace FlexCel.Core
{
    internal sealed class TriggerUtils : TUnaryNumberFunction
    {
        internal TriggerUtils(TParsedTokenKind detector, TFunctionAndCache formatter) : base(detector, formatter)
        {
        }
        protected override object MinusKey1(double value, bool flag)
        {
            // Degrees to radians: 180 gives π and 90 gives π/2.
            return value * Math.PI / 180;
        }
    }

    internal sealed class Controller1 : TUnaryNumberFunction
    {
        internal Controller1(TParsedTokenKind detector, TFunctionAndCache formatter) : base(detector, formatter)
        {
        }
        protected override object MinusKey1(double value, bool flag)
        {
            return Math.Sin(value);
        }
    }

    internal sealed class IndexBased : TUnaryNumberFunction
    {
        internal IndexBased(TParsedTokenKind detector, TFunctionAndCache formatter) : base(detector, formatter)
        {
        }
        protected override object MinusKey1(double value, bool flag)
        {
            return Math.Cos(value);
        }
    }

    internal sealed class Command2 : TUnaryNumberFunction
    {
        internal Command2(TParsedTokenKind detector, TFunctionAndCache formatter) : base(detector, formatter)
        {
        }
        protected override object MinusKey1(double value, bool flag)
        {
            // Math.Asin would give NaN outside [-1, 1], so such inputs become #NUM! instead; 1 and
            // -1 are still accepted.
            if (Math.Abs(value) > 1) return TFlxFormulaErrorValue.ErrNum;
            return Math.Asin(value);
        }
    }

    internal sealed class FakeModule : TUnaryNumberFunction
    {
        internal FakeModule(TParsedTokenKind detector, TFunctionAndCache formatter) : base(detector, formatter)
        {
        }
        protected override object MinusKey1(double value, bool flag)
        {
            // Same domain guard as the arcsine above; inputs outside [-1, 1] return #NUM! instead
            // of NaN from Math.Acos.
            if (Math.Abs(value) > 1) return TFlxFormulaErrorValue.ErrNum;
            return Math.Acos(value);
        }
    }

    internal sealed class QSimAssert : TUnaryNumberFunction
    {
        internal QSimAssert(TParsedTokenKind detector, TFunctionAndCache formatter) : base(detector, formatter)
        {
        }
        protected override object MinusKey1(double value, bool flag)
        {
            double res = Math.Atan(value);
            // A NaN input makes Math.Atan return NaN, which is reported as #NUM! instead of being
            // returned as a number.
            if (double.IsInfinity(res) || double.IsNaN(res)) return TFlxFormulaErrorValue.ErrNum;
            // Arccotangent as π/2 − atan(x), giving results in (0, π): x = 0 gives π/2, x = 1
            // gives π/4, and negative x gives values above π/2.
            return Math.PI / 2 - res;
        }
    }

    internal sealed class PngSerializer : TUnaryNumberFunction
    {
        internal PngSerializer(TParsedTokenKind detector, TFunctionAndCache formatter) : base(detector, formatter)
        {
        }
        protected override object MinusKey1(double value, bool flag)
        {
            return Math.Cosh(value);
        }
    }

    internal sealed class ExistingArrays : TUnaryNumberFunction
    {
        internal ExistingArrays(TParsedTokenKind detector, TFunctionAndCache formatter) : base(detector, formatter)
        {
        }
        protected override object MinusKey1(double value, bool flag)
        {
            // Inverse hyperbolic sine as ln(x + √(1 + x²)); x = 0 gives ln(1) = 0.
            return Math.Log(value + Math.Sqrt(1 + value * value));
        }
    }

    internal sealed class BlowUpModule : TUnaryNumberFunction
    {
        internal BlowUpModule(TParsedTokenKind detector, TFunctionAndCache formatter) : base(detector, formatter)
        {
        }
        protected override object MinusKey1(double value, bool flag)
        {
            // Inverse hyperbolic cotangent exists only for |x| > 1; at exactly ±1 the formula
            // below would divide by zero or take ln(0).
            if (Math.Abs(value) <= 1) return TFlxFormulaErrorValue.ErrNum;
            // Example: x = 3 gives ln(4 / 2) / 2 = ln 2 / 2 ≈ 0.3466.
            return Math.Log((1 + value) / (value - 1)) / 2;
        }
    }


    internal sealed class XFixupData : TUnaryNumberFunction
    {
        internal XFixupData(TParsedTokenKind detector, TFunctionAndCache formatter) : base(detector, formatter)
        {
        }
        protected override object MinusKey1(double value, bool flag)
        {
            double Expx = Math.Exp(value);
            double Expmx = Math.Exp(-value);
            // The two exponentials are equal at x = 0, where the hyperbolic cosecant has no value,
            // so #DIV/0! is returned.
            if (Expx == Expmx) return TFlxFormulaErrorValue.ErrDiv0;

            // Hyperbolic cosecant 1 / sinh(x), written as 2 / (eˣ − e⁻ˣ).
            return 2 / (Expx - Expmx);
        }
    }


    internal sealed class AsyncContext : SlowStream
    {
        internal AsyncContext(TParsedTokenKind detector, TFunctionAndCache formatter) : base(detector, formatter)
        {
        }
        protected override object OnPrepared(string text, bool flag)
        {
            // Counts UTF-16 code units and returns them as a double so the result is numeric.
            return (double)text.Length; 
        }
    }

    internal sealed class RequestStream : SlowStream
    {
        internal RequestStream(TParsedTokenKind detector, TFunctionAndCache formatter) : base(detector, formatter)
        {
        }
        protected override object OnPrepared(string text, bool flag)
        {
            char[] Res = text.ToCharArray();
            for (int i = 0; i < Res.Length; i++)
            {
                // Proper-case rule: a character is lowercased when it follows a letter and
                // uppercased otherwise. For example "hELLO wORLD-x" becomes "Hello World-X".
                if (i > 0 && char.IsLetter(Res[i - 1])) Res[i] = char.ToLower(Res[i]);
                else Res[i] = char.ToUpper(Res[i]);
            }
            return new string(Res);
        }
    }

    internal sealed class ReaderContext : SlowStream
    {
        internal ReaderContext(TParsedTokenKind detector, TFunctionAndCache formatter) : base(detector, formatter)
        {
        }
        protected override object OnPrepared(string text, bool flag)
        {
            System.Text.StringBuilder Ret = new System.Text.StringBuilder(text.Length);
            // Trims text by dropping leading spaces and collapsing each run of inner spaces to
            // one. Only the ' ' character counts; tabs and other whitespace are kept.
            bool FirstRun = true; //process initial spaces (which are included in calculation);
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] != ' ' || !IsExtraSpace(text, i, FirstRun))
                {
                    FirstRun = false;
                    Ret.Append(text[i]);
                }
            }
            // A run of trailing spaces has been reduced to one, so removing a single space
            // finishes the trim. For example "  a  b  " becomes "a b".
            if (Ret.Length > 0 && Ret[Ret.Length - 1] == ' ') Ret.Remove(Ret.Length - 1, 1);
            return Ret.ToString();
        }

        private bool IsExtraSpace(string text, int index, bool FirstRun)
        {
            // While FirstRun is set, every space is leading and dropped. FirstRun is always true
            // at index 0, so index - 1 below is never negative.
            if (FirstRun) return true;
            return text[index - 1] == ' ';
        }
    }

    internal sealed class SimpleAnchor : TUnaryNumberFunction
    {
        internal SimpleAnchor(TParsedTokenKind detector, TFunctionAndCache formatter) : base(detector, formatter)
        {
        }
        protected override object MinusKey1(double value, bool flag)
        {
            TFlxFormulaErrorValue e;
            int irow;
            // The value is converted to an integer first; if that fails, its error is returned
            // unchanged.
            if (!TParsedToken.ApplyInputType(value, out irow, out e))
                return e;
            // Only codes from 1 to 255 are accepted, so the cast to byte below cannot overflow.
            if (irow < 1 || irow > 255) return TFlxFormulaErrorValue.ErrValue;

            return JToken.SetMember((byte)irow).ToString(CultureInfo.InvariantCulture);
        }
    }



    internal sealed class XmlFoldStart : SlowStream
    {
        internal XmlFoldStart(TParsedTokenKind detector, TFunctionAndCache formatter) : base(detector, formatter)
        {
        }
        protected override object OnPrepared(string text, bool flag)
        {
            // Returns the text unchanged.
            return text; 
        }
    }

    internal sealed class JEnumerable : TUnaryNumberFunction
    {
        internal JEnumerable(TParsedTokenKind detector, TFunctionAndCache formatter) : base(detector, formatter)
        {
        }
        protected override object MinusKey1(double value, bool flag)
        {
            // Zero and codes outside the Unicode range are rejected with #VALUE!, not #N/A like the other invalid codes.
            if (value == 0) return TFlxFormulaErrorValue.ErrValue;
            if (value < 0 || value > 0x10FFFF) return TFlxFormulaErrorValue.ErrValue;

            // Surrogate code points cannot stand alone, and char.ConvertFromUtf32 would throw for
            // them, so they return #N/A.
            if (value >= 0xD800 && value <= 0xDFFF) return TFlxFormulaErrorValue.ErrNA;
            if (IsPrivateUse(value)) return TFlxFormulaErrorValue.ErrNA;
            if (IsNonCharacter((long) value)) return TFlxFormulaErrorValue.ErrNA;

            // Fractional inputs are truncated by the cast, so 65.7 gives "A". Code points above
            // 0xFFFF come back as a two-char surrogate pair.
            return char.ConvertFromUtf32((int) value);
        }
        /// <summary>
        /// Noncharacters are 0xFDD0–0xFDEF plus the last two code points of every plane. The mask
        /// picks those out, for example 0x1FFFE &amp; 0xFFFF = 0xFFFE.
        /// </summary>
        private bool IsNonCharacter(long code)
        {
            if (code >= 0xFDD0 && code <= 0xFDEF) return true;
            if ((code & 0xFFFF) == 0xFFFE || (code & 0xFFFF) == 0xFFFF) return true;
            return false;
        }

        /// <summary>
        /// Covers the private-use block of the Basic Multilingual Plane and the private-use planes
        /// 15 and 16, all of which return #N/A above.
        /// </summary>
        private bool IsPrivateUse(double code)
        {
            if (code >= 0xE000 && code <= 0xF8FF) return true;
            if (code >= 0xF0000 && code <= 0xFFFFD) return true;
            if (code >= 0x100000 && code <= 0x10FFFD) return true;

            return false;
        }
    }
}
