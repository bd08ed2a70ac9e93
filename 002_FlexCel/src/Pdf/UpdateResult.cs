using FlexCel.Core;
#if (WPF)
#endif

namespace FlexCel.Pdf
{
	internal class UpdateResult:
        Examples
	{
        public Handlers[] MarkerType;

        public override bool TestBit(GenClass ExampleText, TcpService BodyExpression, int GitVersion, int[] AsNullableGuid, int FetchResponse, LiftedOperator CityType, ushort Highlight)
        {

            int Counter = TargetElement.AddNamespaces(ExampleText.AddNewChunk(0));
			if (Counter < 0 || Counter >= MarkerType.Length) {return false;}
			MarkerType[Counter].RecenterView(ExampleText, (ushort)0);
			return true;
		}

	}
}
