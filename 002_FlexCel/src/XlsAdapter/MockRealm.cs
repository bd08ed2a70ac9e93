/*
 * Adds no members to OAuthToken; the constructor passes its three arguments straight through.
 */
using System;
using System.Runtime.CompilerServices;
namespace FlexCel.XlsAdapter
{
	internal class MockRealm : OAuthToken
	{
		internal MockRealm(int TermCount, byte[] Buffer, DebuggerObject BoolWidth) : base(TermCount, Buffer, BoolWidth)
		{
		}
	}
}
