/*
 * Holds report cell-value pairs and reduces a cell value to a number. OutputToJson evaluates the
 * value against the workbook through a MyLogger instance and converts what it leaves in ObjectType
 * to double, with GeoNearStats.AddBefore only forwarding to it. ThrowingAction is a dictionary of
 * user formats whose keys ignore letter case.
 */
using System; 
using System.Collections.Generic; 
using FlexCel.Core; 
 
namespace FlexCel.Report 
{ 
    internal class GeoNearStats 
    { 
        internal TRangeAction Startsym; 
        internal PixelateEffect NeedsIndent; 
        internal TOneCellValue NoBuffering; 
        internal TOneCellValue SessionKey; 
        internal GeoNearStats(TRangeAction UnderlyingList, PixelateEffect RetryCount, TOneCellValue IsRetryable, TOneCellValue HasSet) 
        { 
            Startsym = UnderlyingList; 
            NeedsIndent = RetryCount; 
            NoBuffering = IsRetryable; 
            SessionKey = HasSet; 
        } 
 
        internal static double AddBefore(ExcelFile Stylesheet, TOneCellValue MinVersion) 
        { 
            return SassServices.OutputToJson(Stylesheet, MinVersion); 
        } 
 
    } 
 
    internal class SassServices 
    { 
        internal Disable TextBlock; 
        internal Disable ListView; 
        internal TOneCellValue SpanMap; 
        internal TOneCellValue XmlSerializer; 
        internal SassServices(Disable AsBytes, Disable OrderItem, TOneCellValue ExplainEndKey, TOneCellValue ServerCount) 
        { 
            TextBlock = AsBytes; 
            ListView = OrderItem; 
            SpanMap = ExplainEndKey; 
            XmlSerializer = ServerCount; 
        } 
 
        internal static double OutputToJson(ExcelFile AddReferences, TOneCellValue Dialect) 
        { 
            // A missing value counts as 0 instead of failing.
            if (Dialect == null) return 0; 
            MyLogger zz = new MyLogger(); 
            zz.PointerHover = AddReferences; 
            Dialect.TestQuery(0, 0, 0, 0, zz); 
            // The conversion uses the current culture, so a text result is parsed with local
            // number formatting.
            return Convert.ToDouble(zz.ObjectType, System.Globalization.CultureInfo.CurrentCulture); 
        } 
    } 
 
    internal sealed class ThrowingAction : Dictionary<string, TFlexCelUserFormat> 
    { 
        /// <summary>
        /// The ordinal ignore-case comparer makes keys that differ only in letter case refer to the
        /// same entry.
        /// </summary>
        public ThrowingAction() : base(StringComparer.OrdinalIgnoreCase) { } 
    } 
} 
