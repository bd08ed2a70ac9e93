/*
 * Converts a Roman numeral string to a number, accepting upper or lower case letters and an
 * optional leading minus sign. Empty or blank text gives 0, a lone minus gives #NUM!, and any
 * other character, including inner spaces, gives #VALUE!.
 */
using System;

using FlexCel.Core;

namespace FlexCel.Core
{
    #region EventFilter
    /// <summary>
    /// A call to the ARABIC function.
    /// </summary>
    internal sealed class EventFilter : LineManager
    {
        internal EventFilter(TParsedTokenKind ContainerName, TFunctionAndCache BoolPrimitive)
            : base(ContainerName, BoolPrimitive)
        {
        }

        protected override object Substitute14(string Accept, bool MenuCategory)
        {
            if (string.IsNullOrEmpty(Accept)) return 0;
            string arg0 = Accept.Trim();
            if (string.IsNullOrEmpty(arg0)) return 0;

            bool flag = false;
            int n = 0;
            // n becomes the start index so the loop skips the sign, and flag negates the total at
            // the end.
            if (arg0.StartsWith("-"))
            {
                flag = true;
                n++;
                if (arg0.Length < 2) return TFlxFormulaErrorValue.ErrNum;
            }

            double total = 0;
            double previous = -1;
            for (int i = n; i < arg0.Length; i++)
            {
                double current = 0;
                switch (arg0[i])
                {
                    case ('I'):
                    case ('i'):
                        current = 1;
                        break;
                    case ('V'):
                    case ('v'):
                        current = 5;
                        break;
                    case ('X'):
                    case ('x'):
                        current = 10;
                        break;
                    case ('L'):
                    case ('l'):
                        current = 50;
                        break;
                    case ('C'):
                    case ('c'):
                        current = 100;
                        break;
                    case ('D'):
                    case ('d'):
                        current = 500;
                        break;
                    case ('M'):
                    case ('m'):
                        current = 1000;
                        break;
                    default:
                        return TFlxFormulaErrorValue.ErrValue;
                }

                // Ordering is not validated, so "IIX" gives 1 - 1 + 10 = 10.
                if (previous != -1)
                {
                    if (previous < current)
                    {
                        total -= previous;
                    }
                    else
                    {
                        total += previous;
                    }
                }

                previous = current;
            }

            if (previous != -1) total += previous;
            if (flag) return -total;

            return total;
        }
    }
    #endregion
}
