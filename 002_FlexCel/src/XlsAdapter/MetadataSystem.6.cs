/*
 * Passes the CarriageReturn field by reference to BaseEffect.CreateAndMap with the given value.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract partial class MetadataSystem
	{
        internal void BindProperty(LeafReal80 SwitchToken)
        {
            BaseEffect.CreateAndMap(ref CarriageReturn, SwitchToken);
        }
	}
}
