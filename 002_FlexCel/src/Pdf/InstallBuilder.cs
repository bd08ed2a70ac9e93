/*
 * Private enum of four members with implicit values zero through three.
 */
namespace FlexCel.Pdf
{
#pragma warning disable 1591 //Missing XML comment for publicly visible type or member
	


	internal enum 
		#region Private Enums
        InstallBuilder
		#endregion
    {
        CommaArray,	
        OsFlavor,	
        DontCare,	
        TwoBytesOpCode,	
    }

}
