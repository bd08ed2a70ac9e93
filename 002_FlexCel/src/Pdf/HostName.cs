/*
 * Writes an object holding a DocMDP entry whose object number is reserved once and reused.
 */
namespace FlexCel.Pdf
{
    internal class HostName : Utilities
    {
        internal void SetDescription(DockContainer ClientCorrId, DatabaseSchema IsRetargetable, int Mapped3)
        {
            // Returns when Mapped3 is negative, before anything is written or reserved.
            if (AnyNumber(ClientCorrId, IsRetargetable, Mapped3) < 0) return;
            if (Mapped3 < 0) return;

            Notify.IsPathRooted(IsRetargetable, ClientCorrId, JobgroupField);

            ArglistCall(ClientCorrId);

            HasExtension(ClientCorrId, TPdfToken.DocMDPName, Notify.TryMasterJoin(Mapped3));


            GetAssetUrls(ClientCorrId);
            Notify.PassThruArray(ClientCorrId);
        }

        /// <summary>
        /// Returns -1 for a negative Sequence. Otherwise it reserves JobgroupField on the first
        /// call and returns the same number on every later call.
        /// </summary>
        internal int AnyNumber(DockContainer OnLabel, DatabaseSchema InvalidUri, int Sequence)
        {
            if (Sequence < 0) return -1;

            if (JobgroupField < 0)
            {
                JobgroupField = InvalidUri.ToRoute();
            }

            return JobgroupField;
        }
        private int JobgroupField = -1;
    }
}
