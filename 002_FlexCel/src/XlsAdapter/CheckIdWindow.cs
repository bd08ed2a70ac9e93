namespace FlexCel.XlsAdapter
{
	#region Using Directives
	using FlexCel.Core;
	#endregion //Using Directives

	/// <summary>
	/// Adds no members; it only gives TXlsRecord its own type.
	/// </summary>
	internal class CheckIdWindow:TXlsRecord
	{
		internal CheckIdWindow(int _Length, byte[] _State, TContinueRecord _Enums):base(_Length, _State, _Enums)
		{
		}
	}
}
