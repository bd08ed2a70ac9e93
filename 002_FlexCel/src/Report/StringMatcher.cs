/*
 * Image-size tag whose parameters Commands3 parses once and ToSubdomain applies during output.
 * Commands3 splits the second parameter into two parts with UserSource.TestEqOperator. The first
 * part is read as an integer or, failing that, compiled as an expression; the second is read as a
 * double. ToSubdomain sets Controller1.UrlModifier to the stored ComposedType, or, when an
 * expression was compiled, to a new one whose first value is that expression evaluated at the
 * current cell.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    [Serializable]
    internal class StringMatcher : SpecialModel
    {
        #region Sections Constructors

        private StringMatcher(string LoggerOrdinal, TOneCellValue Truncated, double GroupByAlias, double ShowIcon, bool CultureName, TOneCellValue Rights)
            : base(LoggerOrdinal, TValueType.ImgSize, -1)
        {
            FManaged = new ComposedType(GroupByAlias, ShowIcon, CultureName);
            RxObject = Rights;
        }
        #endregion Sections Constructors
        #region Internal Fields
        internal ComposedType FManaged;
        private TOneCellValue RxObject;
        #endregion Internal Fields
        #region Internal Methods
        internal static StringMatcher Commands3(ExcelFile PreviousLevel, RouteAttribute ValueString, SsaVariable JobInstance, FlexCelReport CompletionTime, TOneCellValue SourceFooValue, TRichString CurrentPath, TRichString GroupKeyword)
        {
            bool BindingFlag = false;
            TOneCellValue IsWebRequest = null;
            double FloodGate = 0;
            double MD5Password = 0;
            // A null or blank second parameter skips parsing: both sizes stay 0 and BindingFlag
            // becomes true.
            if (GroupKeyword == null || GroupKeyword.ToString().Trim().Length == 0)
            {
                BindingFlag = true;
            }
            else
		    {
                TRichString[] FormatWidth = new TRichString[2];
                UserSource.TestEqOperator(CurrentPath, GroupKeyword, FormatWidth);

                int DebugFile;
                // A plain integer is used directly, so "50" gives FloodGate 50 and no expression.
                if (ListingContext.EmitEquality(FormatWidth[0].ToString(), out DebugFile))
                {
                    FloodGate = DebugFile;
                }
                else
                {
                    int Mimic = -1;
                    IsWebRequest = UserSource.Decompile(UserSource.ToMont(PreviousLevel, FormatWidth[0], ref Mimic), PreviousLevel, ValueString, Mimic, JobInstance, CompletionTime);
                }
                // The second part uses invariant-culture rules, like the parsing in other tags.
                MD5Password = Convert.ToDouble(FormatWidth[1].ToString(), CultureInfo.InvariantCulture);
            }

            return new StringMatcher(CurrentPath.ToString(), SourceFooValue, FloodGate, MD5Password, BindingFlag, IsWebRequest);
        }
        protected override void ToSubdomain(int MapFunction, int Counter4, int EndPoint, int MinSize, Controller1 ItemBox)
        {
            if (RxObject != null)
            {
                Controller1 OperationState = new Controller1();
                RxObject.Success(MapFunction, Counter4, EndPoint, MinSize, OperationState);
                // Convert.ToInt32 with the current culture rounds the evaluated value, so 120.6
                // becomes 121, and ComposedType then stores negatives as 0. The other two values
                // come from FManaged.
                ItemBox.UrlModifier = new ComposedType(Convert.ToInt32(OperationState.TheSettings, CultureInfo.CurrentCulture), FManaged.SchemaSet, FManaged.AsLocalTime);
            }
            else
	        {
                ItemBox.UrlModifier = FManaged;
	        }

            base.ToSubdomain(MapFunction, Counter4, EndPoint, MinSize, ItemBox);
        }
        #endregion Internal Methods
    }
}
