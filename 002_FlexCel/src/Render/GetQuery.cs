/*
 * Pairs a FakePolicy3 reference, marked with the Borrower attribute, with an HTML image format.
 */
namespace FlexCel.Render
{
	internal class GetQuery
	{
		[FlexCel.Core.Borrower]
		internal FakePolicy3 BsonValueList;
		internal THtmlImageFormat Rectyp;

		internal GetQuery(FakePolicy3 BestFriend, THtmlImageFormat Millisecond)
		{
			BsonValueList = BestFriend;
			Rectyp = Millisecond;
		}
	}

}
