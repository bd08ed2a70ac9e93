/*
 * Holds a year, month and day as separate integers and converts them to and from DateTime.
 * GetTokenType measures day differences on a 360-day year made of 30-day months.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal struct WarningMessage
    {
        internal int OfflineAccess;
        internal int AcceptName;
        internal int MoveAllBack;

        internal WarningMessage(int AThing, int BearerToken, int Heading)
        {
            OfflineAccess = AThing;
            AcceptName = BearerToken;
            MoveAllBack = Heading;
        }

        internal WarningMessage(DateTime IsUnknownBang)
        {
            OfflineAccess = IsUnknownBang.Year;
            AcceptName = IsUnknownBang.Month;
            MoveAllBack = IsUnknownBang.Day;
        }

        /// <summary>
        /// The fields are writable, so a combination such as month 2, day 31 would make the
        /// DateTime constructor throw here.
        /// </summary>
        public static implicit operator DateTime(WarningMessage RefundAmount)
        {
            return new DateTime(RefundAmount.OfflineAccess, RefundAmount.AcceptName, RefundAmount.MoveAllBack);
        }

        public static implicit operator WarningMessage(DateTime IsUnknownBang)
        {
            return new WarningMessage(IsUnknownBang.Year, IsUnknownBang.Month, IsUnknownBang.Day);
        }

        public double GetTokenType(WarningMessage ShowSpaces)
        {
            // For 2024-03-31 minus 2024-01-15: 0 * 360 + 2 * 30 + 16 = 76. The checked block turns
            // overflow into an exception.
            return checked((OfflineAccess - ShowSpaces.OfflineAccess) * 360 + (AcceptName - ShowSpaces.AcceptName) * 30 + (MoveAllBack - ShowSpaces.MoveAllBack));
        }
    }
}
