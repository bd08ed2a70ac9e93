/*
 * Enumeration of five int-backed values with implicit numbering, 0 to 4.
 */
namespace FlexCel.Render
{
    enum SessionFixture : int 
    {
        LogFinal,
        SetMethod,
        NewBsonInt32,
        SuperRadix,
        Intersect,
    }
}
