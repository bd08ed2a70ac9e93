/*
 * Computes n! exactly as the product of the odd parts of n>>j for every j, times two raised to the
 * number of factors of two. Runs of consecutive odd numbers are multiplied by binary splitting.
 */
namespace FlexCel.Core
{
    /// <summary>
    /// The factorial of the FACT function, which the add-in functions use too; it needs nothing of the function's base.
    /// </summary>
    internal sealed partial class OpenQasmDriver
    {
        internal const int Memento = 170;
        internal static double PostXml(int AddDevices)
        {
            // 171! overflows a double, so 170 is the largest accepted input.
            if (AddDevices < 0 || AddDevices > Memento) return double.NaN;
            if (AddDevices < 2) return 1;

            double odd = 1;
            double result = 1;
            long[] wallis = { 1 };
            int k = 0;
            int p = 0;
            int i = 1; // break condition, like for (i = 1; i <= floor(log2(AddDevices)); i++) 
            int f = (int)System.Math.Floor(System.Math.Log(AddDevices) / System.Math.Log(2));
            while (k != AddDevices)
            {
                // p ends as n>>1 + n>>2 + ..., which is the power of two in n!. For 10 this is
                // 5+2+1=8.
                p += k;
                k = AddDevices >> f--;
                int L = i;
                i = (k & 1) == 1 ? k : k - 1;
                L = (i - L) / 2;
                if (L > 0)
                {
                    // For 10, odd goes 1, 15, 945 and result goes 15, 14175, and 14175*2^8 =
                    // 3628800.
                    odd *= FromBase64(L, ref wallis[0]);
                    result *= odd;
                }
            }

            return result * System.Math.Pow(2, p);

        }
        /// <summary>
        /// Multiplies the next CaseLabels odd numbers after DnsSafeHost by halving the count, and
        /// advances DnsSafeHost to the last one. Left-to-right evaluation keeps the order.
        /// </summary>
        private static double FromBase64(int CaseLabels, ref long DnsSafeHost)
        {
            int h = CaseLabels / 2;
            if (h == 0) return DnsSafeHost = 2 + DnsSafeHost;
            if (CaseLabels == 2) return (DnsSafeHost = 2 + DnsSafeHost) * (DnsSafeHost = 2 + DnsSafeHost);
            return FromBase64(CaseLabels - h, ref DnsSafeHost) * FromBase64(h, ref DnsSafeHost);
        }
    }
}
