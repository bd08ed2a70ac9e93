/*
 * Declares PDF-side codes: a sequential enum, a struct holding two arrays, and an enum of fixed
 * 32-bit values.
 */
namespace FlexCel.Pdf
{
    internal enum PowFixture
    {
        PolyType,
        LogsEnabled,
        ExampleType,
        Uncommitted,
        TypeId,
        Subscribed,
        ColumnExtract,
        LifetimeScope,
        Lifted,
        DeltaBackoff,
        OpcodeBase,
        CallConvMask,
        Attempt,

    }
    internal struct ResourceTypeIs
    {
        /// <summary>
        /// Struct fields hold array references, so a copied ResourceTypeIs shares both arrays, and
        /// a default instance holds null for each.
        /// </summary>
        public int[][] Payload;
        public SuperClass[] AclMetaWrite;
    }
    

    internal enum SourceDto
    {
        EndLineKey,
        Ldnull = 1229472850,
        DarkYellow = 1229209940,
        JumpListRaw = 1347179589,
        Bounds = 1951551059,
        BaseUri = 1883789683,
    }
}
