/*
 * Internal enum of twenty members with explicit consecutive values from zero to nineteen. Because
 * every value is written out, reordering the lines does not change any member's number, so stored
 * numbers stay tied to the same names.
 */
namespace FlexCel.Render
{
#pragma warning disable 1591 //Missing XML comment for publicly visible type or member
	


	internal enum 
		#region Private Enums
        OracleDelegate
		#endregion
    {
        Ckfinite = 0,	
        CHECKED = 1,	
        LineBottom = 2,	
        Tolerance = 3,	
        ContextKey = 4,	
        Darken = 5,	
        StateError = 6,	
        OutputPolicy = 7,	
        SenderFactory = 8,	
        SampleCount = 9,	
        ContractType = 10,	
        BorderFrame = 11,	
        Declarators = 12,	
        GROUPS = 13,	
        IsRolledBack = 14,	
        GroupPopup = 15,	
        Operands = 16,	
        LiveUntil = 17,	
        Interactive = 18,	
        MethodLists = 19,	
    }

}
