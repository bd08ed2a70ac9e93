/*
 * Derives from FrameRelSym without adding members; the constructor forwards every argument.
 */
using System;
using System.Runtime.CompilerServices;
namespace FlexCel.XlsAdapter
{
	internal class ProductType : FrameRelSym
	{
		internal ProductType(int TermCount, byte[] Buffer, DebuggerObject BoolWidth) : base(TermCount, Buffer, BoolWidth)
		{
		}
	}
}
