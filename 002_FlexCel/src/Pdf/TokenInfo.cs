/*
 * For each entry of FromAssetPath.Fields, gets index lists from Startsym.LoadBaml. For each index,
 * it restarts the walk over FromAssetPath with Orientation. At each step it tries the HasIdIndex
 * entries of DataOffset[index] in order until one TestInitialize returns true, then advances with
 * FromDirectory. Null entries are skipped, and with no fields nothing is done.
 */
namespace FlexCel.Pdf
{
    internal class TokenInfo : DecimalLiteral
    {
        internal void CreateTagger(ZoomTool FromAssetPath, int[] IsBsonDocument, int StartDateTime, NewLineFinder CatchToken)
        {
            SimpleJob1[] da = FromAssetPath.Fields;
            if (da == null || da.Length == 0) return;

            for (int m = 0; m < da.Length; m++)
            {
                ushort[] ca = Startsym.LoadBaml(da[m]);
                if (ca != null)
                {
                    for (int t = 0; t < ca.Length; t++)
                    {
                        FromAssetPath.Orientation();
                        while (FromAssetPath.OnPreVisiting())
                        {
                            FooObject qb = DataOffset[ca[t]];
                            for (int i = 0; i < qb.HasIdIndex.Length; i++)
                            {
                                MvxWpfSetup pa = (MvxWpfSetup)qb.HasIdIndex[i];
                                if (pa != null && pa.TestInitialize(FromAssetPath, DataOffset, 0, IsBsonDocument, StartDateTime, CatchToken, qb.Synchronizer))
                                    break;
                            }
                            FromAssetPath.FromDirectory();
                        }
                    }
                }
            }
        }
    }
}
