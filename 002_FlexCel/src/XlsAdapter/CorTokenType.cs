/*
 * Holds a string, an int and a MemberRefProps. ToScalar returns a shallow copy that shares the
 * MemberRefProps reference.
 */
namespace FlexCel.XlsAdapter
{
	internal class CorTokenType
	{
		internal string InvertEffect;
		internal int NeedsRelayout;
		internal MemberRefProps InsertColumns;

		internal CorTokenType ToScalar()
		{
			return (CorTokenType)MemberwiseClone();
		}
	}
}
