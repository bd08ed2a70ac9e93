/*
 * Converts one conditional-format rule between a binary record buffer and a TCondFmtRule, in both
 * directions. ReadGuid walks the record from offset 12 with a running position and builds the
 * rule. It then hands the kind-specific tail to ReadExtension, which uses the ReadCfvo and colour
 * helpers. HandleResize runs the writers twice: first with a null buffer, which only advances the
 * position so the size can be measured, then with a real array of that size. Reader and writer
 * keep the same byte layout, so any offset changed on one side must be matched on the other.
 */
namespace FlexCel.XlsAdapter {
    internal partial class TCf12Record : TXlsRecord {
        public TCf12Record(int recordId, byte[] data, TContinueRecord context) : base(recordId, data, context) {
        }

        /// <summary>
        /// Returns null for the OrdersRepo type and for any type code not listed. Otherwise it
        /// returns a rule whose formulas, priority, flags and extension data are filled from the
        /// record. The style block is consumed by GenInterface.FormatTypeName, which advances pos
        /// past it.
        /// </summary>
        internal TCondFmtRule ReadGuid(TDxfList styles, TFormatList sheetInfo, TNameList names, FlexCel.Core.TTokenCache globals, TExternalReferences formulaOptions) {
            // The first 12 bytes are skipped. HandleResize writes a value at offset 0 and also
            // starts its body at 12, so both sides agree on this header width.
            int pos = 12;
            TRuleType recordType = (TRuleType)RecordData[pos];
            pos = checked(pos + 1);
            FlexCel.Core.TConditionType conditionType = (FlexCel.Core.TConditionType)RecordData[pos];
            pos = checked(pos + 1);
            int formula1Len = GenericEnum(pos);
            pos = checked(pos + 2);
            int formula2Len = GenericEnum(pos);
            pos = checked(pos + 2);
            TCondFmtRule format = null;
            // CellIs, Expression and TopN rules reference a differential style. ColorScale,
            // DataBar and IconSet rules get FormatIndex -1, which makes HandleResize skip the
            // style lookup for them.
            switch (recordType) {
                case TRuleType.OrdersRepo:
                    return null;
                case TRuleType.Required32Bit:
                    styles.Teardown(new TDxfRecord());
                    // Teardown is called first, and the index is then taken as one below the
                    // styles count. The same member is the upper bound that HandleResize checks
                    // FormatIndex against.
                    format = new TCondFmtRule(FlexCel.Core.TConditionalFormatKind.CellIs, "", checked(styles.h3afd4e0c73584368a0ef42f3ce351f21 - 1), 0, true);
                    format.ConditionType = conditionType;
                    break;
                case TRuleType.CancelOrder:
                    styles.Teardown(new TDxfRecord());
                    format = new TCondFmtRule(FlexCel.Core.TConditionalFormatKind.Expression, "", checked(styles.h3afd4e0c73584368a0ef42f3ce351f21 - 1), 0, true);
                    break;
                case TRuleType.DarkCyan:
                    styles.Teardown(new TDxfRecord());
                    format = new TCondFmtRule(FlexCel.Core.TConditionalFormatKind.TopN, "", checked(styles.h3afd4e0c73584368a0ef42f3ce351f21 - 1), 0, true);
                    break;
                case TRuleType.AuthProvider:
                    format = new TCondFmtRule(FlexCel.Core.TConditionalFormatKind.ColorScale, "", -1, 0, true);
                    format.ColorScale = new TColorScaleDef();
                    break;
                case TRuleType.ThisSym:
                    format = new TCondFmtRule(FlexCel.Core.TConditionalFormatKind.DataBar, "", -1, 0, true);
                    format.DataBar = new TDataBarDef();
                    break;
                case TRuleType.Vectors:
                    format = new TCondFmtRule(FlexCel.Core.TConditionalFormatKind.IconSet, "", -1, 0, true);
                    format.IconSet = new TIconSetDef();
                    break;
                default:
                    return null;
            }

            if (format == null) { return null; }

            // FormatTypeName must run before the formulas are parsed, because the formula bytes
            // follow the style block and pos has to have moved past it.
            GenInterface.FormatTypeName(sheetInfo, RecordData, format, ref pos, styles);


            UsageVector parser1 = new UsageVector(globals);
            // A zero length leaves Formula1 null. The bytes are parsed against the names list with
            // row and column -1.
            format.Formula1 = formula1Len == 0 ? null : parser1.TestNoArgs(names, -1, -1, RecordData, pos, formula1Len, true);
            pos = checked(pos + formula1Len);
            format.Formula2 = null;
            if (formula2Len > 0) {
                UsageVector parser2 = new UsageVector(globals);
                format.Formula2 = parser2.TestNoArgs(names, -1, -1, RecordData, pos, formula2Len, true);
                pos = checked(pos + formula2Len);
            }

            // A non-zero extra-formula length replaces Formula1. This mirrors HandleResize: when
            // GetIndexOf is true it writes the length here and leaves both earlier length fields
            // at zero.
            int extraFormulaLen = GenericEnum(pos);
            pos = checked(pos + 2);
            if (extraFormulaLen > 0) {
                UsageVector parser3 = new UsageVector(globals);
                format.Formula1 = parser3.TestNoArgs(names, -1, -1, RecordData, pos, extraFormulaLen, true);
                pos = checked(pos + extraFormulaLen);
            }

            // Only bit 0x2 of this byte is read. The writer always sets bit 0x1 and sets 0x2 only
            // for StopIfTrue.
            format.StopIfTrue = (RecordData[pos] & 0x2) != 0;
            pos = checked(pos + 1);
            format.Priority = GenericEnum(pos);
            pos = checked(pos + 2);
            TCondFmtTemplate flags = (TCondFmtTemplate)GenericEnum(pos);
            pos = checked(pos + 2);
            // The byte at pos serves as the length of the block that follows. With 0x10, as
            // HandleResize writes it, IsAddEvent reads from pos+1, and the next line skips 1 + 16
            // = 17 bytes.
            if (RecordData[pos] == 0x10) {
                GenInterface.IsAddEvent(RecordData, format, flags, checked(pos + 1));
            }

            pos = checked(pos + (1 + RecordData[pos]));

            // The extension is optional: a record that ends right after the flag block yields a
            // rule without kind-specific data.
            if (pos < RecordData.Length) {
                ReadExtension(recordType, format, ref pos, names, globals, formulaOptions);
            }

            return format;
        }

        /// <summary>
        /// Each case consumes the bytes that the matching Write method produces, starting with
        /// three bytes that are skipped. ReadGuid does not use pos after this call.
        /// </summary>
        private void ReadExtension(TRuleType recordType, TCondFmtRule format, ref int pos, TNameList names, FlexCel.Core.TTokenCache globals, TExternalReferences formulaOptions) {
            switch (recordType) {
                case TRuleType.AuthProvider:
                    // The three skipped bytes are followed by the count, which the writer stores
                    // twice, and then by a constant 3. Reading at pos+3 and advancing another 3
                    // lands on the first value.
                    pos = checked(pos + 3);
                    int valueCount = RecordData[pos];
                    pos = checked(pos + 3);
                    // All values are read before all colours, because WriteColorScale writes the
                    // cfvo list first and the colour list second.
                    ReadColorScaleValues(valueCount, format.ColorScale.Hashcode.SelectForLock, ref pos, names, globals, formulaOptions);
                    ReadColorScaleColors(valueCount, format.ColorScale.Hashcode.FtrCtr, ref pos);
                    break;
                case TRuleType.ThisSym:
                    // The layout is three skipped bytes, one flag byte, two single-byte settings
                    // and a 16-byte colour, 22 bytes in total. This matches the size WriteDataBar
                    // reserves when data is null.
                    pos = checked(pos + 3);
                    if ((RecordData[pos] & 0x1) == 0) {
                        format.DataBar.Character = FlexCel.Core.TDataBarDirection.Context;
                    } else {
                        format.DataBar.Character = FlexCel.Core.TDataBarDirection.RightToLeft;
                    }

                    format.DataBar.ContactsCreate = (RecordData[pos] & 0x2) == 0;
                    pos = checked(pos + 1);
                    format.DataBar.Undispatched = RecordData[pos];
                    pos = checked(pos + 1);
                    format.DataBar.DateFormats = RecordData[pos];
                    pos = checked(pos + 1);
                    // The colour occupies 16 bytes in the layout WriteColor produces: a 4-byte
                    // type, a 4-byte value and an 8-byte tint. The offsets passed point into that
                    // block.
                    format.DataBar.MessageNumber.FillColor = checked(FlexCel.Core.TExcelColor.EatWhitespace(RecordData, pos, pos + 8, pos + 4, pos + 4, false, -1));
                    pos = checked(pos + 16);
                    // Exactly two cfvos follow the colour, first the lower bound and then the
                    // upper.
                    format.DataBar.IsReadMode.ImportTypes(ReadCfvo(ref pos, names, globals, formulaOptions));
                    format.DataBar.IsReadMode.ImportTypes(ReadCfvo(ref pos, names, globals, formulaOptions));
                    // These four settings do not come from the record. They are fixed to these
                    // values for every data bar that is read.
                    format.DataBar.ToTest = true;
                    format.DataBar.WriteDouble = true;
                    format.DataBar.TestContainer = true;
                    format.DataBar.DraggingState = FlexCel.Core.TDataBarAxisPosition.None;
                    break;
                case TRuleType.DarkCyan:
                    // The first two bytes give the block length. WriteTopN stores 4 there, so the
                    // flags sit at start+3, the rank at start+4, and pos finishes at start+6.
                    int blockSize = GenericEnum(pos);
                    pos = checked(pos + 2);
                    format.IsBottom = (RecordData[pos + 1] & 0x1) == 0;
                    format.IsPercent = (RecordData[pos + 1] & 0x2) != 0;
                    format.Rank = GenericEnum(pos + 2);
                    pos = checked(pos + blockSize);
                    break;
                case TRuleType.Vectors:
                    // The icon count sits after three skipped bytes. The icon-set index and a flag
                    // byte follow, six bytes in all, as in WriteIconSet.
                    int iconCount = RecordData[pos + 3];
                    pos = checked(pos + 4);
                    // The stored byte is one less than the enum value. For example, a stored 0
                    // becomes enum value 1, and WriteIconSet subtracts the 1 again.
                    format.IconSet.LocalMachine = (FlexCel.Core.TCondFmtIconSet)checked(RecordData[pos] + 1);
                    pos = checked(pos + 1);
                    format.IconSet.TheCookieValue = (RecordData[pos] & 0x1) == 0;
                    format.IconSet.NotHandled = (RecordData[pos] & 0x4) != 0;
                    pos = checked(pos + 1);
                    ReadIconSetValues(iconCount, format.IconSet.CharSetMask, ref pos, names, globals, formulaOptions);
                    break;
            }
        }

        /// <summary>
        /// Each value is followed by an 8-byte position that is skipped here. WriteColorScale
        /// writes i/(count-1.0) there, so for 3 values the positions are 0, 0.5 and 1.
        /// </summary>
        private void ReadColorScaleValues(int count, TCfvoList values, ref int pos, TNameList names, FlexCel.Core.TTokenCache globals, TExternalReferences formulaOptions) {
            for (int i = 0; i < count; i = checked(i + 1)) {
                values.ImportTypes(ReadCfvo(ref pos, names, globals, formulaOptions));
                pos = checked(pos + 8);
            }
        }

        /// <summary>
        /// Each colour entry repeats the 8-byte position before its 16-byte colour, so every entry
        /// advances 24 bytes.
        /// </summary>
        private void ReadColorScaleColors(int count, FlexCel.Core.TConditionalFormatColorList colors, ref int pos) {
            for (int i = 0; i < count; i = checked(i + 1)) {
                pos = checked(pos + 8);
                colors.Add(checked(FlexCel.Core.TExcelColor.EatWhitespace(RecordData, pos, pos + 8, pos + 4, pos + 4, false, -1)));
                pos = checked(pos + 16);
            }
        }

        /// <summary>
        /// After each cfvo come a flag byte, read into the most recently added entry, and 4 further
        /// bytes that are not read. That makes 5 bytes per entry.
        /// </summary>
        private void ReadIconSetValues(int count, TCfvoList values, ref int pos, TNameList names, FlexCel.Core.TTokenCache globals, TExternalReferences formulaOptions) {
            for (int i = 0; i < count; i = checked(i + 1)) {
                values.ImportTypes(ReadCfvo(ref pos, names, globals, formulaOptions));
                values[checked(values.e85129d334d7644e19000569e5be219d5 - 1)].UriNoScheme = RecordData[pos] == 1;
                pos = checked(pos + 5);
            }
        }

        /// <summary>
        /// The layout is a type byte, a 2-byte formula length, and then either the formula bytes or
        /// an 8-byte double. Min, Max, AutoMin and AutoMax with a zero length have no trailing
        /// double, matching WriteCfvo.
        /// </summary>
        private TCfvo ReadCfvo(ref int pos, TNameList names, FlexCel.Core.TTokenCache globals, TExternalReferences formulaOptions) {
            FlexCel.Core.TCfvoType cfvoType = GetCfvoType(RecordData[pos]);
            pos = checked(pos + 1);
            FlexCel.Core.TParsedTokenList value = null;
            int formulaLen = GenericEnum(pos);
            pos = checked(pos + 2);
            bool valueFlag = false;
            // Unlike the rule formulas, a cfvo formula is parsed after ReadValues has been given
            // formulaOptions, and with the last argument false.
            if (formulaLen > 0) {
                UsageVector parser = new UsageVector(globals);
                parser.ReadValues(formulaOptions);
                value = parser.TestNoArgs(names, -1, -1, RecordData, pos, formulaLen, false);
                pos = checked(pos + formulaLen);
            } else if (cfvoType != FlexCel.Core.TCfvoType.Min && cfvoType != FlexCel.Core.TCfvoType.Max && cfvoType != FlexCel.Core.TCfvoType.AutoMin && cfvoType != FlexCel.Core.TCfvoType.AutoMax) {
                double number = System.BitConverter.ToDouble(RecordData, pos);
                value = new FlexCel.Core.TParsedTokenList(new FlexCel.Core.TParsedToken[] { new FlexCel.Core.TNumberConstToken(number) });
                pos = checked(pos + 8);
            }

            bool enabled = true;
            if (value != null) {
                // valueFlag stays false when no value was read. enabled is true for every cfvo
                // produced here.
                valueFlag = PixelateEffect.GetTranslation(value, false);
            }

            return new TCfvo(enabled, cfvoType, value, valueFlag);
        }

        /// <summary>
        /// Codes 1 to 5 and 7 map to their types. Every other code, including 6, falls back to Num.
        /// </summary>
        private FlexCel.Core.TCfvoType GetCfvoType(byte code) {
            return code switch { 1 => FlexCel.Core.TCfvoType.Num, 2 => FlexCel.Core.TCfvoType.Min, 3 => FlexCel.Core.TCfvoType.Max, 4 => FlexCel.Core.TCfvoType.Percent, 5 => FlexCel.Core.TCfvoType.Percentile, 7 => FlexCel.Core.TCfvoType.Formula, _ => FlexCel.Core.TCfvoType.Num, };
        }

        /// <summary>
        /// When sizeOnly is true it only computes size and returns null. Otherwise it returns a
        /// buffer of exactly size bytes. Both passes must see the same format, styles and names, or
        /// the written bytes will not match the allocated length.
        /// </summary>
        public static byte[] HandleResize(FlexCel.Core.TTokenCache globals, TDxfList styles, TCondFmtRule format, TCellRangeRecordList ranges, TNameList names, FlexCel.Core.IFlexCelPalette palette, bool sizeOnly, out int size) {
            size = 0;

            byte[] formula1Data = null;
            byte[] formula2Data = null;
            int formula1Len = 0;
            int formula2Len = 0;
            // Only CellIs rules store Formula1 and Formula2 directly. The other kinds get at most
            // one formula, built by Startup.TestCleanup from the rule and the first range, so
            // ranges must not be empty for them.
            if (format.Kind == FlexCel.Core.TConditionalFormatKind.CellIs) {
                if (format.Formula1 != null) {
                    formula1Data = TFormulaEncoder.Encode(names, format.Formula1, TFormulaKind.StateLoaded, out formula1Len);
                }

                if (format.Formula2 != null) {
                    formula2Data = TFormulaEncoder.Encode(names, format.Formula2, TFormulaKind.StateLoaded, out formula2Len);
                }
            } else {
                // TopN rules never get a formula; their data lives entirely in the extension
                // written by WriteTopN.
                FlexCel.Core.TParsedTokenList formula = null; ;
                if (format.Kind != FlexCel.Core.TConditionalFormatKind.TopN) {
                    formula = Startup.TestCleanup(format, globals, ranges[0]);
                }

                if (formula != null) {
                    formula1Data = TFormulaEncoder.Encode(names, formula, TFormulaKind.StateLoaded, out formula1Len);
                }
            }

            TDxfRecord style = null;
            bool hasNumFormat = false, hasFont = false, hasBorder = false, hasPattern = false;
            // A FormatIndex outside the styles list leaves style null and all four flags false.
            // ColorScale, DataBar and IconSet rules read by ReadGuid fall into this case because
            // of their index -1.
            if (format.FormatIndex >= 0 && format.FormatIndex < styles.h3afd4e0c73584368a0ef42f3ce351f21) {
                style = styles[format.FormatIndex];
                hasNumFormat = style.WorkWrite != null;
                hasFont = style.CacheMRUList != null && !style.CacheMRUList.IsEmpty;
                hasBorder = style.CleanList != null && !style.CleanList.IsEmpty;
                hasPattern = !style.JavaLegacy.IsEmpty;
            }

            int styleSize = 0;
            // size collects the formula bytes, while styleSize separately collects the style
            // block. The style block is later passed to ParentChain and TestCountOne.
            if (formula1Data != null) {
                size = checked(size + unchecked(formula1Data.Length));
            }

            if (formula2Data != null) {
                size = checked(size + unchecked(formula2Data.Length));
            }

            if (hasNumFormat) {
                styleSize = checked(styleSize + GetNumFormatSize(style));
            }

            if (hasFont) {
                styleSize = checked(styleSize + 118);
            }

            if (hasBorder) {
                styleSize = checked(styleSize + 8);
            }

            if (hasPattern) {
                styleSize = checked(styleSize + 4);
            }

            // ParentChain receives the possibly null style together with the computed size, and
            // its result is the value used for the rest of the layout.
            styleSize = GenInterface.ParentChain(style, styleSize);

            // 18 covers the 12-byte header, type and condition bytes and two formula lengths. 2 is
            // the extra-formula length or the unused field. 6 is the flag byte, priority, flags
            // and the block-length byte. 16 is the block GetForeignKeys fills. WriteExtension with
            // null data returns only the extension's size.
            size = checked(size + (18 + styleSize + 2 + 6 + 16 + WriteExtension(names, format, null, 0)));

            if (sizeOnly) {
                //if the palette will be modified (so it is not the last caller), then we shouldn't generate, only get the size. In the last call, size will always contain the final size.
                return null;
            }

            // The buffer starts zero-filled, which the writers rely on for bytes they skip rather
            // than set.
            byte[] result = new byte[size];
            FlexCel.Core.ByteArrayConverter.SetUInt16(result, 0, 2170);
            int pos = 12;

            // The condition byte is written only for CellIs rules; for other kinds it stays zero.
            result[pos] = checked((byte)GetRecordType(format.Kind));
            pos = checked(pos + 1);
            if (format.Kind == FlexCel.Core.TConditionalFormatKind.CellIs) {
                result[pos] = checked((byte)format.ConditionType);
            }

            pos = checked(pos + 1);

            // When GetIndexOf is true, both length fields in the header stay zero and the formula
            // length is written after the style block instead. ReadGuid treats that later length
            // as the replacement for Formula1.
            bool usesExtraFormula = format.GetIndexOf();

            if (formula1Data != null && !usesExtraFormula) {
                FlexCel.Core.ByteArrayConverter.SetUInt16(result, pos, formula1Len);
            }

            pos = checked(pos + 2);
            if (formula2Data != null && !usesExtraFormula) {
                FlexCel.Core.ByteArrayConverter.SetUInt16(result, pos, formula2Len);
            }
            pos = checked(pos + 2);

            // TestCountOne writes the style block and returns the advanced position, so the
            // formulas start right after it.
            pos = GenInterface.TestCountOne(palette, style, hasNumFormat, hasFont, hasBorder, hasPattern, styleSize, result, pos);

            if (usesExtraFormula) {
                FlexCel.Core.ByteArrayConverter.SetUInt16(result, pos, formula1Len);
                pos = checked(pos + 2);
            }

            if (formula1Data != null) {
                System.Array.Copy(formula1Data, 0, result, pos, formula1Data.Length);
                pos = checked(pos + unchecked(formula1Data.Length));
            }

            if (formula2Data != null && !usesExtraFormula) {
                System.Array.Copy(formula2Data, 0, result, pos, formula2Data.Length);
                pos = checked(pos + unchecked(formula2Data.Length));
            }

            // These two bytes are the same slot that carries the extra-formula length in the other
            // branch, so the layout keeps its size either way.
            if (!usesExtraFormula) {
                pos = checked(pos + 2); //Unknown
            }

            // Bit 0x1 is always set. StopIfTrue adds 0x2 only when the extra-formula layout is not
            // used.
            byte flagByte = format.StopIfTrue && !usesExtraFormula ? (byte)2 : (byte)0;
            result[pos] = checked((byte)(1 | flagByte));
            pos = checked(pos + 1);

            FlexCel.Core.ByteArrayConverter.SetUInt16(result, pos, format.Priority);
            pos = checked(pos + 2);

            TCondFmtTemplate flags = GenInterface.GetModifiers(format);

            FlexCel.Core.ByteArrayConverter.SetUInt16(result, pos, (int)flags);
            pos = checked(pos + 2);

            // 0x10 is both a marker and a length: ReadGuid skips 1 plus this value, which covers
            // the 16 bytes GetForeignKeys writes next.
            result[pos] = 0x10;
            pos = checked(pos + 1);
            GenInterface.GetForeignKeys(format, flags, result, pos);
            pos = checked(pos + 16);

            // This second WriteExtension call writes the same number of bytes the null-buffer call
            // counted earlier.
            pos = checked(pos + WriteExtension(names, format, result, pos));
            return result;
        }

        /// <summary>
        /// AddKnownType being true means only 2 bytes. Otherwise it is 2 plus the size of the
        /// format string stored with a two-byte length.
        /// </summary>
        private static int GetNumFormatSize(TDxfRecord style) {
            if (Startup.AddKnownType(style)) {
                return 2;
            }

            TXlsString writer = new TXlsString(TStringLengthType.TwoBytes, style.WorkWrite.zef0009545661476b9b611790bfcfe129, null, false);
            return checked(2 + writer.OpenReadAsync());
        }

        /// <summary>
        /// This mapping is the inverse of the switch in ReadGuid. Any kind not listed is written as
        /// the Expression type.
        /// </summary>
        private static TRuleType GetRecordType(FlexCel.Core.TConditionalFormatKind kind) {
            switch (kind) {
                case FlexCel.Core.TConditionalFormatKind.Expression:
                    return TRuleType.CancelOrder;
                case FlexCel.Core.TConditionalFormatKind.CellIs:
                    return TRuleType.Required32Bit;
                case FlexCel.Core.TConditionalFormatKind.ColorScale:
                    return TRuleType.AuthProvider;
                case FlexCel.Core.TConditionalFormatKind.DataBar:
                    return TRuleType.ThisSym;
                case FlexCel.Core.TConditionalFormatKind.IconSet:
                    return TRuleType.Vectors;
                case FlexCel.Core.TConditionalFormatKind.TopN:
                    return TRuleType.DarkCyan;
            }

            return TRuleType.CancelOrder;
        }

        /// <summary>
        /// It is called with null data to measure and with a buffer to write. Each writer advances
        /// pos by the same amount in both modes, so the two results agree.
        /// </summary>
        private static int WriteExtension(TNameList names, TCondFmtRule format, byte[] data, int pos) {
            switch (format.Kind) {
                case FlexCel.Core.TConditionalFormatKind.ColorScale:
                    return WriteColorScale(names, format, data, ref pos);
                case FlexCel.Core.TConditionalFormatKind.DataBar:
                    return WriteDataBar(names, format, data, ref pos);
                case FlexCel.Core.TConditionalFormatKind.IconSet:
                    return WriteIconSet(names, format, data, ref pos);
                case FlexCel.Core.TConditionalFormatKind.TopN:
                    return WriteTopN(format, data, ref pos);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// A null ColorScale contributes no bytes. Here the count is taken from the colour list,
        /// and the same count indexes the value list, so both lists need at least that many
        /// entries.
        /// </summary>
        private static int WriteColorScale(TNameList names, TCondFmtRule format, byte[] data, ref int pos) {
            if (format.ColorScale == null) {
                return 0;
            }

            int startPos = pos;
            int count = format.ColorScale.Hashcode.FtrCtr.Count;
            // Three bytes are left zero, followed by the count twice and the constant 3, the six
            // bytes ReadExtension skips over.
            if (data != null) {
                pos = checked(pos + 3);
                data[pos] = checked((byte)count);
                pos = checked(pos + 1);
                data[pos] = checked((byte)count);
                pos = checked(pos + 1);
                data[pos] = 3;
                pos = checked(pos + 1);
            } else {
                pos = checked(pos + 6);
            }

            for (int i = 0; i < count; i = checked(i + 1)) {
                WriteCfvo(names, format.ColorScale.Hashcode.SelectForLock[i], data, ref pos);
                // Positions are spread evenly from 0 to 1. With 2 colours they are 0 and 1.
                byte[] positionBytes = System.BitConverter.GetBytes(i / (count - 1.0));
                if (data != null) {
                    System.Array.Copy(positionBytes, 0, data, pos, positionBytes.Length);
                }

                pos = checked(pos + 8);
            }

            // In the measuring pass the colour list is not walked. Each entry is counted as 24
            // bytes: an 8-byte position plus a 16-byte colour.
            if (data == null) {
                return checked((pos - startPos) + (24 * count));
            }

            // The positions are written again ahead of each colour, which is why
            // ReadColorScaleColors skips 8 bytes before every colour.
            for (int i = 0; i < count; i = checked(i + 1)) {
                byte[] positionBytes = System.BitConverter.GetBytes(i / (count - 1.0));
                System.Array.Copy(positionBytes, 0, data, pos, positionBytes.Length);
                pos = checked(pos + 8);
                WriteColor(format.ColorScale.Hashcode.FtrCtr[i], data, ref pos);
            }

            return checked(pos - startPos);
        }

        /// <summary>
        /// Writes the 22-byte header read by ReadExtension, followed by every cfvo in the list. In
        /// the reading direction, exactly two cfvos are read back.
        /// </summary>
        private static int WriteDataBar(TNameList names, TCondFmtRule format, byte[] data, ref int pos) {
            if (format.DataBar == null) {
                return 0;
            }

            int startPos = pos;
            // Bit 0x1 is set for RightToLeft, and bit 0x2 is set when ContactsCreate is false.
            // This is the inverse of the reader's tests.
            if (data != null) {
                pos = checked(pos + 3);
                byte directionFlag = (format.DataBar.Character == FlexCel.Core.TDataBarDirection.RightToLeft) ? (byte)1 : (byte)0;
                byte valueFlag = format.DataBar.ContactsCreate ? (byte)0 : (byte)2;
                data[pos] = checked((byte)(directionFlag | valueFlag));
                pos = checked(pos + 1);
                data[pos] = checked((byte)format.DataBar.Undispatched);
                pos = checked(pos + 1);
                data[pos] = checked((byte)format.DataBar.DateFormats);
                pos = checked(pos + 1);
                WriteColor(format.DataBar.MessageNumber.FillColor, data, ref pos);
            } else {
                pos = checked(pos + 22);
            }

            for (int i = 0; i < format.DataBar.IsReadMode.e85129d334d7644e19000569e5be219d5; i = checked(i + 1)) {
                WriteCfvo(names, format.DataBar.IsReadMode[i], data, ref pos);
            }

            return checked(pos - startPos);
        }

        /// <summary>
        /// Writes a six-byte header, then each cfvo with 5 trailing bytes. Only the first of those
        /// bytes is set, to 1 when UriNoScheme is true; the rest keep the buffer's zeros.
        /// </summary>
        private static int WriteIconSet(TNameList names, TCondFmtRule format, byte[] data, ref int pos) {
            if (format.IconSet == null) {
                return 0;
            }

            int startPos = pos;
            if (data != null) {
                pos = checked(pos + 3);
                data[pos] = checked((byte)format.IconSet.CharSetMask.e85129d334d7644e19000569e5be219d5);
                pos = checked(pos + 1);
                // The enum value is shifted down by one, with values below 1 clamped to 0, so the
                // reader's +1 restores it.
                int index = (int)format.IconSet.LocalMachine - 1;
                if (index < 0) { index = 0; }
                data[pos] = checked((byte)index);
                pos = checked(pos + 1);
                // The inverted TheCookieValue goes in bit 0x1 and NotHandled in bit 0x4, the same
                // bits ReadExtension tests.
                byte iconFlag = (byte)(!format.IconSet.TheCookieValue ? 1 : 0);
                byte reverseFlag = format.IconSet.NotHandled ? (byte)4 : (byte)0;
                data[pos] = checked((byte)(iconFlag | reverseFlag));
                pos = checked(pos + 1);
            } else {
                pos = checked(pos + 6);
            }

            for (int i = 0; i < format.IconSet.CharSetMask.e85129d334d7644e19000569e5be219d5; i = checked(i + 1)) {
                WriteCfvo(names, format.IconSet.CharSetMask[i], data, ref pos);
                if (data != null && format.IconSet.CharSetMask[i].UriNoScheme) {
                    data[pos] = 1;
                }

                pos = checked(pos + 5);
            }

            return checked(pos - startPos);
        }

        private static int WriteTopN(TCondFmtRule format, byte[] data, ref int pos) {
            if (data != null) {
                // This writes the block length 4 as the low byte of a two-byte value; the high
                // byte stays zero from the buffer. Flags go at offset 3 and the rank at offset 4,
                // 6 bytes in all.
                data[pos] = 4;
                byte topFlag = (byte)(!format.IsBottom ? 1 : 0);
                byte percentFlag = format.IsPercent ? (byte)2 : (byte)0;
                data[checked(pos + 3)] = checked((byte)(topFlag | percentFlag));
                FlexCel.Core.ByteArrayConverter.SetUInt16(data, checked(pos + 4), format.Rank);
            }

            pos = checked(pos + 6);
            return 6;
        }

        /// <summary>
        /// The shape mirrors ReadCfvo: a type byte, then a zero length with nothing else for
        /// Min/Max types, a zero length plus an 8-byte double for an unset or single-constant
        /// value, or a length plus encoded formula bytes.
        /// </summary>
        private static void WriteCfvo(TNameList names, TCfvo cfvo, byte[] data, ref int pos) {
            if (data != null) {
                data[pos] = GetCfvoTypeCode(cfvo.Isrestrict);
            }

            pos = checked(pos + 1);
            // AutoMin and AutoMax take this path as well and are written with the Min and Max
            // codes. A round trip therefore reads them back as Min and Max.
            switch (cfvo.Isrestrict) {
                case FlexCel.Core.TCfvoType.Min:
                case FlexCel.Core.TCfvoType.Max:
                case FlexCel.Core.TCfvoType.AutoMin:
                case FlexCel.Core.TCfvoType.AutoMax:
                    if (data != null) {
                        FlexCel.Core.ByteArrayConverter.SetUInt16(data, pos, 0);
                    }

                    pos = checked(pos + 2);
                    return;
            }

            // A null value writes nothing after the type byte besides the zero length, and pos
            // advances 10.
            if (cfvo.TransPixel200 == null) {
                if (data != null) {
                    FlexCel.Core.ByteArrayConverter.SetUInt16(data, pos, 0);
                }

                // An unset value is stored as a zero length and an 8-byte double of 0, since the
                // buffer is zero-filled. The reader expects the double for these types.
                pos = checked(pos + 10);
                return;
            } else if (cfvo.TransPixel200.Count == 1) {
                FlexCel.Core.SetContentType firstToken = cfvo.TransPixel200.FillFromStatic(0) as FlexCel.Core.SetContentType;
                if (firstToken != null) {
                    if (data != null) {
                        FlexCel.Core.ByteArrayConverter.SetUInt16(data, pos, 0);
                        pos = checked(pos + 2);
                        System.Array.Copy(System.BitConverter.GetBytes(firstToken.FindOnPath()), 0, data, pos, 8);
                        pos = checked(pos + 8);
                        return;
                    } else {
                        pos = checked(pos + 10);
                        return;
                    }
                } else {
                    FlexCel.Core.TNumberConstToken numberToken = cfvo.TransPixel200.FillFromStatic(0) as FlexCel.Core.TNumberConstToken;
                    if (numberToken != null) {
                        if (data != null) {
                            FlexCel.Core.ByteArrayConverter.SetUInt16(data, pos, 0);
                            pos = checked(pos + 2);
                            System.Array.Copy(System.BitConverter.GetBytes(numberToken.GetMaster()), 0, data, pos, 8);
                            pos = checked(pos + 8);
                            return;
                        } else {
                            pos = checked(pos + 10);
                            return;
                        }
                    }
                }
            }

            // The formula is encoded even in the measuring pass, because its byte length is what
            // determines the size.
            int formulaLen;
            byte[] formulaData = TFormulaEncoder.Encode(names, cfvo.TransPixel200, TFormulaKind.StateLoaded, out formulaLen);
            if (data != null) {
                FlexCel.Core.ByteArrayConverter.SetUInt16(data, pos, formulaLen);
                pos = checked(pos + 2);
                System.Array.Copy(formulaData, 0, data, pos, formulaData.Length);
            } else {
                pos = checked(pos + 2);
            }

            pos = checked(pos + unchecked(formulaData.Length));
        }

        /// <summary>
        /// Values that are not listed return 2, the same code as Min.
        /// </summary>
        private static byte GetCfvoTypeCode(FlexCel.Core.TCfvoType cfvoType) {
            switch (cfvoType) {
                case FlexCel.Core.TCfvoType.Num:
                    return 1;
                case FlexCel.Core.TCfvoType.Percent:
                    return 4;
                case FlexCel.Core.TCfvoType.Max:
                    return 3;
                case FlexCel.Core.TCfvoType.Min:
                    return 2;
                case FlexCel.Core.TCfvoType.Formula:
                    return 7;
                case FlexCel.Core.TCfvoType.Percentile:
                    return 5;
                case FlexCel.Core.TCfvoType.AutoMin:
                    return 2;
                case FlexCel.Core.TCfvoType.AutoMax:
                    return 3;
            }

            return 2;
        }

        /// <summary>
        /// Writes 16 bytes: a 4-byte colour kind, a 4-byte value and an 8-byte tint. An unsupported
        /// colour type raises ErrExcelInvalid through XlsMessages.
        /// </summary>
        private static void WriteColor(FlexCel.Core.TExcelColor color, byte[] data, ref int pos) {
            switch (color.ColorType) {
                case FlexCel.Core.TColorType.RGB:
                    WriteUInt32(2, data, ref pos);

                    uint c = checked((uint)color.RGB);
                    // Red and blue are swapped and the top byte is set to 0xFF. For example, RGB
                    // 0x112233 is written as 0xFF332211.
                    uint rgb = 0xFF000000u | ((c & 0x00FF00) << 0) | ((c & 0xFF0000) >> 16) | ((c & 0x0000FF) << 16);
                    WriteUInt32(rgb, data, ref pos);
                    break;
                case FlexCel.Core.TColorType.Automatic:
                    WriteUInt32(0, data, ref pos); //Auto
                    WriteUInt32(0, data, ref pos);
                    break;
                case FlexCel.Core.TColorType.Theme:
                    WriteUInt32(3, data, ref pos);
                    WriteUInt32(checked((uint)color.TestCreateNull()), data, ref pos);
                    break;
                case FlexCel.Core.TColorType.Indexed:
                    WriteUInt32(1, data, ref pos);
                    int idx = color.SmtpServer;
                    // Indexes outside 8 to 63 are written as 127.
                    if (idx < 8 || idx > 63) {
                        idx = 127;
                    }

                    WriteUInt32(checked((uint)idx), data, ref pos);
                    break;
                default:
                    XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                    break;
            }

            // The tint is written for every colour kind, so each colour is always 16 bytes, as the
            // readers and size computations assume.
            System.Array.Copy(System.BitConverter.GetBytes(color.Tint), 0, data, pos, 8);
            pos = checked(pos + 8);
        }

        /// <summary>
        /// Writes value with ByteArrayConverter.SetUInt32 and advances pos by 4. WriteColor's fixed
        /// 16-byte colour size depends on this step of 4.
        /// </summary>
        private static void WriteUInt32(uint value, byte[] data, ref int pos) {
            FlexCel.Core.ByteArrayConverter.SetUInt32(data, pos, value);
            pos = checked(pos + 4);
        }
    }
}
