/*
 * Writes the dictionary that opens a PDF stream object: the length entry as a reference to another
 * object, optional extra entries, an optional Flate filter entry, then the stream keyword.
 * TestQuartz558 writes SchemaScope.DurableField followed by the end-of-stream token. TestGenerate
 * and GetLog pass null for the parts they lack.
 */
namespace FlexCel.Pdf
{
	internal static class DocumentScript
	{
		public static void TestGenerate(RefundStatus Tenant, int CanTimeout, bool Generator)
		{
			GetLog(Tenant, CanTimeout, Generator, null, null);
		}

		public static void GetLog(RefundStatus RemovePrefix, int LineEnd, bool IsTypeBuilder, TPdfToken[] ReturnToken, string[] SpeechKey)
		{
			LinkClicked(RemovePrefix, LineEnd, IsTypeBuilder, ReturnToken, SpeechKey, null);
		}

		public static void LinkClicked(RefundStatus IdCodeKey, int Venues, bool IsSpecialCss, TPdfToken[] ByteValue, string[] Lexeme, bool[] CamelCased)
		{
			BrowserFixture.ResumeTriggers(IdCodeKey);
			MisfireJob.EscapesQuotes(IdCodeKey, TPdfTokens.GetString(TPdfToken.LengthName) + " ");
			ListItemData.Require(IdCodeKey, Venues);

			// ByteValue and Lexeme are read in parallel, so Lexeme needs at least as many items.
			// With CamelCased null every value is written bare, and a true flag writes that value
			// as a delimited string.
			if (ByteValue != null)
			{
				for (int nbuFrac = 0; nbuFrac < ByteValue.Length; nbuFrac++)
				{
					if (CamelCased == null || !CamelCased[nbuFrac])
					{
						BrowserFixture.Grouping4(IdCodeKey, ByteValue[nbuFrac], Lexeme[nbuFrac]);
					}
					else
					{
						BrowserFixture.GetWikiById(IdCodeKey, ByteValue[nbuFrac], Lexeme[nbuFrac]);
					}
				}
			}

			if (IsSpecialCss)
			{
				EnumDiff(IdCodeKey);
			}

			BrowserFixture.ApplyDefaults(IdCodeKey);
			GetURL(IdCodeKey);
		}

		public static void EnumDiff(RefundStatus AbsoluteUrl)
		{
			BrowserFixture.DeleteCore(AbsoluteUrl, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
		}

		public static void GetURL(RefundStatus WaitQueueSize)
		{
			MisfireJob.AddJobListener(WaitQueueSize, TPdfTokens.GetString(TPdfToken.Stream));
		}

		public static void TestQuartz558(RefundStatus IsEmptyTag)
		{
			MisfireJob.EscapesQuotes(IsEmptyTag, SchemaScope.DurableField);
			MisfireJob.AddJobListener(IsEmptyTag, TPdfTokens.GetString(TPdfToken.EndStream));
		}
	}
}
