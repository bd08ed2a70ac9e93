/*
 * Immutable record of the values that describe one item to output at a cell, kept in arrays by
 * MoneyFormatter keyed by row and column. Every field is readonly and set only in the constructor,
 * whose parameter names do not match the field names.
 */
using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 108 // new keyword hiding
#pragma warning disable 162 // unreachable code
#pragma warning disable 219
#pragma warning disable 219 // unused variables
#pragma warning disable 414 // unused private members
#pragma warning disable 168 // declared but unused variables
namespace FlexCel.Render
{
    internal class PdbHelper
    {
        #region Variables

        internal readonly int MemoizedStats;
        internal readonly int ShopContent;
        internal readonly int ToAs2Pattern;
        internal readonly string VaryBys;
        internal readonly bool IntField;
        internal readonly bool Isrestrict;
        internal readonly int LoginView;
        internal readonly TPointF DomainLength;
        internal readonly string HttpPortCmd;
        internal readonly TUIRectangle Write;
        internal readonly int EndColor;
        internal readonly string CbSyms;
        internal readonly string LocalType;
        internal readonly string SpecialOpCode;
        internal readonly int DecrementRole;
        internal readonly TUISize EXTERN;
        internal readonly int LoadOrder;
        internal readonly THtmlImageFormat HasElements;

        #endregion

        #region Construction

        /// <summary>
        /// Positional mapping to follow when calling: wrOffset goes to EndColor, wrLength to
        /// MemoizedStats, wrFirst to ShopContent and wrSheet to ToAs2Pattern. wrRowOutlineLevel
        /// goes to Isrestrict, wrColOutlineLevel to IntField, first to LoginView, wrOrder to
        /// EXTERN, row to DomainLength and wrBitMap to Write. wrSelected goes to LocalType,
        /// needsHash to HttpPortCmd, wrImageFormat to CbSyms, wrImageBytes to DecrementRole,
        /// wrImageSize to HasElements and imageSymbol to SpecialOpCode.
        /// </summary>
        internal PdbHelper(int wrOffset, int wrLength, int wrFirst, int wrSheet, string wrName, bool wrRowOutlineLevel, bool wrColOutlineLevel,
            int first, TUISize wrOrder, TPointF row, TUIRectangle wrBitMap, string wrSelected, string needsHash, string wrImageFormat,
            int wrImageBytes, THtmlImageFormat wrImageSize, string imageSymbol)
        {
            MemoizedStats = wrLength;
            ShopContent = wrFirst;
            ToAs2Pattern = wrSheet;
            EndColor = wrOffset;
            VaryBys = wrName;
            Isrestrict = wrRowOutlineLevel;
            IntField = wrColOutlineLevel;
            LoginView = first;
            EXTERN = wrOrder;
            Write = wrBitMap;
            DomainLength = row;
            LocalType = wrSelected;
            HttpPortCmd = needsHash;
            CbSyms = wrImageFormat;
            DecrementRole = wrImageBytes;
            HasElements = wrImageSize;
            SpecialOpCode = imageSymbol;
        }
        #endregion
    }
}//end of namespace
