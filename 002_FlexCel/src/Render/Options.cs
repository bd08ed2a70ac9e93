/*
 * Six-member render enumeration numbered consecutively from zero to five.
 */
namespace FlexCel.Render
{
    internal enum Options
    {
        DivideRole = 0,
        OnSave = 1,
        Biography = 2,
        SpriteList = 3,
        Parse32 = 4,
        TypeUsageCount = 5,
    }
}
