/*
 * Pairs two strings, stored in Level1 and AclDelete in constructor order.
 */
using System.Diagnostics.CodeAnalysis;

#nullable disable
namespace FlexCel.Core
{
	internal struct FindByCommand
	{
		public string Level1;
		public string AclDelete;

        public FindByCommand(string first, string second)
		{
			Level1 = first;
			AclDelete = second;
		}
	}
}
