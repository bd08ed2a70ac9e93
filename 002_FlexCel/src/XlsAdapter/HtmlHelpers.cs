/*
 * Holds a format made of font, fill, border and other settings, each kept as a pair of a value and
 * an apply mask: DataFromFake2 with PreActions, CLSCompliant with SegmentChunks, CallNum with
 * PrefixElement (plus SetOnly), Prepares2 with RequiredIn20, and BodyRegion with HourOfDay0. It
 * turns the applied parts into a binary record: an 18-byte fixed part followed by properties, each
 * tagged with an id and a size. SetSize is the single walk over those parts. Called with a null
 * palette and a null stream it only counts; FindTool calls it that way first to build the header,
 * then again with the stream to write the same properties in the same order. LoadFromData reads
 * the layout back and sets each value together with its apply flag. Equals and GetHashCode look
 * only at applied parts, and OnPostHalt, OnKeyDown and SplitScopes copy applied parts onto an
 * existing fill, border set or font.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Drawing;
namespace FlexCel.XlsAdapter
{
    internal class HtmlHelpers : TheBuildMethod
    {
        #region Variables
        /// <summary>
        /// Record id returned by RawValues. FindTool writes it twice: first with the record size,
        /// then again as the first field of the fixed 18-byte part.
        /// </summary>
        private const ushort RecordId = 0x088D;

        /// <summary>
        /// Font values. They are only meaningful where PreActions marks them as applied; both are
        /// created together by TestGroup.
        /// </summary>
        public TFlxFont DataFromFake2;
        public TFlxApplyFont PreActions;
        public FieldGatherer ListDict;
        /// <summary>
        /// Fill values, paired with the SegmentChunks mask. When the pattern is Gradient, the
        /// gradient and its stops replace the pattern and color properties on write.
        /// </summary>
        public TFlxFillPattern CLSCompliant;
        public TCondFmtApplyFill SegmentChunks;
        /// <summary>
        /// Values written as ids 15 to 22 and 42, each one gated by the matching flag in
        /// RequiredIn20.
        /// </summary>
        public VpathSym32 Prepares2;
        public DerivedPerson RequiredIn20;
        /// <summary>
        /// Border values, gated per side by PrefixElement. They stay null until SetRefValue runs,
        /// and a null CallNum is treated as "no borders" by Equals and GetHashCode.
        /// </summary>
        public TFlxBorders CallNum = null;
        public TFlxApplyBorders PrefixElement = null;
        /// <summary>
        /// Holds two more borders (ids 11 and 12) together with their own apply flags, HideBySig
        /// and SegmentLength.
        /// </summary>
        public AppBase SetOnly = null;
        /// <summary>
        /// BodyRegion holds the values and HourOfDay0 holds the flags for ids 43 and 44.
        /// </summary>
        public NLogHttpModule BodyRegion;
        public NLogHttpModule HourOfDay0;
        internal UsingNamespace MultiUpdate;
        #endregion

        #region Constructors
        /// <summary>
        /// Defaults before any load: Prepares2.FailureMode is bottom and BodyRegion.Indices is
        /// true. No apply flag is set, so neither default is written until LoadFromData or a caller
        /// marks it applied.
        /// </summary>
        public HtmlHelpers()
        {
            Prepares2.FailureMode = TVFlxAlignment.bottom;
            this.BodyRegion.Indices = true;
        }

        internal HtmlHelpers(int firstBlock, byte[] buf)
            : this()
        {
            // The chained parameterless constructor runs first, so values read here overwrite its
            // defaults.
            LoadFromData(buf);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Lazily creates the font and its apply mask together, so every font case in LoadFromData
        /// can set a value and its flag without null checks.
        /// </summary>
        internal void TestGroup()
        {
            if (DataFromFake2 == null)
            {
                DataFromFake2 = new TFlxFont();
                PreActions = new TFlxApplyFont();
            }
        }

        /// <summary>
        /// Creates the border apply mask and SetOnly on demand, but leaves CallNum as it is.
        /// </summary>
        internal void GetArgCount()
        {
            if (PrefixElement == null)
            {
                PrefixElement = new TFlxApplyBorders();
                SetOnly = new AppBase();
            }
        }

        /// <summary>
        /// Creates CallNum, its apply mask and SetOnly together the first time any border is read.
        /// Ids 11 and 12 also call this, so SetOnly exists by the time they assign to it.
        /// </summary>
        internal void SetRefValue()
        {
            if (CallNum == null)
            {
                this.CallNum = new TFlxBorders();
                PrefixElement = new TFlxApplyBorders();
                SetOnly = new AppBase();
            }
        }

        internal void TestNameUnique(FieldGatherer name)
        {
            this.ListDict = name;
        }

        internal void InvokeOnError(TFlxFillPattern value, TCondFmtApplyFill applyPattern)
        {
            CLSCompliant = value;
            SegmentChunks = applyPattern;
        }

        internal void ConvertEnum(CaseExpr ce)
        {
            // UsingNamespace.MatchMethod receives MultiUpdate by ref, so it can replace the field
            // itself.
            UsingNamespace.MatchMethod(ref MultiUpdate, ce);
        }


        /// <summary>
        /// Builds a new instance from this one. Font, border and apply-mask objects are copied
        /// through Clone, but only when they are non-null. SetOnly goes through AddSameSign,
        /// ListDict through SearchWraps with the given context, and MultiUpdate through
        /// UsingNamespace.TryReadLast. The remaining fields are assigned directly.
        /// </summary>
        protected override TheBuildMethod TestEditRed(FakePolicy3 context)
        {
            // The new object runs the default constructor. The assignments below then replace its
            // defaults for Prepares2 and BodyRegion.
            HtmlHelpers copy = new HtmlHelpers();

            if (DataFromFake2 != null)
            {
                copy.DataFromFake2 = (TFlxFont)DataFromFake2.Clone();
            }

            if (PreActions != null)
            {
                copy.PreActions = (TFlxApplyFont)PreActions.Clone();
            }

            copy.ListDict = (FieldGatherer)SearchWraps(this.ListDict, context);
            copy.CLSCompliant = CLSCompliant.Clone();
            copy.SegmentChunks = SegmentChunks;
            copy.Prepares2 = Prepares2;
            copy.RequiredIn20 = RequiredIn20;
            if (CallNum != null)
            {
                copy.CallNum = (TFlxBorders)CallNum.Clone();
            }

            if (PrefixElement != null)
            {
                copy.PrefixElement = (TFlxApplyBorders)PrefixElement.Clone();
            }

            if (this.SetOnly != null)
            {
                copy.SetOnly = this.SetOnly.AddSameSign();
            }

            copy.BodyRegion = this.BodyRegion;
            copy.HourOfDay0 = this.HourOfDay0;
            copy.MultiUpdate = UsingNamespace.TryReadLast(this.MultiUpdate);
            return copy;
        }


        internal override int RawValues
        {
            get { return RecordId; }
        }

        internal override void FindTool(JReMatcher dataStream, CompletionData saveData, int result)
        {
            // First pass: null palette and null stream, so SetSize only counts. A stream needs the
            // total size and property count in the header before any property bytes follow.
            int recordSize, cbRecordSize;
            SetSize(null, null, out cbRecordSize, out recordSize);
            // The header carries recordSize, which already includes the 18-byte fixed part written
            // next.
            dataStream.DeserializeId(RecordId, (ushort)recordSize);

            // Fixed part: the id (2 bytes), 10 zero bytes, then three 2-byte values: 3, 0 and the
            // property count. That is 2 + 10 + 2 + 2 + 2 = 18 bytes, and it puts the count at
            // offset 16 (0x10), where LoadFromData reads it.
            dataStream.TestSQLite10(RecordId);
            dataStream.GenericMethod(new byte[10], 10);

            dataStream.TestSQLite10(3);
            dataStream.TestSQLite10(0);
            dataStream.TestSQLite10((ushort)cbRecordSize);

            // Second pass writes the properties in the same order and with the same sizes counted
            // above. Color bytes are always 8 long, so the null palette used while counting does
            // not change any size.
            SetSize(saveData.FirstToSecond, dataStream, out cbRecordSize, out recordSize);
        }

        /// <summary>
        /// Counts, and when dataStream is non-null also writes, every applied property. Each
        /// Add*Prop call raises cbRecordSize by one and adds its full size, 4-byte header included,
        /// to recordSize. The order of the calls here is the on-disk order. Example: applying only
        /// a bold font gives count 1 and size 18 + 6 = 24.
        /// </summary>
        private void SetSize(FlexCel.Core.IFlexCelPalette workbook, JReMatcher dataStream, out int cbRecordSize, out int recordSize)
        {
            cbRecordSize = 0;
            recordSize = 18;
            // The fill is written only if its pattern, fg or bg color is applied. A gradient then
            // writes id 3 and one id 4 per stop, whatever the color flags say.
            if (CalcNewSizes())
            {
                if (CLSCompliant.Pattern == TFlxPatternStyle.Gradient)
                {
                    // Example: a linear gradient with two stops adds 4 + 44 = 48 for id 3 and 4 +
                    // 18 = 22 for each stop, so recordSize goes from 18 to 110 and the count to 3.
                    AddBytesProp(dataStream, 3, GetGradientBytes(CLSCompliant.Gradient), 0, ref cbRecordSize, ref recordSize);

                    for (int i = 0; i < CLSCompliant.Gradient.Stops.Length; i++)
                    {
                        AddBytesProp(dataStream, 4, GetGradientStopBytes(workbook, CLSCompliant.Gradient.Stops[i], i), 0, ref cbRecordSize, ref recordSize);
                    }
                }
                else
                {
                    if (SegmentChunks.Pattern)
                    {
                        // GetPatternByte stores the enum value minus one; LoadFromData adds the
                        // one back.
                        AddByteProp(dataStream, 0, GetPatternByte(CLSCompliant.Pattern), ref cbRecordSize, ref recordSize);
                    }
                    if (SegmentChunks.FgColor)
                    {
                        AddColorProp(workbook, dataStream, 1, CLSCompliant.FgColor, TAutomaticColor.DefaultForeground, ref cbRecordSize, ref recordSize);
                    }
                    if (SegmentChunks.BgColor)
                    {
                        AddColorProp(workbook, dataStream, 2, CLSCompliant.BgColor, TAutomaticColor.DefaultBackground, ref cbRecordSize, ref recordSize);
                    }
                }
            }
            if (PreActions != null)
            {
                if (PreActions.Color)
                {
                    // The font color goes here as id 5, ahead of the border ids, even though the
                    // rest of the font properties come later, from id 24 on.
                    AddColorProp(workbook, dataStream, 5, DataFromFake2.Color, TAutomaticColor.DefaultForeground, ref cbRecordSize, ref recordSize);
                }
            }
            if (PrefixElement != null)
            {
                if (PrefixElement.Top)
                {
                    // Ids 6 to 10 are top, bottom, left, right and diagonal. Each one costs 4 + 8
                    // + 2 = 14 bytes: header, color, then the style value.
                    AddBorderProp(workbook, dataStream, 6, CallNum.Top, ref cbRecordSize, ref recordSize);
                }
                if (PrefixElement.Bottom)
                {
                    AddBorderProp(workbook, dataStream, 7, CallNum.Bottom, ref cbRecordSize, ref recordSize);
                }
                if (PrefixElement.Left)
                {
                    AddBorderProp(workbook, dataStream, 8, CallNum.Left, ref cbRecordSize, ref recordSize);
                }
                if (PrefixElement.Right)
                {
                    AddBorderProp(workbook, dataStream, 9, CallNum.Right, ref cbRecordSize, ref recordSize);
                }
                if (PrefixElement.Diagonal)
                {
                    AddBorderProp(workbook, dataStream, 10, CallNum.Diagonal, ref cbRecordSize, ref recordSize);
                }
            }
            if (SetOnly != null)
            {
                if (this.SetOnly.HideBySig)
                {
                    AddBorderProp(workbook, dataStream, 11, this.SetOnly.ViewEngineHost, ref cbRecordSize, ref recordSize);
                }
                if (this.SetOnly.SegmentLength)
                {
                    AddBorderProp(workbook, dataStream, 12, this.SetOnly.SearchTextBox, ref cbRecordSize, ref recordSize);
                }
            }

            // Ids 15 to 20 and 22 each write one Prepares2 value when its RequiredIn20 flag is
            // set. Id 18 is the only one written as a ushort.
            if (RequiredIn20.PrevInSEL)
            {
                AddByteProp(dataStream, 15, (byte)Prepares2.SearchPattern, ref cbRecordSize, ref recordSize);
            }
            if (RequiredIn20.PreviousTasks)
            {
                AddByteProp(dataStream, 16, (byte)Prepares2.FailureMode, ref cbRecordSize, ref recordSize);
            }
            if (RequiredIn20.BlobElement)
            {
                AddByteProp(dataStream, 17, Prepares2.PrevInAEL, ref cbRecordSize, ref recordSize);
            }
            if (RequiredIn20.REFTYPE)
            {
                AddUShortProp(dataStream, 18, Prepares2.IsIndented, ref cbRecordSize, ref recordSize);
            }
            if (RequiredIn20.AdminUser)
            {
                AddByteProp(dataStream, 19, Prepares2.Terminal, ref cbRecordSize, ref recordSize);
            }
            if (RequiredIn20.Callvirt)
            {
                AddByteProp(dataStream, 20, BoolToByte(Prepares2.CodeOnly), ref cbRecordSize, ref recordSize);
            }
            if (RequiredIn20.PrevInSEL) //Not a typo: this one is only written when the horizontal alignment is applied.
            {
                // Id 21 carries no value of its own. It is always the byte 1, and it is present
                // only for a distributed horizontal value. LoadFromData does not read id 21.
                if (Prepares2.SearchPattern == THFlxAlignment.distributed)
                {
                    AddByteProp(dataStream, 21, 1, ref cbRecordSize, ref recordSize);
                }
            }
            if (RequiredIn20.HEADER)
            {
                AddByteProp(dataStream, 22, BoolToByte(Prepares2.CacheMRUList), ref cbRecordSize, ref recordSize);
            }

            if (PreActions != null)
            {
                if (PreActions.Name)
                {
                    // The name is cut to at most 32 characters. Example: "Calibri" adds 4 + 14 + 2
                    // = 20 bytes, with a character count of 7.
                    AddStringProp(dataStream, 24, DataFromFake2.Name, 32, ref cbRecordSize, ref recordSize);
                }
                if ((PreActions.StyleEx & TFlxFontStyles.Bold) != 0)
                {
                    // Bold is written as a weight: 700 when the Bold bit is set, 400 otherwise.
                    // LoadFromData treats only 700 as bold.
                    AddUShortProp(dataStream, 25, GetWeight((DataFromFake2.Style & TFlxFontStyles.Bold) != 0), ref cbRecordSize, ref recordSize);
                }
                if (PreActions.Underline)
                {
                    AddUShortProp(dataStream, 26, GetUnderlineValue(DataFromFake2.Underline), ref cbRecordSize, ref recordSize);
                }
                // Superscript and subscript share id 27, so applying either one writes the single
                // value from GetScriptValue.
                if ((PreActions.StyleEx & TFlxFontStyles.Subscript) != 0 || (PreActions.StyleEx & TFlxFontStyles.Superscript) != 0)
                {
                    AddUShortProp(dataStream, 27, GetScriptValue(DataFromFake2.Style), ref cbRecordSize, ref recordSize);
                }
                if ((PreActions.StyleEx & TFlxFontStyles.Italic) != 0)
                {
                    AddByteProp(dataStream, 28, BoolToByte((DataFromFake2.Style & TFlxFontStyles.Italic) != 0), ref cbRecordSize, ref recordSize);
                }
                if ((PreActions.StyleEx & TFlxFontStyles.StrikeOut) != 0)
                {
                    AddByteProp(dataStream, 29, BoolToByte((DataFromFake2.Style & TFlxFontStyles.StrikeOut) != 0), ref cbRecordSize, ref recordSize);
                }
                if ((PreActions.StyleEx & TFlxFontStyles.Outline) != 0)
                {
                    AddByteProp(dataStream, 30, BoolToByte((DataFromFake2.Style & TFlxFontStyles.Outline) != 0), ref cbRecordSize, ref recordSize);
                }
                if ((PreActions.StyleEx & TFlxFontStyles.Shadow) != 0)
                {
                    AddByteProp(dataStream, 31, BoolToByte((DataFromFake2.Style & TFlxFontStyles.Shadow) != 0), ref cbRecordSize, ref recordSize);
                }
                if ((PreActions.StyleEx & TFlxFontStyles.Condense) != 0)
                {
                    AddByteProp(dataStream, 32, BoolToByte((DataFromFake2.Style & TFlxFontStyles.Condense) != 0), ref cbRecordSize, ref recordSize);
                }
                if ((PreActions.StyleEx & TFlxFontStyles.Extend) != 0)
                {
                    AddByteProp(dataStream, 33, BoolToByte((DataFromFake2.Style & TFlxFontStyles.Extend) != 0), ref cbRecordSize, ref recordSize);
                }
                if (PreActions.CharSet)
                {
                    AddByteProp(dataStream, 34, DataFromFake2.CharSet, ref cbRecordSize, ref recordSize);
                }
                if (PreActions.Family)
                {
                    AddByteProp(dataStream, 35, DataFromFake2.Family, ref cbRecordSize, ref recordSize);
                }
                if (PreActions.Size20)
                {
                    // Size20 is written as a 4-byte value; the int is cast to uint without a range
                    // check.
                    AddUIntProp(dataStream, 36, (uint)DataFromFake2.Size20, ref cbRecordSize, ref recordSize);
                }
                if (PreActions.Scheme)
                {
                    AddByteProp(dataStream, 37, GetSchemeByte(DataFromFake2.Scheme), ref cbRecordSize, ref recordSize);
                }
            }

            // The name (id 38, up to 255 characters) and the ushort from PackingJsFile (id 41) are
            // always written together. LoadFromData rebuilds ListDict only when it finds a
            // non-empty name and a non-negative value for 41.
            if (ListDict != null)
            {
                AddStringProp(dataStream, 38, ListDict.RichStatus, 255, ref cbRecordSize, ref recordSize);
                AddUShortProp(dataStream, 41, (ushort)ListDict.PackingJsFile, ref cbRecordSize, ref recordSize);
            }

            if (RequiredIn20.Figure)
            {
                AddUShortProp(dataStream, 42, (ushort)Prepares2.MoveAllBack, ref cbRecordSize, ref recordSize);
            }

            // Each flag in HourOfDay0 controls whether the matching BodyRegion value is written.
            if (HourOfDay0.Indices)
            {
                AddByteProp(dataStream, 43, BoolToByte(BodyRegion.Indices), ref cbRecordSize, ref recordSize);
            }
            if (HourOfDay0.Inaccessible)
            {
                AddByteProp(dataStream, 44, BoolToByte(BodyRegion.Inaccessible), ref cbRecordSize, ref recordSize);
            }
        }


        /// <summary>
        /// An 18-byte stop: the stop index n goes at offset 0, the position as a double at offsets
        /// 2 to 9, and the 8 color bytes at offsets 10 to 17. LoadFromData reads the position at +2
        /// and the color at +10.
        /// </summary>
        private byte[] GetGradientStopBytes(FlexCel.Core.IFlexCelPalette workbook, TGradientStop stop, int n)
        {
            byte[] buf = new byte[18];
            FlexCel.Core.ChildDto.PopLast(buf, 0, n);
            Array.Copy(BitConverter.GetBytes(stop.Position), 0, buf, 2, 8);
            // Stops use DefaultBackground as the automatic default, unlike the fill foreground and
            // font color.
            Array.Copy(GetColorBytes(workbook, stop.Color, TAutomaticColor.DefaultBackground), 0, buf, 10, 8);
            return buf;
        }

        /// <summary>
        /// A fixed 44-byte block with the gradient kind at offset 0. Linear puts the angle at
        /// offset 4. Rectangular puts left, right, top and bottom at offsets 12, 20, 28 and 36.
        /// Unused bytes stay zero, and any other gradient type raises an internal error.
        /// </summary>
        private byte[] GetGradientBytes(TExcelGradient grad)
        {
            byte[] buf = new byte[44];
            switch (grad.GradientType)
            {
                case TGradientType.Linear:
                    TExcelLinearGradient lgr = (TExcelLinearGradient)grad;
                    FlexCel.Core.ChildDto.PopLast(buf, 0, 0);
                    Array.Copy(BitConverter.GetBytes(lgr.RotationAngle), 0, buf, 4, 8);
                    break;

                case TGradientType.Rectangular:
                    TExcelRectangularGradient rr = (TExcelRectangularGradient)grad;
                    FlexCel.Core.ChildDto.PopLast(buf, 0, 1);
                    Array.Copy(BitConverter.GetBytes(rr.Left), 0, buf, 12, 8);
                    Array.Copy(BitConverter.GetBytes(rr.Right), 0, buf, 20, 8);
                    Array.Copy(BitConverter.GetBytes(rr.Top), 0, buf, 28, 8);
                    Array.Copy(BitConverter.GetBytes(rr.Bottom), 0, buf, 36, 8);
                    break;

                default:
                    XlsMessages.ThrowException(XlsErr.ErrInternal, Array.Empty<object>());
                    break;

            }
            return buf;
        }

        /// <summary>
        /// Reads only the kind byte at pos. For rectangular it passes the doubles at offsets 28,
        /// 12, 36 and 20 (the top, left, bottom and right slots written by GetGradientBytes) in
        /// that order. An unknown kind returns null, and LoadFromData then skips attaching the
        /// stops.
        /// </summary>
        private TExcelGradient ReadGradient(byte[] buf, int pos)
        {
            switch (buf[pos])
            {
                case 0: //Linear
                    return new TExcelLinearGradient(null, BitConverter.ToDouble(buf, pos + 4));

                case 1: //Rectangular
                    return new TExcelRectangularGradient(null,
                        BitConverter.ToDouble(buf, pos + 4 + 8 * 3),
                        BitConverter.ToDouble(buf, pos + 4 + 8 * 1),
                        BitConverter.ToDouble(buf, pos + 4 + 8 * 4),
                        BitConverter.ToDouble(buf, pos + 4 + 8 * 2));

                default:
                    return null;//Invalid Input from the client.
            }
        }

        /// <summary>
        /// None is stored as 0, Major as 1 and Minor as 2. Any other value becomes 0xFF, which
        /// ReadScheme turns back into None.
        /// </summary>
        private byte GetSchemeByte(TFontScheme scheme)
        {
            switch (scheme)
            {
                case TFontScheme.None:
                    return 0;

                case TFontScheme.Minor:
                    return 2;

                case TFontScheme.Major:
                    return 1;

                default:
                    return 0XFF;
            }
        }

        private TFontScheme ReadScheme(byte b)
        {
            switch (b)
            {
                case 0:
                    return TFontScheme.None;

                case 2:
                    return TFontScheme.Minor;

                case 1:
                    return TFontScheme.Major;

                default:
                    return TFontScheme.None;
            }
        }

        /// <summary>
        /// Superscript wins when both bits are set, so a style with both round-trips as superscript
        /// only.
        /// </summary>
        private ushort GetScriptValue(TFlxFontStyles fontStyle)
        {
            if ((fontStyle & TFlxFontStyles.Superscript) != 0) return 1;
            if ((fontStyle & TFlxFontStyles.Subscript) != 0) return 2;
            return 0;
        }

        /// <summary>
        /// Any value other than 1 or 2 maps to no script style. LoadFromData ORs the result into
        /// the existing style, so a 0 clears nothing.
        /// </summary>
        private TFlxFontStyles ReadScriptStyle(ushort value)
        {
            switch (value)
            {
                case 1:
                    return TFlxFontStyles.Superscript;

                case 2:
                    return TFlxFontStyles.Subscript;

                default:
                    return TFlxFontStyles.None;
            }
        }

        private ushort GetWeight(bool b)
        {
            if (b)
            {
                return 700;
            }
            return 400;
        }

        /// <summary>
        /// Stores 0, 1 and 2 for none, single and double, and 21 and 22 for the accounting styles.
        /// ReadUnderline reverses this, and unknown values fall back to None both ways.
        /// </summary>
        private ushort GetUnderlineValue(TFlxUnderline u)
        {
            switch (u)
            {
                case TFlxUnderline.None:
                    return 0;

                case TFlxUnderline.Single:
                    return 1;

                case TFlxUnderline.Double:
                    return 2;

                case TFlxUnderline.SingleAccounting:
                    return 21;

                case TFlxUnderline.DoubleAccounting:
                    return 22;

                default:
                    return 0;
            }
        }

        private TFlxUnderline ReadUnderline(int res)
        {
            switch (res)
            {
                case 0:
                    return TFlxUnderline.None;

                case 1:
                    return TFlxUnderline.Single;

                case 2:
                    return TFlxUnderline.Double;

                case 21:
                    return TFlxUnderline.SingleAccounting;

                case 22:
                    return TFlxUnderline.DoubleAccounting;

                default:
                    return TFlxUnderline.None;
            }
        }

        /// <summary>
        /// Cuts the text to max characters, then encodes it as UTF-16 little-endian, so the result
        /// always has 2 bytes per character.
        /// </summary>
        private byte[] GetStringBytes(string s, int max)
        {
            return Encoding.Unicode.GetBytes(s.Substring(0, Math.Min(max, s.Length)));
        }

        private byte BoolToByte(bool item)
        {
            if (item) return 1;
            return 0;
        }

        /// <summary>
        /// Stores the pattern enum minus one. Values that fall outside 0 to 255 after the
        /// subtraction, such as the enum value 0, are written as 0. Example: an enum value of 2 is
        /// stored as 1 and read back as 2.
        /// </summary>
        private byte GetPatternByte(TFlxPatternStyle pattern)
        {
            int m = (int)pattern - 1;
            if (m < 0) return 0;
            if (m > 0xFF) return 0;
            return (byte)m;
        }

        /// <summary>
        /// Always returns 8 bytes: a flags/type byte, an index or theme byte, a 2-byte tint, and a
        /// 4-byte color. With a null palette it returns all zeros, which is what the counting pass
        /// in SetSize relies on.
        /// </summary>
        private byte[] GetColorBytes(FlexCel.Core.IFlexCelPalette workbook, TExcelColor color, TAutomaticColor def)
        {
            byte[] buf = new byte[8];
            if (workbook == null) return buf;

            TColorType colorType = color.ColorType;

            //This is a workaround to counter the Excel bug that does not write the automatic fg color for a solid fill.
            if (colorType == TColorType.Automatic && color.AutomaticFillType != TAutomaticColor.DefaultForeground)
            {
                colorType = TColorType.Indexed;
            }

            // Bit 0 is always set and the type id sits above it. Example: a theme color gives 1 |
            // 3 << 1 = 7. ReadColor recovers the type by shifting right by one.
            buf[0] = (byte)(1 | GetColorTypeId(colorType) << 1);

            // This switch uses the color's own ColorType, so the index byte below is not affected
            // by the Indexed substitution above. That substitution only changes the type byte and
            // the alpha.
            switch (color.ColorType)
            {
                case TColorType.Theme:
                    if (color.Theme >= 0)
                    {
                        buf[1] = color.EscapesQuotes();
                    }
                    break;

                case TColorType.Indexed:
                    buf[1] = (byte)(color.Index - 1 + 8);//Our indexed starts at 0, not 1, so we just add 8 here, and substract after reading.
                    break;

                case TColorType.Automatic:
                    // The automatic index comes from the palette with the given default. Anything
                    // 255 or above is replaced by 64 before it is stored as a byte.
                    int index = color.InheritTypes(workbook, def);
                    if (index >= 255) index = 64;

                    buf[1] = (byte)index;
                    break;

                default:
                    buf[1] = 0xFF;
                    break;
            }
            short cTint;
            // The tint is clamped to -1..1 and scaled by 32767. Example: 0.5 gives
            // Math.Round(16383.5) = 16384, since .NET rounds half to even by default. Then -1
            // gives -32767.
            if (color.Tint > 1)
                cTint = 32767;
            else if (color.Tint < -1)
                cTint = -32767;
            else
                cTint = (short)(Math.Round(color.Tint * 32767));

            FlexCel.Core.ChildDto.PopLast(buf, 2, (ushort)cTint);

            uint cl = (uint)color.ToColor(workbook).ToArgb();
            //Red and blue are swapped in the stored value.
            uint colorValue = (cl & 0x00FF00)
                             | ((cl & 0xFF0000) >> 16)
                             | ((cl & 0x0000FF) << 16);

            // Every type except automatic gets an opaque 0xFF top byte, so the example above is
            // stored as 0xFF332211.
            if (colorType != TColorType.Automatic) colorValue |= 0xFF000000;

            FlexCel.Core.ChildDto.AddAfterSelf(buf, 4, colorValue);

            return buf;
        }

        /// <summary>
        /// Maps Automatic, Indexed, RGB and Theme to 0, 1, 2 and 3; any other type maps to 4.
        /// </summary>
        private int GetColorTypeId(TColorType t)
        {
            switch (t)
            {
                case TColorType.Automatic:
                    return 0;

                case TColorType.RGB:
                    return 2;

                case TColorType.Theme:
                    return 3;

                case TColorType.Indexed:
                    return 1;

                default:
                    return 4;
            }
        }

        private ushort GetBorderStyleValue(TFlxBorderStyle border)
        {
            return (ushort)border;
        }


        /// <summary>
        /// Writes the 2-byte id, then a size that counts the 4-byte header itself, then one byte,
        /// which makes 5 bytes. LoadFromData relies on the size including the header.
        /// </summary>
        private void AddByteProp(JReMatcher dataStream, int id, byte value10, ref int cbRecordSize, ref int recordSize)
        {
            cbRecordSize++;
            recordSize += 4 + 1;
            if (dataStream != null)
            {
                dataStream.TestSQLite10((ushort)id);
                dataStream.TestSQLite10(1 + 4);//dataSize
                dataStream.GenericMethod(new byte[] { value10 }, 1);
            }
        }

        /// <summary>
        /// The same layout with a 2-byte value, 6 bytes in total.
        /// </summary>
        private void AddUShortProp(JReMatcher dataStream, int id, ushort value16, ref int cbRecordSize, ref int recordSize)
        {
            cbRecordSize++;
            recordSize += 4 + 2;
            if (dataStream != null)
            {
                dataStream.TestSQLite10((ushort)id);
                dataStream.TestSQLite10(2 + 4);
                dataStream.TestSQLite10(value16);
            }
        }

        /// <summary>
        /// The same layout with a 4-byte value, 8 bytes in total.
        /// </summary>
        private void AddUIntProp(JReMatcher dataStream, int id, uint value32, ref int cbRecordSize, ref int recordSize)
        {
            cbRecordSize++;
            recordSize += 4 + 4;
            if (dataStream != null)
            {
                dataStream.TestSQLite10((ushort)id);
                dataStream.TestSQLite10(4 + 4);
                dataStream.EmitEpilogue(value32);
            }

        }

        private void AddColorProp(FlexCel.Core.IFlexCelPalette workbook, JReMatcher dataStream, int id, TExcelColor excelColor, TAutomaticColor defaultColor, ref int cbRecordSize, ref int recordSize)
        {
            AddBytesProp(dataStream, id, GetColorBytes(workbook, excelColor, defaultColor), 0, ref cbRecordSize, ref recordSize);
        }

        /// <summary>
        /// headSize 2 reserves room in the declared size for the 2-byte border style written after
        /// the color. When counting, the stream is null, so only the size is added. That makes 14
        /// bytes per border, and ReadBorder finds the style at offset 8 of the payload.
        /// </summary>
        private void AddBorderProp(FlexCel.Core.IFlexCelPalette workbook, JReMatcher dataStream, int id, TFlxOneBorder border, ref int cbRecordSize, ref int recordSize)
        {
            AddBytesProp(dataStream, id, GetColorBytes(workbook, border.Color, TAutomaticColor.DefaultForeground), 2, ref cbRecordSize, ref recordSize);
            if (dataStream != null) dataStream.TestSQLite10(GetBorderStyleValue(border.Style));
        }

        /// <summary>
        /// The payload is a 2-byte character count followed by the UTF-16 bytes. The declared size
        /// is 4 + bytes + 2, and the count written is the byte length divided by two.
        /// </summary>
        private void AddStringProp(JReMatcher dataStream, int id, string s, int maxVal, ref int cbRecordSize, ref int recordSize)
        {
            cbRecordSize++;
            byte[] buf = GetStringBytes(s, maxVal);
            int bufWithSize = 4 + buf.Length + 2;
            recordSize += bufWithSize;
            if (dataStream != null)
            {
                dataStream.TestSQLite10((ushort)id);
                dataStream.TestSQLite10((ushort)bufWithSize);//recordSize
                dataStream.TestSQLite10((ushort)(buf.Length / 2));
                dataStream.GenericMethod(buf, buf.Length);
            }
        }

        /// <summary>
        /// headSize counts any bytes a caller writes after value. This method writes only the
        /// header and value, and the caller is then responsible for writing exactly headSize more
        /// bytes.
        /// </summary>
        private void AddBytesProp(JReMatcher dataStream, int id, byte[] value, int headSize, ref int cbRecordSize, ref int recordSize)
        {
            cbRecordSize++;
            int bufWithSize = 4 + value.Length + headSize;
            recordSize += bufWithSize;

            if (dataStream != null)
            {
                dataStream.TestSQLite10((ushort)id);
                dataStream.TestSQLite10((ushort)bufWithSize);
                dataStream.GenericMethod(value, value.Length);
            }
        }

        /// <summary>
        /// Adds 4 to the size from HistCount, which already includes the 18-byte fixed part and
        /// every property.
        /// </summary>
        internal override int GetIntProperty()
        {
            return HistCount() + 4;
        }

        /// <summary>
        /// Returns the record len (data minus header).
        /// </summary>
        /// <returns></returns>
        internal override int HistCount()
        {
            // Counts through SetSize with no palette and no stream, so nothing is written and only
            // the sizes are used.
            int cbSz, sz;
            SetSize(null, null, out cbSz, out sz);
            return sz;
        }

        private void LoadFromData(byte[] buf)
        {
            // The property count sits at offset 16, which matches the fifth 2-byte field of the
            // fixed part written by FindTool.
            int countBlock = FlexCel.Core.ChildDto.GetAndSet(buf, 0x10);

            // If neither id 0 nor id 3 is present, the pattern stays Solid. SegmentChunks.Pattern
            // stays unset, though, so the pattern is not treated as applied.
            CLSCompliant.Pattern = TFlxPatternStyle.Solid;
            string tableName = null;
            // Stops (id 4) may come before or after id 3, so they are collected here and attached
            // after the loop.
            List<TGradientStop> stops = new List<TGradientStop>();
            int ordinal = -1;
            int pos = 18; //size of the fixed part of the record.
            // Each step reads the id and the declared size, moves past the 4-byte header, and
            // reads the payload at pos. The end of the loop moves by size - 4, so ids without a
            // case (13, 14, 21, 23 and others) are skipped cleanly. Example: a 5-byte byte
            // property moves pos by 4 + 1.
            for (int i = 0; i < countBlock; i++)
            {
                int fieldId = FlexCel.Core.ChildDto.GetAndSet(buf, pos);
                int ln = FlexCel.Core.ChildDto.GetAndSet(buf, pos + 2);
                pos += 4;
                switch (fieldId)
                {
                    case 0:
                        // The reverse of GetPatternByte. Example: a stored 1 becomes enum value 2.
                        CLSCompliant.Pattern = (TFlxPatternStyle)(buf[pos] + 1);
                        SegmentChunks.Pattern = true;
                        break;

                    case 1:
                        CLSCompliant.FgColor = ReadColor(buf, pos);
                        SegmentChunks.FgColor = true;
                        break;

                    case 2:
                        CLSCompliant.BgColor = ReadColor(buf, pos);
                        SegmentChunks.BgColor = true;
                        break;

                    case 3:
                        CLSCompliant.Gradient = ReadGradient(buf, pos);
                        // A gradient always marks the pattern as applied, because SetSize writes
                        // gradients only under that flag.
                        CLSCompliant.Pattern = TFlxPatternStyle.Gradient;
                        SegmentChunks.Pattern = true;
                        break;

                    case 4:
                        // A stop payload is its 2-byte index, then the position double at +2, then
                        // 8 color bytes at +10. The stored index is not used; order in the list
                        // follows order in the record.
                        stops.Add(new TGradientStop(BitConverter.ToDouble(buf, pos + 2), ReadColor(buf, pos + 2 + 8)));
                        break;

                    case 5:
                        TestGroup();
                        DataFromFake2.Color = ReadColor(buf, pos);
                        PreActions.Color = true;
                        break;

                    case 6:
                        SetRefValue();
                        CallNum.Top = ReadBorder(buf, pos);
                        PrefixElement.Top = true;
                        break;

                    case 7:
                        SetRefValue();
                        CallNum.Bottom = ReadBorder(buf, pos);
                        PrefixElement.Bottom = true;
                        break;

                    case 8:
                        SetRefValue();
                        CallNum.Left = ReadBorder(buf, pos);
                        PrefixElement.Left = true;
                        break;

                    case 9:
                        SetRefValue();
                        CallNum.Right = ReadBorder(buf, pos);
                        PrefixElement.Right = true;
                        break;

                    case 10:
                        SetRefValue();
                        CallNum.Diagonal = ReadBorder(buf, pos);
                        PrefixElement.Diagonal = true;
                        break;

                    // Ids 11 and 12 go into SetOnly with their own flags. SetRefValue is still
                    // needed so that SetOnly exists.
                    case 11:
                        SetRefValue();
                        SetOnly.ViewEngineHost = ReadBorder(buf, pos);
                        this.SetOnly.HideBySig = true;
                        break;

                    case 12:
                        SetRefValue();
                        SetOnly.SearchTextBox = ReadBorder(buf, pos);
                        this.SetOnly.SegmentLength = true;
                        break;

                    case 15:
                        Prepares2.SearchPattern = (THFlxAlignment)buf[pos];
                        RequiredIn20.PrevInSEL = true;
                        break;

                    case 16:
                        Prepares2.FailureMode = (TVFlxAlignment)buf[pos];
                        RequiredIn20.PreviousTasks = true;
                        break;

                    case 17:
                        Prepares2.PrevInAEL = buf[pos];
                        RequiredIn20.BlobElement = true;
                        break;

                    case 18:
                        Prepares2.IsIndented = buf[pos];
                        RequiredIn20.REFTYPE = true;
                        break;

                    case 19:
                        Prepares2.Terminal = buf[pos];
                        RequiredIn20.AdminUser = true;
                        break;

                    case 20:
                        Prepares2.CodeOnly = ByteToBool(buf[pos]);
                        RequiredIn20.Callvirt = true;
                        break;

                    case 22:
                        Prepares2.CacheMRUList = ByteToBool(buf[pos]);
                        RequiredIn20.HEADER = true;
                        break;

                    case 24:
                        TestGroup();
                        // The name payload starts with a character count. Example: a count of 7
                        // reads 14 bytes starting at pos + 2.
                        int len = FlexCel.Core.ChildDto.GetAndSet(buf, pos);
                        DataFromFake2.Name = Encoding.Unicode.GetString(buf, pos + 2, len * 2);
                        PreActions.Name = true;
                        break;

                    case 25:
                        TestGroup();
                        int celd = FlexCel.Core.ChildDto.GetAndSet(buf, pos);
                        // Only a weight of exactly 700 counts as bold; 400 or any other weight
                        // clears the bit. Either way, Bold is marked as applied.
                        if (celd == 700)
                        {
                            DataFromFake2.Style |= TFlxFontStyles.Bold;
                        }
                        else
                        {
                            DataFromFake2.Style &= ~TFlxFontStyles.Bold;
                        }
                        PreActions.StyleEx |= TFlxFontStyles.Bold;
                        break;

                    case 26:
                        TestGroup();
                        DataFromFake2.Underline = ReadUnderline(FlexCel.Core.ChildDto.GetAndSet(buf, pos));
                        PreActions.Underline = true;
                        break;

                    case 27:
                        TestGroup();
                        // Both script bits are marked applied, matching SetSize, which writes id
                        // 27 when either one is applied.
                        PreActions.StyleEx |= TFlxFontStyles.Superscript | TFlxFontStyles.Subscript;
                        DataFromFake2.Style |= ReadScriptStyle(buf[pos]);
                        break;

                    case 28:
                        ReadFontStyle(buf, pos, TFlxFontStyles.Italic);
                        break;

                    case 29:
                        ReadFontStyle(buf, pos, TFlxFontStyles.StrikeOut);
                        break;

                    case 30:
                        ReadFontStyle(buf, pos, TFlxFontStyles.Outline);
                        break;

                    case 31:
                        ReadFontStyle(buf, pos, TFlxFontStyles.Shadow);
                        break;

                    case 32:
                        ReadFontStyle(buf, pos, TFlxFontStyles.Condense);
                        break;

                    case 33:
                        ReadFontStyle(buf, pos, TFlxFontStyles.Extend);
                        break;

                    case 34:
                        TestGroup();
                        DataFromFake2.CharSet = buf[pos];
                        PreActions.CharSet = true;
                        break;

                    case 35:
                        TestGroup();
                        DataFromFake2.Family = buf[pos];
                        PreActions.Family = true;
                        break;

                    case 36:
                        TestGroup();
                        DataFromFake2.Size20 = FlexCel.Core.ChildDto.VisitRule(buf, pos);
                        PreActions.Size20 = true;
                        break;

                    case 37:
                        TestGroup();
                        DataFromFake2.Scheme = ReadScheme(buf[pos]);
                        PreActions.Scheme = true;
                        break;

                    case 38:
                        // The name is kept in a local and only turned into ListDict after the
                        // loop, once id 41 may also have been read.
                        int l = FlexCel.Core.ChildDto.GetAndSet(buf, pos);
                        tableName = Encoding.Unicode.GetString(buf, pos + 2, l * 2);
                        break;

                    case 41:
                        ordinal = FlexCel.Core.ChildDto.GetAndSet(buf, pos);
                        break;

                    case 42:
                        Prepares2.MoveAllBack = FlexCel.Core.ChildDto.GetAndSet(buf, pos);
                        RequiredIn20.Figure = true;
                        break;

                    case 43:
                        BodyRegion.Indices = ByteToBool(buf[pos]);
                        HourOfDay0.Indices = true;
                        break;

                    case 44:
                        BodyRegion.Inaccessible = ByteToBool(buf[pos]);
                        HourOfDay0.Inaccessible = true;
                        break;
                }
                // The size includes the 4 header bytes already skipped, so only the payload length
                // remains to skip.
                pos += ln - 4;
            }
            // Stops are attached only when a known gradient kind was read. With an unknown kind
            // ReadGradient gives null and the stops are dropped.
            if (CLSCompliant.Pattern == TFlxPatternStyle.Gradient && CLSCompliant.Gradient != null)
            {
                CLSCompliant.Gradient.Stops = stops.ToArray();
            }

            // Both parts must be present. A missing name, or the initial ordinal of -1, leaves
            // ListDict as it was.
            if (!string.IsNullOrEmpty(tableName) && ordinal >= 0)
            {
                ListDict = new FieldGatherer(tableName, ordinal, false, "");
            }
        }

        /// <summary>
        /// Marks the bit as applied whatever the stored value is. A stored 1 sets the bit in the
        /// font style; anything else clears it.
        /// </summary>
        private void ReadFontStyle(byte[] buf, int pos, TFlxFontStyles fontStyle)
        {
            TestGroup();
            if (ByteToBool(buf[pos]))
            {
                DataFromFake2.Style |= fontStyle;
            }
            else
            {
                DataFromFake2.Style &= ~fontStyle;
            }
            PreActions.StyleEx |= fontStyle;
        }

        /// <summary>
        /// Only the value 1 counts as true; 0, 2 or any other byte reads as false.
        /// </summary>
        private bool ByteToBool(byte v)
        {
            switch (v)
            {
                case 1:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// The payload is the 8 color bytes followed by the 2-byte style, the same layout
        /// AddBorderProp writes.
        /// </summary>
        private TFlxOneBorder ReadBorder(byte[] buf, int pos)
        {
            return new TFlxOneBorder(ReadBorderStyle(buf, pos + 8), ReadColor(buf, pos));
        }

        private TFlxBorderStyle ReadBorderStyle(byte[] buf, int pos)
        {
            return (TFlxBorderStyle)FlexCel.Core.ChildDto.GetAndSet(buf, pos);
        }

        private TExcelColor ReadColor(byte[] buf, int pos)
        {
            // The offsets passed follow GetColorBytes: the index or theme byte at +1, the tint at
            // +2, the color at +4, and the type id in the upper bits of the first byte.
            return TExcelColor.HashPassword(buf, -1, pos + 2, pos + 4, pos + 1, true, buf[pos] >> 1);
        }

        /// <summary>
        /// Returns true if obj holds the same format as this instance.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>

        public override bool Equals(object obj)
        {
            // Compares part by part and stops at the first difference: font, name, fill, the
            // Prepares2 and RequiredIn20 pairs, borders, extra borders, BodyRegion and HourOfDay0,
            // then MultiUpdate. The font, fill and border helpers check the apply masks first and
            // then only the applied values.
            HtmlHelpers fmt = obj as HtmlHelpers;
            if (fmt == null) return false;

            if (!FontEqual(fmt)) return false;

            if (!object.Equals(ListDict, fmt.ListDict)) return false;
            if (!FillEqual(fmt)) return false;

            if (this.Prepares2 != fmt.Prepares2) return false;
            if (this.RequiredIn20 != fmt.RequiredIn20) return false;

            if (!BordersEqual(fmt)) return false;
            if (!object.Equals(PrefixElement, fmt.PrefixElement)) return false;
            if (!ExtraBordersEqual(fmt)) return false;
            if (BodyRegion != fmt.BodyRegion) return false;
            if (HourOfDay0 != fmt.HourOfDay0) return false;
            if (!object.Equals(MultiUpdate, fmt.MultiUpdate)) return false;
            return true;
        }

        /// <summary>
        /// A null mask and an empty mask count as the same, so a format that never created
        /// PrefixElement can equal one whose mask has no flags set.
        /// </summary>
        private bool ApplyBordersEqual(HtmlHelpers x)
        {
            if (PrefixElement == null || PrefixElement.IsEmpty)
            {
                return x.PrefixElement == null || x.PrefixElement.IsEmpty;
            }
            else
            {
                if (x.PrefixElement == null || PrefixElement.IsEmpty) return false;
                return PrefixElement.Equals(x.PrefixElement);
            }
        }
        /// <summary>
        /// The masks must match first. Border values are then compared only on the sides the other
        /// format's mask applies, through InsertRequired.
        /// </summary>
        private bool BordersEqual(HtmlHelpers x)
        {
            if (!ApplyBordersEqual(x)) return false;

            if (CallNum == null)
            {
                return x.CallNum == null;
            }
            else
            {
                return InsertRequired(x.CallNum, x.PrefixElement);
            }
        }

        /// <summary>
        /// An absent SetOnly matches another format's SetOnly when FindTypeMember returns true for
        /// it, and the same holds in reverse.
        /// </summary>
        private bool ExtraBordersEqual(HtmlHelpers x)
        {
            if (this.SetOnly == null)
            {
                return x.SetOnly == null || x.SetOnly.FindTypeMember();
            }
            else
            {
                if (x.SetOnly == null) return this.SetOnly.FindTypeMember();
                return this.SetOnly.Equals(x.SetOnly);
            }
        }


        /// <summary>
        /// The two fill masks must be equal. TestBitmap then compares only the applied fill parts.
        /// </summary>
        private bool FillEqual(HtmlHelpers y)
        {
            if (SegmentChunks != y.SegmentChunks) return false;
            return TestBitmap(y.CLSCompliant, y.SegmentChunks);
        }

        /// <summary>
        /// Like ApplyBordersEqual: a null mask and an empty mask are interchangeable.
        /// </summary>
        private bool ApplyFontEqual(HtmlHelpers y)
        {
            if (PreActions == null || PreActions.IsEmpty)
            {
                return y.PreActions == null || y.PreActions.IsEmpty;
            }
            else
            {
                if (y.PreActions == null || PreActions.IsEmpty) return false;
                return PreActions.Equals(y.PreActions);
            }
        }

        private bool FontEqual(HtmlHelpers x)
        {
            if (!ApplyFontEqual(x)) return false;

            if (DataFromFake2 == null)
            {
                return x.DataFromFake2 == null;
            }
            else
            {
                return EndFile(x.DataFromFake2, PreActions);
            }
        }

        /// <summary>
        /// Compares only the fields af marks as applied. If any style bit is applied, the whole
        /// Style value must match, not just the applied bits. A null af matches anything.
        /// </summary>
        internal bool EndFile(TFlxFont font, TFlxApplyFont af)
        {
            if (af == null) return true;

            if (af.Name && DataFromFake2.Name != font.Name) return false;
            if (af.Size20 && DataFromFake2.Size20 != font.Size20) return false;
            if (af.Color && DataFromFake2.Color != font.Color) return false;
            if (af.StyleEx != 0 && DataFromFake2.Style != font.Style) return false;
            if (af.Underline && DataFromFake2.Underline != font.Underline) return false;
            if (af.Family && DataFromFake2.Family != font.Family) return false;
            if (af.CharSet && DataFromFake2.CharSet != font.CharSet) return false;
            if (af.Scheme && DataFromFake2.Scheme != font.Scheme) return false;

            return true;
        }

        /// <summary>
        /// Hash counterpart of EndFile. A field that is not applied contributes a fixed constant
        /// instead of its value, so two formats that differ only in unapplied fields hash the same.
        /// A null or empty mask returns one fixed constant, matching ApplyFontEqual.
        /// </summary>
        internal int GetServices(TFlxApplyFont newFormat)
        {
            if (newFormat == null || newFormat.IsEmpty) return 55633;

            // A null name hashes like an unapplied one, so it can be hashed without a null check.
            int Name = newFormat.Name && DataFromFake2.Name != null ? DataFromFake2.Name.GetHashCode() : 81527;
            int Size20 = newFormat.Size20 ? DataFromFake2.Size20.GetHashCode() : 66377;
            int Color = newFormat.Color ? DataFromFake2.Color.GetHashCode() : 54959;
            int StyleEx = newFormat.StyleEx != 0 ? DataFromFake2.Style.GetHashCode() : 39301;
            int Underline = newFormat.Underline ? DataFromFake2.Underline.GetHashCode() : 32993;
            int Family = newFormat.Family ? DataFromFake2.Family.GetHashCode() : 101599;
            int CharSet = newFormat.CharSet ? DataFromFake2.CharSet.GetHashCode() : 91381;
            int Scheme = newFormat.Scheme ? DataFromFake2.Scheme.GetHashCode() : 16349;

            return LogLevel.CanDelete(Name, Size20, Color, StyleEx, Underline, Family, CharSet, Scheme);
        }

        /// <summary>
        /// With the pattern applied: if this pattern is None, only whether the other pattern is
        /// also None matters. A gradient on both sides compares the gradients alone and ends the
        /// check. Solid on both sides skips the background color. Example: two Solid fills with
        /// equal FgColor and different BgColor compare as equal.
        /// </summary>
        internal bool TestBitmap(TFlxFillPattern newFill, TCondFmtApplyFill applyFill)
        {
            bool solidNoneError = false;
            if (applyFill.Pattern)
            {
                if (CLSCompliant.Pattern == TFlxPatternStyle.None)
                {
                    return newFill.Pattern == TFlxPatternStyle.None;
                }

                solidNoneError = CLSCompliant.Pattern == TFlxPatternStyle.Solid && newFill.Pattern == TFlxPatternStyle.Solid;

                if (newFill.Pattern != CLSCompliant.Pattern) return false;
                if (newFill.Pattern == TFlxPatternStyle.Gradient)
                {
                    //at this point they are both gradients
                    return object.Equals(newFill.Gradient, CLSCompliant.Gradient);
                }
            }

            if (applyFill.FgColor)
            {
                if (newFill.FgColor != CLSCompliant.FgColor) return false;
            }

            if (!solidNoneError && applyFill.BgColor)
            {
                if (newFill.BgColor != CLSCompliant.BgColor) return false;
            }

            return true;
        }

        /// <summary>
        /// Hash counterpart of TestBitmap. When the pattern is applied and is None, only the
        /// pattern's hash is returned, just as TestBitmap ignores the colors in that case.
        /// </summary>
        internal int OnOrderExpired(TCondFmtApplyFill x)
        {
            int pattern = 17;
            int gradient = 26479;
            int fgColor = 47917;
            int bgColor = 95413;

            if (x.Pattern)
            {
                pattern = CLSCompliant.Pattern.GetHashCode();
                if (CLSCompliant.Pattern == TFlxPatternStyle.None) return pattern;
                if (CLSCompliant.Gradient != null) gradient = CLSCompliant.Gradient.GetHashCode();
            }
            if (x.FgColor) { fgColor = CLSCompliant.FgColor.GetHashCode(); }
            if (x.BgColor) { bgColor = CLSCompliant.BgColor.GetHashCode(); }

            return LogLevel.ParseOnes(pattern, gradient, fgColor, bgColor);
        }

        /// <summary>
        /// Compares only the sides apb applies, plus DiagonalStyle. A null apb accepts any borders.
        /// </summary>
        internal bool InsertRequired(TFlxBorders borders, TFlxApplyBorders apb)
        {
            if (apb == null) return true;

            if (apb.Left && !(CallNum.Left == borders.Left)) return false;
            if (apb.Top && !(CallNum.Top == borders.Top)) return false;
            if (apb.Right && !(CallNum.Right == borders.Right)) return false;
            if (apb.Bottom && !(CallNum.Bottom == borders.Bottom)) return false;
            if (apb.Diagonal && !(CallNum.Diagonal == borders.Diagonal)) return false;
            if (apb.DiagonalStyle && CallNum.DiagonalStyle != borders.DiagonalStyle) return false;

            return true;
        }

        /// <summary>
        /// Like GetServices: each side that is not applied uses a fixed constant, and a null or
        /// empty mask returns a single constant, so the result agrees with InsertRequired and
        /// ApplyBordersEqual.
        /// </summary>
        internal int EnsureSize(TFlxApplyBorders Existing)
        {
            if (Existing == null || Existing.IsEmpty) return 70621;

            int left = Existing.Left ? CallNum.Left.GetHashCode() : 77431;
            int top = Existing.Top ? CallNum.Top.GetHashCode() : 1103;
            int right = Existing.Right ? CallNum.Right.GetHashCode() : 21839;
            int bottom = Existing.Bottom ? CallNum.Bottom.GetHashCode() : 37013;
            int diagonal = Existing.Diagonal ? CallNum.Diagonal.GetHashCode() : 49417;
            int diagonalStyle = Existing.DiagonalStyle ? CallNum.DiagonalStyle.GetHashCode() : 81737;

            return LogLevel.DeleteEvent(left, top, right, bottom, diagonal, diagonalStyle);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>

        public override int GetHashCode()
        {
            // Each part falls back to its own constant when it is null or its mask is empty,
            // matching the cases Equals treats as equal. Fill, alignment and the remaining pairs
            // go straight into the combined hash.
            int font = DataFromFake2 == null ? 23369 : GetServices(PreActions);
            int applyFont = PreActions == null || PreActions.IsEmpty ? 80149 : PreActions.GetHashCode();
            int name = ListDict == null ? 21881 : ListDict.GetHashCode();
            int border = CallNum == null ? 44159 : EnsureSize(PrefixElement);
            int applyBorder = PrefixElement == null || PrefixElement.IsEmpty ? 50123 : PrefixElement.GetHashCode();
            int sheetOptions = SetOnly == null || SetOnly.FindTypeMember() ? 15485863 : SetOnly.GetHashCode();

            return LogLevel.TestReplaceAll(font, applyFont, name, OnOrderExpired(SegmentChunks), SegmentChunks.GetHashCode()
                , Prepares2, RequiredIn20, border, applyBorder, sheetOptions
                , BodyRegion, HourOfDay0, MultiUpdate);
        }

        /// <summary>
        /// Returns true if any part of the fill is applied.
        /// </summary>
        internal bool CalcNewSizes()
        {
            return SegmentChunks.Pattern || SegmentChunks.FgColor || SegmentChunks.BgColor;
        }

        /// <summary>
        /// Copies the applied fill parts onto currentFill. The pattern is copied first, so the
        /// branch below sees the updated pattern.
        /// </summary>
        internal void OnPostHalt(ref TFlxFillPattern currentFill)
        {
            if (SegmentChunks.Pattern)
            {
                currentFill.Pattern = CLSCompliant.Pattern;
            }

            if (SegmentChunks.Pattern && CLSCompliant.Pattern == TFlxPatternStyle.Gradient)
            {
                currentFill.Gradient = CLSCompliant.Gradient;
            }
            //Solid and none are swapping BgColor - FgColor in excel (**sigh**), so we need to swap them again here...
            else if ((currentFill.Pattern == TFlxPatternStyle.Solid || currentFill.Pattern == TFlxPatternStyle.None)
                || (!SegmentChunks.Pattern && currentFill.Pattern == TFlxPatternStyle.Gradient))
            {
                if (SegmentChunks.BgColor)
                {
                    currentFill.FgColor = CLSCompliant.BgColor;
                }
                if (SegmentChunks.FgColor)
                {
                    currentFill.BgColor = CLSCompliant.FgColor;
                }
                if (SegmentChunks.FgColor || SegmentChunks.BgColor)
                {
                    currentFill.Pattern = TFlxPatternStyle.Solid;
                }
            }
            else
            {
                if (SegmentChunks.FgColor)
                {
                    currentFill.FgColor = CLSCompliant.FgColor;
                }
                if (SegmentChunks.BgColor)
                {
                    currentFill.BgColor = CLSCompliant.BgColor;
                }
            }
        }

        /// <summary>
        /// Copies only the left, top, right and bottom borders that PrefixElement applies; diagonal
        /// values are never copied. PrefixElement and CallNum must both be non-null before calling.
        /// </summary>
        internal void OnKeyDown(TFlxBorders currentSizes)
        {
            if (PrefixElement.Left)
                currentSizes.Left = CallNum.Left;
            if (PrefixElement.Top)
                currentSizes.Top = CallNum.Top;
            if (PrefixElement.Right)
                currentSizes.Right = CallNum.Right;
            if (PrefixElement.Bottom)
                currentSizes.Bottom = CallNum.Bottom;
        }

        /// <summary>
        /// Applies only the font parts PreActions marks: size, then italic and bold together when
        /// ResolveAlias returns true, strikeout, the two script bits together, underline, then
        /// color. PreActions must be non-null. Name, family, charset and scheme are not copied
        /// here.
        /// </summary>
        internal void SplitScopes(TFlxFont font)
        {
            if (this.PreActions.Size20)
                font.Size20 = DataFromFake2.Size20;

            if (this.PreActions.ResolveAlias())
            {
                // Each style bit is set or cleared to match DataFromFake2, so a bit that is
                // applied but off removes it from the target font.
                if ((this.DataFromFake2.Style & TFlxFontStyles.Italic) != TFlxFontStyles.None)
                    font.Style |= TFlxFontStyles.Italic;
                else
                    font.Style &= ~TFlxFontStyles.Italic;

                if ((this.DataFromFake2.Style & TFlxFontStyles.Bold) != TFlxFontStyles.None)
                    font.Style |= TFlxFontStyles.Bold;
                else
                    font.Style &= ~TFlxFontStyles.Bold;
            }

            if (this.PreActions.HasStyleStrikeout())
            {
                if ((this.DataFromFake2.Style & TFlxFontStyles.StrikeOut) != TFlxFontStyles.None)
                    font.Style |= TFlxFontStyles.StrikeOut;
                else
                    font.Style &= ~TFlxFontStyles.StrikeOut;
            }

            if (this.PreActions.DelayedRaise())
            {
                if ((this.DataFromFake2.Style & TFlxFontStyles.Superscript) != TFlxFontStyles.None)
                    font.Style |= TFlxFontStyles.Superscript;
                else
                    font.Style &= ~TFlxFontStyles.Superscript;

                if ((this.DataFromFake2.Style & TFlxFontStyles.Subscript) != TFlxFontStyles.None)
                    font.Style |= TFlxFontStyles.Subscript;
                else
                    font.Style &= ~TFlxFontStyles.Subscript;
            }

            if (this.PreActions.Underline)
                font.Underline = DataFromFake2.Underline;

            if (this.PreActions.Color)
                font.Color = DataFromFake2.Color;
        }
        #endregion

    }
}
