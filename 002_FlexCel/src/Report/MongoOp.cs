/*
 * A plain pair of a table state and an integer, both public fields set by the constructor.
 */
using System.Linq.Expressions;

namespace FlexCel.Report
{
    internal struct MongoOp
    {
        public VirtualDataTableState TypeReferences;
        public int StructFields;

        public MongoOp(VirtualDataTableState OffLabel, int RelyingParty)
        {
            this.TypeReferences = OffLabel;
            this.StructFields = RelyingParty;
        }
    }
}
