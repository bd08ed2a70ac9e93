/*
 * Holds three strings that the constructor sets once, each parameter going to a differently named
 * field: hook_id into Nanoseconds.
 */
namespace FlexCel.XlsAdapter
{
    internal class BraceForcement
    {
        internal string FreeDelivery;
        internal string Nanoseconds;
        internal string DataSorted;        

        internal BraceForcement(string hook_id, string typical_volume, string retention_unit)
        {
            Nanoseconds = hook_id;
            FreeDelivery = typical_volume;
            DataSorted = retention_unit;
        }
    }
}
