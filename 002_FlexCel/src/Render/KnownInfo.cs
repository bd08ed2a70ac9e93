/*
 * Internal enum of five members with explicit values zero to four, in declared order.
 */
namespace FlexCel.Render
{
#pragma warning disable 1591 //Missing XML comment for publicly visible type or member
	


	internal enum 
		#region Private Enums
        KnownInfo
		#endregion
    {
        InvalidBlockId = 0,	
        ProtectionNone = 1,	
        ViewBindings = 2,	
        RetReg = 3,	
        LastQpcValue = 4,	
    }

}
