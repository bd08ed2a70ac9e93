/*
 * Writes one object holding a DocMDP entry that refers to another object. Its own id comes from
 * StartYear.GetAdapter on first use and is cached in AcrobatVersion, so later calls reuse it. A
 * negative ResourceLoader makes MergeOrigins return -1, and then SubClassesAre writes nothing.
 */
namespace FlexCel.Pdf
{
	internal class HostInstaller: LeafEndPreComp
	{
		private int AcrobatVersion = -1;

        internal void SubClassesAre(Scanline Fingerprint, InputKind CurrentPolicy, int ResourceLoader)
		{
            if (MergeOrigins(Fingerprint, CurrentPolicy, ResourceLoader) < 0) return;
			if (ResourceLoader < 0) return;

			DeniedToHandle.OnConnected(CurrentPolicy, Fingerprint, AcrobatVersion);
			LeafEndPreComp.DoDeactivated(Fingerprint);

			LeafEndPreComp.RemoveAllLinks(Fingerprint, TPdfToken.DocMDPName, DeniedToHandle.AsyncNewObject(ResourceLoader));

			LeafEndPreComp.DoResolveName(Fingerprint);
			DeniedToHandle.ResetColor(Fingerprint);
		}

        internal int MergeOrigins(Scanline HandlerFactory, InputKind StartYear, int JobHasFired)
		{
			if (JobHasFired < 0) return -1;

			if (AcrobatVersion < 0)
				AcrobatVersion = StartYear.GetAdapter();

			return AcrobatVersion;
		}
	}
}
