/*
 * Internal enumeration of three values with default numbering, 0 to 2.
 */
namespace FlexCel.Render
{
    internal enum EmbossData : int 
    {
        BargeWaitTicks, 
        SyncObject,
        AfterMapCount,  
    }
}
