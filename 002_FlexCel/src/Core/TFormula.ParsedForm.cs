namespace FlexCel.Core
{
	/// <summary>
	/// Readers of the parsed form of a formula as the calculation engine (TParsedTokenList) uses it.
	/// </summary>
	public partial class TFormula
	{
		#region Parsed form
		// Kept apart from the other readers (TFormula.2.cs) so that they build with the engine alone.
		internal TParsedTokenList ParsedData { get { return Data as TParsedTokenList; } set { Data = value; } }
		internal TParsedTokenList ParsedArrayData { get { return ArrayData as TParsedTokenList; } set { ArrayData = value; } }
		#endregion
	}
}
