/*
 * Base for report items that carry an insert mode and two counts. Values turns the mode into the
 * TFlxInsertMode used when cells are inserted, and any mode not listed falls back to ShiftRowDown.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// All code in this file is for internal use of FlexCel,
    /// and subject to change without prior notice.
    /// </summary>
    abstract class WriterChain : VBDemo
    {
        internal TimeReporter InEqualityRole;
        protected int NextBehavior;
        protected int PluginsPath;

        internal WriterChain(TimeReporter values, int maxEmpty, int maxExisting)
        {
            this.InEqualityRole = values;
            this.NextBehavior = maxEmpty;
            this.PluginsPath = maxExisting;
        }

        internal TFlxInsertMode Values
        {
            get
            {
                switch (InEqualityRole)
                {
                    case TimeReporter.UnaryAddress: return TFlxInsertMode.ShiftColRight;
                    case TimeReporter.DataGrid: return TFlxInsertMode.ShiftRangeDown;
                    case TimeReporter.SavedHomePath: return TFlxInsertMode.ShiftRangeRight;
                    case TimeReporter.WindowsCE: return TFlxInsertMode.NoneRight;
                    case TimeReporter.JustADecimal: return TFlxInsertMode.NoneDown;
                    default: return TFlxInsertMode.ShiftRowDown;
                }
            }
        }

        /// <summary>
        /// HasMethods and EndLine expose the two constructor counts. Deleted orders items by
        /// HasMethods first and EndLine second, both ascending.
        /// </summary>
        public int HasMethods
        {
            get { return NextBehavior; }
        }

        public int EndLine
        {
            get { return PluginsPath; }
        }

        internal abstract void TestTryCatch(ExcelFile AutoReload, InsertMessage DateTimeField, MockRealm Altitude);
    }
}
