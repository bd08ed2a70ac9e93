/*
 * Holds two template files and two cell values; MakeRed reads a cell value as a number.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class Article
    {
        internal TemplateFile AddressDetails;
        internal TemplateFile TheFormatter;
        internal TOneCellValue SubjFillType;
        internal TOneCellValue ExistingUrls;

        internal Article(TemplateFile LinkedId, TemplateFile ProductName, TOneCellValue HeadRevision, TOneCellValue FullSystemPath)
        {
            AddressDetails = LinkedId;
            TheFormatter = ProductName;
            SubjFillType = HeadRevision;
            ExistingUrls = FullSystemPath;
        }

        /// <summary>
        /// A null value gives 0. Otherwise the value is evaluated at zero coordinates into a
        /// ByteConstant bound to the file. Its StartValue is converted with the current culture, so
        /// a text result is parsed with that culture's decimal separator.
        /// </summary>
        internal static double MakeRed(ExcelFile HoistedThis, TOneCellValue LocationImage)
        {
            if (LocationImage == null) return 0;
            ByteConstant AdvisoryUrl = new ByteConstant();
            AdvisoryUrl.Logger = HoistedThis;
            LocationImage.PopLast(0, 0, 0, 0, AdvisoryUrl);

            return Convert.ToDouble(AdvisoryUrl.StartValue, CultureInfo.CurrentCulture);
        }
    }
}
