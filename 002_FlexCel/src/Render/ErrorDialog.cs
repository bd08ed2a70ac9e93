/*
 * Internal enum of three members with explicit values zero, one and two.
 */
namespace FlexCel.Render
{
#pragma warning disable 1591 //Missing XML comment for publicly visible type or member
	


	internal enum 
		#region Private Enums
        ErrorDialog
		#endregion
    {
        ContactsPhotos = 0,	
        FindPrevious = 1,	
        SelectionEnd = 2,	
    }

}
