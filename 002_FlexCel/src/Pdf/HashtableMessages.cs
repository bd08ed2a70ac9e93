/*
 * Named dictionary types: one maps string keys to BoundKind values, the other maps integer keys to
 * integer values.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal sealed class GetGuidFunc: Dictionary<string, BoundKind>
	{
		public GetGuidFunc(){}
	}

	internal sealed class Prepared: Dictionary<int, int>
	{
		public Prepared(){}
	}
}
