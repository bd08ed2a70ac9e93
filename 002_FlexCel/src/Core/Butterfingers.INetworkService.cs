/*
 * A BitVector16 tagged Vruler. NotTest copies the argument list, transformed, into a new instance.
 */
namespace FlexCel.Core 
{
	internal class BrowserFixture : BitVector16
	{

		internal BrowserFixture(BsonRegex[] MyMessages)
			: base(MyMessages)
		{
			CoreOutput = LinqTypeHelper.Vruler;
		}

		public override PushNegation NotTest(SimpleRecord IsSuccess)
		{
			return TryProcess(new BrowserFixture(null), IsSuccess);
		}

	}
}
