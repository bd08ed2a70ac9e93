/*
 * Wraps one int, set by the constructor and left writable.
 */
namespace FlexCel.XlsAdapter;
internal class Slink32
{
    internal int IsTopLevel;
    internal Slink32(int HasIntent)
    {
        IsTopLevel = HasIntent;
    }
}
