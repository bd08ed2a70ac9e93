/*
 * Parses the parameters of a global autofit tag and, during output, copies them into
 * Controller1.Parents. The constructor checks, in order: on or off, keep or dont-keep, a
 * percentage adjustment, a fixed adjustment, and the merged-cell mode. Unknown text raises a
 * FlxMessages exception. When empty, the adjustments and the mode fall back to 1, 0 and
 * OnLastCell. GoNext handles the first and last modes, including an optional signed offset.
 * ToSubdomain runs the base first and then writes all five values when Parents exists.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    [Serializable]
    internal class OrderValidator : SpecialModel
    {
        #region Sections Constructors
        internal OrderValidator(string ErrorsCount, TOneCellValue UrlPath, string IsSetter, string AuthorCountry,
            string AllowNullItems, string BodyRegion,
            string HasChildren)
            : base(ErrorsCount, TValueType.AutofitSettings, -1)
        {
            // On sets ToAdd, and off leaves LineDirty at its enum default. Unlike the later
            // parameters, a null or empty value here is not accepted and throws.
            if (string.Equals(IsSetter, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase))
            {
                LineDirty = SetValueReport.ToAdd;
            }
            else if (!string.Equals(IsSetter, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase))
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, IsSetter, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);
            }

            // No default here either: anything other than the two keep keywords, including empty,
            // throws.
            if (string.Equals(AuthorCountry, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase))
            {
                Waiting = true;
            }
            else if (string.Equals(AuthorCountry, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase))
            {
                Waiting = false;
            }
            else
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, AuthorCountry, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);
            }


            // An empty value means 100%, stored as 1; "90" gives 0.9.
            if (AllowNullItems == null || AllowNullItems.Length == 0)
            {
                PaymentDaoMock = 1;
            }
            else
            {
                double Value;

                if (ListingContext.VerifyAssigned(AllowNullItems, CultureInfo.InvariantCulture, out Value))
                {
                    PaymentDaoMock = Value / 100;
                }
                else
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, AllowNullItems);
                }
            }

            // An empty value gives 0; otherwise Convert.ToInt32 rounds, so "3.5" gives 4.
            if (BodyRegion == null || BodyRegion.Length == 0)
            {
                Selected = 0;
            }
            else
            {
                double Value;

                if (ListingContext.VerifyAssigned(BodyRegion, CultureInfo.InvariantCulture, out Value))
                {
                    Selected = Convert.ToInt32(Value);
                }
                else
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, BodyRegion);
                }
            }

            // None and balanced are exact, case-insensitive matches. The two GoNext branches have
            // empty bodies because GoNext sets InputBus itself when it returns true.
            if (HasChildren == null || HasChildren.Length == 0)
            {
                InputBus = TAutofitMerged.OnLastCell;
            }
            else if (string.Equals(HasChildren, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase))
            {
                InputBus = TAutofitMerged.None;
            }
            else if (string.Equals(HasChildren, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase))
            {
                InputBus = TAutofitMerged.Balanced;
            }
            else if (GoNext(HasChildren, ReportTag.StrAutofitModeFirst, "+", TAutofitMerged.OnFirstCell, TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell, TAutofitMerged.OnFourthCell, TAutofitMerged.OnFifthCell))
            {
            }
            else if (GoNext(HasChildren, ReportTag.StrAutofitModeLast, "-", TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne, TAutofitMerged.OnLastCellMinusTwo, TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour))
            {
            }
            else
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, HasChildren, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
            }
        }
        #endregion Sections Constructors
        #region Sections Private methods
        /// <summary>
        /// Returns false when Extent does not start with MisfireTime, so the caller can try the
        /// next form. The trimmed rest may be empty, which selects the first choice, or MD5Checksum
        /// followed by an index into ProviderTypes. For example, "first+1" gives OnSecondCell and
        /// "last-2" gives OnLastCellMinusTwo. "first+5" is outside 0 to 4 and throws, and so does
        /// "last+1", because its sign is wrong.
        /// </summary>
        private bool GoNext(string Extent, string MisfireTime, string MD5Checksum, params TAutofitMerged[] ProviderTypes)
        {
            if (!Extent.StartsWith(MisfireTime, StringComparison.OrdinalIgnoreCase)) return false;

            string q = Extent.Substring(MisfireTime.Length).Trim();
            if (q.Length == 0)
            {
                InputBus = ProviderTypes[0];
                return true;
            }
            else if (!q.StartsWith(MD5Checksum, StringComparison.Ordinal))
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, Extent, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
            }

            q = q.Substring(1);
            double Val;
            if (ListingContext.VerifyAssigned(q, CultureInfo.InvariantCulture, out Val))
            {
                // Convert.ToInt32 rounds before the range check, so "+1.4" selects index 1.
                int k = Convert.ToInt32(Val);
                if (k < 0 || k >= ProviderTypes.Length)
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, Extent, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
                }
                InputBus = ProviderTypes[k];
                return true;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, Extent, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
            return false;
        }
        #endregion Sections Private methods
        #region Sections Internal Methods
        /// <summary>
        /// When Parents is null, the parsed values are not written anywhere.
        /// </summary>
        protected override void ToSubdomain(int BindingParser, int Translation, int ToggleButton, int ArgumentTypes, Controller1 CanSetText)
        {
            base.ToSubdomain(BindingParser, Translation, ToggleButton, ArgumentTypes, CanSetText);
            if (CanSetText.Parents != null)
            {
                CanSetText.Parents.TheValue = LineDirty;
                CanSetText.Parents.ColumnHandle = PaymentDaoMock;
                CanSetText.Parents.Stopwatch = Selected;
                CanSetText.Parents.JobName = Waiting;
                CanSetText.Parents.PocoProperty = InputBus;
            }
        }
        #endregion Sections Internal Methods
        #region Sections Private Fields

        private SetValueReport LineDirty;
        private bool Waiting;
        /// <summary>
        /// Adjustment as a fraction; defaults to 1 for 100%.
        /// </summary>
        private double PaymentDaoMock;
        private int Selected;
        private TAutofitMerged InputBus;
        #endregion Sections Private Fields
    }
}
