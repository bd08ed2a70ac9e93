/*
 * Pairs a kerning offset with the text chunk it precedes, as ColorPair.ReadOperator builds it.
 */
namespace FlexCel.Pdf
{
	internal struct SimpleConstant
	{
		internal int PendingEvents;
		internal string SavedCulture;

		internal SimpleConstant(int smooth, string s)
		{
			SavedCulture = s;
			PendingEvents = smooth;
		}
	}
}
