/*
 * Measures text for output from per-code widths and a table of pair adjustments keyed by two
 * consecutive codes. ShowText builds that key, PutConvention reads a clamped width, YahooFinance
 * totals a string's width scaled by 1000 over the size argument, and JobsResumed cuts a string
 * into runs at each adjusted pair, each run carrying the adjustment that comes before it.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal static class NulloResponse
    {
        /// <summary>
        /// Puts the first code in the high 16 bits and adds the second; 0x41 and 0x56 give
        /// 0x410056.
        /// </summary>
        public static uint ShowText(long AllowDropOrder, long LeafChildren)
        {
            return (uint)(
                (AllowDropOrder << 16) + (LeafChildren));
        }


        public static double PutConvention(int ExceptionText, int[] PrevTokenKind)
        {
            // Codes past the end take the last width and negative codes the first; an empty array
            // leaves index 0 after both clamps, and the last check then returns 0.
            if (ExceptionText >= PrevTokenKind.Length)
                ExceptionText = PrevTokenKind.Length - 1;

            if (ExceptionText < 0)
                ExceptionText = 0;

            if (ExceptionText >= PrevTokenKind.Length) return 0;

            return PrevTokenKind[ExceptionText];
        }

        public static double YahooFinance(int[] Int32Value, int[] Object1, FooEvent SomeMethod, double InternalTcpIp, bool[] Segments)
        {
            double ret = 0;
            if (Int32Value.Length <= 0) return ret;

            int prevChar = Int32Value[0];
            // A code whose Segments flag is true adds neither its width nor the pair adjustment
            // before it.
            if (!Segments[0]) ret += PutConvention(prevChar, Object1) * 1000 / InternalTcpIp;
            for (int i = 1; i < Int32Value.Length; i++)
            {
                int curChar = Int32Value[i];
                double appLength = 0;
                uint v = NulloResponse.ShowText(prevChar, curChar);
                if (SomeMethod != null && SomeMethod.ContainsKey(v))
                    appLength = SomeMethod[v] * 1000 / InternalTcpIp;

                if (!Segments[i])
                    ret += PutConvention(curChar, Object1) * 1000 / InternalTcpIp + appLength;

                // The previous code advances even when skipped, so the next pair is still looked
                // up against it.
                prevChar = curChar;
            }
            return ret;
        }

        public static ConnectionData[] JobsResumed(string Asserted, int[] PhysicalPath, FooEvent Humidity, double AsBsonValue)
        {
            if (PhysicalPath.Length <= 0) return new ConnectionData[0];
            List<ConnectionData> commands = new List<ConnectionData>();

            // beg marks the start of the current run and curWidth the adjustment it carries; the
            // first run carries 0.
            int beg = 0;
            int i = 1;
            int curWidth = 0;

            while (i < PhysicalPath.Length)
            {
                // Codes [1,2,3] with only pair (1,2) in the table give a one-character run with 0
                // and a two-character run with the rounded adjustment; Asserted is read at the
                // same positions as PhysicalPath.
                uint v = NulloResponse.ShowText(PhysicalPath[i - 1], PhysicalPath[i]);
                if (Humidity != null && Humidity.ContainsKey(v))
                {
                    commands.Add(new ConnectionData(curWidth, Asserted.Substring(beg, i - beg)));
                    curWidth = (int)Math.Round(Humidity[v] * 1000 / AsBsonValue);
                    beg = i;
                }
                i++;
            }
            // Adds the final run, from the last split point to the end.
            if (beg < PhysicalPath.Length)
            {
                commands.Add(new ConnectionData(curWidth, Asserted.Substring(beg, PhysicalPath.Length - beg)));
            }
            return commands.ToArray();
        }
    }

    internal class QueueRequest
    {
    }
}
