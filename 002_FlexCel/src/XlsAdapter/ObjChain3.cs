/*
 * Normalizes and range-checks row, column and count values. Sentinel inputs map to fixed maxima
 * unless FlxConsts.PInvokeMethod is set. Other values either pass through or are validated with
 * one-based numbers in the error. The signed helpers reinterpret a small negative value as its
 * unsigned bit pattern.
 */
#region Using Directives

using FlexCel.Core;

#pragma warning disable 1591

#endregion

namespace FlexCel.XlsAdapter
{
    internal static class ObjChain3
    {
        /// <summary>
        /// With PInvokeMethod false, 0xFFFF becomes FlxConsts.Max_Rows. Every other value,
        /// including out-of-range ones, is returned unchanged.
        /// </summary>
        internal static int CoreCharList1(int TooltipText)
        {
            if (TooltipText == 0xFFFF && !FlxConsts.PInvokeMethod) return FlxConsts.Max_Rows;
            return TooltipText; //error is triggered when really writing the record.
        }

        internal static int WithFallback(int FavoriteCheese)
        {
            if (FavoriteCheese == 0xFF && !FlxConsts.PInvokeMethod) return FlxConsts.Max_Columns; //255 = utOff
            return FavoriteCheese; //error is triggered when really writing the record.
        }

        /// <summary>
        /// Clamps Models to 0 to 4000 and zeroes BrushWidth whenever a clamp happens; 4500 leaves
        /// Models at 4000 and BrushWidth at 0.
        /// </summary>
        internal static void SetServiceName(ref int Models, ref int BrushWidth)
        {
            if (Models < 0)
            {
                Models = 0; BrushWidth = 0;
            }

            if (Models > 4000)
            {
                Models = 4000; BrushWidth = 0;
            }
        }

        internal static void Test2x2x2(int AccessorSecond)
        {
            if (AccessorSecond < 0 || AccessorSecond > 65535)
            {
                XlsMessages.ThrowException(XlsErr.ErrTooManyRows, AccessorSecond + 1, 65536);
            }
        }

        internal static void AndOperator(int IsoDateLocal)
        {
            if (IsoDateLocal < 0 || IsoDateLocal > 255)
            {
                XlsMessages.ThrowException(XlsErr.ErrTooManyColumns, IsoDateLocal + 1, 256);
            }
        }

        internal static void CompareSelect(int MaxLines)
        {
            if (MaxLines < 0 || MaxLines > 4050)
            {
                XlsMessages.ThrowException(XlsErr.ErrTooManyXFDefs);
            }
        }

        /// <summary>
        /// 0xFFFFF maps to 65535 when PInvokeMethod is false. Anything else must already lie within
        /// 0 to 65535.
        /// </summary>
        internal static int DefineTypeDef(int ClassOrder)
        {
            if (ClassOrder == 0xFFFFF && !FlxConsts.PInvokeMethod) return 65535;
            Test2x2x2(ClassOrder);
            return ClassOrder; //error is triggered when really writing the record.
        }
        internal static int MemberFullName(int BoolValue)
        {
            if (BoolValue == 0x3FFF && !FlxConsts.PInvokeMethod) return 255;
            AndOperator(BoolValue);
            return BoolValue; //error is triggered when really writing the record.
        }

        /// <summary>
        /// Accepts -32768 to 32766 and returns the 16-bit unsigned pattern, so -1 becomes 65535 and
        /// 100 stays 100.
        /// </summary>
        internal static int GetModule(int MapPathsToWeb)
        {
            if (MapPathsToWeb >= 0x7FFF || MapPathsToWeb < -0x8000)
            {
                XlsMessages.ThrowException(XlsErr.ErrTooManyRows, MapPathsToWeb, 65536);
            }

            MapPathsToWeb = (ushort)MapPathsToWeb;
            return MapPathsToWeb;
        }

        /// <summary>
        /// Same as GetModule for one byte: -128 to 126 is accepted, and -1 becomes 255.
        /// </summary>
        internal static int VariablesColor(int IsPaused)
        {
            if (IsPaused >= 0x7F || IsPaused < -0x80)
            {
                XlsMessages.ThrowException(XlsErr.ErrTooManyColumns, IsPaused, 256);
            }

            IsPaused = (byte)IsPaused;
            return IsPaused;
        }
	}
}
