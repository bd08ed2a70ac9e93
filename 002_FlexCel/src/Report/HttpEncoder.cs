/*
 * Holds two Utility and two TOneCellValue values from its constructor. It also provides
 * BuildResult, which evaluates a TOneCellValue against a workbook and converts the result to a
 * double.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
    ///<exclude/>
    ///<internalClass/>
	///<Node>ReportFunctions</Node>
    internal class HttpEncoder
    {
        internal Utility TexCoords;
        internal Utility CancelButton;
        internal TOneCellValue Logger;
        internal TOneCellValue AwaitCapable;

        internal HttpEncoder(Utility aFunction1, Utility aFunction2, TOneCellValue aValue1, TOneCellValue aValue2)
        {
            TexCoords = aFunction1;
            CancelButton = aFunction2;
            Logger = aValue1;
            AwaitCapable = aValue2;
        }

        internal static double BuildResult(FlexCel.Core.ExcelFile xf,  TOneCellValue aValue)
        {
            // A null value gives 0.0 without evaluating anything.
            if (aValue == null) return 0.0;
            // The workbook is placed on the ErrorDialog before ApiAsync runs, and the evaluated
            // value is read back from GenericExecute.
            ErrorDialog lSt = new ErrorDialog();
            lSt.MethodMeta = xf;
            aValue.ApiAsync(0, 0, 0, 0, lSt);
            // Uses the current culture, so a numeric string is parsed with that culture's decimal
            // separator; a non-convertible value makes Convert throw.
            return Convert.ToDouble(lSt.GenericExecute, CultureInfo.CurrentCulture);
        }
    }
}
