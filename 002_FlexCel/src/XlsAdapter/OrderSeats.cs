/*
 * Reads fields of a record with id 2173 from its bytes, taking Postpend from offset 14 and
 * LookupIndex from offset 18. FormatLong reads one entry at a cursor: a type, a length that counts
 * the 4 header bytes, then the data. A length of 10 copies 6 bytes and moves the cursor 10.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region LBSQBM

    internal class OrderSeats : VarExpr
    {
		#region Public
		public OrderSeats(byte[] IsNestedFamily, CodeWScope HandlePadding)
            : base(2173, IsNestedFamily, HandlePadding)
		{
            
		}
		#endregion

		#region Properties
		public int Postpend
		{
			get
			{
				return DateToString(14);
			}
		}

		public int LookupIndex
		{
			get
			{
				return DateToString(18);
			}

		}
		#endregion

		#region Functions
		public EventTreeNode FormatLong(ref int PositionTagger)
		{
			EventTreeNode Result = default(EventTreeNode);
			Result.ContactsPhotos = (SYMTYPE)DateToString(PositionTagger);
			PositionTagger+=2;
			Result.Contexts = new byte[DateToString(PositionTagger) - 4];
			PositionTagger+=2;
			Array.Copy(BreakTargets, PositionTagger, Result.Contexts, 0, Result.Contexts.Length);
			PositionTagger+= Result.Contexts.Length;

			return Result;
		}
        #endregion
    }
	#endregion
}
