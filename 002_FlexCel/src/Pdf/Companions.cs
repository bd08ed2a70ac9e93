/*
 * Small helpers for PDF writing. FieldsBuilder collects SessionTypes entries in order and either
 * renders each one or writes them all as a single bracketed array, followed by any text from a
 * GoogleConsumer. ModuleMetadata holds the unlicensed-font action and the name of a replacement
 * font. Model9 is a plain string-to-string dictionary. OAuthProvider turns numbers, colors,
 * rectangles, arrays and bytes into PDF text using the invariant culture, so the output never
 * depends on the machine's locale.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
    internal class FieldsBuilder
    {
        /// <summary>
        /// Entries are filled by LoadBindings in the order they are added, and read in that same
        /// order by GetTwoArgs and GetTokenString.
        /// </summary>
        readonly private List<SessionTypes> Encrypted;

        internal FieldsBuilder()
        {
            Encrypted = new List<SessionTypes>();
        }

        private int IsVector
        {
            get { return Encrypted.Count; }
        }

        internal bool IsNextToMargin(GoogleConsumer AllVariables, int Millisecond, int TheBool2)
        {
            // Any stored entry makes the answer true without asking AllVariables.
            if (IsVector > 0) return true;

            return AllVariables.TestRelative(Millisecond, TheBool2);
        }

        internal string GetTwoArgs(SimpleObjectC HttpPort, ArraySeq_bool TimeMillis, GoogleConsumer AddinManager, int PreProperty, int ManagedType)
        {
            StringBuilder Res = new StringBuilder();

            int Count = IsVector;

            for (int i = 0; i < Count; i++)
            {
                // Each entry maps to an int that GetNextBatch turns into text, and the texts are
                // separated by single spaces.
                int Flags = Encrypted[i].ProcessPackage(TimeMillis);
                if (i > 0) Res.Append(' ');
                Res.Append(CV_fldattr.GetNextBatch(Flags));
            }

            string s = AddinManager.LShiftLong(HttpPort, TimeMillis, PreProperty, ManagedType);
            // Text from AddinManager is added after a space only when it is not empty.
            if (s.Length > 0)
            {
                Res.Append(' ');
                Res.Append(s);
            }

            // With no entries and no extra text, the result is an empty string rather than an
            // empty pair of brackets.
            if (Res.Length == 0) return string.Empty;

            return TPdfTokens.GetString(TPdfToken.OpenArray) + Res + TPdfTokens.GetString(TPdfToken.CloseArray);
        }

        internal void GetTokenString(SimpleObjectC MinCount, ArraySeq_bool Browser, GROUP_AFFINITY EmptyGuid)
        {
            int Count = IsVector;
            for (int i = 0; i < Count; i++)
            {
                Encrypted[i].RenderContacts(MinCount, Browser, EmptyGuid);
            }
        }

        internal void LoadBindings(SessionTypes FriendlyName)
        {
            Encrypted.Add(FriendlyName);
        }
    }
}


namespace FlexCel.Pdf
{
    internal struct ModuleMetadata
    {
        /// <summary>
        /// What to do with an unlicensed font.
        /// </summary>
        public TUnlicensedFontAction MasterInfo;
        /// <summary>
        /// Font to use as replacement. If null or empty, Arial will be used.
        /// </summary>
        public string DateRange;

        internal string DoSquare()
        {
            // A null or empty replacement name falls back to "Arial".
            if (!string.IsNullOrEmpty(DateRange)) return DateRange;
            return "Arial";
        }

        internal static ModuleMetadata CreateSeed()
        {
            // The default is to raise an error, with no replacement font.
            return new ModuleMetadata { MasterInfo = TUnlicensedFontAction.Error, DateRange = null };
        }
    }
}


namespace FlexCel.Pdf
{
    internal class Model9 : Dictionary<string, string>
    {
    }
}


namespace FlexCel.Pdf
{
    internal static class OAuthProvider
    {
        public static string FindBundle(double FireInstanceId)
        {
            // Values are clamped to ±4e6 before formatting, so 5000000 becomes "4000000".
            if (FireInstanceId > 4e6) FireInstanceId = 4e6;
            if (FireInstanceId < -4e6) FireInstanceId = -4e6;

            // "0.####" keeps at most four decimals and never uses an exponent, so 1.23456 gives
            // "1.2346" and 2.5000 gives "2.5".
            String s = FireInstanceId.ToString("0.####", CultureInfo.InvariantCulture);
            // A tiny negative value such as -0.00001 formats as "-0", which is replaced by "0".
            if (s == "-0") return "0";
            return s;
        }

        /// <summary>
        /// The same formatting as FindBundle, but with no clamping.
        /// </summary>
        public static string OnErrorMessage(double MatchCase)
        {
            String s = MatchCase.ToString("0.####", CultureInfo.InvariantCulture);
            if (s == "-0") return "0";
            return s;
        }

        public static string GetIntOptional(long UsingToken)
        {
            return UsingToken.ToString(CultureInfo.InvariantCulture);
        }

        public static string IsComplete(TUIColor CurrentUser)
        {
            // Channels are scaled from 0–255 to 0–1, so R=255, G=128, B=0 gives "1 0.502 0".
            return FindBundle(CurrentUser.R / 255.0) + " " + FindBundle(CurrentUser.G / 255.0) + " " + FindBundle(CurrentUser.B / 255.0);
        }


        /// <summary>
        /// Corners are written as Left Top Right Bottom; brackets are added only when Between is
        /// true.
        /// </summary>
        public static string ToOrdinal(TUIRectangle MinimumItems, bool Between)
        {
            var sb = new StringBuilder();
            if (Between) sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

            sb.Append(FindBundle(MinimumItems.Left)); sb.Append(' ');
            sb.Append(FindBundle(MinimumItems.Top)); sb.Append(' ');
            sb.Append(FindBundle(MinimumItems.Right)); sb.Append(' ');
            sb.Append(FindBundle(MinimumItems.Bottom));

            if (Between) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
            return sb.ToString();
        }
        
       
        /// <summary>
        /// The order is Left Top Width Height, unlike ToOrdinal, which writes the opposite corner.
        /// </summary>
        public static string UsesVariable(TUIRectangle EventTimestamp, bool Redirect)
        {
            var sb = new StringBuilder();
            if (Redirect) sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

            sb.Append(FindBundle(EventTimestamp.Left)); sb.Append(' ');
            sb.Append(FindBundle(EventTimestamp.Top)); sb.Append(' ');
            sb.Append(FindBundle(EventTimestamp.Width)); sb.Append(' ');
            sb.Append(FindBundle(EventTimestamp.Height));

            if (Redirect) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
            return sb.ToString();
        }

        public static string IsMember(double[] MatcherNames, bool PrefSize)
        {
            StringBuilder Res = new StringBuilder();
            if (PrefSize) Res.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

            // Values are space-separated with no trailing space, so an empty array gives "" or
            // just the two brackets.
            for (int i = 0; i < MatcherNames.Length; i++)
            {
                Res.Append(FindBundle(MatcherNames[i]));
                if (i < MatcherNames.Length - 1) Res.Append(' ');
            }

            if (PrefSize) Res.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
            return Res.ToString();
        }

        public static string Directive(int[] IsFromFile, bool Confused)
        {
            StringBuilder Res = new StringBuilder();
            if (Confused) Res.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

            for (int i = 0; i < IsFromFile.Length; i++)
            {
                Res.Append(GetIntOptional(IsFromFile[i]));
                if (i < IsFromFile.Length - 1) Res.Append(' ');
            }

            if (Confused) Res.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
            return Res.ToString();
        }

        public static string AsBytes(byte[] AsBsonDocument, bool IsParams)
        {
            // Capacity is two hex digits per byte plus room for the brackets; for example {0x0A,
            // 0xFF} with IsParams gives "<0AFF>".
            StringBuilder sb = new StringBuilder(AsBsonDocument.Length * 2 + 4);
            if (IsParams) sb.Append('<');
            for (int i = 0; i < AsBsonDocument.Length; i++)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", AsBsonDocument[i]);
            }
            if (IsParams) sb.Append('>');
            return sb.ToString();
        }
    }
}
