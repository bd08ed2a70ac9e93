/*
 * Builds an include value: it parses up to five tag arguments, computes the first three, gets the
 * included data, and checks the include mode and the copy option. The data comes from the report's
 * OnGetInclude event, or from OnFileActivity when no handler supplies it. All of this is packed
 * into a ValueSet that the object owns. On evaluation, the base result is produced first, and
 * then, if the result has a WriterField, a Streamable with the copy flags is opened at coordinates
 * shifted by one. Dispose releases the ValueSet.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
    internal class DerivedPerson : IntegralSet
    {
        #region Variables
        #pragma warning disable CA2213
        /// <summary>
        /// Owned by this object: it is disposed and set to null in Dispose.
        /// </summary>
        internal ValueSet NoTitleShort;
        #pragma warning restore CA2213

        /// <summary>
        /// True for both the copy-rows and the copy-rows-and-columns options; MHWNDSource is the
        /// matching flag for columns.
        /// </summary>
        private readonly bool NewSlot;
        private readonly bool MHWNDSource;
        #endregion

        #region Constructors
        internal DerivedPerson(string NextValue, TOneCellValue OverrideBodyParamEscape, ValueSet Description, bool SortNumber, bool CdObject)
            : base(NextValue, TValueType.Include, -1)
        {
            NoTitleShort = Description;
            NewSlot = SortNumber;
            MHWNDSource = CdObject;
        }
        #endregion

        #region Create
        internal static DerivedPerson CloneIfShared(ExcelFile InternalVarsAccess, DoublePoint ActualRelease, Subscribe PreviousAction, FlexCelReport ApiStatus, TOneCellValue ShowExpression, TRichString HoverRecordTemplate, TRichString UseBound)
        {
            // Five slots; arguments that are not given stay null, and only the first three are
            // required.
            var parameters = new TRichString[5];
            SeatCreated.CommuteRoot(HoverRecordTemplate, UseBound, parameters, true);

            for (int i = 0; i < 3; i++)
            {
                // The error names the index, for example "<#include>[1]" when the second argument
                // is missing.
                if (parameters[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");
                // Each required argument is computed once with all-zero coordinates, and its
                // result, formatted in the current culture, replaces the raw text; if nothing
                // comes back, the raw text is kept.
                var op0Value = SeatCreated.BeginUpdate(parameters[i].ToString(), InternalVarsAccess, ActualRelease, -1, PreviousAction, ApiStatus);
                if (op0Value != null)
                {
                    var res = new GoogleConsumer();
                    op0Value.Exactly(0, 0, 0, 0, res);
                    if (res != null) parameters[i] = new TRichString(Convert.ToString(res.CalendarCache, CultureInfo.CurrentCulture));
                }
            }

            var e = new GetIncludeEventArgs(InternalVarsAccess, parameters[0].ToString(), null);
            ApiStatus.OnGetInclude(e);
            // When an event handler supplies the data, FileName is cleared, so the ValueSet gets
            // no file name; otherwise the data is loaded through OnFileActivity.
            if (e.IncludeData == null)
            {
                e.IncludeData = ValueSet.OnFileActivity(e, InternalVarsAccess);
            }
            else
            {
                e.FileName = string.Empty;
            }

            string mode = parameters[3] == null ? string.Empty : parameters[3].ToString(CultureInfo.InvariantCulture);
            bool staticOp = string.Equals(mode, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
            // An empty mode counts as dynamic, so the fourth argument may be left out.
            bool dynamicOp = mode.Length == 0 || string.Equals(mode, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
            if (!staticOp && !dynamicOp)
                FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, mode, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);

            string key2 = parameters[4] == null ? string.Empty : parameters[4].ToString(CultureInfo.InvariantCulture);
            bool copyRows = string.Equals(key2, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
            bool copyCols = string.Equals(key2, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
            bool copyRowsAndCols = string.Equals(key2, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);
            // An empty copy option is allowed and means that neither rows nor columns are copied.
            if (key2.Length > 0 && !copyRows && !copyCols && !copyRowsAndCols)
                FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, key2, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);

            return new DerivedPerson(HoverRecordTemplate.ToString(),
                ShowExpression,
                new ValueSet(e.IncludeData, parameters[1].ToString(), SeatCreated.ConvertTime(parameters[2].ToString(), HoverRecordTemplate.ToString()),
                    PreviousAction, UseBound.ToString(), ApiStatus.OpenWindows + 1, ApiStatus.SetTimeRange(), e.FileName, staticOp, ApiStatus),
                copyRows || copyRowsAndCols, copyCols || copyRowsAndCols);
        }
        #endregion

        protected override void Dispose(bool IsIntegerValue)
        {
            try
            {
                if (IsIntegerValue)
                {
                    if (NoTitleShort != null) NoTitleShort.Dispose();
                    NoTitleShort = null;
                }
            }
            finally
            {
                base.Dispose(IsIntegerValue);
            }
        }

        protected override void HttpGetAsync(int ThingCt, int RowsKept, int MetaVarCount, int AtCjk3, GoogleConsumer MetaVarNamespace)
        {
            base.HttpGetAsync(ThingCt, RowsKept, MetaVarCount, AtCjk3, MetaVarNamespace);
            // The Streamable is opened only when the result carries a WriterField; otherwise only
            // the base result is produced.
            if (MetaVarNamespace.WriterField != null)
                MetaVarNamespace.WriterField.OpenRead(new Streamable(NoTitleShort, ThingCt + 1, RowsKept + 1, NewSlot, MHWNDSource));
        }
    }
}
