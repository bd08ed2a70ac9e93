/*
 * Holds four values given to the constructor: a LongParser, a DerivedNew and two TOneCellValue
 * items. It also offers a static helper that evaluates one TOneCellValue to a double against a
 * workbook by delegating to HttpEncoder.BuildResult.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	///<exclude/>
    ///<internalClass/>
	///<Node>ReportFunctions</Node>
    internal class ArrayIndexCast
    {
		internal LongParser CustomMods;
        internal DerivedNew SeatTypeId;
        internal TOneCellValue AnalyzedMethod;
        internal TOneCellValue SingleInstance;


        internal ArrayIndexCast(LongParser aMethod, DerivedNew aMethods, TOneCellValue aDirection, TOneCellValue aStyle)
        {
            CustomMods = aMethod;
            SeatTypeId = aMethods;
            AnalyzedMethod = aDirection;
            SingleInstance = aStyle;
        }

        internal static double ReadNextNoSeek( ExcelFile workbook, TOneCellValue aDirection)
        {
            // A null aDirection yields 0.0 without any evaluation, as BuildResult returns early.
            return HttpEncoder.BuildResult(workbook, aDirection);
        }

    }
}
