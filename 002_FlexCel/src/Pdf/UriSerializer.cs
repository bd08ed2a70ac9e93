using FlexCel.Core;
#if (WPF)
#endif

namespace FlexCel.Pdf
{
	internal class UriSerializer:
        Examples
	{
		public Handlers CanRead;

		public override bool TestBit(GenClass CellEditor, TcpService ListenPort, int BytesCopied, int[] CurrentSchemas, int NaughtyStuff, LiftedOperator MyMessages, ushort EmployeeId)
		{

            int Counter = TargetElement.AddNamespaces(CellEditor.AddNewChunk(0));
			if (Counter < 0) {return false;}
			CanRead.RecenterView(CellEditor, (ushort)0);
			return true;
		}
	}
}
