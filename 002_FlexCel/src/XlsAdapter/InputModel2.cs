/*
 * Classifies single-byte codes into groups by fixed numeric ranges and sets. Most group checks
 * accept three codes spaced 32 apart, such as 33, 65 and 97. IsNameOrRef and ReadModule combine
 * several groups. Nothing here holds state, so every method is a pure function of its byte.
 */
using FlexCel.Core;

#pragma warning disable 1570,1573,1574,1587,1591


namespace FlexCel.XlsAdapter
{
	#region Transitional Records

	internal static class InputModel2
	{
        /// <summary>
        /// The codes 1, 2 and 22 to 31 fall outside the ranges of IsBinaryOperator and
        /// IsUnaryOperator. The codes 38 to 41, 46 and 47 sit in the gaps that none of the
        /// three-code checks below claims.
        /// </summary>
        internal const int Unspecified = 1;
        internal const int Choice = 2;
        internal const int Where = 22;
        internal const int LocalConstant = 23;
        internal const int IdGenerator = 25;
        internal const int Forwarder = 26;
        internal const int ExtraLow = 27;
        internal const int Velocity = 28;
        internal const int AddFlag = 29;
        internal const int LogsEnv = 30;
        internal const int LoopSym = 31;
        internal const int CmapIndex = 38;
        internal const int CreateChunk = 39;
        internal const int PngOptimizer = 40;
        internal const int Bottle = 41;
        internal const int ResultAt = 46;
        internal const int LoadFrom = 47;
    
        /// <summary>
        /// These names come in pairs sharing the values 6, 2 and -2, so a comparison against either
        /// member of a pair gives the same answer.
        /// </summary>
        internal const int LogsDescr = 6;
        internal const int BehaviorGraph = 6;
        internal const int FIsAggregate = 2;
        internal const int OuterTryCount = 2;
        internal const int ContentLoaded = -2;
        internal const int TypeHash = -2;

	    /// <summary>
	    /// Accepts the 15 codes 3 to 17 inclusive. IsUnaryOperator continues directly with 18 to
	    /// 21, so no byte satisfies both.
	    /// </summary>
	    internal static bool IsBinaryOperator(byte MaxBatchSize)
        {
            return MaxBatchSize >= 3 && MaxBatchSize <= 17;
        }

	    internal static bool IsUnaryOperator(byte IsEndTag)
        {
            return IsEndTag >= 18 && IsEndTag <= 21;
        }

	    /// <summary>
	    /// The default arm carries the highest of the three codes, so only 33, 65 and 97 return
	    /// true. The sibling checks below follow the same shape with their own triple.
	    /// </summary>
	    internal static bool IsFunc(byte IsHideBySig)
        {
            switch (IsHideBySig)
            {
                default:
                    return IsHideBySig == 97;

                case 33:
                case 65:
                    return true;
            }
        }

	    internal static bool IsFuncVar(byte ChildProperty)
        {
            switch (ChildProperty)
            {
                default:
                    return ChildProperty == 98;

                case 34:
                case 66:
                    return true;
            }
        }

	    /// <summary>
	    /// The 32, 64, 96 triple is the only one outside IsNameOrRef that ReadModule still accepts.
	    /// </summary>
	    internal static bool IsArray(byte OutlineWidth)
        {
            switch (OutlineWidth)
            {
                default:
                    return OutlineWidth == 96;

                case 32:
                case 64:
                    return true;
            }
        }

	    internal static bool IsName(byte Updated)
        {
            switch (Updated)
            {
                default:
                    return Updated == 99;

                case 35:
                case 67:
                    return true;
            }
        }

	    internal static bool IsRef(byte KeystoreName)
        {
            switch (KeystoreName)
            {
                default:
                    return KeystoreName == 100;

                case 36:
                case 68:
                    return true;
            }
        }

	    internal static bool IsArea(byte Symmetry)
        {
            switch (Symmetry)
            {
                default:
                    return Symmetry == 101;

                case 37:
                case 69:
                    return true;
            }
        }

	    internal static bool IsRefErr(byte UnexpectedType)
        {
            switch (UnexpectedType)
            {
                default:
                    return UnexpectedType == 106;

                case 42:
                case 74:
                    return true;
            }
        }

	    internal static bool IsAreaErr(byte HasMethods)
        {
            switch (HasMethods)
            {
                default:
                    return HasMethods == 107;

                case 43:
                case 75:
                    return true;
            }
        }

	    internal static bool IsRefN(byte Reviews)
        {
            switch (Reviews)
            {
                default:
                    return Reviews == 108;

                case 44:
                case 76:
                    return true;
            }
        }

	    internal static bool IsAreaN(byte EntireSurface)
        {
            switch (EntireSurface)
            {
                default:
                    return EntireSurface == 109;

                case 45:
                case 77:
                    return true;
            }
        }

	    /// <summary>
	    /// Here the triple starts at 57, above the 32 to 45 block used by the checks before it. The
	    /// 3d checks that follow continue the pattern through 61, 93 and 125.
	    /// </summary>
	    internal static bool IsNameX(byte LargeImage)
        {
            switch (LargeImage)
            {
                default:
                    return LargeImage == 121;

                case 57:
                case 89:
                    return true;
            }
        }

	    internal static bool IsRef3d(byte IsOnce)
        {
            switch (IsOnce)
            {
                default:
                    return IsOnce == 122;

                case 58:
                case 90:
                    return true;
            }
        }

	    internal static bool IsArea3d(byte ApprovedScope)
        {
            switch (ApprovedScope)
            {
                default:
                    return ApprovedScope == 123;

                case 59:
                case 91:
                    return true;
            }
        }

	    internal static bool IsRefErr3d(byte MetaReadRole)
        {
            switch (MetaReadRole)
            {
                default:
                    return MetaReadRole == 124;

                case 60:
                case 92:
                    return true;
            }
        }

	    internal static bool IsAreaErr3d(byte TimeDelta)
        {
            switch (TimeDelta)
            {
                default:
                    return TimeDelta == 125;

                case 61:
                case 93:
                    return true;
            }
        }

	    /// <summary>
	    /// True for twelve triples, 36 codes in all: every three-code check in this class except
	    /// IsFunc, IsFuncVar and IsArray.
	    /// </summary>
	    internal static bool IsNameOrRef(byte ForeachToken)
        {
            return IsName(ForeachToken) ||
                IsRef(ForeachToken) ||
                IsArea(ForeachToken) ||
                IsRefErr(ForeachToken) ||
                IsAreaErr(ForeachToken) ||
                IsRefN(ForeachToken) ||
                IsAreaN(ForeachToken) ||
                IsNameX(ForeachToken) ||
                IsRef3d(ForeachToken) ||
                IsArea3d(ForeachToken) ||
                IsRefErr3d(ForeachToken) ||
                IsAreaErr3d(ForeachToken);
        }

	    /// <summary>
	    /// Folds the upper two copies of each triple down onto the 32 to 61 base, 96 to 125 by 64
	    /// and 64 to 93 by 32, then tests the base codes. The result matches IsArray or IsNameOrRef
	    /// for every byte. Example: 101 becomes 37 and returns true, while 94 is left alone and
	    /// returns false.
	    /// </summary>
	    internal static bool ReadModule(byte TimeToLive)
        {
            if (TimeToLive >= 96 && TimeToLive <= 125) TimeToLive -= 64;
            else if (TimeToLive >= 64 && TimeToLive <= 93) TimeToLive -= 32;

            // Codes 62 and 63, and anything below 32 or above 125, are never folded into the
            // tested set, so they return false.
            return TimeToLive == 32 || TimeToLive >= 35 && TimeToLive <= 37 || TimeToLive >= 42 && TimeToLive <= 45 || TimeToLive >= 57 && TimeToLive <= 61;
        }
	} // InputModel2
	#endregion
} // End Namespace
