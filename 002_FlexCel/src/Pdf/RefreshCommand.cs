/*
 * LiftedOperator classifies a ushort through a CecilMdbAddin and tests that class against flag
 * bits; RefreshCommand only bundles three component objects created with it.
 */
namespace FlexCel.Pdf
{
    internal class LiftedOperator
    {
        public CecilMdbAddin RoundtripKind;

        public bool AppendTypeName(ushort IsSentinel, ushort DefaultAccents)
        {
            // Without a class table, the result is false. Otherwise three classes each test their
            // own bit of DefaultAccents (2, 4 or 8), and every other class gives false. The loops
            // in BaseEntity and MixinsFixture skip a node when this returns true.
            if (this.RoundtripKind == null) { return false; }

            switch ((AnyPattern)this.RoundtripKind.WriteLong(IsSentinel))
            {
                case AnyPattern.StreamsStream:
                    return false;
                case AnyPattern.Distance:
                    return (DefaultAccents & 2) != 0;
                case AnyPattern.ExpectedTag:
                    return (DefaultAccents & 4) != 0;
                case AnyPattern.ErrorShown:
                    return (DefaultAccents & 8) != 0;
                case AnyPattern.Percentile:
                    return false;
                default:
                    return false;
            }
        }

        internal bool FindUsesLimit(ushort Principal)
        {
            if (RoundtripKind == null) { return false; }
            return RoundtripKind.WriteLong(Principal) == 3;
        }
    }

    internal abstract class RefreshCommand
    {
        public CsvColumn DefaultShards = new CsvColumn();
        public OutlineEffect Indexes = new OutlineEffect();
        public TcpService Validate = new TcpService();
    }
}
