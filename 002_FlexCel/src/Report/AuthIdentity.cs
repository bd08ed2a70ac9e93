/*
 * Works out once, at construction, whether a name is defined, and returns that boolean for every
 * cell. The tag takes the name and an optional scope that must be the global or local keyword
 * (case-insensitive); the scope defaults to global. A name without the database separator is
 * checked against several name dictionaries. A dotted name is split into a dataset and a field.
 * For global scope the dataset is looked up in the report; for local scope the chain of enclosing
 * Subscribe objects is walked. The special full-dataset, row-count and row-position column names
 * count as defined as soon as the dataset itself is found.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class AuthIdentity: IntegralSet
    {
        #region Variables
        /// <summary>
        /// Computed only in the constructor; HttpGetAsync just returns it, so later changes to the
        /// report do not change the answer.
        /// </summary>
        private readonly bool Resource;
        #endregion
        internal AuthIdentity(TOneCellValue PropertyEventStatus, TRichString Lookup, TRichString AvailableVms, DoublePoint OfflineProt7, FlexCelReport OfflineProt8, Subscribe FolderName)
            : base(Lookup.ToString(), TValueType.Defined, -1)
        {
            var list = new List<TRichString>();
            string dataSetName = Lookup.ToString();
            SeatCreated.LogsForBottle(Lookup, AvailableVms, list);
            if (list.Count < 1)
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, dataSetName);
            if (list.Count > 2)
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, dataSetName);

            // Global is the default when only the name argument is given.
            bool returnValue = true;

            if (list.Count >= 2)
            {
                string scope = InPlaceControl.TestPlugins(list[1]);

                if (string.Equals(scope, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase))
                    returnValue = true;
                else if (string.Equals(scope, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase))
                    returnValue = false;
                else FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, scope, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
            }

            Resource = GetQueryObject(InPlaceControl.TestPlugins(list[0]), returnValue, OfflineProt7, OfflineProt8, FolderName);
        }

        protected override void HttpGetAsync(int TargetValue, int KnownValue, int UpdatesPollingInterval, int IsAppendable, GoogleConsumer UseProfileFields)
        {
            UseProfileFields.SwitchType = WriteName;
            UseProfileFields.CalendarCache = Resource;
        }

        private static bool GetQueryObject(string RD, bool CK, DoublePoint S5, FlexCelReport RD0, Subscribe HResizeCursor)
        {
            if (RD.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)
            {
                string worksheet = RD;
                // Everything from the parameter delimiter on is dropped, so a name written with
                // parameters is matched by its bare key.
                int param = worksheet.IndexOf(ReportTag.ParamDelim); //check for (@param
                string sourceByName = param < 0 ? worksheet : worksheet.Substring(0, param);

                // With a null report only the DoublePoint's AlwaysDeny dictionary can give a
                // match, and the other three lookups are skipped.
                var dims = RD0 == null ? null : RD0.StateChanges;
                var lTable = RD0 == null ? null : RD0.DebitedAmount;
                var srcSpan = RD0 == null ? null : RD0.HresizeCursor;

                // A match in any one dictionary returns true, so the order of these checks does
                // not change the result.
                if (S5.AlwaysDeny != null && S5.AlwaysDeny.ContainsKey(sourceByName)) return true;
                if (lTable != null && lTable.ContainsKey(sourceByName)) return true;
                if (dims != null && dims.ContainsKey(sourceByName)) return true;
                if (srcSpan != null && srcSpan.ContainsKey(sourceByName)) return true;
                return false;
            }

            return BlogCodeSample(RD, CK, HResizeCursor, RD0);
        }

        private static bool BlogCodeSample(string PA4, bool NumRows, Subscribe Progress, FlexCelReport NameVar)
        {
            Subscribe currentObject = Progress;
            // The split is at the last separator, so any earlier separators stay in the dataset
            // name.
            int dotPlace = PA4.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
            if (dotPlace < 0) return false;

            string name = PA4.Substring(0, dotPlace);
            string field = PA4.Substring(dotPlace + 1);
            int paramDelimPlace = field.IndexOf(ReportTag.ParamDelim);
            string fieldWithoutParams = paramDelimPlace < 0 ? field : field.Substring(0, paramDelimPlace);

            int fieldPos = -1;

            // Global scope asks the report for the dataset; local scope searches only the
            // enclosing chain.
            if (NumRows)
            {
                var conn = PostMetadata(name, NameVar);
                if (conn == null) return false;
                fieldPos = conn.PurgingStore.GetColumn(fieldWithoutParams);
            }
            else
            {
#pragma warning disable CC0129
                // The chain is walked through AssertMessage until a node whose IsMissing equals
                // the dataset name, ignoring case under the current culture.
                while (currentObject != null && !string.Equals(currentObject.IsMissing, name, StringComparison.CurrentCultureIgnoreCase))
#pragma warning restore CC0129
                {
                    currentObject = currentObject.AssertMessage;
                }

                // An unknown dataset gives false here, before the special column names are
                // considered.
                if (currentObject == null || currentObject.FirstChild == null) return false;
                fieldPos = currentObject.FirstChild.ReadByte(fieldWithoutParams);
            }

            // These special names count as defined even when the column lookup returned -1.
            if (string.Equals(fieldWithoutParams, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
                return true;
            if (string.Equals(fieldWithoutParams, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
                return true;
            if (string.Equals(fieldWithoutParams, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase))
                return true;
            if (string.Equals(fieldWithoutParams, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase))
                return true;
            return fieldPos >= 0;
        }
        private static StateMachine PostMetadata(string T8, FlexCelReport CType)
        {
            // With no report there is nothing to search, and the caller turns the null into false.
            if (CType == null) return null;
            return CType.GetTreeHeight(T8);
        }
    }
}
