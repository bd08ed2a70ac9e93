/*
 * Produces one entry of a resolved field list for a dataset. The constructor looks up the named
 * dataset through the report, wraps it in a ClassWithArray that this class owns, and resolves the
 * field list once with ReadListRange. Each evaluation asks CallInGuard how many entries the list
 * has. When there are any, it returns the entry picked by the row offset in BadUri. Dispose
 * releases the ClassWithArray.
 */
using FlexCel.Core;




namespace FlexCel.Report
{
    /// <summary>
    /// Class representing a list of fields in a DataSet.
    /// </summary>
    internal class DomRegion : ProcSym32
    {
        private readonly ClassWithArray BlockElement;
        private readonly int NotResolved;
        internal DomRegion(string VerifyText, TOneCellValue ReleaseNotes, string Mappings, int CloseCount, FlexCelReport CONFUSED, string AddNewLines): base(VerifyText, TValueType.FullDataSetCaptions, CloseCount)
        {
            AccountStrings Lowest = CONFUSED.GetForeignKeys(Mappings);
            if (Lowest == null){ FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, Mappings, string.Empty); }
            VirtualDataTable Ds = Lowest.FunctionToken;
            if (Ds == null){  FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, Mappings, string.Empty); }
            BlockElement = new ClassWithArray(Mappings, Ds, CONFUSED.IsArgb, CONFUSED.MaxChars, null, string.Empty, CONFUSED);
            // Resolved once here and reused by every evaluation; both CallInGuard and ThenOutputIs
            // take this value.
            NotResolved = BlockElement.ReadListRange(AddNewLines);
        }

        protected override void ToLineRange(int NormalizedUri, int CountChanging, int Restart, int ShowEndOfLine, RootModule SelectedIndex)
        {
            base.ToLineRange(NormalizedUri, CountChanging, Restart, ShowEndOfLine, SelectedIndex);
            SelectedIndex.Level4 = BlockElement.CallInGuard(NotResolved);

            // When there are no entries (Level4 is 0 or less), the value is null instead of an
            // indexed entry.
            if (SelectedIndex.Level4 > 0)
            {
                SelectedIndex.ObjectDef = BlockElement.TestTwoInts(BlockElement.ThenOutputIs(SelectedIndex.BadUri, NotResolved));
            }
            else
            {
                SelectedIndex.ObjectDef = null;
            }

        }

        protected override void Dispose(bool CreationTime)
        {
            try
            {
                if (CreationTime)
                {
                    if (BlockElement != null)
                    {
                        BlockElement.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(CreationTime);
            }
        }
    }
}
