namespace FlexCel.Core
{
	/// <summary>
	/// Token that only forwards its three constructor arguments to the base class and adds no
	/// behaviour of its own.
	/// </summary>
	internal sealed class StoreRequest : ComLogger
	{
		#region Constructors
		internal StoreRequest(TParsedTokenKind FlyWeight, TFunctionAndCache IsIterator, int RankCodeKey):base(FlyWeight, IsIterator, RankCodeKey){}
		#endregion

	}
}
