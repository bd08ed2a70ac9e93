/*
 * Passes its three constructor arguments to ButtonMixin and adds no members of its own.
 */
using FlexCel.Core;
using FlexCel.Axis;

namespace FlexCel.XlsAdapter
{
	
	internal class UIntLiteral : FlexCel.Core.ButtonMixin
	{
        #region Constructors
        internal UIntLiteral(int IsCancelled, byte[] ColorReference, DebuggerObject ElseBlock) : 
            base(IsCancelled, ColorReference, ElseBlock)
		{
		}
        #endregion
	}
}
