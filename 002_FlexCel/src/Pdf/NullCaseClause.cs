/*
 * Declares an empty internal class with no members.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class NullCaseClause
	{
	}
}
