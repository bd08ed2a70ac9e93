/*
 * Record type over InPlaceControl whose AddRange override only defers to the base, so it writes
 * exactly as InPlaceControl does.
 */
namespace FlexCel.XlsAdapter
{
	internal class LocalVarSig: InPlaceControl
	{
		internal LocalVarSig(int AStreamPosition, byte[] ASourceStream, Facebook AFileID):  base(AStreamPosition, ASourceStream, AFileID)
		{
		}

		#region Miscellaneous

        internal override void AddRange(OemSymbol Stream, LogEnabler ANewEvent, int FormulasAreEmpty)
		{
			base.AddRange(Stream, ANewEvent, FormulasAreEmpty);
		}
		#endregion
	}
}
