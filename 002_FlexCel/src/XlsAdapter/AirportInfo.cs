/*
 * Wraps a FieldSig with three int properties, each reading through DoInsert and writing through
 * IsUnsigned at its own fixed argument (0, 2 or 4).
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class AirportInfo : FieldSig
    {
        /// <summary>
        /// Passes all three arguments unchanged to the FieldSig constructor.
        /// </summary>
        internal AirportInfo(int FillSelection, byte[] RunTicks, PortsHelper ConnectFailure)
            :
            base(FillSelection, RunTicks, ConnectFailure)
        {
        }
        internal int Latitude
        {
            get{return DoInsert(0);}
            set{IsUnsigned(0, value);}
        }
        internal int StockCount
        {
            get{return DoInsert(2);}
            set{IsUnsigned(2, value);}
        }
        internal int AuthorAge
        {
            get{return DoInsert(4);}
            set{IsUnsigned(4, value);}
        }
    }

}
