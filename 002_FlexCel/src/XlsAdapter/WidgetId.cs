/*
 * Reads a structure that can continue across records: BindDistinct takes the first 8 bytes as a
 * name and starts at offset 8, and HttpCacheability keeps feeding data until the result reports
 * TestMax, moving on to later records as needed.
 */
using System;

namespace FlexCel.XlsAdapter
{
	internal class WidgetId: FeedElement
	{
		internal WidgetId(int no1, byte[] anWidn, TFormulaChain childCtrl): base (no1, anWidn, childCtrl)
		{

		}

		internal MockSocket BindDistinct(UrlRegistry workbookGlobals, ref int index, CV_Line_Flags inlc)
		{
			ToplevelBlock workbookGlobalsO = this;
			int workbookGlobalsP = 8;

			byte[] name = new byte[8];
			// Array.Copy throws if the buffer holds fewer than 8 bytes.
			Array.Copy(TextConvert, 0, name, 0, 8);
			return HttpCacheability(workbookGlobals, ref index, inlc, name, ref workbookGlobalsO, ref workbookGlobalsP);
		}

		private static MockSocket HttpCacheability(UrlRegistry workbookGlobals, ref int recordIndex, CV_Line_Flags directive, byte[] name, ref ToplevelBlock workbookGlobalsO, ref int workbookGlobalsP)
		{
			MockSocket bdf = new MockSocket(new OAuthToken(name), (NewDelegate)null, (FileMetadata)null, (ServiceRemoved)null);

			while (!bdf.TestMax())
			{
				MockLambda.BitwiseXor(bdf, bdf.TryRaven(), ref workbookGlobalsO, ref workbookGlobalsP, false, true, directive);
				if (!bdf.TestMax())
				{
					// recordIndex is by ref, so the caller's loop resumes after the records
					// consumed here; running out, or a record that is not a ToplevelBlock, throws
					// ErrLoadingEscher.
					recordIndex++;
					if (recordIndex >= workbookGlobals.NumberUpdated) XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
					workbookGlobalsO = workbookGlobals[recordIndex] as ToplevelBlock;
					if (workbookGlobalsO == null) XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
					workbookGlobalsP = 0;
				}
			}

			bdf.TestMethod1(null);
			return bdf;
		}
	}
}
