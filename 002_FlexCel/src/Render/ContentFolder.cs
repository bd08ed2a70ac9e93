/*
 * A plain list of TypeOfMember items with no added members.
 */
namespace FlexCel.Render
{
	using System.Collections.Generic;

	internal class ContentFolder : List<TypeOfMember>
	{
	}
}
