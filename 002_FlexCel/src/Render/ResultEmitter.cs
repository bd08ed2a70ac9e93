/*
 * Internal enumeration of five members, explicitly numbered zero through four.
 */
namespace FlexCel.Render
{
    internal enum ResultEmitter
    {
        InputPolicy = 0,
        VanityUri = 1,
        GenericParam = 2,
        DbConfig = 3,
        Calendars = 4,
    }
}
