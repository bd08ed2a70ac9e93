/*
 * Reads a count at offset 0 and a table of six-byte items from offset 2, each holding three
 * values.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class MockGetRequest: HexFixture
    {
        private const int FooWaiter = 6;

        internal MockGetRequest(int ListItemText, byte[] ExplicitHeight, BindingInit CredentialData)
            :base(ListItemText, ExplicitHeight, CredentialData)
        {
        }

        internal int ModulesFolder
        {
            get { return CreateMatch(0); }
        }

        internal FlexCel.Core.KeywordExpr GetValueAsLong(int FooBar)
        {
            // Item n starts at 2 + 6n. Example: item 2 reads offsets 14, 16 and 18.
            int offset = FooBar * FooWaiter;
            return new FlexCel.Core.KeywordExpr(CreateMatch(2 + offset), CreateMatch(4 + offset), CreateMatch(6 + offset), true, false);
        }

        internal int QueryInputFor(int SortDirection)
        {
            return CreateMatch(2 + SortDirection * FooWaiter);
        }
    }
}
