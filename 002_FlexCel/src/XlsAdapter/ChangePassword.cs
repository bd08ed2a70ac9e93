/*
 * Reads and writes an extended header/footer record that holds a sheet GUID, four layout flags and
 * up to four strings for even and first pages. OtherMethod decodes the record body: the GUID is at
 * offset 12, the flags at 28, four string lengths at 30 to 36, and the strings are packed one
 * after another from 38. IdForCall decides whether a record is needed at all. TestDropIndex gives
 * its size, and VisualMode2 writes the fields at the same offsets that OtherMethod reads.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ChangePassword: LetExpr
	{
		/// <summary>
		/// Parses an extended header/footer record. It needs at least 29 bytes, and a GUID at
		/// offset 12 must match a known sheet, otherwise only the default params are returned.
		/// </summary>
		static internal void OtherMethod(byte[] KeyStrokes, QueryLetClause p, out THeaderAndFooter AParams, out MainPage IntLineCount) 
		{
			// Both outputs are set before any check, so every early return leaves them assigned:
			// default params and a null sheet.
			AParams = new THeaderAndFooter();
			IntLineCount = null;

            if (KeyStrokes.Length < 29) return;

            byte[] b = new byte[16];
            Array.Copy(KeyStrokes, 12, b, 0, 16);

            Guid u = new Guid(b);
            IntLineCount = p.ParseArray(u);
            // If no sheet matches the GUID, the flags and strings stay at their defaults.
            if (IntLineCount == null) return;

            // Bit 0 is even pages, bit 1 is first page, bit 2 is scale with document and bit 3 is
            // align margins; for example, 0x05 sets even pages and scaling.
            byte diff = KeyStrokes[28];
			AParams.DiffEvenPages =  (diff & 1) != 0;
			AParams.DiffFirstPage = (diff & 2) != 0;
			AParams.ScaleWithDoc = (diff & 4) != 0;
			AParams.AlignMargins = (diff & 8) != 0;

			long EvenHeaderBytes = 0;
			long EvenFooterBytes = 0;
			string AString = null;

            // Strings begin at offset 38, so a record of 38 bytes or fewer carries only the flags.
            if (KeyStrokes.Length > 38)
            {
				if (AParams.DiffEvenPages)
                {
                    // A zero length leaves the string null. The last output of EmitEquality is
                    // added to 38 to find where the next string starts.
                    int i = FlexCel.Core.HexFixture.ApplyWith(KeyStrokes, 30);
					if (i > 0)
					{
                        QueueStats.EmitEquality(true, KeyStrokes, 38, false, i, out AString, out EvenHeaderBytes);
						AParams.EvenHeader = AString;
					}

                    i = FlexCel.Core.HexFixture.ApplyWith(KeyStrokes, 32);
					if (i > 0)
					{
                        // The even footer follows the even header directly, at 38 plus the
                        // header's byte count.
                        QueueStats.EmitEquality(true, KeyStrokes, 38 + (int)EvenHeaderBytes, false, i, out AString, out EvenFooterBytes);
						AParams.EvenFooter = AString;
					}
				}

				if (AParams.DiffFirstPage)
                {
					long FirstHeaderPos = 0;
                    int i = FlexCel.Core.HexFixture.ApplyWith(KeyStrokes, 34);
					if (i > 0)
					{
                        // First-page strings follow any even strings that were read. When
                        // DiffEvenPages is off, those counts stay 0 and the first header starts at
                        // 38.
                        QueueStats.EmitEquality(true, KeyStrokes, 38 + (int)(EvenHeaderBytes + EvenFooterBytes), false, i, out AString, out FirstHeaderPos);
						AParams.FirstHeader = AString;
					}

					long FirstFooterPos = 0;
                    i = FlexCel.Core.HexFixture.ApplyWith(KeyStrokes, 36);
					if (i > 0)
					{
                        QueueStats.EmitEquality(true, KeyStrokes, 38 + (int)(EvenHeaderBytes + EvenFooterBytes + FirstHeaderPos), false, i, out AString, out FirstFooterPos);
						AParams.FirstFooter = AString;
					}
					
				}
			}
		}

        /// <summary>
        /// Returns the encoded byte size of a header/footer string, or 0 for null or empty. Strings
        /// over 255 characters throw.
        /// </summary>
        private static int GetLong(string MarkValid)
		{
            if (MarkValid == null || MarkValid.Length == 0) return 0;
            if (MarkValid.Length > 255)
                XlsMessages.ThrowException(XlsErr.ErrHeaderFooterStringTooLong, new object[] { MarkValid, 255 });

            MongoException UCStr = new MongoException(MvxStoreSetup.CurrentNSVar, MarkValid, null, false);
			return UCStr.PutDefault();
		}

		internal static bool IdForCall(THeaderAndFooter HeaderAndFooter)
		{
			// This is true when any setting differs from the default, which is all flags off and
			// scaling on; VisualMode2 writes nothing when it is false.
			return HeaderAndFooter.DiffEvenPages || HeaderAndFooter.DiffFirstPage || 
				HeaderAndFooter.AlignMargins ||	!HeaderAndFooter.ScaleWithDoc;
		}

		internal static int TestDropIndex(THeaderAndFooter HeaderAndFooter)
		{
			if (!IdForCall(HeaderAndFooter)) return 0;

            // 42 is the 38 fixed body bytes written by VisualMode2 plus the 4 that VisualMode2
            // takes off. For example, with only an even header that encodes to 10 bytes, the
            // result is 52.
            return 42 + GetLong(HeaderAndFooter.EvenHeader) + GetLong(HeaderAndFooter.EvenFooter) + GetLong(HeaderAndFooter.FirstHeader) + GetLong(HeaderAndFooter.FirstFooter);
		}

        private static byte[] OnPostHalt(string DecimalValue, out int CharStrError)
		{
            // The count written into the record is this character count, not the byte length of
            // the returned array.
            CharStrError = 0;
            if (DecimalValue == null || DecimalValue.Length == 0) return new byte[0];
            if (DecimalValue.Length > 255)
                XlsMessages.ThrowException(XlsErr.ErrHeaderFooterStringTooLong, new object[] { DecimalValue, 255 });

            MongoException UCStr = new MongoException(MvxStoreSetup.CurrentNSVar, DecimalValue, null, false);
            CharStrError = UCStr.RenderControl.Length;

            byte[] Result = new byte[UCStr.PutDefault()];
			UCStr.GetImageUrl(Result, 0);
			return Result;
		}

        internal static void VisualMode2(OemSymbol AStream, Guid CurId, THeaderAndFooter HeaderAndFooter)
		{
			if (!IdForCall(HeaderAndFooter)) return;

			int Factor = TestDropIndex(HeaderAndFooter);
			// The size given with the record id leaves out those 4, so it is 38 plus the string
			// bytes.
			if (Factor > 0) Factor -= 4;

            AStream.IsHostInList(0x089C, (ushort)Factor);
            AStream.AddRight(0x089C);
            // Ten zero bytes and then the 16 GUID bytes place the GUID at body offset 12, where
            // OtherMethod looks for it.
            AStream.TestSQLite10(new byte[10], 10);
            AStream.TestSQLite10(CurId.ToByteArray(), 0x10);

            // The four flags are packed into one 16-bit value at body offset 28.
            int t = FlexCel.Core.HexFixture.MakeParameter(new bool[] { HeaderAndFooter.DiffEvenPages, HeaderAndFooter.DiffFirstPage,
														 HeaderAndFooter.ScaleWithDoc, HeaderAndFooter.AlignMargins });

			AStream.AddRight((ushort)t);

			int EvenHeaderBytes;
			int EvenFooterBytes;
			int FirstHeaderBytes;
			int FirstFooterBytes;

			byte[] EvenHeader = OnPostHalt(HeaderAndFooter.EvenHeader, out EvenHeaderBytes);
			byte[] EvenFooter = OnPostHalt(HeaderAndFooter.EvenFooter, out EvenFooterBytes);
			byte[] FirstHeader = OnPostHalt(HeaderAndFooter.FirstHeader, out FirstHeaderBytes);
			byte[] FirstFooter = OnPostHalt(HeaderAndFooter.FirstFooter, out FirstFooterBytes);

			// All four lengths are written even for empty strings, so they land at offsets 30, 32,
			// 34 and 36, and the strings follow from 38 in the same order.
			AStream.AddRight((ushort)EvenHeaderBytes);
			AStream.AddRight((ushort)EvenFooterBytes);
			AStream.AddRight((ushort)FirstHeaderBytes);
			AStream.AddRight((ushort)FirstFooterBytes);

            AStream.TestSQLite10(EvenHeader, EvenHeader.Length);
            AStream.TestSQLite10(EvenFooter, EvenFooter.Length);
            AStream.TestSQLite10(FirstHeader, FirstHeader.Length);
            AStream.TestSQLite10(FirstFooter, FirstFooter.Length);

		}
	}
}
