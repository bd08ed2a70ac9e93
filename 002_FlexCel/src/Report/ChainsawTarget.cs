/*
 * Holds the data table behind one report data source after its filter or distinct expression has
 * been applied, and builds Behavior1 record sets over it. The constructor runs CreateClassMap,
 * which may replace the table with a filtered, renamed or distinct copy and then marks it as
 * owned, so ApplyBindings disposes only tables this instance must release. HasDefinition looks for
 * a detail table through the chain of enclosing IndexBased objects before wrapping it, falling
 * back to its own table.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class ChainsawTarget
    {
        private VirtualDataTable LiveQueue;
        private FieldFill LetSym;
        private string Snapshots;
        /// <summary>
        /// True when this instance must dispose LiveQueue: set from the caller and forced true
        /// whenever CreateClassMap replaces the table.
        /// </summary>
        private bool Trigger;
        private bool Ifaces;

        internal ChainsawTarget(string MaxPoolSize, VirtualDataTable TimeMillis, string TrueExpr, string IsSane, string HasSecurity, bool Diagnostics, bool SortBy, FieldFill ObjectIdValue)
        {
            bool Local_fastFilter;
            CreateClassMap(ref TimeMillis, TrueExpr, ref Diagnostics, MaxPoolSize, out Local_fastFilter);
            LiveQueue = TimeMillis;
            // HasSecurity is kept when a distinct was applied, IsSane otherwise.
            Snapshots = Local_fastFilter ? HasSecurity : IsSane;
            Trigger = Diagnostics;
            Ifaces = SortBy;
            LetSym = ObjectIdValue;
        }

        internal Behavior1 HasDefinition(IndexBased Selectors, RoutingState PopReceipt, RoutingState WasProcessed)
        {
            // The detail is looked up by this table's own name.
            VirtualDataTable Local_masterTable = AddBoundsToLML(Selectors, TokenValue, LiveQueue);

            return new Behavior1(Local_masterTable.TableName, Local_masterTable, PopReceipt, WasProcessed, Selectors, Snapshots, LetSym);
        }

        internal static VirtualDataTable AddBoundsToLML(IndexBased AutoShowDelay, string CurrentContent, VirtualDataTable Headliner)
        {
            IndexBased Local_ibc = AutoShowDelay;
            while (Local_ibc != null)
            {
                if (Local_ibc.SlidingTimeout != null) 
                {
                    // The first object in the chain whose data returns a detail for this name
                    // wins; later ones are not asked.
                    VirtualDataTable Local_result = Local_ibc.SlidingTimeout.RemoveUnary(CurrentContent, Headliner);
                    if (Local_result != null) return Local_result;
                }

                Local_ibc = Local_ibc.ViewModelPath;
            }

            return Headliner;
        }


        internal  string IsPolymorphic 
        {
          get { return Snapshots; }
        }

        public  string TokenValue 
        {
            get
            {
                return LiveQueue.TableName;
            }
        }

        public VirtualDataTable Param1
        {
            get { return LiveQueue; }
            set { LiveQueue = value; }
        }

        private static void CreateClassMap(ref VirtualDataTable AppDomainID, string IsBinary, ref bool PolicyUrl, string CloseCount, out bool Levels)
        {
            Levels = false;

            // Trimming makes a whitespace-only filter count as empty.
            if (IsBinary != null) IsBinary = IsBinary.Trim();
            if (string.IsNullOrEmpty(IsBinary))
            {
                // With no filter a copy is made only to rename the table, via FilterData with a
                // null filter; with the same name the table and ownership flag are left unchanged.
                if (AppDomainID.TableName != CloseCount)
                {
                    VirtualDataTable Local_oldFilteredDataset = AppDomainID.FilterData(CloseCount, null);
                    // The new table is built from the old one first; the old one is then disposed
                    // only if owned, and the replacement is always owned.
                    if (AppDomainID != null && PolicyUrl) AppDomainID.Dispose();
                    AppDomainID = Local_oldFilteredDataset;
                    PolicyUrl = true;
                }
                return;
            }

            int Local_i = IsBinary.IndexOf(ReportTag.StrOpenParen);

            // Needs at least three characters before the open paren and a prefix equal, ignoring
            // case, to the Distinct tag; any other text is passed whole to FilterData.
            if (Local_i > 2 && string.Equals(IsBinary.Substring(0, Local_i).Trim(), ReportTag.ConfigTag(ConfigTagEnum.Distinct), StringComparison.OrdinalIgnoreCase))
            {
                if (IsBinary[IsBinary.Length - 1] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrInvalidFilterParen, IsBinary);

                // Example: for length 12 with the paren at 8, the substring starts at 9 with
                // length 2, taking characters 9 and 10 and dropping the closing paren at 11.
                VirtualDataTable Local_newFilteredDataSet = AppDomainID.GetDistinct(CloseCount, ComputeNames(AppDomainID, IsBinary.Substring(Local_i + 1, IsBinary.Length - Local_i - 2)));
                if (AppDomainID != null && PolicyUrl) AppDomainID.Dispose();
                AppDomainID = Local_newFilteredDataSet;
                PolicyUrl = true;
                Levels = true;
            }
            else
            {
                VirtualDataTable Local_oldFilteredDataset = AppDomainID.FilterData(CloseCount, IsBinary);
                if (AppDomainID != null && PolicyUrl) AppDomainID.Dispose();
                AppDomainID = Local_oldFilteredDataset;
                PolicyUrl = true;
            }
        }

        private static int[] ComputeNames(VirtualDataTable Available, string OptionalValue)
        {
            // A blank column list throws.
            if (OptionalValue.Trim().Length == 0) FlxMessages.ThrowException(FlxErr.ErrInvalidDistinctParams);

            int Local_startIndex = 0;
            int Local_permaCount = 0;

            // Counts ParamDelim occurrences; three names separated by two delimiters give a count
            // of 2 and a result with 3 slots.
            if (OptionalValue.Length > 0) do
                {
                    Local_startIndex = OptionalValue.IndexOf(ReportTag.ParamDelim, Local_startIndex);
                    if (Local_startIndex > 0)
                    {
                        Local_permaCount++;
                        Local_startIndex++;
                    }
                } while (Local_startIndex > 0);

            Local_startIndex = 0;
            int Local_p = 0;
            int[] Local_result = new int[Local_permaCount + 1];
            for (int Local_i = 0; Local_i < Local_permaCount; Local_i++)
            {
                Local_startIndex = OptionalValue.IndexOf(ReportTag.ParamDelim, Local_p);
                // Each name between delimiters is trimmed and resolved to a column index; an
                // unknown name throws.
                Local_result[Local_i] = Available.GetColumn(OptionalValue.Substring(Local_p, Local_startIndex - Local_p).Trim());

                if (Local_result[Local_i] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, OptionalValue.Substring(Local_p, Local_startIndex - Local_p).Trim(), Available.TableName);

                if (Local_i < Local_permaCount) Local_p = Local_startIndex + 1;
            }

            // The last slot takes the text after the final delimiter, or the whole text when there
            // is none.
            Local_result[Local_permaCount] = Available.GetColumn(OptionalValue.Substring(Local_p).Trim());
            if (Local_result[Local_permaCount] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, OptionalValue.Substring(Local_p).Trim(), Available.TableName);
            return Local_result;
        }


        public void ApplyBindings()
        {
            // The table is disposed only when owned, but the reference is cleared either way.
            if (LiveQueue != null && Trigger) LiveQueue.Dispose();
            LiveQueue = null;
        }

        public bool MemberFinder { get { return Ifaces; } }

        public bool FinallyBlock { get { return Trigger; } }
    }
}
