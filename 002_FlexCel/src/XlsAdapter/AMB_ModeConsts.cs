/*
 * Reads and writes the header/footer settings block. GroupEndsWith turns a byte array into a
 * THeaderAndFooter plus the object found by the GUID stored in it, and HasElementType writes the
 * same layout back. StartNow decides whether a record is needed, CredRead sizes it, and BitwiseAnd
 * and MatchThis size and encode each of the four optional strings. Both sides share one layout:
 * GUID at 12–27, flag bits at 28, four 2-byte counts at 30, 32, 34 and 36, then the strings from
 * 38 in the order even header, even footer, first header, first footer.
 */
using System;

namespace FlexCel.XlsAdapter
{
        internal class AMB_ModeConsts : BindingConfig
        {
            /// <summary>
            /// Returns the headers and footers.
            /// </summary>
            internal static void GroupEndsWith(byte[] TomorrowLower, KeyUtil SpaDuration, out FlexCel.Core.THeaderAndFooter ToolBar, out LoggerImpl ConsumerKey)
            {
                // Both outputs are set first, so every early return still leaves a new default
                // THeaderAndFooter and a null ConsumerKey.
                ToolBar = new FlexCel.Core.THeaderAndFooter();
                ConsumerKey = null;

                byte[] guidB = new byte[16];
                // 29 bytes is the least that holds the GUID at 12–27 and the flag byte at 28;
                // shorter input returns the defaults.
                if (TomorrowLower.Length < 29) return;
                Array.Copy(TomorrowLower, 12, guidB, 0, 16);
                Guid chartGuid = new Guid(guidB);

                // If the GUID matches nothing, the flags are never read and the caller gets
                // defaults with a null ConsumerKey.
                ConsumerKey = SpaDuration.BodyDelegate(chartGuid);
                if (ConsumerKey == null) return;

                byte ajc = TomorrowLower[28];

                ToolBar.DiffEvenPages = (ajc & 0x01) != 0;
                ToolBar.DiffFirstPage = (ajc & 0x02) != 0;
                ToolBar.ScaleWithDoc = (ajc & 0x04) != 0;
                ToolBar.AlignMargins = (ajc & 0x08) != 0;

                long evenHdrCount = 0;
                long evenFooterCount = 0;

                string s = null;
                // Strings are read only when there are bytes past the fixed 38-byte part; with 29
                // to 38 bytes only the flags are set.
                if (TomorrowLower.Length > 28 + 10)
                {
                    if (ToolBar.DiffEvenPages)
                    {
                        int lenght = FlexCel.Core.ChildDto.GetAndSet(TomorrowLower, 30);
                        if (lenght > 0)
                        {
                            // Each string starts right after the ones before it, so the byte
                            // counts returned here move the next start; an even header of 12 bytes
                            // and an even footer of 10 put the first header at 38 + 12 + 10 = 60.
                            DoubleClass.CountOfOneItem(true, TomorrowLower, 38, false, lenght, out s, out evenHdrCount);
                            ToolBar.EvenHeader = s;
                        }

                        lenght = FlexCel.Core.ChildDto.GetAndSet(TomorrowLower, 32);
                        if (lenght > 0)
                        {
                            DoubleClass.CountOfOneItem(true, TomorrowLower, checked((int)(38 + evenHdrCount)), false, lenght, out s, out evenFooterCount);
                            ToolBar.EvenFooter = s;
                        }
                    }

                    if (ToolBar.DiffFirstPage)
                    {
                        // When DiffEvenPages is off, both even counts stay 0 and the first-page
                        // strings start at 38.
                        long firstHdrCount = 0;
                        int lenght = FlexCel.Core.ChildDto.GetAndSet(TomorrowLower, 34);
                        if (lenght > 0)
                        {
                            DoubleClass.CountOfOneItem(true, TomorrowLower, checked((int)(38 + evenHdrCount + evenFooterCount)), false, lenght, out s, out firstHdrCount);
                            ToolBar.FirstHeader = s;
                        }

                        long firstFooterCount = 0;
                        lenght = FlexCel.Core.ChildDto.GetAndSet(TomorrowLower, 36);
                        if (lenght > 0)
                        {
                            DoubleClass.CountOfOneItem(true, TomorrowLower, checked((int)(38 + evenHdrCount + evenFooterCount + firstHdrCount)), false, lenght, out s, out firstFooterCount);
                            ToolBar.FirstFooter = s;
                        }
                    }
                }
            }

                    ///             <summary>
        /// Returns the record length for a given string.
        /// </summary>
        private static int BitwiseAnd(string CurrentPath)
        {
            if (CurrentPath == null || CurrentPath.Length == 0) return 0;

            // More than 255 characters goes to XlsMessages.ThrowException with the 255 limit
            // instead of being truncated.
            if (CurrentPath.Length > 255) XlsMessages.ThrowException(XlsErr.ErrHeaderFooterStringTooLong, CurrentPath, 255);
            QnAMakerResult s = new QnAMakerResult(Attendee.DumpResponse, CurrentPath, (FlexCel.Core.TRTFRun[])null, false);
            // This size must equal the array MatchThis fills for the same string, because CredRead
            // uses it to predict what HasElementType writes.
            return s.SpecAbsTests();
        }

        /// <summary>
        /// Returns true if there is anything to indicate with the hf record.
        /// </summary>
        internal static bool StartNow(FlexCel.Core.THeaderAndFooter DbPath)
        {
            // ScaleWithDoc counts only when false, so settings with every other flag off and
            // ScaleWithDoc on need no record.
            return DbPath.DiffEvenPages || DbPath.DiffFirstPage || DbPath.AlignMargins || !DbPath.ScaleWithDoc;
        }

        /// <summary>
        /// Returns the record length.
        /// </summary>
        internal static int CredRead(FlexCel.Core.THeaderAndFooter MailService)
        {
            if (!StartNow(MailService)) return 0;

            // 42 is the 4-byte header plus the 38 fixed body bytes HasElementType writes (id, 10
            // zero bytes, GUID, flags, four counts); an even header of 20 bytes gives 62.
            return checked(42 +
                BitwiseAnd(MailService.EvenHeader) + BitwiseAnd(MailService.EvenFooter) + BitwiseAnd(MailService.FirstHeader) + BitwiseAnd(MailService.FirstFooter));
        }

                /// <summary>
                /// Encodes one string and returns through Authors the TestModelXml length stored as
                /// that string's count; null or empty gives an empty array and a count of 0.
                /// </summary>
                private static byte[] MatchThis(string AsDouble, out int Authors)
        {
            Authors = 0;
            if (AsDouble == null || AsDouble.Length == 0) return FlexCel.Core.Combinator.SetItemsSource<byte>();

            if (AsDouble.Length > 255) XlsMessages.ThrowException(XlsErr.ErrHeaderFooterStringTooLong, AsDouble, 255);
            QnAMakerResult s = new QnAMakerResult(Attendee.DumpResponse, AsDouble, (FlexCel.Core.TRTFRun[])null, false);
            Authors = s.TestModelXml.Length;
            byte[] ret = new byte[s.SpecAbsTests()];
            s.TestNaN(ret, 0);
            return ret;

        }

        internal static void HasElementType(JReMatcher ResponseUri, Guid StartKey, FlexCel.Core.THeaderAndFooter IsStarted)
        {
            if (!StartNow(IsStarted)) return;

            int bodyLength = CredRead(IsStarted);
            if (bodyLength > 0) bodyLength -= 4; //header is 4 bytes long.

            ResponseUri.DeserializeId(2204, checked((ushort)bodyLength));

            // The id is written again as the first body word, which puts the GUID at body offset
            // 12, where GroupEndsWith reads it.
            ResponseUri.TestSQLite10(2204);
            ResponseUri.GenericMethod(new byte[10], 10);
            ResponseUri.GenericMethod(StartKey.ToByteArray(), 16);

            // The four flags are listed in the same order as the bits 0x01, 0x02, 0x04 and 0x08
            // that GroupEndsWith tests.
            int flags = FlexCel.Core.ChildDto.CanAccessHud(
                new bool[] {
                    IsStarted.DiffEvenPages,
                    IsStarted.DiffFirstPage,
                    IsStarted.ScaleWithDoc,
                    IsStarted.AlignMargins
                }
                );

            ResponseUri.TestSQLite10(checked((ushort)flags));

            int evenHdrC, evenFooterC, firstHdrC, firstFooterC;
            byte[] evenHdrB = MatchThis(IsStarted.EvenHeader, out evenHdrC);
            byte[] evenFooterB = MatchThis(IsStarted.EvenFooter, out evenFooterC);
            byte[] firstHdrB = MatchThis(IsStarted.FirstHeader, out firstHdrC);
            byte[] firstFooterB = MatchThis(IsStarted.FirstFooter, out firstFooterC);

            ResponseUri.TestSQLite10(checked((ushort)evenHdrC));
            ResponseUri.TestSQLite10(checked((ushort)evenFooterC));
            ResponseUri.TestSQLite10(checked((ushort)firstHdrC));
            ResponseUri.TestSQLite10(checked((ushort)firstFooterC));

            // Unset strings give empty arrays and add no bytes, so each string follows the last
            // directly, as the reader's running offsets assume.
            ResponseUri.GenericMethod(evenHdrB, evenHdrB.Length);
            ResponseUri.GenericMethod(evenFooterB, evenFooterB.Length);
            ResponseUri.GenericMethod(firstHdrB, firstHdrB.Length);
            ResponseUri.GenericMethod(firstFooterB, firstFooterB.Length);
        }
        }
}
