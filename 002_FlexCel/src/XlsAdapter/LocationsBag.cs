/*
 * Reads a record from a raw byte buffer into two integers, each one more than the value stored,
 * and a decoded string. Writing the record back is not supported and raises an internal error.
 */
using System.Text;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class LocationsBag: PricedOrder
    {
        public int BytesPerRead;
        public int TitleProperty;
        public string DrawFrame;

        public LocationsBag(byte[] HasBody, Encoding Int64Value)
            : base()
        {
            // Offsets 0 and 2 each hold an integer, and 1 is added to each, so a stored 0 becomes
            // 1.
            BytesPerRead = SparkleLink.PrintInteger(HasBody, 0) + 1;
            TitleProperty = SparkleLink.PrintInteger(HasBody, 2) + 1;
            // The text runs from offset 6 to the end of the buffer, decoded with the given
            // encoding; bytes 4 and 5 are not read.
            DrawFrame = ArraySeq_bool.TestDays(true, HasBody, 6, HasBody.Length - 6, Int64Value);
        }

        internal override int IsInitOnly
        {
	        get { return 28; }
        }

        internal override byte IsHtmlResponse()
        {
            return 0;
        }

        internal override void BuildAttribute(DailyCalendar PlaParent, HttpHeader ConcreteType, int TypeFormat)
        {
            FlxMessages.ThrowException(FlxErr.ErrInternal);
        }
    }
}
