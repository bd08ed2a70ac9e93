/*
 * Holds two OutliningData values and two TOneCellValue fields set by the constructor. The static
 * GetScopeUri evaluates a cell value against a workbook at position 0,0,0,0 and returns the result
 * as a double; ConnectionEx.SortChildren uses it.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    [Serializable]
    internal class TrackedSegment
    {
        #region Sections Constructors
        internal TrackedSegment(OutliningData PrevTokenKind, OutliningData MasterStatus, TOneCellValue TestProperty1, TOneCellValue MetaInfo)
        {
            ErrorUri = PrevTokenKind;
            CtorCache = MasterStatus;
            RemoteAddress = TestProperty1;
            FHasLongJmp = MetaInfo;
        }
        #endregion Sections Constructors
        #region Internal Properties
        internal OutliningData ErrorUri;
        internal OutliningData CtorCache;
        internal TOneCellValue RemoteAddress;
        internal TOneCellValue FHasLongJmp;
        #endregion Internal Properties
        #region Internal Methods
        internal static double GetScopeUri(ExcelFile CountChanging, TOneCellValue Remaining)
        {
            // A null value gives 0 without any evaluation.
            if (Remaining == null) return 0;

            Controller1 OperationState = new Controller1();
            OperationState.Coarseness  = CountChanging;
            Remaining.Success(0, 0, 0, 0, OperationState);
            // The current culture is used, so a text result such as "1,5" reads as 1.5 under a
            // culture that uses a comma as the decimal separator.
            return Convert.ToDouble(OperationState.TheSettings, CultureInfo.CurrentCulture);
        }
        #endregion Internal Methods
    }
}
