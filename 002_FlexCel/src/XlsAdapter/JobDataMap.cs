/*
 * Decides whether a cell value matches a stored criterion value, and leaves the final decision to
 * subclasses through IsAutoInc. The constructor keeps the raw criterion, a converted form from
 * TExcelTypes.ConvertToAllowedObject, its string form and an upper-cased copy, and picks a
 * case-sensitive or case-insensitive comparison. DeleteEvent then tries, in order, a null match,
 * an exact match and a substring match. The exact match uses a string comparison, or Equals plus
 * the date/number format check in DeleteItem. For substring hits, the flag passed to IsAutoInc is
 * true when the match is only partial.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    [Alias("Object", "TCellValue")]
    internal abstract class JobDataMap
    {
        #region Variables
        protected readonly bool JobField;
        protected readonly bool SuspensionHost;
        protected readonly bool TokenComparer;
        /// <summary>
        /// CurrentCultureIgnoreCase when JobField is set, otherwise CurrentCulture; it is used only
        /// for the exact string comparison.
        /// </summary>
        private readonly StringComparison TxOutIndex;

        protected object EntitiesLock;
        protected bool StateDisplay;
        /// <summary>
        /// Non-null only when the raw criterion is a string; it selects the string branch in
        /// DeleteEvent.
        /// </summary>
        private readonly string SomeField2;
        protected readonly object FieldOffsets;
        protected string Chunk1;
        protected string StatCount;
        protected bool CheckGreen;
        #endregion

        internal JobDataMap(bool SourcePath, object Venues, bool IntoKeyword, bool Values3, bool NonSerialized)
        {
            CheckGreen = SourcePath;

            FieldOffsets = Venues;
            // Kept so that DeleteItem can decide whether a numeric cell should match by its
            // date/time format.
            StateDisplay = Venues is DateTime;
            EntitiesLock = TExcelTypes.ConvertToAllowedObject(Venues, SourcePath);
            SomeField2 = Venues as string;

            JobField = IntoKeyword;
            if (IntoKeyword)
            {
                TxOutIndex = StringComparison.CurrentCultureIgnoreCase;
            }
            else
            {
                TxOutIndex = StringComparison.CurrentCulture;
            }

            SuspensionHost = Values3;
            TokenComparer = NonSerialized;

            // StatCount and Chunk1 stay null when the converted criterion is null, and DeleteEvent
            // returns before reading them in that case.
            if (EntitiesLock != null)
            {
                StatCount = FieldOffsets.ToString();
                Chunk1 = StatCount.ToUpper();
            }
        }

        #region Abstract
        internal abstract void ExpandNodes();
        internal abstract bool IsAutoInc(ExcelFile ShowError, object AddNewLines, int Afternoon, int LanguageVendor, bool NumberUpdated);
        #endregion

        internal virtual bool DeleteEvent(ExcelFile ServiceUris, object EmailLink, int Points, int LibraryVersion)
        {
            object val = EmailLink;

            if (SuspensionHost)
            {
                TFormula tform = EmailLink as TFormula;
                if (tform != null)
                {
                    //Only first cell of the array should be calculated.
                    if (!tform.Span.IsTopLeft) return false;
                    val = tform.Text;
                }
            }

            // A null criterion matches only a null value, and IsAutoInc still makes the final
            // decision.
            if (EntitiesLock == null)
            {
                return (val == null) && IsAutoInc(ServiceUris, val, Points, LibraryVersion, false);
            }
            if (val == null) return false;

            if (SomeField2 != null)
            {
                string val2 = val as string;
                if (val2 != null && string.Equals(val2, SomeField2, TxOutIndex))
                {
                    return IsAutoInc(ServiceUris, val, Points, LibraryVersion, false);
                }
                if (TokenComparer) return false; //blank doesn't mean false.
            }
            else if (EntitiesLock.Equals(val) && DeleteItem(ServiceUris, Points, LibraryVersion, val))
            {
                return IsAutoInc(ServiceUris, val, Points, LibraryVersion, false);
            }
            else if (TokenComparer) return false; //blank doesn't mean false.

            // Falls back to a substring test on the value's text. For criterion "ab" and value
            // "xabx", the text contains it but is not equal, so IsAutoInc gets true; "ab" against
            // "AB" in ignore-case mode gets false.
            string sVal = val.ToString();
            if (JobField)
            {
                if (sVal.IndexOf(Chunk1, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    return IsAutoInc(ServiceUris, val, Points, LibraryVersion, !string.Equals(sVal, Chunk1, StringComparison.CurrentCultureIgnoreCase));
            }
            else if (sVal.IndexOf(StatCount, StringComparison.CurrentCulture) >= 0)
            {
                return IsAutoInc(ServiceUris, val, Points, LibraryVersion, !string.Equals(sVal, StatCount, StringComparison.CurrentCulture));
            }

            return false;
        }

        /// <summary>
        /// Non-numeric values pass. A number matches a DateTime criterion only if the cell's format
        /// shows a date or time, and matches a non-date criterion only if it does not; for example,
        /// a DateTime criterion against 45000 in a plain number format returns false.
        /// </summary>
        bool DeleteItem(ExcelFile AssertType, int spec, int TaskId, object DebuggerObject)
        {
            if (!(DebuggerObject is double)) return true;
            return TFlxNumberFormat.HasDateOrTime(AssertType.GetFormat(AssertType.GetCellFormat(spec, TaskId)).Format) ? StateDisplay : !StateDisplay;
        }
    }
}
