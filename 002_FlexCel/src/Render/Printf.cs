/*
 * Internal enumeration of four values with implicit numbering, 0 to 3.
 */
namespace FlexCel.Render
{
    internal enum Printf : int 
    {
        GetStorage,
        Pseudo,
        Floatpkg,
        DelayInMs,
    }
}
