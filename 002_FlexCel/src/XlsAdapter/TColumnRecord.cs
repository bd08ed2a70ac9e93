/*
 * Holds six numeric values and a flag for a column, along with a borrowed link to a Column, and
 * looks up a RedFixture entry by column index through that link. Clone copies the values and flag
 * but takes SourceColumn from the RegisterModel passed in.
 */
namespace FlexCel.XlsAdapter
{
    using FlexCel.Core;

    internal class TColumnRecord
    {
        internal double Value1;
        internal double Value2;
        internal double Value3;
        internal double Value4;
        internal double Value5;
        
        internal double Value6;
        
        public bool Flag;
        [Borrower]
        internal Column SourceColumn;

        internal TColumnRecord()
        {
        }

        internal TColumnRecord Clone(RegisterModel source)
        {
            return new TColumnRecord
            {
                Value1 = Value1, Value2 = Value2, Value3 = Value3,
                Value4 = Value4, Value5 = Value5,
                Value6 = Value6, Flag = Flag, 
                SourceColumn = source.VariableRefB
            };
        }

        /// <summary>
        /// When SourceColumn is an OAuthPrincipal, looks at the entry at colIndex in its
        /// IsComImport list. A PatternHelper entry yields its ProxyType directly; an OAuthPrincipal
        /// entry yields it through that entry's first item. Any other shape gives null.
        /// </summary>
        internal RedFixture GetEntry(int colIndex)
        {
            if (SourceColumn == null) return null;

            SparkleShare item = null;

            var relation = SourceColumn as OAuthPrincipal;

            if (relation != null)
            {
                // IsSingleton is compared as the entry count, so an index past the end leaves item
                // null.
                if (relation.IsComImport.IsSingleton > colIndex) item = relation.IsComImport[colIndex];
            }

            PatternHelper range = item as PatternHelper;

            if (range != null) return range.ProxyType;

            var bonds = item as OAuthPrincipal;
            if (bonds == null || bonds.IsComImport.IsSingleton < 1) return null;

            range = bonds.IsComImport[0] as PatternHelper;
            return range == null ? null : range.ProxyType;
        }

    }
}
