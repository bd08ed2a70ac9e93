/*
 * Holds five values, all set by the constructor. The last argument, Selection, goes into
 * MethodPtr, so argument order differs from field order.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	class Instance1
	{
		internal THeaderAndFooterPos Inited;
		internal string Mobile;
		internal string MethodPtr;
		internal bool SearchTextBox;
		internal THtmlImageFormat ColEnd;

		internal Instance1(THeaderAndFooterPos DBHost, string Images, bool Suspended, THtmlImageFormat FavoriteNumber, string Selection)
		{
			Inited = DBHost;
			Mobile = Images;
			SearchTextBox = Suspended;
			ColEnd = FavoriteNumber;
			MethodPtr = Selection;
		}
	}
}
