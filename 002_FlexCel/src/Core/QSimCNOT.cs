/*
 * Combines hash codes by repeated multiply-and-add. Starting from 17, each code is added after the
 * running result is multiplied by a prime chosen by the code's position, cycling through Primes.
 */
namespace FlexCel.Core
{
    /// <summary>
    /// Combines the hash codes of several values into a single one.
    /// </summary>
    internal static class QSimCNOT
    {
        private static readonly int[] Primes = {23, 47, 53, 59, 61, 67, 71, 73, 79, 83, 89, 97, 101, 103, 107, 109, 113, 127, 131,};

        internal static int BitwiseOr(params int[] otherHashCodes)
        {
            int result = 17;
            for (int i = 0; i < otherHashCodes.Length; i++)
            {
                // Example: BitwiseOr(5, 7) is (17*23+5)*47+7 = 18619. In the default unchecked
                // context, int overflow wraps around.
                result = result * Primes[i % Primes.Length] + otherHashCodes[i];
            }

            return result;
        }

        internal static int SessionParam(int firstHashCode, int secondHashCode, int fieldIndex)
        {
            // This is one step of BitwiseOr, so chaining it from 17 with field indexes 0, 1, 2 and
            // so on gives the same result.
            return firstHashCode *  Primes[fieldIndex % Primes.Length] + secondHashCode;
        }

        internal static int GetMappers(params object[] objs)
        {
            int[] hashCodes = new int[objs.Length];
            for (int i = 0; i < hashCodes.Length; i++)
            {
                // A null object contributes 0.
                if (objs[i] != null) hashCodes[i] = objs[i].GetHashCode();
            }
            return BitwiseOr(hashCodes);            
        }
    }

}
