/*
 * Internal enum of four members with explicit values zero to three.
 */
namespace FlexCel.Render
{
#pragma warning disable 1591 //Missing XML comment for publicly visible type or member
	


	internal enum 
		#region Private Enums
        TypeOfPattern
		#endregion
    {
        ShowHelpCmd = 0,	
        CharsUsed = 1,	
        Acquire = 2,	
        NButton = 3,	
    }

}
