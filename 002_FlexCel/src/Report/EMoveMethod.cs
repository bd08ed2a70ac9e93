/*
 * Shared base for nodes that walk the records of a data source and reduce them to one value. It
 * holds the data source, either a value expression or a column index, and an optional filter.
 * Subclasses get a per-record value read and a per-record skip test from it.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// An abstract node that will evaluate to an aggregation
    /// </summary>
    internal abstract class EMoveMethod : NodeList
    {
        protected readonly int SecExHdlr;
        [Borrower] protected readonly CorpubPublish PollRate;
        protected readonly NamespaceEntry CommitSequence;
        protected readonly NamespaceEntry MaxConstraint;
        protected readonly string OptionPages;

        protected EMoveMethod(string aCaption, TOneCellValue aParent, CorpubPublish aDataSource,
            int aColumnIndex, NamespaceEntry aValueExpression, NamespaceEntry aFilterExpression, string aFilterText,
            TValueType aValueType)
            : base(aCaption, aValueType, -1)
        {
            SecExHdlr = aColumnIndex;
            PollRate = aDataSource;
            CommitSequence = aValueExpression;
            MaxConstraint = aFilterExpression;
            OptionPages = aFilterText;
        }

        [return: Alias("TCellValue")]
        protected object? AsWrite(SettingsEvents aData, int aRow,
            int aCol, int aRowOffset, int aColOffset, IndexedNode aNode)
        {
            if (CommitSequence != null)
                return CommitSequence.OnQueryCursor(aRow, aCol, aRowOffset, aColOffset, aNode.SchemeField, aNode.GreenLevels);

            // With no value expression, the value comes from the current record at the shifted
            // column index.
            int lineID = VerifyTypes(aNode);
            return aData.Rebuild(lineID);
        }

        protected int VerifyTypes(IndexedNode aNode)
        {
            // A real column index is shifted by the node's GreenLevels, so index 2 at GreenLevels
            // 3 reads column 5. The value -1 marks no column and is returned unchanged.
            return SecExHdlr >= 0 ? SecExHdlr + aNode.GreenLevels : SecExHdlr;
        }

        protected bool InsertNonce(SettingsEvents aData, int aRow, int aCol, int aRowOffset,
            int aColOffset, IndexedNode aNode)
        {
            if (MaxConstraint == null) return false;
            // Returns true when the record must be skipped. The filter result must convert to a
            // boolean, and a false result skips the record. Any other result raises an error that
            // names the filter text.
            if (CheckIdWindow.HandleEsc(MaxConstraint.OnQueryCursor(aRow, aCol, aRowOffset, aColOffset, aNode.SchemeField, aNode.GreenLevels), out bool filtered)) return !filtered;
            FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, OptionPages);
            return false;
        }
    }
}
