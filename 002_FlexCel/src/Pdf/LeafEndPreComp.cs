/*
 * A list of CsrfFixture entries; a default Sort orders them by SpinOutHigh.
 */
using System.Collections.Generic;



namespace FlexCel.Pdf

{
	internal sealed class LeafEndPreComp: List<CsrfFixture>

	{

	}

}
