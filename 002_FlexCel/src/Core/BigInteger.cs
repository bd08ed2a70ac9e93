namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for BigInteger.
	/// </summary>
	internal sealed class BigInteger : ProdTypeA
	{
		internal BigInteger(int AsBsonMinKey, TParsedTokenKind ByStreams, TFunctionAndCache Occupied): base(AsBsonMinKey, ByStreams, Occupied, 0, false){}
	}
}
