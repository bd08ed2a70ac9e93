/*
 * Classifies formula token bytes by value. Operators and unary operators are contiguous ranges.
 * Each operand family is accepted at three values spaced 32 apart, such as 36, 68 and 100.
 * IsReference ORs twelve of the family switches, and AddDetails reaches an equivalent answer by
 * folding the two upper bands down to the base band. None of the named integer constants is a
 * value that any predicate here returns true for.
 */
using System.Diagnostics.CodeAnalysis;
namespace FlexCel.XlsAdapter
{
    internal static class BehaviorSpec
    {
        internal const int TimeoutTimer = 1;
        internal const int BreakTargets = 2;
        internal const int MissingArg = 22;
        internal const int OPUriSsl = 23;
        internal const int EnqueuedKeys = 25;
        internal const int ByAddress = 26;
        internal const int Modifications = 27;
        internal const int AtomServiceDoc = 28;
        internal const int MoveBack = 29;
        internal const int OutputSave = 30;
        internal const int DebuggerHidden = 31;
        internal const int NodeFactory = 38;
        internal const int HeightPattern = 39;
        internal const int Interrupt = 40;
        internal const int Deserialized = 41;
        internal const int Dimension = 46;
        internal const int ConfirmNo = 47;
        /// <summary>
        /// The size and step constants are separate from the token values. The primary and
        /// secondary sets are equal, and each decrement is the negation of its increment.
        /// </summary>
        internal const int PrimarySize = 6;
        internal const int SecondarySize = 6;
        internal const int PrimaryIncrement = 2;
        internal const int SecondaryIncrement = 2;
        internal const int PrimaryDecrement = -2;
        internal const int SecondaryDecrement = -2;
        /// <summary>
        /// Inclusive range 3 to 17. It ends one below where IsUnaryOperator starts, so no token
        /// counts as both.
        /// </summary>
        internal static bool IsOperator(byte token)
        {
            return token >= 3 && token <= 17;
        }
        /// <summary>
        /// Inclusive range 18 to 21. The next value, 22, is already taken by MissingArg.
        /// </summary>
        internal static bool IsUnaryOperator(byte token)
        {
            return token >= 18 && token <= 21;
        }
        /// <summary>
        /// Accepts a base value and its two shifted copies, base+32 and base+64. Every family
        /// switch below follows this pattern, so adding a family means adding all three cases.
        /// </summary>
        internal static bool IsFunc(byte token)
        {
            switch (token)
            {
                case 33:
                case 65:
                case 97:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        internal static bool IsFuncVar(byte token)
        {
            switch (token)
            {
                case 34:
                case 66:
                case 98:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        /// <summary>
        /// Base 32 is the lowest family value. IsArray is not part of IsReference, but AddDetails
        /// does accept its values.
        /// </summary>
        internal static bool IsArray(byte token)
        {
            switch (token)
            {
                case 32:
                case 64:
                case 96:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        internal static bool IsName(byte token)
        {
            switch (token)
            {
                case 35:
                case 67:
                case 99:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        internal static bool IsRef(byte token)
        {
            switch (token)
            {
                case 36:
                case 68:
                case 100:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        internal static bool IsArea(byte token)
        {
            switch (token)
            {
                case 37:
                case 69:
                case 101:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        /// <summary>
        /// The error families at bases 42 and 43 are followed directly by the N families at 44 and
        /// 45, so AddDetails can test all four as one run.
        /// </summary>
        internal static bool IsRefErr(byte token)
        {
            switch (token)
            {
                case 42:
                case 74:
                case 106:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        internal static bool IsAreaErr(byte token)
        {
            switch (token)
            {
                case 43:
                case 75:
                case 107:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        internal static bool IsRefN(byte token)
        {
            switch (token)
            {
                case 44:
                case 76:
                case 108:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        internal static bool IsAreaN(byte token)
        {
            switch (token)
            {
                case 45:
                case 77:
                case 109:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        /// <summary>
        /// The families from base 57 to 61 are contiguous, which lets AddDetails test them as a
        /// single range.
        /// </summary>
        internal static bool IsNameX(byte token)
        {
            switch (token)
            {
                case 57:
                case 89:
                case 121:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        internal static bool IsRef3d(byte token)
        {
            switch (token)
            {
                case 58:
                case 90:
                case 122:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        internal static bool IsArea3d(byte token)
        {
            switch (token)
            {
                case 59:
                case 91:
                case 123:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        internal static bool IsRefErr3d(byte token)
        {
            switch (token)
            {
                case 60:
                case 92:
                case 124:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        internal static bool IsAreaErr3d(byte token)
        {
            switch (token)
            {
                case 61:
                case 93:
                case 125:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        /// <summary>
        /// Checks twelve families in turn, which is every family switch except IsFunc, IsFuncVar
        /// and IsArray.
        /// </summary>
        internal static bool IsReference(byte token)
        {
            return IsName(token) || IsRef(token) || IsArea(token) || IsRefErr(token) || IsAreaErr(token) || IsRefN(token) || IsAreaN(token) || IsNameX(token) || IsRef3d(token) || IsArea3d(token) || IsRefErr3d(token) || IsAreaErr3d(token);
        }
        /// <summary>
        /// Returns the same result as IsArray(token) || IsReference(token) for every byte, but
        /// computes it arithmetically. For example, 100 folds to 36 and passes, 70 folds to 38 and
        /// fails, and 94 or 126 stay unfolded and fail.
        /// </summary>
        internal static bool AddDetails(byte token)
        {
            // Subtracting 64 maps 96..125 onto 32..61. The values 126 and 127 lie outside both
            // bands and keep their value.
            if (token >= 96 && token <= 125)
            {
                token = (byte)(token - 64);
            }
            else if (token >= 64 && token <= 93)
            {
                token = (byte)(token - 32);
            }
            // After folding, 32 and the runs 35..37, 42..45 and 57..61 are exactly the base values
            // of IsArray and the twelve IsReference families.
            return token == 32 || token >= 35 && token <= 37 || token >= 42 && token <= 45 || token >= 57 && token <= 61;
        }
    }
}
