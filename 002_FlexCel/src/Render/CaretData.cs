/*
 * Internal enum with three members, numbered explicitly from zero to two.
 */
namespace FlexCel.Render
{
#pragma warning disable 1591 //Missing XML comment for publicly visible type or member
	


	internal enum 
		#region Private Enums
        CaretData
		#endregion
    {
        Protocol = 0,	
        JtMiter = 1,	
        DirectCall = 2,	
    }

}
