/*
 * Ushort flag set with single bits 1 through 16, and TotalEvents covering the whole high byte.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
	[Flags]
	internal enum RawFileCopier
		: ushort
	{
		GotoRemoval = 0,
		Iso8601,
		ClientJoin,
		DatabaseStatus = 4,
		Terminate = 8,
		Limit = 16,
		TotalEvents = 0xff00
	}
}
