/*
 * Collects OrderDto items and writes them out. MultiFileWrite renders their numbers, plus extra
 * text from a SomethingA, as one PDF array string, and ReverseString writes each item's own body.
 */
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Pdf
{
    internal class Grandchild
	{
        readonly List<OrderDto> BestFitMask;

        internal Grandchild()
        {
            BestFitMask = new List<OrderDto>();
        }

        private int FontHeight
        {
            get
            {
                return BestFitMask.Count;
            }
        }

        internal bool TestSymbol(SomethingA ParsedName, int TargetPort, int OldPassword)
        {
            // Any collected item is enough; otherwise the answer comes from ParsedName.
            if (FontHeight > 0) return true;

            return ParsedName.GetPartition(TargetPort, OldPassword);
        }

        internal string MultiFileWrite(AsyncAction InnerFormat, Return Tenant, SomethingA TypeOfParsing, int BtmRightPoint, int CreditText)
        {
            StringBuilder final = new StringBuilder();

			for (int i = 0, len = FontHeight; i < len; i++)
			{
                // Called once per item, in list order, and the returned number goes into the
                // array.
                int n = BestFitMask[i].IsContributing(Tenant);

				if (i> 0) 
				{
					final.Append(" ");
				}

				final.Append(FadeInFunction.CommitChanges(n));
			}

			string one = TypeOfParsing.ByteArrays(InnerFormat, Tenant, BtmRightPoint, CreditText);

			if (one.Length > 0)
			{
				final.Append(" ");
				final.Append(one);
			}

			// No items and no extra text give an empty string, not an empty array; numbers 5 and 7
			// plus extra X give the open token, CommitChanges(5), a space, CommitChanges(7), a
			// space, X, then the close token.
			if (final.Length == 0)return string.Empty;
			return TPdfTokens.GetString(TPdfToken.OpenArray) + final.ToString() + TPdfTokens.GetString(TPdfToken.CloseArray);
		}

        internal void ReverseString(AsyncAction Closes, Return OnSerializing, Heartbeat IsEmbeded)
        {
            for (int i = 0, len = FontHeight; i < len; i++)
            {
                BestFitMask[i].ReadTableHeap(Closes, OnSerializing, IsEmbeded);
            }
        }

        internal void MakePost(OrderDto AsOfUtc)
        {
            BestFitMask.Add(AsOfUtc);
        }
	}
}
