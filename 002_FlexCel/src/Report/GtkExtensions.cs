/*
 * Parses the parameters of a row or column size tag into protected fields that subclasses apply
 * during output. The first parameter picks the mode: show, hide, autofit, or a plain number used
 * as a fixed size. Autofit reads four more parameters: a percentage adjustment, a fixed
 * adjustment, and a minimum and a maximum, each of which may instead be the dont-shrink or
 * dont-grow keyword. Text that does not parse raises a FlxMessages exception naming the value.
 * Subclasses call GetHttpMethod before using the limits.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    [Serializable]
    internal abstract class GtkExtensions : FlexCel.Core.SpecialModel
    {
        #region Sections Constructors
        internal GtkExtensions(string DesiredXPos, TOneCellValue CaseLabels, TValueType FieldsToSend,
            TRichString[] CanRemove)
            : base(DesiredXPos, FieldsToSend, -1)
        {
            double GetType = 0;

            // Only the first parameter decides the mode; it is trimmed and compared ignoring case.
            // Autofit reads indexes 1 to 4, so the array needs five entries in that case.
            string Key = JpegFormat.ReplyNotFound(CanRemove[0]).Trim();
            if (string.Equals(Key, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase))
            {
                HasElements = StreamDeleted.OwnerType;
            }
            else if (string.Equals(Key, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase))
            {
                HasElements = StreamDeleted.HmacSha512;
            }
            else if (string.Equals(Key, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase))
            {
                HasElements = StreamDeleted.ViewEngineHost;
                string ProductsCount = JpegFormat.ReplyNotFound(CanRemove[1]).Trim();
                if (ProductsCount != null && ProductsCount.Length > 0)
                {
                    if (ListingContext.VerifyAssigned(ProductsCount, CultureInfo.InvariantCulture, out GetType))
                    {
                        // The percentage becomes a fraction: "110" gives 1.1, and an empty
                        // parameter gives 0.
                        PreviewWidth = GetType / 100;
                    }
                    else
                    {
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, ProductsCount);
                    }
                }
                else PreviewWidth = 0;

                string IsListView = JpegFormat.ReplyNotFound(CanRemove[2]).Trim();
                if (IsListView != null && IsListView.Length > 0)
                {
                    if (ListingContext.VerifyAssigned(IsListView, CultureInfo.InvariantCulture, out GetType))
                    {
                        // Convert.ToInt32 rounds to the nearest integer with ties to even, so
                        // "2.5" gives 2.
                        TheFilter = Convert.ToInt32(GetType);
                    }
                    else
                    {
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, IsListView);
                    }
                }
                else TheFilter = 0;

                // Reset to SuperClassMap before the two limit parameters are read. Abandon
                // replaces it only when a parameter is a keyword; both calls share it, so a
                // keyword in the fifth parameter wins.
                ExternAlias = OutliningData.SuperClassMap;
                // The fourth parameter is a dont-shrink, dont-grow or size value; a number sets
                // the minimum, the fifth the maximum.
                Abandon(JpegFormat.ReplyNotFound(CanRemove[3]).Trim(), ref ExternAlias, out Factories);
                Abandon(JpegFormat.ReplyNotFound(CanRemove[4]).Trim(), ref ExternAlias, out YyTable);
            }
            else
            {
                if (ListingContext.VerifyAssigned(Key, CultureInfo.InvariantCulture, out GetType))
                {
                    // A bare number is kept as given, not divided by 100, so "12" stores a
                    // PreviewWidth of 12.
                    HasElements = StreamDeleted.FastDecode;
                    PreviewWidth = GetType;
                }
                else
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, Key, ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
                }
            }
        }

        /// <summary>
        /// Stores the number in AttemptedValue, or 0 when the value is empty or a keyword. A
        /// keyword sets InputBuilders instead; otherwise InputBuilders keeps its current value.
        /// </summary>
        private static void Abandon(string AttemptedValue, ref OutliningData InputBuilders, out double FieldName)
        {
            FieldName = 0;
            if (string.Equals(AttemptedValue, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
            {
                InputBuilders = OutliningData.Cres3;

            }
            else if (string.Equals(AttemptedValue, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
            {
                InputBuilders = OutliningData.Layouts;
            }
            else if (AttemptedValue != null && AttemptedValue.Length > 0)
            {
                double Mergeable;

                if (ListingContext.VerifyAssigned(AttemptedValue, CultureInfo.InvariantCulture, out Mergeable))
                {
                    FieldName = Mergeable;
                }
                else
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, AttemptedValue, ReportTag.StrDontShrink, ReportTag.StrDontGrow);
                }
            }
        }

        #endregion Sections Constructors

        #region Sections Internal Methods
        /// <summary>
        /// The keyword's limit becomes -1 and replaces any number parsed for it: dont-grow clears
        /// the maximum, dont-shrink clears the minimum.
        /// </summary>
        protected void GetHttpMethod(ExcelFile EventMinute)
        {
            switch (ExternAlias)
            {
                case OutliningData.Layouts: YyTable = -1; break;
                case OutliningData.Cres3: Factories = -1; break;
            }
        }
        #endregion Sections Internal Methods
        #region Sections Private Fields
        /// <summary>
        /// Fixed size in show-number mode, or the autofit adjustment as a fraction.
        /// </summary>
        protected double PreviewWidth;
        protected int TheFilter;
        protected OutliningData ExternAlias;
        /// <summary>
        /// Minimum limit from the fourth parameter.
        /// </summary>
        protected double Factories;
        /// <summary>
        /// Maximum limit from the fifth parameter.
        /// </summary>
        protected double YyTable;
        protected StreamDeleted HasElements;
        /// <summary>
        /// Merged bounds of the tag cell, filled by MongoQuery on first use and then reused.
        /// </summary>
        protected TXlsCellRange ViewLocation;
    #endregion Sections Private Fields
    }

}
