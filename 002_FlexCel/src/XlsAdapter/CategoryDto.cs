/*
 * Writes a record through a stored RenderStatus and BsonInfo pair, delegating to a SetUpFixture
 * when one is given; without one, RenderCell writes a fixed record itself.
 */
using System;

namespace FlexCel.XlsAdapter
{
	class CategoryDto
	{
		readonly RenderStatus NextMsgId;
		readonly BsonInfo DoNoPersist;

		internal CategoryDto(RenderStatus QueryCompleted, BsonInfo FormIndex)
		{
			NextMsgId = QueryCompleted;
			DoNoPersist = FormIndex;
		}

        private static readonly Byte[] ListDict = new Byte[] { 1, 0, 1, 0 };
		internal void RenderCell(SetUpFixture TypeParsers)
		{
			if (TypeParsers != null)
				TypeParsers.IsMinima(NextMsgId, DoNoPersist, 0);
			else
			{
				// The header takes code 140 and the payload length (four bytes), which matches the
				// ExceptionTest1 call below.
				NextMsgId.ParseComment(140, (ushort)ListDict.Length);
                NextMsgId.ExceptionTest1(ListDict, ListDict.Length);
			}
		}

		internal void DeleteSeat(SetUpFixture HasIntent)
		{
			// Unlike RenderCell, a null fixture makes this write nothing.
			if (HasIntent != null) 
				HasIntent.IsMinima(NextMsgId, DoNoPersist, 0);
		}
	}
}
