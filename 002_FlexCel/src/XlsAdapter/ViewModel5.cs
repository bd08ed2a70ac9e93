using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A shared formula (SHRFMLA record) as the record target keeps it while a sheet loads
	/// (SimpleThunk): the formula cells that point to it with their single token hold the same key,
	/// the anchor row in the high 32 bits and the anchor column in the low 32 bits, and take their
	/// tokens from it. (The generic ViewModel5&lt;T&gt; of FlexCel.4.cs is another class.)
	/// </summary>
	internal sealed class ViewModel5
	{
		#region Variables
		/// <summary>
		/// The key of the shared formula: anchor row &lt;&lt; 32 + anchor column.
		/// </summary>
		internal readonly ulong AddHandler;

		/// <summary>
		/// The tokens of the shared formula, read as the tokens of a cell formula.
		/// </summary>
		internal readonly TParsedTokenList Selecting;
		#endregion

		#region Constructors
		/// <summary>
		/// Reads the tokens of the record data: length bytes from start.
		/// </summary>
		internal ViewModel5(TNameList names, ulong key, byte[] data, int start, int length, TTokenCache loadContext)
		{
			AddHandler = key;
			bool hasSubtotal, hasAggregate;
			Selecting = PixelateEffect.TestJavaScript(names, (int)(key >> 32), (int)(key & 0xFFFFFFFF), data, start, length, false, loadContext, out hasSubtotal, out hasAggregate);
		}
		#endregion
	}
}
