/*
 * Provides a column-less data table whose state reports a fixed number of rows. EndArgSym holds
 * that count in LabelOutput and hands it to each PdbSlot it creates. Every PdbSlot value is null,
 * so the rows only give the report something to repeat over. Any column lookup on the table is
 * reported as ErrInvalidColumn.
 */
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class EndArgSym : VirtualDataTable
    {
        internal int LabelOutput;

        public EndArgSym(string BaseClassValue, VirtualDataTable GrandChildInt, int OnSerialized) : base(BaseClassValue, GrandChildInt)
        {
            LabelOutput = OnSerialized;
        }

        /// <summary>
        /// The locale is read from CurrentCulture on every call, so it follows the culture of the
        /// thread that asks, not the culture when the table was built.
        /// </summary>
        public override CultureInfo Locale
        {
            get { return CultureInfo.CurrentCulture; }
        }

        /// <summary>
        /// The name, master-detail links and split link are ignored, because the row count never
        /// depends on them.
        /// </summary>
        public override VirtualDataTableState CreateState(string RemoteUsername, TMasterDetailLink[] LineHeight, TSplitLink Department)
        {
            return new PdbSlot(this, LabelOutput);
        }

        public override int ColumnCount
        {
            get {return 0;}
        }

        /// <summary>
        /// The table has zero columns, so any name or index is invalid and is reported through
        /// FlxMessages.ThrowException. The return statements after it exist only to give each
        /// method a value.
        /// </summary>
        public override int GetColumn(string IsVerbatim)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, IsVerbatim);
            return 0;
        }

        public override string GetColumnName(int RewriteHtml)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, RewriteHtml);
            return string.Empty;
        }

        public override string GetColumnCaption(int InReceive)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, InReceive);
            return string.Empty;
        }

    }

    /// <summary>
    /// This is the state for EndArgSym. Its RowCount is the fixed value given at construction, and
    /// moving does nothing because every row reads the same way.
    /// </summary>
    internal class PdbSlot: VirtualDataTableState
    {
        private readonly int PromptNow;
        public PdbSlot(VirtualDataTable MenuBar, int IntoIdentifier) : base(MenuBar)
        {
            PromptNow = IntoIdentifier;
        }

        public override int RowCount
        {
            get { return PromptNow; }
        }

        /// <summary>
        /// Each cell is null whatever column or row is asked for, since the table has no real data.
        /// </summary>
        public override object GetValue(int ReplaceBanner)
        {
           return null;
        }

        public override object GetValue(int LibraryVersion, int CurrentUser)
        {
            return null;
        }

        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }
   }
}
