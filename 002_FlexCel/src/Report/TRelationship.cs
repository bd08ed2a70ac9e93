/*
 * Holds one master-detail relationship as the names of the two tables and the field names on each
 * side, kept exactly as passed.
 */
namespace FlexCel.Report
{
    internal class TRelationship
    {
        readonly string FMasterTable;
        readonly string FDetailTable;

        readonly string[] FMasterFields;
        readonly string[] FDetailFields;

        /// <summary>
        /// The arrays are stored, not copied, so later changes by the caller show through
        /// MasterFields and DetailFields.
        /// </summary>
        public TRelationship(string masterTable, string detailTable, string[] masterFields, string[] detailFields)
        {
            FMasterTable = masterTable;
            FDetailTable = detailTable;

            FMasterFields = masterFields;
            FDetailFields = detailFields;
        }

        public string[] MasterFields => FMasterFields;

        public string[] DetailFields => FDetailFields;

        public string MasterTable => FMasterTable;

        public string DetailTable => FDetailTable;
    }
}
