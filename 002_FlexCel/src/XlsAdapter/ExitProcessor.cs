/*
 * Subclass of LeafIndex that adds nothing and passes its three constructor arguments straight to
 * the base constructor.
 */
#region Using directives

using FlexCel.Core;
#endregion

namespace FlexCel.XlsAdapter
{
	internal class ExitProcessor : LeafIndex
	{
		internal ExitProcessor(int VersPool, byte[] FloatingAttr, TContinueRecord DateTimePool): base(VersPool, FloatingAttr, DateTimePool){}
	}
}
