namespace FlexCel.Core
{
	/// <summary>
	/// What an aggregate that walks its arguments one value at a time keeps between values: the criteria tests
	/// cached per row and column, the count of values taken, the running total (sum, product, min or max), the
	/// last value, and whether no value has been taken yet. Functions that need more (as the average of
	/// a criteria range) derive from it.
	/// </summary>
	internal class BaseAuto
	{
		internal EventField[][] StaticField = null;
		internal int SpecialName = 0;
		internal double Nominator;
		internal object DarkGrayBrush = null;
		internal bool MD5Size = true;
	}
}
