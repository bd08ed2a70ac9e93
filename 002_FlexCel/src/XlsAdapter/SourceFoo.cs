/*
 * Passes only the id to SourceValue, then stores the byte block in GrfStateBits and the
 * BindingInit in EntryGoto itself.
 */
namespace FlexCel.XlsAdapter
{
            internal class SourceFoo : SourceValue
            {
            internal SourceFoo(int UnixEpoch, byte[] SnapshotAge, BindingInit LoadedJobs)
                : base(UnixEpoch)
            {
                GrfStateBits = SnapshotAge;
                EntryGoto = LoadedJobs;
            }
        }
}
