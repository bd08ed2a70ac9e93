/*
 * Ushort bit flags; RedirectMethod, 0xff00, covers the whole high byte.
 */
using System;

namespace FlexCel.Pdf
{
	[FlagsAttribute]
	internal enum FlagsHandle : ushort
	{
		DelAndC1Table,
		GlobalMsgId,
		GitBranchName,
		OnRemove = 4,
		LogRecord = 8,
		AnyString = 16,
		RedirectMethod = 0xff00,
	}
}
