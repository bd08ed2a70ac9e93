/*
 * Holds two LeafPointer and two cell values set at construction, and offers TestAverage to turn a
 * cell value into a number.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
    internal class XmlBamlReader
    {
        internal LeafPointer PropertyValue;
        internal LeafPointer CodeRVA;
        internal TOneCellValue Impersonation;
        internal TOneCellValue ReturnValues;

        internal XmlBamlReader(LeafPointer DBProvider, LeafPointer StartTags, TOneCellValue Customers, TOneCellValue WhileToken)
        {
            PropertyValue = DBProvider;
            CodeRVA = StartTags;
            Impersonation = Customers;
            ReturnValues = WhileToken;
        }

        /// <summary>
        /// Evaluates with all four offsets at zero and converts using the current culture, so a
        /// text result such as 2,5 parses differently by locale. A null value gives 0 without any
        /// evaluation.
        /// </summary>
        internal static double TestAverage(ExcelFile PreRequestHook, TOneCellValue ForeachToken)
        {
            if (ForeachToken == null) return 0;

            MongoFixture cellValue = new MongoFixture();
            cellValue.IListGeneric = PreRequestHook;
            ForeachToken.GetThread(0, 0, 0, 0, cellValue);
            return Convert.ToDouble(cellValue.Buttons, CultureInfo.CurrentCulture);
        }
    }
}
