/*
 * Flags: AliasRole follows Event1 as 2, giving the bits 1, 2, 4 and 8.
 */
using System;


namespace FlexCel.XlsAdapter
{
	
	[FlagsAttribute]
	internal enum EnumSerializer
	{
		Event1 = 1,
		AliasRole,
		IsOriginalFile = 4,
		StatementMode = 8,
	}
}
