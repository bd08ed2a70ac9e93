/*
 * Unpacks one, two or three numeric values into i, n and a flag, then hands them to
 * OrderLineItem.LogOff. Zero values short-circuit to 0.
 */
namespace FlexCel.Core
{
    internal sealed class KeySeq : UserEx
    {
        internal KeySeq(int UpdateUrl, TParsedTokenKind IsBsonNull, TFunctionAndCache ShowMinimized) : base(UpdateUrl, IsBsonNull, ShowMinimized)
        {
        }

        protected override object AsActionResult(double[] SubCategory, bool BaseDirectory)
        {
            double i;
            double n = 1;
            bool shiftUp = false;
            // Three values give flag, n and i. Two values give n and i. One value gives only i,
            // and n stays 1.
            if (SubCategory.Length > 2)
            {
                i = SubCategory[2];
                n = SubCategory[1];
                shiftUp = SubCategory[0] != 0; //From Excel TRUE is anything that is not 0.
            }
            else if (SubCategory.Length > 1)
            {
                i = SubCategory[1];
                n = SubCategory[0];
            }
            else
            {
                i = SubCategory[0];
            }

            // Either value being zero returns 0 without calling LogOff.
            if (n == 0) return 0;
            if (i == 0) return 0;
            return OrderLineItem.LogOff(n, i, shiftUp);
        }
    }
}
