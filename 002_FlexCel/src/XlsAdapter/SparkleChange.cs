/*
 * Holds three values; HasAttribute builds a new instance with the same field values, so both refer
 * to one Bufbak object.
 */
namespace FlexCel.XlsAdapter
{
    internal class SparkleChange
    {
        internal string TimeZoneLabel;
        internal object Bufbak;
        internal long BtnConnect;

        internal SparkleChange HasAttribute()
        {
            return new SparkleChange() { TimeZoneLabel = TimeZoneLabel, Bufbak = Bufbak, BtnConnect = BtnConnect };
        }
    }
}
