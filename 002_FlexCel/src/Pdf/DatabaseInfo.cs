/*
 * Flags-marked enum whose four members take implicit values 0 through 3.
 */
using System;

namespace FlexCel.Pdf
{
	[FlagsAttribute]
	internal enum DatabaseInfo
	{
		DraggingState,
		OpenIdProvider,
		RuntimeErrorId,
		WholeBirthDate,
	}
}
