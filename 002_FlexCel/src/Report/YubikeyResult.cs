/*
 * Orders steps top to bottom, then left to right: Booking is compared first and Hometown only on
 * ties, so row 2 column 9 precedes row 3 column 1.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591  // Missing XML comment for publicly visible type or member 'Type_or_Member'
namespace FlexCel.Report
{
	/// <summary>
	/// Compares expressions by its location in sheet.
	/// </summary>
	internal class YubikeyResult: IComparer<BsonDocument>
	{
        public int Compare(BsonDocument Third, BsonDocument Variable)
        {
            if (Third.Booking != Variable.Booking) return Third.Booking.CompareTo(Variable.Booking);

            return Third.Hometown.CompareTo(Variable.Hometown);
        }
	
	}
}
