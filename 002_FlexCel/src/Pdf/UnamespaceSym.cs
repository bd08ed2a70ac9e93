/*
 * Writes each AddRole call as "/RoleName/StandardRole" to the given Widget1, giving one role map
 * pair per call.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class UnamespaceSym: IPdfRoleTag
	{
		[Borrower()] private readonly Widget1 RoleStream;

		public UnamespaceSym(Widget1 Stream)
		{
			RoleStream = Stream;
		}

		public void AddRole(string RoleName, string StandardRole)
		{
			LeafEnumerate.VisitChoice(RoleStream, "/" + RoleName + "/" + StandardRole);
		}
	}
}
