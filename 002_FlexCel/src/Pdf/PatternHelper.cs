/*
 * Builds the PDF objects for a single-byte encoded TrueType font. Converting text gives one byte
 * per character, and each conversion widens the range of used codes. When the font is embedded as
 * a subset, each conversion also marks glyph indices in a bitmap. GetEndToken must run before
 * ConvertToShort, because it reserves the object numbers for the descriptor and, for embedded
 * subsets, for the bitmap stream and its length. ConvertToShort then writes the font dictionary
 * with FirstChar, LastChar and a Widths array for that range, and hands over to AddTopLevel for
 * the descriptor, whose bitmap bytes come from StartScript.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    //Analysis disable once InconsistentNaming
    internal class PatternHelper : TextSegment
    {
        /// <summary>
        /// Bitmap of used glyph indices, most significant bit first: glyph n is bit 7 - n % 8 of
        /// byte n / 8. It starts as 0x80 and bits are only ever ORed in, so glyph 0 stays marked.
        /// </summary>
        private readonly List<byte> InternalIpJson = new List<byte>();
        /// <summary>
        /// MetaField is the embed flag and TargetName is true when subsetting; both must hold for
        /// the bitmap to grow or for the subset objects to be reserved.
        /// </summary>
        private readonly bool MetaField;
        private readonly bool TargetName;
        /// <summary>
        /// Lowest and highest byte codes produced by SetState. -1 means none yet, while the highest
        /// starts at 0, so an empty font gives FirstChar 0 and LastChar 0.
        /// </summary>
        protected int DefaultCharSet;
        protected int GreaterThan;

        /// <summary>
        /// Object numbers reserved in GetEndToken: the font descriptor, then for embedded subsets
        /// the bitmap stream and the object that holds its length. All are 0 until then.
        /// </summary>
        private int NotCapable;
        private int LITERAL;
        private int Gen1Size;

        public PatternHelper(TUIFont LastResult, int CurrentRuleSet, bool AuthType, TFontSubset SmtpPassword, bool MsgTypeId, bool ChainIndex, FormattingMode IndexName, TUIFontStyle FullJobName, ScriptCsArgs ListItemValue)
            : base(LastResult, CurrentRuleSet, MsgTypeId, ChainIndex, IndexName, FullJobName, ListItemValue)
        {
            this.MetaField = AuthType;
            this.TargetName = SmtpPassword == TFontSubset.Subset;
            DefaultCharSet = -1;
            GreaterThan = 0;

            InternalIpJson.Add(0x80);

        }

        private static string GetRanges()
        {
            return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
        }

        private static string MiDarkGreen()
        {
            return TPdfTokens.GetString(TPdfToken.TrueTypeName);
        }

        /// <summary>
        /// Writes one width per code from the lowest to the highest used code, inclusive, so unused
        /// codes inside the range get entries too. Example: codes 65 and 67 give three widths, for
        /// 65, 66 and 67.
        /// </summary>
        private void AllLogs(AsyncAction AppConfig)
        {
            Detail.Test3x1(AppConfig, TPdfTokens.GetString(TPdfToken.WidthsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));

            int FirstOut = DefaultCharSet;
            if (FirstOut < 0) FirstOut = 0; //Can theoretically happen if using non-dirty model with an empty font. Just adding chars do not reach this code.
            for (int cod = FirstOut; cod <= GreaterThan; cod++)
            {
                // Maps the byte code back to a character so that its glyph and width can be looked
                // up and rounded.
                int i = SocketArgsPool.LogInternal((byte)cod);
                Detail.Test3x1(AppConfig, HmacAlgorithms.GetRank(Math.Round(NoMatch.BoolFromYaml(NoMatch.Test1x2x1(i, false, ReadOnly, NoNamespace)))));
            }
            Detail.Test3x1(AppConfig, TPdfTokens.GetString(TPdfToken.CloseArray));
        }

        internal override Thoroughfare GetCallback(NamedModule NamespaceID, int IsDoubleColon, int ColumnType, bool Writers)
        {
            return KeyIsValid(NamespaceID, IsDoubleColon, ColumnType, Writers);
        }

        /// <summary>
        /// Encodes MyCookie characters starting at BarValue2. As a side effect it updates the code
        /// range and, for embedded subsets, the glyph bitmap, so every text conversion contributes
        /// to what ConvertToShort and StartScript later write.
        /// </summary>
        protected override byte[] SetState(string LineTotal, int BarValue2, int MyCookie)
        {
            byte[] Result = new byte[MyCookie];
            for (int i = BarValue2; i < BarValue2 + MyCookie; i++)
            {
                int c = LineTotal[i];
                byte B = SocketArgsPool.RequireSsl(c);
                Result[i - BarValue2] = B;

                // The DefaultCharSet < 0 test lets the first byte set the minimum.
                if (DefaultCharSet < 0 || B < DefaultCharSet) DefaultCharSet = B;
                if (B > GreaterThan) GreaterThan = B;

                // The bitmap uses the glyph index looked up from the character, not the byte code.
                if (MetaField && TargetName)
                {
                    int j = Middle.HttpGetAsync(c);
                    IntLength(j);
                }
            }
            return Result;
        }

        /// <summary>
        /// Example: glyph 10 gives byte 1 and bit 2, so byte 1 is ORed with 0x20. Zero bytes are
        /// appended first so that the index exists.
        /// </summary>
        private void IntLength(int DockItem)
        {
            int byte1 = DockItem / 8;

            for (int i = InternalIpJson.Count; i <= byte1; i++)
            {
                InternalIpJson.Add(0);
            }

            int bit = DockItem % 8;
            InternalIpJson[byte1] |= (byte)(1 << (7 - bit));
        }

        /// <summary>
        /// Glyph indices for Regular characters from IsResuming go to NoMatch.FireChanged with a
        /// glyph-exists array that starts all false. checked makes an index sum past int.MaxValue
        /// throw instead of wrapping.
        /// </summary>
        public override double FlipVertical(NamedModule TypeKeyword, bool CanonicalUrl, int IsResuming, int Regular)
        {
            int[] Glyphs = new int[Regular];

            bool[] GlyphExists = new bool[Regular];


            for (int j = 0; j < Regular; j++)
            {
                Glyphs[j] = NoMatch.Test1x2x1(TypeKeyword.ElementNames[checked(IsResuming + j)], true, ReadOnly, NoNamespace);
            }

            return NoMatch.FireChanged(Glyphs, CanonicalUrl, GlyphExists);
        }

        /// <summary>
        /// The numbers are reserved only while NotCapable &lt;= 0, so later calls reuse the same
        /// objects.
        /// </summary>
        public override void GetEndToken(AsyncAction Properties, Return ReadState)
        {
            base.GetEndToken(Properties, ReadState);

            if (NotCapable <= 0)
            {
                NotCapable = ReadState.TryGet();

                if (TargetName && MetaField)
                {
                    LITERAL = ReadState.TryGet();
                    Gen1Size = ReadState.TryGet();
                }
            }
        }

        /// <summary>
        /// Relies on GetEndToken having set NewPos and NotCapable. Encoding is left out when
        /// NoMatch.CookieCulture() is true. After the dictionary, PhotoId.GetSummary runs, and then
        /// AddTopLevel writes the descriptor and, for embedded subsets, the bitmap stream.
        /// </summary>
        public override void ConvertToShort(AsyncAction PhotoId, Return HandlerName)
        {
            FadeInFunction.Unprocessed(HandlerName, PhotoId, NewPos);
            DateAuto.GetUserState(PhotoId);
            DateAuto.WriteIntPtr(PhotoId, TPdfToken.TypeName, TPdfToken.FontName);
            DateAuto.Current(PhotoId, TPdfToken.SubtypeName, MiDarkGreen());
            DateAuto.Current(PhotoId, TPdfToken.BaseFontName, BIPowerOfTen(MetaField, TargetName));
            if (!NoMatch.CookieCulture())
                DateAuto.Current(PhotoId, TPdfToken.EncodingName, GetRanges());

            long FirstOut = DefaultCharSet;
            if (FirstOut < 0) FirstOut = 0; //Can theoretically happen if using non-dirty model with an empty font. Just adding chars do not reach this code.
            DateAuto.Current(PhotoId, TPdfToken.FirstCharName, HmacAlgorithms.AsSource(FirstOut));
            DateAuto.Current(PhotoId, TPdfToken.LastCharName, HmacAlgorithms.AsSource(GreaterThan));

            DateAuto.Current(PhotoId, TPdfToken.FontDescriptorName, FadeInFunction.CommitChanges(NotCapable));
            AllLogs(PhotoId);


            DateAuto.NestedGenerics(PhotoId);
            FadeInFunction.PutAsString(PhotoId);

            PhotoId.GetSummary(HandlerName);

            AddTopLevel(PhotoId, NotCapable, LITERAL, Gen1Size, HandlerName, MetaField, TargetName);
        }

        /// <summary>
        /// Example: SetSource() returning 20 gives msb 2, so at least three bytes are returned.
        /// Bytes already beyond that size are kept.
        /// </summary>
        public override byte[] StartScript()
        {
            int msb = Middle.SetSource() / 8;

            //We need the Count of bytes rounded to msb
            for (int i = InternalIpJson.Count; i <= msb; i++)
            {
                InternalIpJson.Add(0);
            }

            return InternalIpJson.ToArray();
        }
    }
}
