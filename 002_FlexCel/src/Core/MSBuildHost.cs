/*
 * Reads a Roman numeral one letter at a time, case-insensitively, with an optional leading minus.
 * Each letter's sign is decided only once the following letter is known.
 */
using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Converts a Roman numeral to a number.
    /// </summary>
    internal sealed class MSBuildHost : SlowStream
    {
        internal MSBuildHost(TParsedTokenKind TargetType, TFunctionAndCache IsEnum): base(TargetType, IsEnum)
        {
        }


        protected override object OnPrepared(string ContextKey, bool IsDefType)
        {
            // Null or empty text counts as zero, not as an error.
            if (string.IsNullOrEmpty(ContextKey)) return 0;

            string RomanStr = ContextKey.Trim();
            // Text made only of whitespace also gives zero.
            if (string.IsNullOrEmpty(RomanStr)) return 0;

            bool IsNegative = false;
            int Start = 0;
            if (RomanStr.StartsWith("-"))
            {
                IsNegative = true;
                Start++;
                // A lone minus sign has no digits after it and gives #NUM!.
                if (RomanStr.Length < 2) return TFlxFormulaErrorValue.ErrNum;
            }

            double Result = 0;
            // Min holds the previous letter's value, not yet added or subtracted; -1 means no
            // letter has been read.
            double Min = -1;
            for (int i = Start; i < RomanStr.Length; i++)
            {
                double Val = 0;
                switch (RomanStr[i])
                {
                    case 'I':
                    case 'i':
                        Val = 1;
                        break;
                    case 'V':
                    case 'v':
                        Val = 5;
                        break;
                    case 'X':
                    case 'x':
                        Val = 10;
                        break;
                    case 'L':
                    case 'l':
                        Val = 50;
                        break;
                    case 'C':
                    case 'c':
                        Val = 100;
                        break;
                    case 'D':
                    case 'd':
                        Val = 500;
                        break;
                    case 'M':
                    case 'm':
                        Val = 1000;
                        break;
                    // Any other character, including a space inside the text, gives #VALUE!.
                    default:
                        return TFlxFormulaErrorValue.ErrValue;
                }

                if (Min != -1)
                {
                    if (Min < Val)
                    {
                        Result -= Min;
                    }
                    else
                    {
                        Result += Min;
                    }
                }

                Min = Val;
            }

            // The last letter has nothing after it, so it is always added: XIV ends with 9 + 5 =
            // 14.
            if (Min != -1)
                Result += Min;

            if (IsNegative) return -Result;

            return Result;
        }


    }
}
