/*
 * Stores one conditional-format rule as a binary record and converts it in both directions.
 * MakeByRefType splits a record's bytes into a parsed format definition, one or two parsed
 * formulas and the raw format bytes. MyTestCleanup builds the same state from an API rule by
 * compiling its formulas against the active sheet. GetStartOfRun lays the state back out as a
 * 6-byte prefix (rule kind, condition type, the two formula sizes), then the format data, then
 * formula one and formula two; OnQueryCursor, TrySubscribe and TestAuthSource write that body or
 * report its size. BitwiseXor rebuilds the API rule, IsObject decides whether a cell meets the
 * rule, and SetPrimaryKeys overlays the rule's font, border and pattern onto a cell format.
 */
using System;

#pragma warning disable 1591 // xml comments

using FlexCel.Core;
using System.Diagnostics;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Instances come only from ReplaceTrigger (bytes read from a file), MyTestCleanup (an API
    /// rule) or QuoteWraps2 (a copy), because both constructors are private.
    /// </summary>
    internal class SearchMode: HostSettings
    {
        #region Synchronized Fields
        /// <summary>
        /// Record identifier: set by the constructor, returned by Descrption, and written as the
        /// first 16-bit value ahead of the body in OnQueryCursor.
        /// </summary>
        private int VolatileInt;

        /// <summary>
        /// True for a formula rule (kind byte 2) and false for a cell-value rule (kind byte 1); it
        /// decides which API rule BitwiseXor builds and how IsObject evaluates a cell.
        /// </summary>
        private bool Prepares3; //if Conditional formula or cell value.
        /// <summary>
        /// Comparison used by cell-value rules; it is written as byte 1 of the record and switched
        /// on in IsObject, while formula rules get 0 in that byte.
        /// </summary>
        private TConditionType InputQueue;
        /// <summary>
        /// First parsed formula: the condition of a formula rule or the first bound of a cell-value
        /// rule; null when the record's formula-one size is zero.
        /// </summary>
        private TableExecutor Memento;
        /// <summary>
        /// Second parsed formula, filled only for cell-value rules, such as the second bound of
        /// Between; null otherwise.
        /// </summary>
        private TableExecutor AdminUser;
        /// <summary>
        /// Format definition decoded by Delete2 or cloned from the API rule; every reader casts it
        /// to TConditionalFormatDefStandard.
        /// </summary>
        private TConditionalFormatDef TextSearch;
        /// <summary>
        /// Raw bytes from offset 6 up to the formulas, kept so that a record read from a file is
        /// written back byte for byte; it is null for rules built by MyTestCleanup, which makes
        /// GetStartOfRun generate the format data instead.
        /// </summary>
        private byte[] LoadFactorPerc; //format data

        /// <summary>
        /// The font block starts here, after the 6-byte prefix and the attribute value read at
        /// offset 6; with all three blocks present the generated format data ends at 12 + 118 + 8 +
        /// 4 = 142.
        /// </summary>
        private const int HeaderSize = 12;
        private const int FontBlockSize = 118;
        private const int BorderBlockSize = 8;
        private const int PatternBlockSize = 4;
		#endregion

		#region Constructors

        /// <summary>
        /// Sets only the identifier; every other field is filled in by the caller.
        /// </summary>
        private SearchMode(int ident)
		{
            VolatileInt = ident;
		}

        /// <summary>
        /// The chained constructor sets the identifier first, then MakeByRefType decodes the bytes.
        /// </summary>
        private SearchMode(BlobBehaviors encoding, int identifier, byte[] data, TMergedRangeSize externalProtoDefaultPackageMap): this(identifier)
        {
            MakeByRefType(encoding, data, externalProtoDefaultPackageMap);
		}
        #endregion

        #region Static Methods

        /// <summary>
        /// Factory for records read from a file; data must hold the whole body starting with the
        /// kind byte, since MakeByRefType reads data[0] as the rule kind.
        /// </summary>
        internal static SearchMode ReplaceTrigger(BlobBehaviors readerKey, int secure, byte[] data, TMergedRangeSize externalProtoDefaultPackageMap)
        {
            return new SearchMode(readerKey, secure, data, externalProtoDefaultPackageMap);
        }

		#endregion

        #region Properties

        /// <summary>
        /// Returns the identifier given at construction, which is 433 for rules built by
        /// MyTestCleanup.
        /// </summary>
        internal override int Descrption
        {
            get { return VolatileInt; }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Builds the 32-bit attribute value written at offset 6. A cleared bit among 0x400-0x2000
        /// or 0x10000-0x40000 means that border side or pattern part is applied, which AssertOutput
        /// and ReadName test as (attrs &amp; bit) == 0. The three high bits mark which blocks
        /// follow, and 0x3FF, 0xC000 and 0x380000 are set unconditionally. A definition with no
        /// format returns 0.
        /// </summary>
        private static long TestCredential(TConditionalFormatDefStandard TimeoutDefault)
        {
            if (!TimeoutDefault.HasFormat) return 0;

            int attr = 0x3FF;
            if (!TimeoutDefault.ApplyBorderLeft) attr |= 0x00000400;
            if (!TimeoutDefault.ApplyBorderRight) attr |= 0x00000800;
            if (!TimeoutDefault.ApplyBorderTop) attr |= 0x00001000;
            if (!TimeoutDefault.ApplyBorderBottom) attr |= 0x00002000;
            attr |= 0x0000C000;
            if (!TimeoutDefault.ApplyPatternStyle) attr |= 0x00010000;
            if (!TimeoutDefault.ApplyPatternFg) attr |= 0x00020000;
            if (!TimeoutDefault.ApplyPatternBg) attr |= 0x00040000;
            attr |= 0x00380000;
            if (TimeoutDefault.HasFontBlock) attr |= 0x04000000;
            if (TimeoutDefault.HasBorderBlock) attr |= 0x10000000;
            if (TimeoutDefault.HasPatternBlock) attr |= 0x20000000;

            return attr;
        }

        //Returns the ending position
        private static int SetupInput(IFlexCelPalette palette, TConditionalFormatDefStandard FreeBusyStatus, bool HasFont, bool HasBorders, bool HasPattern, byte[] data)
        {
            // Writes the attribute value at offset 6, then the font, border and pattern blocks in
            // that fixed order from HeaderSize, each only when its flag is true; the returned end
            // is where GetStartOfRun places formula one. Example: font and pattern only give 12 +
            // 118 + 4 = 134.
            ModelObject3.ReadSymbol(data, 6, TestCredential(FreeBusyStatus));

            int pos = HeaderSize;
            if (HasFont)
            {
                // Size 0xFFFFFFFF marks an unset size; TestAsInt32 sets ApplyFontSize20 only when
                // it reads some other value.
                if (FreeBusyStatus.ApplyFontSize20) ModelObject3.ReadSymbol(data, pos + 64, FreeBusyStatus.FontSize20);
                else ModelObject3.ReadSymbol(data, pos + 64, 0xFFFFFFFFL);

                // Weight 700 marks bold and 400 normal, and TestAsInt32 treats any weight above
                // 600 as bold; italic is the value 2 in byte 68.
                if (FreeBusyStatus.ApplyFontStyleBoldAndItalic)
                {
                    if ((FreeBusyStatus.FontStyle & TFlxFontStyles.Italic) != 0) data[pos + 68] = 2;
                    if ((FreeBusyStatus.FontStyle & TFlxFontStyles.Bold) != 0) ModelObject3.PopContext(data, pos + 72, 700);
                    else ModelObject3.PopContext(data, pos + 72, 400);
                }

                // Strikeout shares byte 68 with italic as bit 0x80, so it is ORed in after
                // italic's plain assignment.
                if (FreeBusyStatus.ApplyFontStyleStrikeout && (FreeBusyStatus.FontStyle & TFlxFontStyles.StrikeOut) != 0) data[pos + 68] |= 128;

                // If both Superscript and Subscript are set, the second write wins: the byte ends
                // as 2 and reads back as Subscript only.
                if (FreeBusyStatus.ApplyFontStyleSubSuperscript)
                {
                    if ((FreeBusyStatus.FontStyle & TFlxFontStyles.Superscript) != 0) data[pos + 74] = 1;
                    if ((FreeBusyStatus.FontStyle & TFlxFontStyles.Subscript) != 0) data[pos + 74] = 2;
                }

                // Codes 1, 2, 0x21 and 0x22 are the ones TestAsInt32 maps back; any other
                // underline leaves the byte 0, which reads back as None.
                if (FreeBusyStatus.ApplyFontUnderline)
                {
                    switch (FreeBusyStatus.FontUnderline)
                    {
                        case TFlxUnderline.Single : data[pos + 76] = (byte)1; break;
                        case TFlxUnderline.Double : data[pos + 76] = (byte)2; break;
                        case TFlxUnderline.SingleAccounting: data[pos + 76] = (byte)0x21; break;
                        case TFlxUnderline.DoubleAccounting: data[pos + 76] = (byte)0x22; break;
                    }
                }

                // 0xFFFFFFFF again marks an unset color; TestAsInt32 sets ApplyFontColor only for
                // other values.
                if (FreeBusyStatus.ApplyFontColor) ModelObject3.ReadSymbol(data, pos + 80, FreeBusyStatus.FontColor.WriteUndefined(palette, TYPTYPE.OffsetComparer));
                else ModelObject3.ReadSymbol(data, pos + 80, 0xFFFFFFFFL);

                // Byte 88 starts at 24 and gains bit 0x2 or 0x80 when bold/italic or strikeout is
                // not applied; offsets 92 and 96 get 1 when sub/superscript or underline is not
                // applied. TestAsInt32 reads these markers, not the style bytes, to decide which
                // parts are applied.
                data[pos + 88] = 24;
                if (!FreeBusyStatus.ApplyFontStyleBoldAndItalic) data[pos + 88] |= 2; //Reserved = false
                if (!FreeBusyStatus.ApplyFontStyleStrikeout) data[pos + 88] |= 128; //Strikeout = false
                if (!FreeBusyStatus.ApplyFontStyleSubSuperscript) data[pos + 92] = 1;
                if (!FreeBusyStatus.ApplyFontUnderline) data[pos + 96] = 1; //UnderlineIndex = 1;
                data[pos + 116] = 1;
                pos += FontBlockSize;
            }

            // Border styles take one nibble each: left low and right high in the first byte, top
            // low and bottom high in the second. Colors take 7 bits each, with the second side
            // shifted by 7. AssertOutput reads the four bytes from pos+2 as one value, so the top
            // and bottom colors appear there at shifts 16 and 23.
            if (HasBorders)
            {
                int br0;
                br0 = 0;
                if (FreeBusyStatus.ApplyBorderLeft) br0 |= ((int)(FreeBusyStatus.BorderLeft.Style) & 0x0F);
                if (FreeBusyStatus.ApplyBorderRight) br0 |= (((int)(FreeBusyStatus.BorderRight.Style) & 0x0F) << 4);
                data[pos] = (byte)br0;

                int br1;
                br1 = 0;
                if (FreeBusyStatus.ApplyBorderTop) br1 |= ((int)(FreeBusyStatus.BorderTop.Style) & 0x0F);
                if (FreeBusyStatus.ApplyBorderBottom) br1 |= (((int)(FreeBusyStatus.BorderBottom.Style) & 0x0F) << 4);
                data[pos + 1] = (byte)br1;

                int br2;
                br2 = 0;
                if (FreeBusyStatus.ApplyBorderLeft) br2 |= FreeBusyStatus.BorderLeft.Color.WriteUndefined(palette, TYPTYPE.RelativeUri);
                if (FreeBusyStatus.ApplyBorderRight) br2 |= FreeBusyStatus.BorderRight.Color.WriteUndefined(palette, TYPTYPE.RelativeUri) << 7;
                ModelObject3.PopContext(data, pos + 2, br2);

                int br3;
                br3 = 0;
                if (FreeBusyStatus.ApplyBorderTop) br3 |= FreeBusyStatus.BorderTop.Color.WriteUndefined(palette, TYPTYPE.RelativeUri);
                if (FreeBusyStatus.ApplyBorderBottom) br3 |= FreeBusyStatus.BorderBottom.Color.WriteUndefined(palette, TYPTYPE.RelativeUri) << 7;
                ModelObject3.PopContext(data, pos + 4, br3);
                pos += BorderBlockSize;
            }

            if (HasPattern)
            {
                // Pattern style is stored minus one in the upper six bits of byte pos+1, and
                // ReadName shifts right by 2 and adds one back. Example: style value 5 gives 4 <<
                // 2 = 16, and 16 >> 2 plus 1 is 5 again.
                if (FreeBusyStatus.ApplyPatternStyle) data[pos + 1] = (byte)(((int)FreeBusyStatus.PatternStyle - 1) << 2 & 0x000000FC);
                int pat0;
                pat0 = 0;
                // Foreground color sits in the low 7 bits and background in the next 7; either
                // stays 0 when not applied, and the attribute bits tell ReadName to ignore it.
                if (FreeBusyStatus.ApplyPatternFg)
                    pat0 = FreeBusyStatus.PatternFgColor.WriteUndefined(palette, TYPTYPE.RelativeUri) & 0x0000007F;
                if (FreeBusyStatus.ApplyPatternBg)
                    pat0 += (FreeBusyStatus.PatternBgColor.WriteUndefined(palette, TYPTYPE.Separator) & 0x0000007F) << 7;
                ModelObject3.PopContext(data, pos + 2, pat0);

                pos += PatternBlockSize;
            }
            return pos;
        }

        /// <summary>
        /// Builds the record body, or only its size when onlyCheckingPassword is true, in which
        /// case it returns null after setting size. Layout: byte 0 is the kind (1 cell value, 2
        /// formula), byte 1 the condition type or 0, offsets 2 and 4 hold the byte sizes of formula
        /// one and two, the format data starts at offset 6, then come formula one and formula two.
        /// </summary>
        private byte[] GetStartOfRun(BlobBehaviors bookFonts, IFlexCelPalette Props, bool onlyCheckingPassword, out int size)
        {
            size = 0;
            byte[] buffer = null;
            byte[] buffer2 = null;
            TConditionalFormatDefStandard def = null;
            byte flag2 = 0;
            byte flag1 = 0;
            int size1 = 0;
            int size2 = 0;

            // Cell-value rules compile both formulas; formula rules compile only the first, so
            // formula two's size stays 0 and its buffer null.
            if (!Prepares3)
            {
                if (Memento != null) 
                    buffer = CastEnumerable.Compose(bookFonts, Memento, ErrorStatus.Network, out size1);
                
                if (AdminUser != null)
                    buffer2 = CastEnumerable.Compose(bookFonts, AdminUser, ErrorStatus.Network, out size2);

                flag1 = 1;
                flag2 = (byte)InputQueue;
            }
            else
            {
                if (Memento != null)
                    buffer = CastEnumerable.Compose(bookFonts, Memento, ErrorStatus.Network, out size1);
                flag1 = 2;
            }

            // The definition's block flags choose which blocks are sized and generated below.
            def = TextSearch as TConditionalFormatDefStandard;
            if (flag1 == 0) return null; //incomplete data.

            bool fontData = def.HasFontBlock;
            bool borderData = def.HasBorderBlock;
            bool patternData = def.HasPatternBlock;

            // Generated layout: HeaderSize plus each present block plus the formulas. Example:
            // font and border blocks with formulas of 11 and 7 bytes give 12 + 118 + 8 + 11 + 7 =
            // 156.
            if (LoadFactorPerc == null)
            {
                int dataSize = 0;
                if (buffer != null) dataSize += buffer.Length;
                if (buffer2 != null) dataSize += buffer2.Length;
                if (fontData) dataSize += FontBlockSize;
                if (borderData) dataSize += BorderBlockSize;
                if (patternData) dataSize += PatternBlockSize;

                size = HeaderSize + dataSize;
            }
            else
            {
                // Raw layout mirrors MakeByRefType: 6 prefix bytes, the kept format bytes, then
                // the formulas as compiled now, so the size follows any change in formula length.
                size = 6 + LoadFactorPerc.Length;
                if (buffer != null) size += buffer.Length;
                if (buffer2 != null) size += buffer2.Length;
            }
            
            // Size-only callers such as TrySubscribe stop here, before the array is built.
            if (onlyCheckingPassword) return null;

            byte[] Result = new byte[size];

            Result[0] = flag1;
            Result[1] = flag2;
            // Sizes are written only for present formulas; otherwise the new array leaves them 0,
            // which MakeByRefType reads as no formula.
            if (buffer != null) ModelObject3.PopContext(Result, 2, size1);
            if (buffer2 != null) ModelObject3.PopContext(Result, 4, size2);

            int pos;
            // Either path leaves pos at the end of the format data, which is where the formula
            // bytes go.
            if (LoadFactorPerc != null)
            {
                pos = 6 + LoadFactorPerc.Length;
                Array.Copy(LoadFactorPerc, 0, Result, 6, LoadFactorPerc.Length);
            }
            else
            {
                pos = SetupInput(Props, def, fontData, borderData, patternData, Result);
            }

            if (buffer != null)
            {
                Array.Copy(buffer, 0, Result, pos, buffer.Length);
                pos += buffer.Length;
            }

            if (buffer2 != null)
            {
                Array.Copy(buffer2, 0, Result, pos, buffer2.Length);
                pos += buffer2.Length;
            }

            return Result;
        }

        /// <summary>
        /// Decodes the font block at HeaderSize, undoing the font part of SetupInput: an Apply flag
        /// is set only when its marker shows the part was applied, and style bits are ORed into
        /// c.FontStyle so that all parts accumulate in one value.
        /// </summary>
        private static void TestAsInt32(byte[] data, TConditionalFormatDefStandard c)
        {
            int pos = MisfireTime;

            long sz = ModelObject3.UpdateTypes(data, pos + 64 );
            if (sz != 0xFFFFFFFFL)
            {
                c.ApplyFontSize20 = true;
                c.FontSize20 = (int)sz;
            }

            long FontStyle = ModelObject3.UpdateTypes(data, pos + 68);
            long reserved = ModelObject3.UpdateTypes(data, pos + 88);
            // Bit 0x2 clear in the value at pos+88 means bold and italic are applied; italic then
            // comes from bit 0x2 at pos+68 and bold from a weight above 600, so 700 reads as bold
            // and 400 as not.
            if ((reserved & 0x2) == 0)
            {
                c.ApplyFontStyleBoldAndItalic = true;
                if ((FontStyle & 0x2) != 0) c.FontStyle |= TFlxFontStyles.Italic;
                int boldh = ModelObject3.GetSpans8(data, pos + 72);
                if (boldh > 600) c.FontStyle |= TFlxFontStyles.Bold;
            }

            if ((reserved & 0x80) == 0)
            {
                c.ApplyFontStyleStrikeout = true;
                if ((FontStyle & 0x80) != 0) c.FontStyle |= TFlxFontStyles.StrikeOut;
            }

            // Zero at pos+92 means sub/superscript is applied; escapement 1 gives Superscript and
            // 2 gives Subscript, and any other value gives neither.
            long index = ModelObject3.UpdateTypes(data, pos + 92);
            if (index == 0)
            {
                c.ApplyFontStyleSubSuperscript = true;
                int esc = ModelObject3.GetSpans8(data, pos + 74);
                if (esc == 1) c.FontStyle |= TFlxFontStyles.Superscript;
                if (esc == 2) c.FontStyle |= TFlxFontStyles.Subscript;
            }

            // Underline is applied when pos+96 holds zero; an unknown code then maps to None
            // rather than being skipped.
            c.ApplyFontUnderline = ModelObject3.UpdateTypes(data, pos + 96) == 0;
            if (c.ApplyFontUnderline)
            {
                byte un = data[pos + 76];
                switch (un)
                {
                    case 1 : c.FontUnderline = TFlxUnderline.Single; break;
                    case 2 : c.FontUnderline = TFlxUnderline.Double; break;
                    case 0x21 : c.FontUnderline = TFlxUnderline.SingleAccounting; break;
                    case 0x22 : c.FontUnderline = TFlxUnderline.DoubleAccounting; break;
                    default : c.FontUnderline = TFlxUnderline.None; break;
                }
            }

            long sz2 = ModelObject3.UpdateTypes(data, pos + 80);
            c.ApplyFontColor = sz2 != 0xFFFFFFFFL;
            if (c.ApplyFontColor)
            {
                c.FontColor = TExcelColor.GetExactType((int)sz2);
            }
        }

        /// <summary>
        /// Decodes the border block, whose start TestNor finds by skipping the font block when
        /// present. A side is applied when its attribute bit is clear; its style comes from a
        /// nibble and its color from 7 bits of the value at pos+2. Example: br0 = 0x21 gives left
        /// style 1 and right style 2.
        /// </summary>
        private void AssertOutput(byte[] data, TConditionalFormatDefStandard c)
        {
            int pos = TestNor(data);

            long attrs = NameConflict(data);

            byte br0 = data[pos];
            byte br1 = data[pos + 1];
            long br2 = ModelObject3.UpdateTypes(data, pos + 2);

            if ((attrs & 0x400) == 0)
            {
                c.ApplyBorderLeft = true;
                c.BorderLeft = new TFlxOneBorder((TFlxBorderStyle)(br0 & 0x0F), TExcelColor.GetExactType(br2 & 0x7F));
            }

            if ((attrs & 0x800) == 0)
            {
                c.ApplyBorderRight = true;
                c.BorderRight = new TFlxOneBorder((TFlxBorderStyle)((br0 & 0xF0) >> 4), TExcelColor.GetExactType((br2 & 0x3F80) >> 7));
            }

            if ((attrs & 0x1000) == 0)
            {
                c.ApplyBorderTop = true;
                c.BorderTop = new TFlxOneBorder((TFlxBorderStyle)(br1 & 0x0F), TExcelColor.GetExactType((br2 & 0x7F0000) >> 16));
            }

            if ((attrs & 0x2000) == 0)
            {
                c.ApplyBorderBottom = true;
                c.BorderBottom = new TFlxOneBorder((TFlxBorderStyle)((br1 & 0xF0) >> 4), TExcelColor.GetExactType((br2 & 0x3F800000) >> 23));
            }
        }

        /// <summary>
        /// Decodes the pattern block, which AsQueryable locates after any font and border blocks;
        /// each part is applied only when its attribute bit among 0x10000, 0x20000 and 0x40000 is
        /// clear.
        /// </summary>
        private void ReadName(byte[] data, TConditionalFormatDefStandard c)
        {
            int pos1 = AsQueryable(data);

            long attrs = NameConflict(data);

            int pat0 = ModelObject3.GetSpans8(data, pos1 + 2);

            if ((attrs & 0x00010000) == 0)
            {
                c.ApplyPatternStyle = true;
                int patternStyle = data[pos1 + 1] >> 2;
                c.PatternStyle = (TFlxPatternStyle)(patternStyle + 1);
            }

            if ((attrs & 0x00020000) == 0)
            {
                c.ApplyPatternFg = true;
                c.PatternFgColor = TExcelColor.GetExactType(pat0 & 0x0000007F);
            }

            if ((attrs & 0x00040000) == 0)
            {
                c.ApplyPatternBg = true;
                c.PatternBgColor = TExcelColor.GetExactType((pat0 & 0x00003F80) >> 7);
            }
        }

        /// <summary>
        /// Starts from a new definition and decodes only the blocks whose flag bits are set in the
        /// attribute value; an absent block leaves that group's properties as a new definition has
        /// them.
        /// </summary>
        private TConditionalFormatDefStandard Delete2(byte[] data)
        {
            TConditionalFormatDefStandard Result = new TConditionalFormatDefStandard();
            if (SetEndpoint(data))
                TestAsInt32(data, Result);
            if (WriteCString(data))
               AssertOutput(data, Result);
            if (BgraToUInt32(data))
                ReadName(data, Result);

            return Result;
        }
        #endregion

        /// <summary>
        /// Decodes a record body. Formula one is parsed from LinkedResource, the end of the format
        /// data, using the size at offset 2; for cell-value rules formula two is parsed from
        /// TestTryCatch using the size at offset 4. The format data is decoded into TextSearch and
        /// also copied raw into LoadFactorPerc, so a later write reproduces it.
        /// </summary>
        internal void MakeByRefType(BlobBehaviors definitions, byte[] data, TMergedRangeSize formulaPosition)
        {
            ChildClass ctx = new ChildClass();
            // A zero formula-one size keeps Memento null instead of parsing an empty formula.
            Memento = (AppendTypeName(data) == 0) ? null : ctx.AtomPlus(definitions, -1, -1, data, LinkedResource(data), AppendTypeName(data), true, formulaPosition);
            AdminUser = null;
            TextSearch = Delete2(data);
            // The format bytes are everything between the 6-byte prefix and the formulas. Example:
            // a 150-byte body with formula sizes 10 and 4 keeps 150 - 6 - 10 - 4 = 130 bytes.
            LoadFactorPerc = new byte[data.Length - 6 - AppendTypeName(data) - ReadAux(data)];
            Array.Copy(data, 6, LoadFactorPerc, 0, LoadFactorPerc.Length);

            Prepares3 = false;
            // Kind 1 is a cell-value rule and 2 a formula rule; any other kind keeps the
            // cell-value settings with no second formula and an unset InputQueue.
            int tp = InjectIntoCss(data);
            
            switch (tp)
            {
                case 0:
                    break;
                case 1: //ConditionalCellValueRule
                    ChildClass ctx2 = new ChildClass();
                    AdminUser = (ReadAux(data) == 0) ? null : ctx2.AtomPlus(definitions, -1, -1, data, TestTryCatch(data), ReadAux(data), true, formulaPosition);
                    InputQueue = (TConditionType)EscapeHtml(data);
                    Prepares3 = false;
                    break;
                case 2: //ConditionalFormulaRule
                    Prepares3 = true;
                    break;
                default:
                    break;
            }
        }

        private static byte InjectIntoCss(byte[] data)
        {
            return data[0];
        }

        private static byte EscapeHtml(byte[] data)
        {
            return data[1];
        }

        private static int AppendTypeName(byte[] data)
        {
            return ModelObject3.GetSpans8(data, 2);
        }

        private static int ReadAux(byte[] data)
        {
            return ModelObject3.GetSpans8(data, 4);
        }

        /// <summary>
        /// The attribute value at offset 6 is the one TestCredential built; the three tests below
        /// check its block bits 0x04000000 (font), 0x10000000 (border) and 0x20000000 (pattern).
        /// </summary>
        private static long NameConflict(byte[] data)
        {
            return ModelObject3.UpdateTypes(data, 6);
        }

        private static bool SetEndpoint(byte[] data)
        {
            return (NameConflict(data) & 0x04000000) != 0;
        }

        private static bool WriteCString(byte[] data)
        {
            return (NameConflict(data) & 0x10000000) != 0;
        }

        private static bool BgraToUInt32(byte[] data)
        {
            return (NameConflict(data) & 0x20000000) != 0;
        }

        private static int MisfireTime
        {
            get { return HeaderSize; }
        }

        /// <summary>
        /// Offsets are chained: TestNor gives the border block start, AsQueryable the pattern block
        /// start, LinkedResource the start of formula one and TestTryCatch that of formula two.
        /// Example: with only font and pattern blocks these are 130, 130 and 134, and formula two
        /// starts at 134 plus formula one's size.
        /// </summary>
        private static int TestNor(byte[] data)
        {
            int pos = MisfireTime;
            if (SetEndpoint(data)) pos += FontBlockSize;
            return pos;
        }

        private int AsQueryable(byte[] data)
        {
            return TestNor(data) + ((WriteCString(data)) ? BorderBlockSize : 0);
        }

        private int LinkedResource(byte[] data)
        {
            return AsQueryable(data) + ((BgraToUInt32(data)) ? PatternBlockSize : 0);
        }

        private int TestTryCatch(byte[] data)
        {
            return LinkedResource(data) + AppendTypeName(data);
        }
        #region Static
        /// <summary>
        /// Builds the state from an API rule, compiling each present formula for the active sheet
        /// of xls; a null formula text leaves that formula null. Rules that are neither cell-value
        /// nor formula rules give null. LoadFactorPerc stays null, so writing generates the format
        /// bytes from the cloned definition.
        /// </summary>
        internal static SearchMode MyTestCleanup(TConditionalFormatRule tc, ExcelFile xls)
        {
            SearchMode Result = new SearchMode(433);

            Result.TextSearch = (TConditionalFormatDef)tc.FormatDef.Clone();

            bool IsFormat = false;
            if (tc is TConditionalCellValueRule)
            {
                TConditionalCellValueRule tcv = (TConditionalCellValueRule)tc;

                if (tcv.Formula1 != null)
                {
                    LoadStopped Formula1Executor = new LoadStopped(xls, xls.ActiveSheet, true, tcv.Formula1, true, true);
                    Formula1Executor.HeaderValueFor();
                    Result.Memento = Formula1Executor.ResetContext();
                }

                if (tcv.Formula2 != null)
                {
                    LoadStopped Formula2Executor = new LoadStopped(xls, xls.ActiveSheet, true, tcv.Formula2, true, true);
                    Formula2Executor.HeaderValueFor();
                    Result.AdminUser = Formula2Executor.ResetContext();
                }
                Result.Prepares3 = false;
               
                IsFormat = true;
                Result.InputQueue = tcv.ConditionType;
            }
            else if (tc is TConditionalFormulaRule)
            {
                TConditionalFormulaRule tcv = (TConditionalFormulaRule)tc;
                
                if (tcv.Formula != null)
                {
                    LoadStopped formulaExecutor = new LoadStopped(xls, xls.ActiveSheet, true, tcv.Formula, true, true);
                    formulaExecutor.HeaderValueFor();
                    Result.Memento = formulaExecutor.ResetContext();
                }

                Result.Prepares3 = true;
                IsFormat = true;
            }

            if (!IsFormat) return null;

            return Result;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the API rule, turning each stored formula back into text through
        /// SocketArgsPool.GetRegion; when numDecimals.LineItems is true the formula texts are left
        /// null. Formula rules use only formula one, and the definition is handed out as a clone of
        /// TextSearch.
        /// </summary>
        internal TConditionalFormatRule BitwiseXor(AliasedMember workbook, SavedAdorner numDecimals)
        {
            string formula1 = (Memento == null || numDecimals.LineItems) ? null : SocketArgsPool.GetRegion(Memento, 0, 0, workbook, numDecimals);
            TConditionalFormatDefStandard FormatDef = (TConditionalFormatDefStandard)TextSearch.Clone();
            if (!Prepares3)
            {
                string formula2 = (AdminUser == null || numDecimals.LineItems) ? null : SocketArgsPool.GetRegion(AdminUser, 0, 0, workbook, numDecimals);
                return new TConditionalCellValueRule(FormatDef, true, InputQueue, formula1, formula2);
            }

            return new TConditionalFormulaRule(FormatDef, true, formula1);
        }

        /// <summary>
        /// Writes the identifier and the body length as 16-bit values, then the body itself;
        /// nothing is written when GetStartOfRun returns null.
        /// </summary>
        internal override void OnQueryCursor(TXFRecordFields pasted, ClientStrings p, int OutputFiles)
        {
            int size;
            byte[] buff = GetStartOfRun(p.WindowsRuntime.Expando, p.CacheProvider, false, out size);
            if (buff == null) return;
            pasted.TestManyPoints((ushort)VolatileInt, (ushort)buff.Length);
            pasted.ParseGlobal(buff, buff.Length);
        }

        /// <summary>
        /// Size of the body alone, taken from the size-only path of GetStartOfRun.
        /// </summary>
        internal override int TrySubscribe()
        {
            int size;
            GetStartOfRun(null, null, true, out size);
            return size;
        }

        /// <summary>
        /// Adds 4 for the two 16-bit values that OnQueryCursor writes ahead of the body.
        /// </summary>
        internal override int TestAuthSource()
        {
            return TrySubscribe() + 4;
        }

        /// <summary>
        /// MemberwiseClone copies every field by reference, so the formulas are replaced with
        /// ReadTask copies; TextSearch and LoadFactorPerc stay shared with the original.
        /// </summary>
        protected override HostSettings QuoteWraps2(MongoDefaults BehaviorTypes)
        {
            SearchMode Result = (SearchMode) MemberwiseClone();

            if (Memento != null)
            {
                Result.Memento = Memento.ReadTask();
            }

            if (AdminUser != null)
            {
                Result.AdminUser = AdminUser.ReadTask();
            }

            return Result;
        }

        /// <summary>
        /// Compares by rebuilding an API rule from this record and calling its Equals with the
        /// given rule.
        /// </summary>
        internal bool RestoreFile(TConditionalFormatRule CellValueType, AliasedMember workbook, SavedAdorner numDecimals)
        {
            TConditionalFormatRule MyCt = BitwiseXor(workbook, numDecimals);
            return MyCt.Equals(CellValueType);
        }
        #endregion

        #region Firing Cells
        /// <summary>
        /// Passes one formula to PostalCode.RenewLease; an ETokenException from it is reported
        /// through Int16Enum.PointIsVertex as ErrBadCF, carrying the offending token.
        /// </summary>
        private static void StructComplex(TableExecutor NeededProcessor, TXlsCellRange CellCalcMap, int rowOffset, int colOffset, int EnableStressTesting, int InheritNames, int FreeBusyInformation, int cntIf, MongoDefaults ParentAccordion)
        {
            try
            {
                PostalCode.RenewLease(NeededProcessor, CellCalcMap, rowOffset, colOffset, EnableStressTesting, InheritNames, FreeBusyInformation, cntIf, ParentAccordion, true, null);
            }
            catch (ETokenException ex)
            {
                Int16Enum.PointIsVertex(XlsErr.ErrBadCF, new object[] { ex.Token });
            }
        }

        /// <summary>
        /// Runs StructComplex for each present formula, formula one first, passing 0 for the two
        /// extra arguments.
        /// </summary>
        internal void IsValueType(TXlsCellRange iter, int EpoxyBottom, int LeftWhere, int FreeBusyStatus, int height, MongoDefaults WorkList)
        {
            if (Memento != null) StructComplex(Memento, iter, EpoxyBottom, LeftWhere, FreeBusyStatus, height, 0, 0, WorkList);
            if (AdminUser != null) StructComplex(AdminUser, iter, EpoxyBottom, LeftWhere, FreeBusyStatus, height, 0, 0, WorkList);
        }

        internal static void Compensate(int Connect, int NeverRunsCompletely)
        {
        }

        /// <summary>
        /// Wraps PostalCode.TestOrderBy in the same way StructComplex wraps RenewLease.
        /// </summary>
        private static void DecodeBlob(TableExecutor NeededProcessor, TXlsCellRange CellCalcMap, int rowOffset, int colOffset, int EnableStressTesting, int InheritNames, MongoDefaults WorkList)
        {
            try
            {
                PostalCode.TestOrderBy(NeededProcessor, CellCalcMap, rowOffset, colOffset, EnableStressTesting, InheritNames, WorkList, null);
            }
            catch (ETokenException ex)
            {
                Int16Enum.PointIsVertex(XlsErr.ErrBadCF, new object[] { ex.Token });
            }
        }

        internal void InitializeIoC(TXlsCellRange iter, int EpoxyBottom, int LeftWhere, int FreeBusyStatus, int height, MongoDefaults ParentAccordion)
        {
            if (Memento != null) DecodeBlob(Memento, iter, EpoxyBottom, LeftWhere, FreeBusyStatus, height, ParentAccordion);
            if (AdminUser != null) DecodeBlob(AdminUser, iter, EpoxyBottom, LeftWhere, FreeBusyStatus, height, ParentAccordion);
        }

        /// <summary>
        /// Evaluates formula one for the given cell and returns ErrNA when there is no formula one;
        /// TestOkZero does the same for formula two.
        /// </summary>
        private object GetEventLog(ExcelFile xls, int row, int col, int height)
        {
            if (Memento == null) return TFlxFormulaErrorValue.ErrNA;
            FlexCel.Core.PathIsRelative PreviewExecutor = new FlexCel.Core.PathIsRelative(xls, row, 0, 0, 0, 0, col, height, true);
            return RunProjections.ImportString(Memento, PreviewExecutor);
        }

        private object TestOkZero(ExcelFile xls, int row, int col, int height)
        {
            if (AdminUser == null) return TFlxFormulaErrorValue.ErrNA;
            FlexCel.Core.PathIsRelative PreviewExecutor = new FlexCel.Core.PathIsRelative(xls, row, 0, 0, 0, 0, col, height, true);
            return RunProjections.ImportString(AdminUser, PreviewExecutor);
        }

        /// <summary>
        /// Turns a formula rule's result into yes or no: null, an error value, a value
        /// APMWithTimeout.SelectItem cannot convert, or a FormatException during conversion all
        /// count as not met.
        /// </summary>
        private static bool CreateWriter(object val)
        {
            if (val == null) return false;
            if (val is TFlxFormulaErrorValue) return false;

            bool EpoxyTdMessage;
            try
            {
                if (!APMWithTimeout.SelectItem(val, out EpoxyTdMessage)) return false;
            }
            catch (FormatException)
            {
                return false;
            }

            return EpoxyTdMessage;
        }

        /// <summary>
        /// Compares the bound val with the cell value through APMWithTimeout.FromBytes and converts
        /// the outcome to an integer. An error in the bound or in the outcome returns false with 0,
        /// and IsObject then treats the condition as not met.
        /// </summary>
        private static bool Define(object val, object SymbolicVarName, out int themeAttrKeyIdx)
        {
            themeAttrKeyIdx = 0;
            if (val is TFlxFormulaErrorValue) return false;

            object o = APMWithTimeout.FromBytes(val, SymbolicVarName);
            if (o is TFlxFormulaErrorValue) return false;

            themeAttrKeyIdx = Convert.ToInt32(o, CultureInfo.InvariantCulture);
            return true;
        }

        /// <summary>
        /// Formula rules pass when formula one evaluates to true. Cell-value rules read the cell
        /// first, and an error value in the cell fails every condition.
        /// </summary>
        internal bool IsObject(ExcelFile xls, int row, int col, int height)
        {
            if (Prepares3)
            {
                object val = GetEventLog(xls, row, col, height);
                return CreateWriter(val);
            }

            object FromVal = xls.LaunchFlood(row, col + 1, height + 1, new OrderValidator(), default(SafeModeResult));
            if (FromVal is TFlxFormulaErrorValue) return false;
            int fromv;
            int tov;

            // The cases read a negative outcome as the cell being greater than the bound, zero as
            // equal and positive as less. Between holds when the two outcomes differ in sign or
            // one is zero, so bound order does not matter: bounds 1 and 10 with cell 5 give
            // negative times positive, which is at most 0. NotBetween is its exact opposite, and
            // unknown condition types fail.
            switch (InputQueue)
            {
                case TConditionType.Between:
                    if (!Define(GetEventLog(xls, row, col, height), FromVal, out fromv)) return false;
                    if (!Define(TestOkZero(xls, row, col, height), FromVal, out tov)) return false;
                    return fromv * tov <= 0;
                case TConditionType.NotBetween:
                    if (!Define(GetEventLog(xls, row, col, height), FromVal, out fromv)) return false;
                    if (!Define(TestOkZero(xls, row, col, height), FromVal, out tov)) return false;
                    return fromv * tov > 0;
                case TConditionType.Equal:
                    if (!Define(GetEventLog(xls, row, col, height), FromVal, out fromv)) return false;
                    return fromv == 0;
                case TConditionType.NotEqual:
                    if (!Define(GetEventLog(xls, row, col, height), FromVal, out fromv)) return false;
                    return fromv != 0;
                case TConditionType.GreaterThan:
                    if (!Define(GetEventLog(xls, row, col, height), FromVal, out fromv)) return false;
                    return fromv < 0;
                case TConditionType.LessThan:
                    if (!Define(GetEventLog(xls, row, col, height), FromVal, out fromv)) return false;
                    return fromv > 0;
                case TConditionType.GreaterOrEqual:
                    if (!Define(GetEventLog(xls, row, col, height), FromVal, out fromv)) return false;
                    return fromv <= 0;
                case TConditionType.LessOrEqual:
                    if (!Define(GetEventLog(xls, row, col, height), FromVal, out fromv)) return false;
                    return fromv >= 0;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Overlays the rule onto fmt: only blocks present in the definition are touched, and
        /// within each only the parts whose Apply flag is set.
        /// </summary>
        internal void SetPrimaryKeys(TFlxFormat fmt)
        {
            TConditionalFormatDefStandard c = TextSearch as TConditionalFormatDefStandard;

            if (c.HasFontBlock)
            {
                ReturnWorkItem(c, fmt.Font);
            }
            if (c.HasBorderBlock)
            {
                WriteComment(c, fmt.Borders);
            }
            if (c.HasPatternBlock)
            {
                MarshalParamTo(c, ref fmt.FillPattern);
            }
        }

        /// <summary>
        /// Each applied style is both set and cleared, so a rule can remove bold or italic that the
        /// cell format already has; parts that are not applied keep the cell's values.
        /// </summary>
        private static void ReturnWorkItem(TConditionalFormatDefStandard c, TFlxFont font)
        {
            if (c.ApplyFontSize20) font.Size20 = c.FontSize20;
            if (c.ApplyFontStyleBoldAndItalic)
            {
                if ((c.FontStyle & TFlxFontStyles.Italic) != 0)
                    font.Style |= TFlxFontStyles.Italic;
                else
                    font.Style &= ~TFlxFontStyles.Italic;

                if ((c.FontStyle & TFlxFontStyles.Bold) != 0)
                    font.Style |= TFlxFontStyles.Bold;
                else
                    font.Style &= ~TFlxFontStyles.Bold;
            }

            if (c.ApplyFontStyleStrikeout)
            {
                if ((c.FontStyle & TFlxFontStyles.StrikeOut) != 0)
                    font.Style |= TFlxFontStyles.StrikeOut;
                else
                    font.Style &= ~TFlxFontStyles.StrikeOut;
            }

            if (c.ApplyFontStyleSubSuperscript)
            {
                if ((c.FontStyle & TFlxFontStyles.Superscript) != 0)
                    font.Style |= TFlxFontStyles.Superscript;
                else
                    font.Style &= ~TFlxFontStyles.Superscript;

                if ((c.FontStyle & TFlxFontStyles.Subscript) != 0)
                    font.Style |= TFlxFontStyles.Subscript;
                else
                    font.Style &= ~TFlxFontStyles.Subscript;
            }
            if (c.ApplyFontUnderline) font.Underline = c.FontUnderline;

            if (c.ApplyFontColor) font.Color = c.FontColor;
           
        }

        /// <summary>
        /// Replaces only the applied sides; the others keep the cell's own borders.
        /// </summary>
        private static void WriteComment(TConditionalFormatDefStandard c, TFlxBorders x)
        {
            if (c.ApplyBorderLeft) x.Left = c.BorderLeft;
            if (c.ApplyBorderTop) x.Top = c.BorderTop;
            if (c.ApplyBorderRight) x.Right = c.BorderRight;
            if (c.ApplyBorderBottom) x.Bottom = c.BorderBottom;
        }

        /// <summary>
        /// Passed by ref so the changes land in fmt.FillPattern. When only colors are applied, the
        /// pattern becomes Automatic instead of keeping the cell's own style.
        /// </summary>
        private static void MarshalParamTo(TConditionalFormatDefStandard c, ref TFlxFillPattern p)
        {
            if (c.ApplyPatternStyle) p.Pattern = c.PatternStyle;
            if (c.ApplyPatternFg) p.FgColor = c.PatternFgColor;
            if (c.ApplyPatternBg) p.BgColor = c.PatternBgColor;
            if (!c.ApplyPatternStyle && (c.ApplyPatternFg || c.ApplyPatternBg)) p.Pattern = TFlxPatternStyle.Automatic;
        }
        #endregion

        #region Impl
        /// <summary>
        /// Hands each present formula to PostalCode.MediaMixin1 with ea, formula one first.
        /// </summary>
        internal void PrintDouble(SqlBlobStorage ea)
        {
            if (Memento != null) PostalCode.MediaMixin1(Memento, ea);
            if (AdminUser != null) PostalCode.MediaMixin1(AdminUser, ea);
        }
        #endregion
    }
}
