/*
 * Writes one RoleMap entry as two names. For example, AddRole("Chart", "Figure") writes
 * /Chart/Figure to the token writer borrowed from the caller.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region RoleMapProvider
	internal class Foreach:IPdfRoleTag
	{
		[Borrower] private readonly Int32JsonToken ReturnPressed;

		public Foreach(Int32JsonToken PathResolver)
		{
			ReturnPressed = PathResolver;
		}

		public void AddRole(string Acknowledged, string Dynamic)
		{
			CurrentChain.TestSelectMany(ReturnPressed, "/" + Acknowledged + "/" + Dynamic);
		}
	}
	#endregion
}
