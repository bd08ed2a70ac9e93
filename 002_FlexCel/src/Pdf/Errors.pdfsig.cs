/*
 * Abstract base for PDF objects: subclasses implement AddToEnd, a page number is fetched from the
 * generator once and cached, and two helpers wrap subclass output.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal abstract class RedFixture: NLogApiMerger
	{
		internal abstract void AddToEnd(SecondChrome aDoc, PopType GenCache, CopyInput cachedData);
		private int NumPages = -1;

		internal RedFixture()
		{
		}

		internal virtual int StringAccessor(SecondChrome aDoc, PopType GenCache, bool isIntrusive)
		{
			if (isIntrusive) return -1;
			// -1 means not yet fetched; later calls reuse the first result.
			if (NumPages < 0) NumPages = GenCache.TestFunctions();
			return NumPages;
		}

		protected void PagesFromSize(SecondChrome aDoc, PopType GenCache)
		{
			BodyExpr.ErrorMessage4(GenCache, aDoc, NumPages);
			GetTokenSecret(aDoc);
		}

		protected static void TryGetResult(SecondChrome aDoc, PopType GenCache)
		{
			AddFieldLayout(aDoc);
			BodyExpr.SetUnchecked(aDoc);
		}

		internal virtual void OnQueryCursor(SecondChrome aDoc)
		{
		}
	}
}
