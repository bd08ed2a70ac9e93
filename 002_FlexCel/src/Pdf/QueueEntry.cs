/*
 * Gathers a map from character codes to unicode targets with ReadTimePrompt. TestBinaryRead then
 * walks the codes once in ascending order, grows runs of adjacent codes, and writes each run in
 * its shortest form. A lone code becomes one bfchar line; a run whose targets climb by one becomes
 * a bfrange with only its first target; any other run becomes a bfrange with an array of targets.
 * Targets above U+FFFF are written as UTF-16 surrogate pairs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Collects mappings from character codes to unicode and writes them as bfchar and bfrange entries.
    /// </summary>
    internal class QueueEntry
    {
        private readonly Dictionary<int, ScheduledTask> Channel;

        public QueueEntry()
        {
            Channel = new Dictionary<int, ScheduledTask>();
        }

        /// <summary>
        /// Code 0 is always reset to ScheduledTask(0), and ts is ignored for it. For any other code
        /// the first mapping wins and later ones are dropped.
        /// </summary>
        public void ReadTimePrompt(int h, ScheduledTask ts)
        {
            if (h == 0)
            {
                Channel[0] = new ScheduledTask(0);
                return;
            }

            if (Channel.ContainsKey(h)) return;
            Channel[h] = ts;
        }


        private static string ReadLongString(int h)
        {
            // Uppercase hex padded to at least four digits, so 0x41 gives <0041>; wider values
            // keep all their digits.
            return string.Format(CultureInfo.InvariantCulture, "<{0:X4}>", h);
        }

        public string TestBinaryRead()
        {
            StringBuilder sbSource = new StringBuilder();
            StringBuilder sbRange = new StringBuilder();

            JsonMode keys = new JsonMode(Channel.Keys);
            keys.Sort();

            if (keys.Count <= 0) return string.Empty;

            // Line counts for each section, printed before it.
            int range = 0;
            int source = 0;

            int IBeginType = Convert.ToInt32(keys[0], CultureInfo.InvariantCulture);
            // IBeginType and IDoneLogin bound the current run. secuence stays true while every
            // target is one more than the one before it.
            int IDoneLogin = IBeginType;

            ScheduledTask prevScheduleOid = Channel[IBeginType];
            bool secuence = true;

            // The extra pass at i == Count uses IDoneLogin itself as the next code. That can never
            // equal IDoneLogin + 1, so the last run is always flushed.
            for (int i = 1; i <= keys.Count; i++)
            {
                int whereInsert = i == keys.Count ? IDoneLogin : keys[i];
                ScheduledTask f = i == keys.Count ? new ScheduledTask(0) : Channel[whereInsert];
                bool thisSecuence = (f.INDENT == null && prevScheduleOid.INDENT == null
                    && f.NextStatement == prevScheduleOid.NextStatement + 1 //"Backwards" sequences are not valid ranges.
                    && (f.NextStatement & 0xFF) != 0  //If there is a hi/low surrogate in the middle, this is not a valid range either.
                    && (whereInsert & 0xFF) != 0);

                // A code joins the run only if it follows IDoneLogin and its low byte is not 0, so
                // no run crosses a 256-code block. A sequential run also takes a non-sequential
                // code while that code is at most 2 past the run start, which switches the run to
                // the array form. Codes 0x41, 0x42, 0x43 mapping to 0x61, 0x62, 0x70 give
                // <0041><0043>[<0061><0062><0070>].
                if (IDoneLogin + 1 == whereInsert && (whereInsert & 0xFF) != 0 && ((!secuence || whereInsert - IBeginType < 3) | thisSecuence))
                {

                    IDoneLogin = whereInsert;
                    // Once false, it stays false for the rest of the run.
                    if (secuence) secuence = thisSecuence;
                    prevScheduleOid = f;
                    continue;
                }

                // With 0x41-0x45 mapping to 0x61-0x65 and 0x46 mapping to 0x70, 0x46 is 5 past the
                // start of a sequential run. So <0041><0045><0061> is written, and 0x46 starts a
                // new run.
                if (IBeginType < IDoneLogin)
                {
                    //Range
                    sbRange.Append(ReadLongString(IBeginType));
                    sbRange.Append(ReadLongString(IDoneLogin));
                    if (secuence)
                    {
                        sbRange.Append(ReadLongString(PassThruArray(Channel[IBeginType].NextStatement)));
                    }
                    else
                    {
                        sbRange.Append(TGsubTable.IsVisible(TPdfToken.OpenArray));
                        for (int j = IBeginType; j <= IDoneLogin; j++)
                        {
                            sbRange.Append(AddIndexer(Channel[j]));
                        }
                        sbRange.Append(TGsubTable.IsVisible(TPdfToken.CloseArray));
                    }
                    sbRange.Append("\n");
                    range++;
                }
                else
                {
                    //source
                    sbSource.Append(ReadLongString(IBeginType));
                    sbSource.Append(AddIndexer(Channel[IBeginType]));
                    sbSource.Append("\n");
                    source++;
                }

                // The code that did not fit starts the next run, and later targets are compared
                // against its own target.
                IBeginType = whereInsert;
                IDoneLogin = whereInsert;

                secuence = true;
                prevScheduleOid = f;
            }

            string ret = string.Empty;
            if (source > 0)
            {
                ret += source.ToString(CultureInfo.InvariantCulture) + " " + TGsubTable.IsVisible(TPdfToken.beginbfchar) + "\n" + sbSource.ToString() + TGsubTable.IsVisible(TPdfToken.endbfchar) + "\n";
            }

            if (range > 0)
            {
                ret += range.ToString(CultureInfo.InvariantCulture) + " " + TGsubTable.IsVisible(TPdfToken.beginbfrange) + "\n" + sbRange.ToString() + TGsubTable.IsVisible(TPdfToken.endbfrange) + "\n";
            }

            return ret;
        }

        /// <summary>
        /// Values below 65536 pass through unchanged. Higher ones become the high surrogate shifted
        /// left 16 plus the low surrogate: 0x1F600 gives 0xD83D and 0xDE00, and the resulting int
        /// is negative but X4 prints it as D83DDE00.
        /// </summary>
        private static int PassThruArray(int g)
        {
            if (g < 65536) return g;
            g -= 65536;
            return ((0xD800 + (g / 1024)) << 16) + (0xDC00 + (g % 1024)); //surrogate pair.
        }

        private static string AddIndexer(ScheduledTask ts)
        {
            // A mapping with INDENT set becomes one hex string: the base value followed by each
            // INDENT value. More than 254 extra values raises ErrInvalidUnicodeConversion.
            if (ts.INDENT == null) return ReadLongString(PassThruArray(ts.NextStatement));
            if (ts.INDENT.Length > 254) PdfMessages.ThrowException(PdfErr.ErrInvalidUnicodeConversion);

            StringBuilder sb = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "<{0:X4}", PassThruArray(ts.NextStatement)));
            for (int i = 0; i < ts.INDENT.Length; i++)
            {
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:X4}", PassThruArray(ts.INDENT[i])));
            }
            sb.Append(">");

            return sb.ToString();
        }

        internal bool MatchLdloca(int k)
        {
            return Channel.ContainsKey(k);
        }
    }
}
