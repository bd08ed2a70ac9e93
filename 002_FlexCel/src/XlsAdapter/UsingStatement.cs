/*
 * Subclass of SlotSym32 that only passes its three constructor arguments to the base.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class UsingStatement: SlotSym32 
	{
		internal UsingStatement(int BaseTimeUtc, byte[] ToplevelTypes, TriggerWrapper IndexCount) : base(BaseTimeUtc, ToplevelTypes, IndexCount){}
	}
}
