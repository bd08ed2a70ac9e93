/*
 * Adds nothing to MockRealm; the constructor forwards all three arguments unchanged.
 */
using System;
using System.Runtime.CompilerServices;
namespace FlexCel.XlsAdapter
{
	internal class ExecutorBase : MockRealm
	{
		internal ExecutorBase(int TermCount, byte[] Buffer, DebuggerObject BoolWidth) : base(TermCount, Buffer, BoolWidth)
		{
		}
	}
}
