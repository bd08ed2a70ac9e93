using FlexCel.Core;
#if (WPF)
#endif

namespace FlexCel.Pdf
{
	internal class Summary1:
        Examples
	{
		public int DocumentEnd;

		public override bool CleanFiles(GenClass ViewportWidth, TcpService MaxForwards, int HoistedVariant, LiftedOperator InitialCatalog, ushort CurrentExtents)
		{

			int Counter = TargetElement.AddNamespaces(ViewportWidth.AddNewChunk(0));
			if (Counter < 0) {return false;}
			ViewportWidth.StatusMessage4(0, (ushort)(ViewportWidth.AddNewChunk(0) + DocumentEnd));
			return true;
		}

	}
}
