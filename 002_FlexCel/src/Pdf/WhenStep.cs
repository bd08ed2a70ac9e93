/*
 * Internal enum whose four members carry explicit 32-bit integer codes written in hexadecimal.
 */
namespace FlexCel.Pdf
{
#pragma warning disable 1591 //Missing XML comment for publicly visible type or member
	


	internal enum 
		#region Private Enums
        WhenStep
		#endregion
    {
        PendingError = 0x49484452,
		IteratorBody = 0x49444154,
		ForcedBreak = 0x504C5445,
		StateHasItems = 0x74524E53,
    }

}
