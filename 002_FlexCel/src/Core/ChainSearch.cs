/*
 * Yields true for each boolean argument value and false for anything else, element by element over
 * arrays.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class ChainSearch: NamespaceEntry
	{
		internal ChainSearch(TParsedTokenKind identity, TFunctionAndCache context):
			base(identity, context){}

		protected override object Intern(object o)
		{
			return o is bool;
		}
	}
}
