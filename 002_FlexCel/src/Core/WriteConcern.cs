#nullable disable
namespace FlexCel.Core
{
	/// <summary>
	/// Bracket data of a text for the bidi algorithm, one entry per UTF-16 code unit, as
	/// <see cref="BsonHelper.EnterWriteLock"/> builds it.
	/// </summary>
	internal sealed class WriteConcern
	{
		/// <summary>
		/// Bracket type of each character: 0 none, 1 opening, 2 closing.
		/// </summary>
		internal readonly sbyte[] BracketTypes;

		/// <summary>
		/// Pairing value of each character: an opening bracket holds the value of its closing one.
		/// </summary>
		internal readonly int[] BracketValues;

		internal WriteConcern(sbyte[] aBracketTypes, int[] aBracketValues)
		{
			BracketTypes = aBracketTypes;
			BracketValues = aBracketValues;
		}
	}
}
