/*
 * Records which IconBarManager entries of a layer got their own record, in three fixed slots,
 * along with the message id in NodeType and the owning BsonSymbol in HttpUserAgent.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Holds up to 3 names.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class SystemMessage
    {
        public int NodeType;
        internal BsonSymbol HttpUserAgent;

        internal IconBarManager ObjectTypes;
        internal IconBarManager ByValStr;
        internal IconBarManager TriggerAfter;

        internal void InMonthOnDay(int RotateCW, IconBarManager SourceTypeID)
        {
            // Slots are filled by position 0, 1 or 2. Any other position is reported as an
            // internal error through FlxMessages.
            switch (RotateCW)
            {
                case 0:
                    ObjectTypes = SourceTypeID;
                    break;
                case 1:
                    ByValStr = SourceTypeID;
                    break;
                case 2:
                    TriggerAfter = SourceTypeID;
                    break;
                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    break;
            }
        }

        internal int TcpProxyTest(IconBarManager AddressLine1)
        {
            // Compares by reference, so only the stored objects themselves match. Returns -1 when
            // the entry is not held.
            if (object.ReferenceEquals(AddressLine1, ObjectTypes))
            {
                return 0;
            }

            if (object.ReferenceEquals(AddressLine1, ByValStr))
            {
                return 1;
            }

            if (object.ReferenceEquals(AddressLine1, TriggerAfter))
            {
                return 2;
            }

            return -1;
        }

        internal SystemMessage SetFontWeight()
        {
            // Makes a shallow copy that shares the slot entries, so TcpProxyTest gives the same
            // answers while NodeType and HttpUserAgent can be set per copy.
            return (SystemMessage)MemberwiseClone();
        }
    }
}
