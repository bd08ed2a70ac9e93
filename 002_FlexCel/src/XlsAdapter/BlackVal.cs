/*
 * Converts a conditional-format rule to and from a byte record. BothWays builds the record, and
 * OnMouseDown reads one back into a rule plus a format that it adds to a list. A record is a
 * 6-byte header (type byte, operator byte, two 16-bit formula lengths), then a format block
 * written by DoResolve and read by ValidateChange, then the formula bytes. The format block opens
 * with a 32-bit flag word whose bits say which optional parts follow, so writer and reader must
 * walk those parts in the same order and with the same sizes. For rule kinds other than a cell
 * comparison, FromNamespace and its helpers build the formula as a sequence of items, where each
 * function item is looked up by name with a fixed argument count.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class BlackVal : ComboBoxWidget
    {
        /// <summary>
        /// These values are passed as the first argument of Int16Enum.GetMode for function items,
        /// and as the first argument of MongoMaxKey and NoopConsumer items. Which constant goes
        /// with which item differs from builder to builder, so each pairing has to stay as it is.
        /// </summary>
        private const FlexCel.Core.OAuthProvider MvxBindTag = (FlexCel.Core.OAuthProvider)66;  // B
        private const FlexCel.Core.OAuthProvider LastCleaning = (FlexCel.Core.OAuthProvider)65; // A
        private const FlexCel.Core.OAuthProvider SCHEME = (FlexCel.Core.OAuthProvider)76;
        private const FlexCel.Core.OAuthProvider MappingEngine = (FlexCel.Core.OAuthProvider)97; // a
        private const FlexCel.Core.OAuthProvider AllVisualLines = (FlexCel.Core.OAuthProvider)101; // e

        #region Ctor
        /// <summary>
        /// Hands all three arguments to the ComboBoxWidget base unchanged; OnMouseDown later reads
        /// the record bytes through ConsumerId.
        /// </summary>
        public BlackVal(int FormValues, byte[] InnerRoot, OptionValue CloseCount)
            : base(FormValues, InnerRoot, CloseCount)
        {
        }
        #endregion

        #region Decode
        /// <summary>
        /// Builds the 32-bit flag word that opens a format block. For the four border sides and the
        /// three fill parts, a set bit means the part is not applied. The bits 0x04000000,
        /// 0x10000000 and 0x20000000 mark that a font, border or fill block follows. Bit 0x02000000
        /// marks a value part and 0x00080000 its absence; TestSafeMode skips storing the value when
        /// 0x00080000 is set.
        /// </summary>
        private static long UpdateDataFrom(OsFlavor IsFaulted, bool Uppercase)
        {
            // A null format gets a fixed word with no block bit set, so DoResolve writes nothing
            // after its 6 header bytes; BothWays passes null when the format index is out of
            // range.
            if (IsFaulted == null) return 0x803F3FFF;

            // Example: only left and top borders applied, no font or fill, Uppercase false gives
            // 0x3FF | 0x800 | 0x2000 | 0xC000 | 0x70000 | 0x80300000 | 0x00080000 | 0x10000000 =
            // 0x903FEBFF.
            long Flags = 0x3FF;

            // A null border object counts as every side not applied, so all four side bits get
            // set.
            Flags |= (IsFaulted.Grocery == null || !IsFaulted.Grocery.Left) ? 0x400 : 0;
            Flags |= (IsFaulted.Grocery == null || !IsFaulted.Grocery.Right) ? 0x800 : 0;
            Flags |= (IsFaulted.Grocery == null || !IsFaulted.Grocery.Top) ? 0x1000 : 0;
            Flags |= (IsFaulted.Grocery == null || !IsFaulted.Grocery.Bottom) ? 0x2000 : 0;
            Flags |= 0xC000;

            // Unlike the border and font objects, SearchService is read without a null test; each
            // of its three parts sets its bit when absent.
            Flags |= IsFaulted.SearchService.Pattern ? 0 : 0x10000;
            Flags |= IsFaulted.SearchService.FgColor ? 0 : 0x20000;
            Flags |= IsFaulted.SearchService.BgColor ? 0 : 0x40000;

            Flags |= 0x80300000;

            // The value bit is set only when the caller asks for a value and the format carries
            // IsReadMode; otherwise 0x00080000 tells the reader to ignore any value bytes.
            if (Uppercase && IsFaulted.IsReadMode != null)
                Flags |= 0x02000000;
            else
                Flags |= 0x00080000;
            // Each block bit is set only for a non-empty part, under the same tests BothWays uses
            // for ShowFont, Showborders and ShowFill, so the sizes BothWays adds up agree with
            // what DoResolve writes.
            if (IsFaulted.FlagSealed != null && !IsFaulted.FlagSealed.IsEmpty)
                Flags |= 0x04000000;

            if (IsFaulted.Grocery != null && !IsFaulted.Grocery.IsEmpty)
                Flags |= 0x10000000;

            if (!IsFaulted.SearchService.IsEmpty)
                Flags |= 0x20000000;

            return Flags;
        }

        /// <summary>
        /// Writes one format block at InterestedIn and returns the position just past it. The order
        /// is the flag word (4 bytes), two more header bytes, the optional value part, the 118-byte
        /// font block, the 8-byte border block and the 4-byte fill block, each written only when
        /// its bool is true. Only nonzero bytes are written, so the target range must already be
        /// zero. The four bools must agree with the bits UpdateDataFrom sets, or ValidateChange
        /// will read the blocks at the wrong positions.
        /// </summary>
        public static int DoResolve(FlexCel.Core.IFlexCelPalette DataUnitType, OsFlavor FileID, bool CompareToValue, bool AsOfUtc, bool IsSerializable, bool TargetObject, byte[] TypeInstance, int InterestedIn)
        {
            FlexCel.Core.LittleEndian.SetUInt32(TypeInstance, InterestedIn, UpdateDataFrom(FileID, CompareToValue));
            // Byte +4 stays zero unless the long value form below sets its low bit; ValidateChange
            // reads bytes +4 and +5 together as one 16-bit word.
            TypeInstance[InterestedIn + 5] = 0x80; //Special flags, always 80 for now.
            int StartPos = InterestedIn;
            InterestedIn += 6;
            // For the value part, CreateRule chooses between a 2-byte short form, with DefaultTag
            // in its second byte, and a long form: a 16-bit length followed by the bytes ESConsts
            // produces.
            if (CompareToValue)
            {
                if (CreateRule(FileID))
                {
                    TypeInstance[InterestedIn + 1] = (byte)FileID.IsReadMode.DefaultTag;
                    InterestedIn += 2;
                }
                else
                {
                    // Setting the low bit of the word at +4 tells TestSafeMode to take the long
                    // form. The stored length counts its own 2 bytes: a 10-byte body is written as
                    // 12, and the reader advances 12 from the length field.
                    TypeInstance[StartPos + 4] |= 1;
                    ESConsts WorkBook = new ESConsts(EmailLU.TexCoords, FileID.IsReadMode.LockHandler, (FlexCel.Core.TRTFRun[])null, false);
                    FlexCel.Core.LittleEndian.SetUInt16(TypeInstance, InterestedIn, 2 + WorkBook.SpreadSregToAX());
                    InterestedIn += 2;
                    WorkBook.EnqueueMessage(TypeInstance, InterestedIn);
                    InterestedIn += WorkBook.SpreadSregToAX();
                }
            }

            // The font block is 118 bytes. Offsets from its start: +64 size (0xFFFFFFFF when not
            // applied), +68 style byte, +72 weight, +74 super/subscript, +76 underline, +80 color,
            // +88 option bits, +92 and +96 markers for unapplied super/subscript and underline,
            // and +116 a fixed 1. GzipEchoValue reads the same offsets.
            if (AsOfUtc)
            {
                // Size is stored as given, and 0xFFFFFFFF is the marker GzipEchoValue treats as
                // not applied.
                if (FileID.FlagSealed.Size20)
                    FlexCel.Core.LittleEndian.SetUInt32(TypeInstance, InterestedIn + 64, FileID.Scoped.Size20);
                else
                    FlexCel.Core.LittleEndian.SetUInt32(TypeInstance, InterestedIn + 64, 0xFFFFFFFF);

                // Italic and weight share one apply test. The reader treats a weight above 600 as
                // bold, so 700 and 400 fall on either side of that line.
                if (FileID.FlagSealed.CheckOut())
                {
                    if ((FileID.Scoped.Style & FlexCel.Core.TFlxFontStyles.Italic) != 0) TypeInstance[InterestedIn + 68] = 2;
                    if ((FileID.Scoped.Style & FlexCel.Core.TFlxFontStyles.Bold) != 0)
                        FlexCel.Core.LittleEndian.SetUInt16(TypeInstance, InterestedIn + 72, 700);
                    else
                        FlexCel.Core.LittleEndian.SetUInt16(TypeInstance, InterestedIn + 72, 400);
                }
                // Strikeout sets bit 0x80 of the same style byte as italic, so this step uses OR
                // rather than plain assignment.
                if (FileID.FlagSealed.HasStyleStrikeout() && (FileID.Scoped.Style & FlexCel.Core.TFlxFontStyles.StrikeOut) != 0)
                    TypeInstance[InterestedIn + 68] |= 0x80;

                // Superscript is checked before subscript, so a style carrying both ends up stored
                // as 2.
                if (FileID.FlagSealed.ElementAt())
                {
                    if ((FileID.Scoped.Style & FlexCel.Core.TFlxFontStyles.Superscript) != 0) TypeInstance[InterestedIn + 74] = 1;
                    if ((FileID.Scoped.Style & FlexCel.Core.TFlxFontStyles.Subscript) != 0) TypeInstance[InterestedIn + 74] = 2;
                }

                // Underline kinds outside these four leave the byte zero, which GzipEchoValue
                // reads back as no underline.
                if (FileID.FlagSealed.Underline)
                {
                    switch (FileID.Scoped.Underline)
                    {
                        case FlexCel.Core.TFlxUnderline.Single:
                            TypeInstance[InterestedIn + 76] = 1;
                            break;
                        case FlexCel.Core.TFlxUnderline.Double:
                            TypeInstance[InterestedIn + 76] = 2;
                            break;
                        case FlexCel.Core.TFlxUnderline.SingleAccounting:
                            TypeInstance[InterestedIn + 76] = 33;
                            break;
                        case FlexCel.Core.TFlxUnderline.DoubleAccounting:
                            TypeInstance[InterestedIn + 76] = 34;
                            break;
                    }
                }

                // An unapplied color is written as 0xFFFFFFFF, the same marker GzipEchoValue
                // tests.
                if (FileID.FlagSealed.Color)
                    FlexCel.Core.LittleEndian.SetUInt32(TypeInstance, InterestedIn + 80, FileID.Scoped.Color.ComputeCtor(DataUnitType, FlexCel.Core.TAutomaticColor.Font));
                else
                    FlexCel.Core.LittleEndian.SetUInt32(TypeInstance, InterestedIn + 80, 0xFFFFFFFF);

                // The option byte starts at 24, then gains bit 2 when style is not applied and bit
                // 0x80 when strikeout is not applied. The reader tests exactly those two bits, so
                // a clear bit means the part is present.
                TypeInstance[InterestedIn + 88] = 24;
                if (!FileID.FlagSealed.CheckOut()) TypeInstance[InterestedIn + 88] |= 2;
                if (!FileID.FlagSealed.HasStyleStrikeout()) TypeInstance[InterestedIn + 88] |= 0x80;
                // The markers at +92 and +96 are nonzero only when the part is not applied;
                // GzipEchoValue treats zero as applied.
                if (!FileID.FlagSealed.ElementAt()) TypeInstance[InterestedIn + 92] = 1;
                if (!FileID.FlagSealed.Underline) TypeInstance[InterestedIn + 96] = 1;
                TypeInstance[InterestedIn + 116] = 1;
                InterestedIn += 118;
            }

            // The border block is 8 bytes. Left and right styles sit in the low and high nibble of
            // the first byte, top and bottom in the second. Two 16-bit color words follow, each
            // with one side in bits 0-6 and the other from bit 7. CompleteChunk reads both words
            // as one 32-bit value, so top and bottom colors appear at shifts 16 and 23.
            if (IsSerializable)
            {
                int Styles1 = 0;
                // Styles are masked to 4 bits because two of them share one byte.
                if (FileID.Grocery.Left) Styles1 |= (int)FileID.IndexLocals.Left.Style & 0xF;
                if (FileID.Grocery.Right) Styles1 |= ((int)FileID.IndexLocals.Right.Style & 0xF) << 4;
                TypeInstance[InterestedIn] = (byte)Styles1;

                int Styles2 = 0;
                if (FileID.Grocery.Top) Styles2 |= (int)FileID.IndexLocals.Top.Style & 0xF;
                if (FileID.Grocery.Bottom) Styles2 |= ((int)FileID.IndexLocals.Bottom.Style & 0xF) << 4;
                TypeInstance[InterestedIn + 1] = (byte)Styles2;

                int Colors1 = 0;
                if (FileID.Grocery.Left) Colors1 = FileID.IndexLocals.Left.Color.ComputeCtor(DataUnitType, FlexCel.Core.TAutomaticColor.DefaultForeground);
                // Right and bottom colors start at bit 7, directly above the 7 bits of the left or
                // top color.
                if (FileID.Grocery.Right) Colors1 |= FileID.IndexLocals.Right.Color.ComputeCtor(DataUnitType, FlexCel.Core.TAutomaticColor.DefaultForeground) << 7;
                FlexCel.Core.LittleEndian.SetUInt16(TypeInstance, InterestedIn + 2, Colors1);

                int Colors2 = 0;
                if (FileID.Grocery.Top) Colors2 = FileID.IndexLocals.Top.Color.ComputeCtor(DataUnitType, FlexCel.Core.TAutomaticColor.DefaultForeground);
                if (FileID.Grocery.Bottom) Colors2 |= FileID.IndexLocals.Bottom.Color.ComputeCtor(DataUnitType, FlexCel.Core.TAutomaticColor.DefaultForeground) << 7;
                FlexCel.Core.LittleEndian.SetUInt16(TypeInstance, InterestedIn + 4, Colors2);

                InterestedIn += 8;
            }

            // The fill block is 4 bytes: the pattern in bits 2-7 of the second byte, and both
            // colors in the 16-bit word at +2. The pattern is stored minus one: style value 2
            // becomes (1 << 2) = 4, and MinCapacity computes (4 >> 2) + 1 = 2.
            if (TargetObject)
            {
                FlexCel.Core.TFlxPatternStyle PatternStyle = FileID.CatchUpError.Pattern;
                FlexCel.Core.TExcelColor BgColor = FileID.CatchUpError.BgColor;
                FlexCel.Core.TExcelColor FgColor = FileID.CatchUpError.FgColor;

                // This block has no room for a gradient, so one is written as a solid fill in the
                // first stop's color with an automatic background. An empty stop list keeps the
                // foreground unchanged. Reading it back gives a solid fill.
                if (PatternStyle == FlexCel.Core.TFlxPatternStyle.Gradient)
                {
                    PatternStyle = FlexCel.Core.TFlxPatternStyle.Solid;
                    BgColor = FlexCel.Core.TExcelColor.Automatic;
                    if (FileID.CatchUpError.Gradient.Stops.Length > 0)
                    {
                        FgColor = FileID.CatchUpError.Gradient.Stops[0].Color;
                    }
                }

                //FillPattern
                if (FileID.SearchService.Pattern)
                    TypeInstance[InterestedIn + 1] = (byte)(((int)(PatternStyle - 1) << 2) & 0xFF);

                //Pattern colors
                int Color = 0;
                if (FileID.SearchService.FgColor)
                    Color = FgColor.ComputeCtor(DataUnitType, FlexCel.Core.TAutomaticColor.DefaultForeground) & 0x7F;

                // Each color is masked to 7 bits before packing, so only indexes 0-127 come back
                // unchanged when read.
                if (FileID.SearchService.BgColor)
                    Color += (BgColor.ComputeCtor(DataUnitType, FlexCel.Core.TAutomaticColor.DefaultBackground) & 0x7F) << 7;

                FlexCel.Core.LittleEndian.SetUInt16(TypeInstance, InterestedIn + 2, Color);
                InterestedIn += 4;
            }
            return InterestedIn;
        }

        /// <summary>
        /// True when looking up DefaultTag through BigDecimal.ValueEquals returns exactly the
        /// LockHandler string, so the one-byte short form restores the same value. Any other string
        /// needs the long form. IsReadMode must not be null.
        /// </summary>
        public static bool CreateRule(OsFlavor MyChild)
        {
            return (BigDecimal.ValueEquals(MyChild.IsReadMode.DefaultTag) == MyChild.IsReadMode.LockHandler);
        }
        #endregion

        #region Encode




        /// <summary>
        /// Builds the full record for one rule, or only its size. AnythingElse always receives the
        /// size: 6 header bytes plus the 6 format header bytes make the fixed 12, then come the
        /// formula arrays and 118, 8 and 4 for the font, border and fill blocks. Example: a CellIs
        /// rule with a 5-byte first formula, no second formula and a font-only format needs 12 + 5
        /// + 118 = 135 bytes. With PrimalityTest true, the method returns null once the size is
        /// known.
        /// </summary>
        public static byte[] BothWays(FlexCel.Core.TextMap GuidValue, Projections Optimisation, IconBarManager ShowError, GoogleConsumer TestClient, DateAuto NormalizedUri, FlexCel.Core.IFlexCelPalette OnMissing, bool PrimalityTest, out int AnythingElse)
        {
            AnythingElse = 0;
            byte[] Value1Array = null;
            byte[] Value2Array = null;
            byte CondType = 0;
            byte CondType2 = 0;
            int Value1Used = 0;
            int Value2Used = 0;
            // A cell-comparison rule stores up to two formulas and its operator, with type byte 1.
            // Every other kind gets one formula from FromNamespace and type byte 2, with the
            // operator byte left at 0; OnMouseDown turns type 2 back into an Expression rule
            // holding that formula.
            if (ShowError.HttpContext == FlexCel.Core.TConditionalFormatKind.CellIs)
            {
                if (ShowError.CacheManager != null) Value1Array = AtomController.IsSatisfiedBy(NormalizedUri, ShowError.CacheManager, TypeSpecTable.Minifier, out Value1Used);
                if (ShowError.BusEvents != null) Value2Array = AtomController.IsSatisfiedBy(NormalizedUri, ShowError.BusEvents, TypeSpecTable.Minifier, out Value2Used);
                CondType2 = 1;
                CondType = (byte)ShowError.Conneg;
            }
            else
            {
                // FromNamespace returns null for kinds it does not handle; the record then carries
                // no formula and a zero length.
                FlexCel.Core.ChangePassword f = FromNamespace(ShowError, GuidValue, TestClient[0]);
                if (f != null) Value1Array = AtomController.IsSatisfiedBy(NormalizedUri, f, TypeSpecTable.Minifier, out Value1Used);
                CondType2 = 2;
            }

            OsFlavor fmt = null;
            bool ShowFont = false;
            bool Showborders = false;
            bool ShowFill = false;
            // An index outside the list leaves fmt null, so no font, border or fill block is
            // written and DoResolve writes the null-format flag word.
            if (ShowError.ScoreThreshold >= 0 && ShowError.ScoreThreshold < Optimisation.Changing)
            {
                fmt = Optimisation[ShowError.ScoreThreshold];
                ShowFont = fmt.FlagSealed != null && !fmt.FlagSealed.IsEmpty;
                Showborders = fmt.Grocery != null && !fmt.Grocery.IsEmpty;
                ShowFill = !fmt.SearchService.IsEmpty;
            }

            int FmtSize = 0;
            if (Value1Array != null) FmtSize += Value1Array.Length;
            if (Value2Array != null) FmtSize += Value2Array.Length;
            if (ShowFont) FmtSize += 118;
            if (Showborders) FmtSize += 8;
            if (ShowFill) FmtSize += 4;
            AnythingElse = 12 + FmtSize;

            if (PrimalityTest) return null;

            // The new array is zero-filled, which DoResolve depends on because it skips writing
            // zero bytes.
            byte[] Result = new byte[AnythingElse];
            Result[0] = CondType2;
            Result[1] = CondType;
            // The header stores the counts returned by IsSatisfiedBy, and OnMouseDown reads
            // exactly that many bytes for each formula.
            if (Value1Array != null) FlexCel.Core.LittleEndian.SetUInt16(Result, 2, Value1Used);
            if (Value2Array != null) FlexCel.Core.LittleEndian.SetUInt16(Result, 4, Value2Used);

            int UsedSize = 6;

            // CompareToValue is false here, so the format block never gets a value part; the fixed
            // 12 in the size relies on that.
            UsedSize = DoResolve(OnMissing, fmt, false, ShowFont, Showborders, ShowFill, Result, UsedSize);

            // Formulas follow the format block, first then second, in the order OnMouseDown reads
            // them.
            if (Value1Array != null)
            {
                Array.Copy(Value1Array, 0, Result, UsedSize, Value1Array.Length);
                UsedSize += Value1Array.Length;
            }
            if (Value2Array != null)
            {
                Array.Copy(Value2Array, 0, Result, UsedSize, Value2Array.Length);
                UsedSize += Value2Array.Length;
            }
            return Result;
        }

        /// <summary>
        /// Maps each rule kind to a formula; Expression returns the rule's stored formula as is. In
        /// every builder, a function item comes after the items it takes as arguments, and each
        /// carries its argument count, so item order matters. Kinds not listed here, CellIs among
        /// them, give null.
        /// </summary>
        public static FlexCel.Core.ChangePassword FromNamespace(IconBarManager ControlWorkQ, FlexCel.Core.TextMap BeginCount, TIndexedRange SpaRoom1)
        {
            switch (ControlWorkQ.HttpContext)
            {
                case FlexCel.Core.TConditionalFormatKind.Expression:
                    return ControlWorkQ.CacheManager;
                case FlexCel.Core.TConditionalFormatKind.TopN:
                    return AdjustForScale(ControlWorkQ, BeginCount, SpaRoom1);
                case FlexCel.Core.TConditionalFormatKind.UniqueValues:
                    return AddMap(BeginCount, SpaRoom1, false);
                case FlexCel.Core.TConditionalFormatKind.DuplicateValues:
                    return AddMap(BeginCount, SpaRoom1, true);
                case FlexCel.Core.TConditionalFormatKind.ContainsText:
                    return HandleSeeAlso(ControlWorkQ, BeginCount, true);
                case FlexCel.Core.TConditionalFormatKind.NotContainsText:
                    return HandleSeeAlso(ControlWorkQ, BeginCount, false);
                case FlexCel.Core.TConditionalFormatKind.BeginsWith:
                    return Test1Key(ControlWorkQ, BeginCount, true);
                case FlexCel.Core.TConditionalFormatKind.EndsWith:
                    return Test1Key(ControlWorkQ, BeginCount, false);
                case FlexCel.Core.TConditionalFormatKind.ContainsBlanks:
                    return TestAbs(ControlWorkQ, BeginCount, true);
                case FlexCel.Core.TConditionalFormatKind.NotContainsBlanks:
                    return TestAbs(ControlWorkQ, BeginCount, false);
                case FlexCel.Core.TConditionalFormatKind.ContainsErrors:
                    return AddAADGroup(ControlWorkQ, BeginCount, true);
                case FlexCel.Core.TConditionalFormatKind.NotContainsErrors:
                    return AddAADGroup(ControlWorkQ, BeginCount, false);
                case FlexCel.Core.TConditionalFormatKind.TimePeriod:
                    return LogMessage(ControlWorkQ.ComErrorMask, BeginCount);
                case FlexCel.Core.TConditionalFormatKind.AboveAverage:
                    // A RESERVERD of zero selects the plain average form; any other value goes to
                    // the form that also uses STDEVP and RESERVERD.
                    if (ControlWorkQ.RESERVERD == 0)
                        return CreateLayer(ControlWorkQ, BeginCount, SpaRoom1);
                    else
                        return ResolveUsing(ControlWorkQ, BeginCount, SpaRoom1);
            }
            return null;
        }

        /// <summary>
        /// Builds the top-N formula. NoAccessors swaps in SMALL for LARGE, MIN for MAX and a
        /// different final item, so that one flag flips the direction. DelAndC1Table selects a
        /// longer form that also uses INT and IF. Both forms use COUNT, with InsertUtil placed as a
        /// number item.
        /// </summary>
        private static FlexCel.Core.ChangePassword AdjustForScale(IconBarManager MojeIme, FlexCel.Core.TextMap SourceFooValue, TIndexedRange FlowDirection)
        {
            FlexCel.Core.NotFound FUNC_COUNT = FlexCel.Core.Int16Enum.GetMode(MvxBindTag, FlexCel.Core.FunctionSpecTable.GetByName("COUNT"), 1, SourceFooValue);
            FlexCel.Core.NotFound Small = FlexCel.Core.Int16Enum.GetMode(LastCleaning, FlexCel.Core.FunctionSpecTable.GetByName(MojeIme.NoAccessors ? "SMALL" : "LARGE"), 2, SourceFooValue);

            FlexCel.Core.NotFound Ascending = MojeIme.NoAccessors ? (FlexCel.Core.NotFound)FlexCel.Core.StreamHead.Service : FlexCel.Core.ObjectWriter.StartingFrom;
            // In the longer form, the range item appears four times, each built fresh from
            // FlowDirection with the same arguments.
            if (MojeIme.DelAndC1Table)
            {
                FlexCel.Core.NotFound FUNC_INT = FlexCel.Core.Int16Enum.GetMode(LastCleaning, FlexCel.Core.FunctionSpecTable.GetByName("INT"), 1, SourceFooValue);
                FlexCel.Core.NotFound FUNC_IF = FlexCel.Core.Int16Enum.GetMode(MvxBindTag, FlexCel.Core.FunctionSpecTable.GetByName("IF"), 3, SourceFooValue);
                FlexCel.Core.NotFound FUNC_MAX = FlexCel.Core.Int16Enum.GetMode(MvxBindTag, FlexCel.Core.FunctionSpecTable.GetByName(MojeIme.NoAccessors ? "MIN" : "MAX"), 1, SourceFooValue);
                return new FlexCel.Core.ChangePassword(
                    new FlexCel.Core.NoopConsumer(FlexCel.Core.OAuthProvider.Target, FlowDirection.SegmentMatch, FlowDirection.Locked, true, true, FlowDirection.Track, FlowDirection.LeasedValue, true, true),
                    FUNC_COUNT, new FlexCel.Core.MethodEntry(MojeIme.InsertUtil), FlexCel.Core.DumpingHandler.AllToDoItems, FlexCel.Core.LessCompiler.LessThan, FUNC_INT,
                    new FlexCel.Core.MethodEntry(0), FlexCel.Core.BasicTagger.Somethings, new FlexCel.Core.NullableValues(18),
                    new FlexCel.Core.NoopConsumer(FlexCel.Core.OAuthProvider.Target, FlowDirection.SegmentMatch, FlowDirection.Locked, true, true, FlowDirection.Track, FlowDirection.LeasedValue, true, true),
                    new FlexCel.Core.NoopConsumer(FlexCel.Core.OAuthProvider.Target, FlowDirection.SegmentMatch, FlowDirection.Locked, true, true, FlowDirection.Track, FlowDirection.LeasedValue, true, true),
                    FUNC_COUNT, new FlexCel.Core.MethodEntry(MojeIme.InsertUtil), FlexCel.Core.DumpingHandler.AllToDoItems, FlexCel.Core.LessCompiler.LessThan, FUNC_INT,
                    Small, new FlexCel.Core.GroupByBuilder(23), SourceFooValue.DeserializeUTC(FlexCel.Core.LeaseStatus.StringField3, 1, false),
                    new FlexCel.Core.NoopConsumer(FlexCel.Core.OAuthProvider.Target, FlowDirection.SegmentMatch, FlowDirection.Locked, true, true, FlowDirection.Track, FlowDirection.LeasedValue, true, true),
                    FUNC_MAX, new FlexCel.Core.GroupByBuilder(23), FUNC_IF, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym), Ascending);
            }
            else
            {
                // The shorter form uses a 2-argument MIN, unlike the 1-argument MIN or MAX of the
                // longer form.
                FlexCel.Core.NotFound FUNC_EXTREME = FlexCel.Core.Int16Enum.GetMode(MvxBindTag, FlexCel.Core.FunctionSpecTable.GetByName("MIN"), 2, SourceFooValue);
                return new FlexCel.Core.ChangePassword(
                    new FlexCel.Core.NoopConsumer(FlexCel.Core.OAuthProvider.Target, FlowDirection.SegmentMatch, FlowDirection.Locked, true, true, FlowDirection.Track, FlowDirection.LeasedValue, true, true),
                    FlexCel.Core.InputTypeModel.Admins, SourceFooValue.DeserializeUTC(FlexCel.Core.LeaseStatus.StringField3, 1, false), new FlexCel.Core.MethodEntry(MojeIme.InsertUtil),
                    new FlexCel.Core.NoopConsumer(FlexCel.Core.OAuthProvider.Target, FlowDirection.SegmentMatch, FlowDirection.Locked, true, true, FlowDirection.Track, FlowDirection.LeasedValue, true, true),
                    FUNC_COUNT, FUNC_EXTREME, Small, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym), Ascending);
            }
        }

        /// <summary>
        /// Unique and duplicate rules share one formula built on COUNTIF, set against the number 1
        /// through Choose, then joined by AND with NOT of ISBLANK. AutoCrop true (duplicates) uses
        /// BasicTagger.Somethings, and false (unique) uses ProgramBase.Nickname.
        /// </summary>
        private static FlexCel.Core.ChangePassword AddMap(FlexCel.Core.TextMap EventFilter, TIndexedRange CreatingStream, bool AutoCrop)
        {
            FlexCel.Core.NotFound FUNC_COUNTIF = FlexCel.Core.Int16Enum.GetMode(LastCleaning, FlexCel.Core.FunctionSpecTable.GetByName("COUNTIF"), 2, EventFilter);
            FlexCel.Core.NotFound FUNC_ISBLANK = FlexCel.Core.Int16Enum.GetMode(LastCleaning, FlexCel.Core.FunctionSpecTable.GetByName("ISBLANK"), 1, EventFilter);
            FlexCel.Core.NotFound FUNC_NOT = FlexCel.Core.Int16Enum.GetMode(LastCleaning, FlexCel.Core.FunctionSpecTable.GetByName("NOT"), 1, EventFilter);
            FlexCel.Core.NotFound FUNC_AND = FlexCel.Core.Int16Enum.GetMode(MvxBindTag, FlexCel.Core.FunctionSpecTable.GetByName("AND"), 2, EventFilter);

            FlexCel.Core.NotFound Choose = AutoCrop? (FlexCel.Core.NotFound)FlexCel.Core.BasicTagger.Somethings :  (FlexCel.Core.NotFound)FlexCel.Core.ProgramBase.Nickname;
            return new FlexCel.Core.ChangePassword(new FlexCel.Core.NoopConsumer(FlexCel.Core.OAuthProvider.Target, CreatingStream.SegmentMatch, CreatingStream.Locked, true, true, CreatingStream.Track, CreatingStream.LeasedValue, true, true),
                EventFilter.DeserializeUTC(FlexCel.Core.LeaseStatus.StringField3, 1, false), new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym), FUNC_COUNTIF,
                new FlexCel.Core.MethodEntry(1), Choose, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym), FUNC_ISBLANK, FUNC_NOT, FUNC_AND);
        }

        /// <summary>
        /// Builds the text-contains formula: the rule's expression items, an item built from
        /// SCHEME, then SEARCH, ISERROR and, for ContainsText only, NOT. Example: 3 expression
        /// items give ContainsText a 7-item array (0-2 expression, 3 the SCHEME item, 4 SEARCH, 5
        /// ISERROR, 6 NOT), and NotContainsText a 6-item array without NOT.
        /// </summary>
        private static FlexCel.Core.ChangePassword HandleSeeAlso(IconBarManager NotMapped2, FlexCel.Core.TextMap DateTimeUtc, bool FloatGlobalId)
        {
            FlexCel.Core.NotFound FUNC_SEARCH = FlexCel.Core.Int16Enum.GetMode(MvxBindTag, FlexCel.Core.FunctionSpecTable.GetByName("SEARCH"), 2, DateTimeUtc);
            FlexCel.Core.NotFound FUNC_ISERROR = FlexCel.Core.Int16Enum.GetMode(LastCleaning, FlexCel.Core.FunctionSpecTable.GetByName("ISERROR"), 1, DateTimeUtc);
            FlexCel.Core.NotFound FUNC_NOT = FlexCel.Core.Int16Enum.GetMode(LastCleaning, FlexCel.Core.FunctionSpecTable.GetByName("NOT"), 1, DateTimeUtc);

            // ExtraParams must equal the number of items written after the expression, or the
            // array ends with an empty slot or runs out of room.
            int ExtraParams = FloatGlobalId ? 4 : 3;

            // PostComments is used as the number of items in the stored expression; HighlightUpTo
            // copies that many from CacheManager.
            int Expressions = NotMapped2.CacheManager.PostComments;
            FlexCel.Core.NotFound[] Tokens = HighlightUpTo(NotMapped2, ExtraParams, Expressions);
            Tokens[Expressions] = new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym);
            Tokens[Expressions + 1] = FUNC_SEARCH;
            Tokens[Expressions + 2] = FUNC_ISERROR;
            if (FloatGlobalId)
                Tokens[Expressions + 3] = FUNC_NOT;
            return new FlexCel.Core.ChangePassword(Tokens);
        }

        /// <summary>
        /// Allocates ReplaceMode plus Anchor slots and fills only the first ReplaceMode with items
        /// from the stored expression; the caller fills the Anchor slots at the end.
        /// </summary>
        private static FlexCel.Core.NotFound[] HighlightUpTo(IconBarManager TestRegister, int Anchor, int ReplaceMode)
        {
            FlexCel.Core.NotFound[] Tokens = new FlexCel.Core.NotFound[ReplaceMode + Anchor];
            for (int i = 0; i < ReplaceMode; i++)
            {
                Tokens[i] = TestRegister.CacheManager.Equality2(i).DefineParam();
            }
            return Tokens;
        }

        /// <summary>
        /// Builds the begins-with and ends-with formula. The SCHEME item and the expression feed
        /// LEN and LEFT or RIGHT, then a second copy of the expression and ProgramBase.Nickname
        /// close it. Example: 2 expression items give 8 slots: 0 the SCHEME item, 1-2 expression, 3
        /// LEN, 4 LEFT or RIGHT, 5-6 expression, 7 Nickname.
        /// </summary>
        private static FlexCel.Core.ChangePassword Test1Key(IconBarManager PasswordFormat, FlexCel.Core.TextMap BreakAfter, bool Rollovers)
        {
            FlexCel.Core.NotFound FUNC_LEN = FlexCel.Core.Int16Enum.GetMode(LastCleaning, FlexCel.Core.FunctionSpecTable.GetByName("LEN"), 1, BreakAfter);
            FlexCel.Core.NotFound FUNC_RIGHT_LEFT = FlexCel.Core.Int16Enum.GetMode(MvxBindTag, FlexCel.Core.FunctionSpecTable.GetByName(Rollovers ? "LEFT" : "RIGHT"), 2, BreakAfter);

            int ExtraParams = 4;
            int Expressions = PasswordFormat.CacheManager.PostComments;
            FlexCel.Core.NotFound[] Tokens = new FlexCel.Core.NotFound[ExtraParams + Expressions * 2];
            Tokens[0] = new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym);
            CleanUp(PasswordFormat, Expressions, Tokens, 1);
            Tokens[1 + Expressions] = FUNC_LEN;
            Tokens[2 + Expressions] = FUNC_RIGHT_LEFT;
            // The second copy starts at 3 + Expressions, right after LEFT or RIGHT, and ends just
            // before the last slot.
            CleanUp(PasswordFormat, Expressions, Tokens, 3 + Expressions);
            Tokens[3 + 2 * Expressions] = FlexCel.Core.ProgramBase.Nickname;

            return new FlexCel.Core.ChangePassword(Tokens);
        }

        /// <summary>
        /// Writes IsRoot items from the stored expression into EventLogHTML starting at AsBytes,
        /// each obtained through Equality2 and DefineParam.
        /// </summary>
        private static void CleanUp(IconBarManager IsUnix, int IsRoot, FlexCel.Core.NotFound[] EventLogHTML, int AsBytes)
        {
            for (int i = 0; i < IsRoot; i++)
            {
                EventLogHTML[AsBytes + i] = IsUnix.CacheManager.Equality2(i).DefineParam();
            }
        }

        /// <summary>
        /// Builds the blank tests: the SCHEME item passes through TRIM and then LEN, and is set
        /// against the number 0 with Choose. ContainsBlanks uses ProgramBase.Nickname and
        /// NotContainsBlanks uses BasicTagger.Somethings, the same pair AddMap uses.
        /// </summary>
        private static FlexCel.Core.ChangePassword TestAbs(IconBarManager HasBeenSet, FlexCel.Core.TextMap ButtonText, bool IsHideBySig)
        {
            FlexCel.Core.NotFound FUNC_TRIM = FlexCel.Core.Int16Enum.GetMode(LastCleaning, FlexCel.Core.FunctionSpecTable.GetByName("TRIM"), 1, ButtonText);
            FlexCel.Core.NotFound FUNC_LEN = FlexCel.Core.Int16Enum.GetMode(LastCleaning, FlexCel.Core.FunctionSpecTable.GetByName("LEN"), 1, ButtonText);
            FlexCel.Core.NotFound Choose = IsHideBySig ?  (FlexCel.Core.NotFound)FlexCel.Core.ProgramBase.Nickname : (FlexCel.Core.NotFound)FlexCel.Core.BasicTagger.Somethings;
            return new FlexCel.Core.ChangePassword(new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                FUNC_TRIM, FUNC_LEN, new FlexCel.Core.MethodEntry(0), Choose);
        }

        /// <summary>
        /// Builds the error tests: ISERROR of the SCHEME item, with NOT added for
        /// NotContainsErrors. The NOT item is looked up only on that path.
        /// </summary>
        private static FlexCel.Core.ChangePassword AddAADGroup(IconBarManager GetIsSpecified, FlexCel.Core.TextMap NewIntent, bool CartIdPrompt)
        {
            FlexCel.Core.NotFound FUNC_ISERROR = FlexCel.Core.Int16Enum.GetMode(LastCleaning, FlexCel.Core.FunctionSpecTable.GetByName("ISERROR"), 1, NewIntent);
            if (CartIdPrompt)
            {
                return new FlexCel.Core.ChangePassword(new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                    FUNC_ISERROR);
            }
            FlexCel.Core.NotFound FUNC_NOT = FlexCel.Core.Int16Enum.GetMode(LastCleaning, FlexCel.Core.FunctionSpecTable.GetByName("NOT"), 1, NewIntent);

            return new FlexCel.Core.ChangePassword(new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                FUNC_ISERROR, FUNC_NOT);
        }

        /// <summary>
        /// Builds the date-period formulas from TODAY, FLOOR, ROUNDDOWN, WEEKDAY, MONTH and YEAR.
        /// All nine function items are looked up before the switch, whichever period is asked for.
        /// Every case starts with RgbaFunction.ShowWarnings.
        /// </summary>
        private static FlexCel.Core.ChangePassword LogMessage(FlexCel.Core.TTimePeriod TimeHours, FlexCel.Core.TextMap CreatedOn)
        {
            FlexCel.Core.NotFound FUNC_TODAY = FlexCel.Core.Int16Enum.GetMode(LastCleaning, FlexCel.Core.FunctionSpecTable.GetByName("TODAY"), 0, CreatedOn);
            FlexCel.Core.NotFound FUNC_FLOOR = FlexCel.Core.Int16Enum.GetMode(LastCleaning, FlexCel.Core.FunctionSpecTable.GetByName("FLOOR"), 2, CreatedOn);
            FlexCel.Core.NotFound FUNC_AND = FlexCel.Core.Int16Enum.GetMode(MvxBindTag, FlexCel.Core.FunctionSpecTable.GetByName("AND"), 2, CreatedOn);
            // AND is looked up twice, with 2 and with 3 arguments, because each item carries a
            // fixed argument count.
            FlexCel.Core.NotFound FUNC_ANDB3 = FlexCel.Core.Int16Enum.GetMode(MvxBindTag, FlexCel.Core.FunctionSpecTable.GetByName("AND"), 3, CreatedOn);
            FlexCel.Core.NotFound FUNC_OR = FlexCel.Core.Int16Enum.GetMode(MvxBindTag, FlexCel.Core.FunctionSpecTable.GetByName("OR"), 2, CreatedOn);
            FlexCel.Core.NotFound FUNC_ROUNDDOWN = FlexCel.Core.Int16Enum.GetMode(LastCleaning, FlexCel.Core.FunctionSpecTable.GetByName("ROUNDDOWN"), 2, CreatedOn);
            FlexCel.Core.NotFound FUNC_WEEKDAY = FlexCel.Core.Int16Enum.GetMode(FlexCel.Core.OAuthProvider.NotADateTime, FlexCel.Core.FunctionSpecTable.GetByName("WEEKDAY"), 1, CreatedOn);
            FlexCel.Core.NotFound FUNC_MONTH = FlexCel.Core.Int16Enum.GetMode(LastCleaning, FlexCel.Core.FunctionSpecTable.GetByName("MONTH"), 1, CreatedOn);
            FlexCel.Core.NotFound FUNC_YEAR = FlexCel.Core.Int16Enum.GetMode(LastCleaning, FlexCel.Core.FunctionSpecTable.GetByName("YEAR"), 1, CreatedOn);

            switch (TimeHours)
            {
                // Today, Yesterday and Tomorrow differ only in the number 1 and the item after it
                // that follow TODAY.
                case FlexCel.Core.TTimePeriod.Today:
                    return new FlexCel.Core.ChangePassword(FlexCel.Core.RgbaFunction.ShowWarnings, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        new FlexCel.Core.MethodEntry(1), FUNC_FLOOR, FUNC_TODAY, FlexCel.Core.ProgramBase.Nickname);
                case FlexCel.Core.TTimePeriod.Yesterday:
                    return new FlexCel.Core.ChangePassword(FlexCel.Core.RgbaFunction.ShowWarnings, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        new FlexCel.Core.MethodEntry(1), FUNC_FLOOR, FUNC_TODAY, new FlexCel.Core.MethodEntry(1), FlexCel.Core.TraceHelper.DefaultVerSize, FlexCel.Core.ProgramBase.Nickname);
                case FlexCel.Core.TTimePeriod.Tomorrow:
                    return new FlexCel.Core.ChangePassword(FlexCel.Core.RgbaFunction.ShowWarnings, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        new FlexCel.Core.MethodEntry(1), FUNC_FLOOR, FUNC_TODAY, new FlexCel.Core.MethodEntry(1), FlexCel.Core.ArraySeq_long.RequestResults, FlexCel.Core.ProgramBase.Nickname);
                // Last7Days joins two parts with AND: one built from TODAY, FLOOR and the number
                // 6, and one from FLOOR and TODAY. Both parts end with ObjectWriter.StartingFrom.
                case FlexCel.Core.TTimePeriod.Last7Days:
                    return new FlexCel.Core.ChangePassword(FlexCel.Core.RgbaFunction.ShowWarnings, FUNC_TODAY, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        new FlexCel.Core.MethodEntry(1), FUNC_FLOOR, FlexCel.Core.TraceHelper.DefaultVerSize, new FlexCel.Core.MethodEntry(6), FlexCel.Core.ObjectWriter.StartingFrom,
                        new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        new FlexCel.Core.MethodEntry(1), FUNC_FLOOR, FUNC_TODAY, FlexCel.Core.ObjectWriter.StartingFrom, FUNC_AND);
                // ThisMonth joins a MONTH match and a YEAR match between the SCHEME item and TODAY
                // with AND.
                case FlexCel.Core.TTimePeriod.ThisMonth:
                    return new FlexCel.Core.ChangePassword(FlexCel.Core.RgbaFunction.ShowWarnings, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        FUNC_MONTH, FUNC_TODAY, FUNC_MONTH, FlexCel.Core.ProgramBase.Nickname, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        FUNC_YEAR, FUNC_TODAY, FUNC_YEAR, FlexCel.Core.ProgramBase.Nickname, FUNC_AND);
                // LastMonth joins two groups with OR: a 2-argument AND over the month offset by 1
                // and the same year, and a 3-argument AND built from months 12 and 1 and the year
                // offset by 1.
                case FlexCel.Core.TTimePeriod.LastMonth:
                    return new FlexCel.Core.ChangePassword(FlexCel.Core.RgbaFunction.ShowWarnings, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        FUNC_MONTH, FUNC_TODAY, FUNC_MONTH, new FlexCel.Core.MethodEntry(1), FlexCel.Core.TraceHelper.DefaultVerSize, FlexCel.Core.ProgramBase.Nickname,
                        new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        FUNC_YEAR, FUNC_TODAY, FUNC_YEAR, 
                        FlexCel.Core.ProgramBase.Nickname, //The rest in here is to cover year transitions, as it cannot always simply use year.
                        FUNC_AND, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        FUNC_MONTH, new FlexCel.Core.MethodEntry(12), FlexCel.Core.ProgramBase.Nickname,
                        FUNC_TODAY, FUNC_MONTH, new FlexCel.Core.MethodEntry(1), FlexCel.Core.ProgramBase.Nickname, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym), 
                        FUNC_YEAR, FUNC_TODAY, FUNC_YEAR, new FlexCel.Core.MethodEntry(1), FlexCel.Core.TraceHelper.DefaultVerSize, FlexCel.Core.ProgramBase.Nickname, FUNC_ANDB3, FUNC_OR);
                // NextMonth mirrors LastMonth, with months 1 and 12 swapped and
                // ArraySeq_long.RequestResults in place of TraceHelper.DefaultVerSize.
                case FlexCel.Core.TTimePeriod.NextMonth:
                    return new FlexCel.Core.ChangePassword(FlexCel.Core.RgbaFunction.ShowWarnings, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        FUNC_MONTH, FUNC_TODAY, FUNC_MONTH, new FlexCel.Core.MethodEntry(1), FlexCel.Core.ArraySeq_long.RequestResults, FlexCel.Core.ProgramBase.Nickname,
                        new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        FUNC_YEAR, FUNC_TODAY, FUNC_YEAR, FlexCel.Core.ProgramBase.Nickname, //The rest in here is to cover year transitions, as it cannot always simply use year.
                        FUNC_AND, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        FUNC_MONTH, new FlexCel.Core.MethodEntry(1), FlexCel.Core.ProgramBase.Nickname,
                        FUNC_TODAY, FUNC_MONTH, new FlexCel.Core.MethodEntry(12), FlexCel.Core.ProgramBase.Nickname, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        FUNC_YEAR, FUNC_TODAY, FUNC_YEAR, new FlexCel.Core.MethodEntry(1), FlexCel.Core.ArraySeq_long.RequestResults, FlexCel.Core.ProgramBase.Nickname, FUNC_ANDB3, FUNC_OR);
                // The week cases combine ROUNDDOWN with 0 digits and WEEKDAY of TODAY, and each
                // ends in a 2-argument AND; LastWeek and NextWeek add the constants 7 and 15.
                case FlexCel.Core.TTimePeriod.ThisWeek:
                    return new FlexCel.Core.ChangePassword(FlexCel.Core.RgbaFunction.ShowWarnings, FUNC_TODAY, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        new FlexCel.Core.MethodEntry(0), FUNC_ROUNDDOWN, FlexCel.Core.TraceHelper.DefaultVerSize, FUNC_TODAY, FUNC_WEEKDAY, new FlexCel.Core.MethodEntry(1), FlexCel.Core.TraceHelper.DefaultVerSize, FlexCel.Core.ObjectWriter.StartingFrom,
                        new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        new FlexCel.Core.MethodEntry(0), FUNC_ROUNDDOWN, FUNC_TODAY, FlexCel.Core.TraceHelper.DefaultVerSize, new FlexCel.Core.MethodEntry(7), FUNC_TODAY, FUNC_WEEKDAY, FlexCel.Core.TraceHelper.DefaultVerSize, FlexCel.Core.ObjectWriter.StartingFrom, FUNC_AND);
                case FlexCel.Core.TTimePeriod.LastWeek:
                    return new FlexCel.Core.ChangePassword(FlexCel.Core.RgbaFunction.ShowWarnings, FUNC_TODAY, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        new FlexCel.Core.MethodEntry(0), FUNC_ROUNDDOWN, FlexCel.Core.TraceHelper.DefaultVerSize, FUNC_TODAY, FUNC_WEEKDAY, FlexCel.Core.InputTypeModel.Admins, FlexCel.Core.StreamHead.Service, FUNC_TODAY, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        new FlexCel.Core.MethodEntry(0), FUNC_ROUNDDOWN, FlexCel.Core.TraceHelper.DefaultVerSize, FUNC_TODAY, FUNC_WEEKDAY, new FlexCel.Core.MethodEntry(7), FlexCel.Core.ArraySeq_long.RequestResults, FlexCel.Core.InputTypeModel.Admins, FlexCel.Core.DerivedEvent.Hseparator3, FUNC_AND);
                case FlexCel.Core.TTimePeriod.NextWeek:
                    return new FlexCel.Core.ChangePassword(FlexCel.Core.RgbaFunction.ShowWarnings, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym), new FlexCel.Core.MethodEntry(0), FUNC_ROUNDDOWN, FUNC_TODAY, FlexCel.Core.TraceHelper.DefaultVerSize, new FlexCel.Core.MethodEntry(7),
                        FUNC_TODAY, FUNC_WEEKDAY, FlexCel.Core.TraceHelper.DefaultVerSize, FlexCel.Core.InputTypeModel.Admins, FlexCel.Core.BasicTagger.Somethings, new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                        new FlexCel.Core.MethodEntry(0), FUNC_ROUNDDOWN, FUNC_TODAY, FlexCel.Core.TraceHelper.DefaultVerSize, new FlexCel.Core.MethodEntry(15),
                        FUNC_TODAY, FUNC_WEEKDAY, FlexCel.Core.TraceHelper.DefaultVerSize, FlexCel.Core.InputTypeModel.Admins, FlexCel.Core.DerivedEvent.Hseparator3, FUNC_AND);
                // Any other period yields null, which BothWays writes as an empty formula.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds the above or below average formula without deviations. Here the function items
        /// use MappingEngine and NotADateTime as first argument, and the range items use
        /// AllVisualLines. DeleteToDo and ShardRouter pick one of four final items: StartingFrom,
        /// Hseparator3, Service or Somethings. AVERAGE takes one argument, placed after two IF
        /// items that take ISERROR and ISBLANK results.
        /// </summary>
        private static FlexCel.Core.ChangePassword CreateLayer(IconBarManager Sparkplugs, FlexCel.Core.TextMap DefaultClosed, TIndexedRange MobileUrl)
        {
            FlexCel.Core.NotFound FUNC_ISBLANK = FlexCel.Core.Int16Enum.GetMode(MappingEngine, FlexCel.Core.FunctionSpecTable.GetByName("ISBLANK"), 1, DefaultClosed);
            FlexCel.Core.NotFound FUNC_ISERROR = FlexCel.Core.Int16Enum.GetMode(MappingEngine, FlexCel.Core.FunctionSpecTable.GetByName("ISERROR"), 1, DefaultClosed);
            FlexCel.Core.NotFound FUNC_IF = FlexCel.Core.Int16Enum.GetMode(FlexCel.Core.OAuthProvider.NotADateTime, FlexCel.Core.FunctionSpecTable.GetByName("IF"), 3, DefaultClosed);
            FlexCel.Core.NotFound FUNC_AVERAGE = FlexCel.Core.Int16Enum.GetMode(MvxBindTag, FlexCel.Core.FunctionSpecTable.GetByName("AVERAGE"), 1, DefaultClosed);

            FlexCel.Core.NotFound Choose = null;
            if(Sparkplugs.DeleteToDo)
                Choose = Sparkplugs.ShardRouter ? (FlexCel.Core.NotFound)FlexCel.Core.ObjectWriter.StartingFrom : (FlexCel.Core.NotFound)FlexCel.Core.DerivedEvent.Hseparator3;
            else
                Choose = Sparkplugs.ShardRouter ? (FlexCel.Core.NotFound)FlexCel.Core.StreamHead.Service : (FlexCel.Core.NotFound)FlexCel.Core.BasicTagger.Somethings;

            return new FlexCel.Core.ChangePassword(new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                new FlexCel.Core.NoopConsumer(AllVisualLines, MobileUrl.SegmentMatch, MobileUrl.Locked, true, true, MobileUrl.Track, MobileUrl.LeasedValue, true, true),
                FUNC_ISERROR, new FlexCel.Core.NullableValues(7), DefaultClosed.DeserializeUTC(FlexCel.Core.LeaseStatus.StringField3, 1, false),
                new FlexCel.Core.ProxyMode("", "", false), new FlexCel.Core.GroupByBuilder(21),
                new FlexCel.Core.NoopConsumer(AllVisualLines, MobileUrl.SegmentMatch, MobileUrl.Locked, true, true, MobileUrl.Track, MobileUrl.LeasedValue, true, true),
                FUNC_ISBLANK, new FlexCel.Core.NullableValues(13), DefaultClosed.DeserializeUTC(FlexCel.Core.LeaseStatus.StringField3, 1, false),
                new FlexCel.Core.ProxyMode("", "", false), new FlexCel.Core.GroupByBuilder(18), DefaultClosed.DeserializeUTC(FlexCel.Core.LeaseStatus.StringField3, 1, false),
                new FlexCel.Core.NoopConsumer(AllVisualLines, MobileUrl.SegmentMatch, MobileUrl.Locked, true, true, MobileUrl.Track, MobileUrl.LeasedValue, true, true),
                DefaultClosed.DeserializeUTC(FlexCel.Core.LeaseStatus.StringField3, 1, false), new FlexCel.Core.GroupByBuilder(18), FUNC_IF,
                DefaultClosed.DeserializeUTC(FlexCel.Core.LeaseStatus.StringField3, 1, false), new FlexCel.Core.GroupByBuilder(21), FUNC_IF, FUNC_AVERAGE, Choose);
        }

        /// <summary>
        /// Builds the standard-deviation form: AVERAGE and STDEVP of the range, with RESERVERD as a
        /// number item. With DeleteToDo the number is negated and StartingFrom ends the formula;
        /// otherwise it stays positive and StreamHead.Service ends it. Example: a RESERVERD of 2
        /// gives a TArithmeticToken of -2 in the first case and a MethodEntry of 2 in the second.
        /// </summary>
        private static FlexCel.Core.ChangePassword ResolveUsing(IconBarManager NamespaceCount, FlexCel.Core.TextMap IoTHubDeviceId, TIndexedRange DBUserName)
        {
            FlexCel.Core.NotFound FUNC_AVERAGE = FlexCel.Core.Int16Enum.GetMode(MvxBindTag, FlexCel.Core.FunctionSpecTable.GetByName("AVERAGE"), 1, IoTHubDeviceId);
            FlexCel.Core.NotFound FUNC_STDEVP = FlexCel.Core.Int16Enum.GetMode(MvxBindTag, FlexCel.Core.FunctionSpecTable.GetByName("STDEVP"), 1, IoTHubDeviceId);

            FlexCel.Core.NotFound Ascending = null;
            FlexCel.Core.NotFound Descending = null;
            if (NamespaceCount.DeleteToDo)
            {
                Ascending = (FlexCel.Core.NotFound)FlexCel.Core.ObjectWriter.StartingFrom;
                Descending = new FlexCel.Core.TArithmeticToken(0 - NamespaceCount.RESERVERD);
            }
            else
            {
                Ascending = (FlexCel.Core.NotFound)FlexCel.Core.StreamHead.Service;
                Descending = new FlexCel.Core.MethodEntry(NamespaceCount.RESERVERD);
            }

            return new FlexCel.Core.ChangePassword(new FlexCel.Core.MongoMaxKey(SCHEME, 0, 0, false, false, FlexCel.Core.ExitDelegate.DeftypeSym),
                new FlexCel.Core.NoopConsumer(FlexCel.Core.OAuthProvider.Target, DBUserName.SegmentMatch, DBUserName.Locked, true, true, DBUserName.Track, DBUserName.LeasedValue, true, true),
                FUNC_AVERAGE, FlexCel.Core.TraceHelper.DefaultVerSize, FlexCel.Core.InputTypeModel.Admins,
                new FlexCel.Core.NoopConsumer(FlexCel.Core.OAuthProvider.Target, DBUserName.SegmentMatch, DBUserName.Locked, true, true, DBUserName.Track, DBUserName.LeasedValue, true, true),
                FUNC_STDEVP, Descending, FlexCel.Core.InputTypeModel.Admins, FlexCel.Core.LessCompiler.LessThan, Ascending);
        }
        #endregion
        /// <summary>
        /// Reads the value part written by DoResolve and moves SignUpLinkText past it. The low bit
        /// of ShowEventIndex, the 16-bit word at block offset +4, picks the form. When 0x00080000
        /// is set in Cusine, the bytes are still skipped but IsReadMode is left unchanged.
        /// </summary>
        private static void TestSafeMode(BigDecimal RequestCountry, byte[] CapturedScopes, OsFlavor IsAddOn, ref int SignUpLinkText, long Cusine, int ShowEventIndex)
        {
            bool SkipValues = (Cusine & 0x00080000) != 0;

            if ((ShowEventIndex & 1) == 0)
            {
                // In the short form the second byte is the tag, and a tag whose lookup gives a
                // null or empty name sets nothing. This form is always 2 bytes long.
                int FIX = CapturedScopes[SignUpLinkText + 1];
                if (FIX >= 0)
                {
                    string s = BigDecimal.ValueEquals(FIX);
                    if (!string.IsNullOrEmpty(s) && !SkipValues)
                        IsAddOn.IsReadMode = new DataBuffer(s, FIX, false, "");
                }
                SignUpLinkText += 2;
            }
            else
            {
                string FTLA;
                long Size;
                // In the long form the string starts after the 2-byte length, and the value is
                // found by name in RequestCountry.
                SeatDifference.GetUriString(true, CapturedScopes, SignUpLinkText + 2, false, 0, out FTLA, out Size);
                if (!SkipValues)
                    IsAddOn.IsReadMode = RequestCountry[RequestCountry.SetJSMode(FTLA)];

                // Advances by the stored length, which includes the 2-byte length field itself.
                SignUpLinkText += FlexCel.Core.LittleEndian.GetUInt16(CapturedScopes, SignUpLinkText);
            }
        }

        /// <summary>
        /// Reads the 118-byte font block at the offsets DoResolve writes. It always replaces
        /// FlagSealed and Scoped with new objects, so any earlier font data on Caching is dropped.
        /// </summary>
        private static void GzipEchoValue(byte[] SummaryEvents, OsFlavor Caching, ref int CurrentChunk)
        {
            long Size = FlexCel.Core.LittleEndian.GetUInt32(SummaryEvents, CurrentChunk + 64);
            Caching.FlagSealed = new FlexCel.Core.TFlxApplyFont();
            Caching.Scoped = new FlexCel.Core.TFlxFont();
            if (Size != 0xFFFFFFFF)
            {
                Caching.FlagSealed.Size20 = true;
                Caching.Scoped.Size20 = (int)Size;
            }
            long Font = FlexCel.Core.LittleEndian.GetUInt32(SummaryEvents, CurrentChunk + 68);
            long Special = FlexCel.Core.LittleEndian.GetUInt32(SummaryEvents, CurrentChunk + 88);

            // A clear bit 2 means bold and italic are both applied. A weight above 600 counts as
            // bold, so 700 reads as bold and 400 as regular.
            if ((Special & 0x02) == 0)
            {
                Caching.FlagSealed.StyleEx |= FlexCel.Core.TFlxFontStyles.Bold | FlexCel.Core.TFlxFontStyles.Italic;
                if ((Font & 0x02) != 0) Caching.Scoped.Style |= FlexCel.Core.TFlxFontStyles.Italic;
                if (FlexCel.Core.LittleEndian.GetUInt16(SummaryEvents, CurrentChunk + 72) > 600) Caching.Scoped.Style |= FlexCel.Core.TFlxFontStyles.Bold;
            }
            if ((Special & 0x80) == 0)
            {
                Caching.FlagSealed.StyleEx |= FlexCel.Core.TFlxFontStyles.StrikeOut;
                if ((Font & 0x80) != 0) Caching.Scoped.Style |= FlexCel.Core.TFlxFontStyles.StrikeOut;
            }

            // A zero at +92 means super/subscript is applied, since DoResolve writes 1 there
            // otherwise. The position is read as 16 bits while DoResolve writes one byte; the byte
            // after it is zero in DoResolve's output.
            if (FlexCel.Core.LittleEndian.GetUInt32(SummaryEvents, CurrentChunk + 92) == 0)
            {
                Caching.FlagSealed.StyleEx |= FlexCel.Core.TFlxFontStyles.Superscript | FlexCel.Core.TFlxFontStyles.Subscript;
                int PosMode = FlexCel.Core.LittleEndian.GetUInt16(SummaryEvents, CurrentChunk + 74);
                if (PosMode == 1) Caching.Scoped.Style |= FlexCel.Core.TFlxFontStyles.Superscript;
                if (PosMode == 2) Caching.Scoped.Style |= FlexCel.Core.TFlxFontStyles.Subscript;
            }

            // A zero at +96 means underline is applied; codes outside the four known ones become
            // None.
            Caching.FlagSealed.Underline = FlexCel.Core.LittleEndian.GetUInt32(SummaryEvents, CurrentChunk + 96) == 0;
            if (Caching.FlagSealed.Underline)
            {
                switch (SummaryEvents[CurrentChunk + 76])
                {
                    case 1:
                        Caching.Scoped.Underline = FlexCel.Core.TFlxUnderline.Single;
                        break;
                    case 2:
                        Caching.Scoped.Underline = FlexCel.Core.TFlxUnderline.Double;
                        break;
                    case 33:
                        Caching.Scoped.Underline = FlexCel.Core.TFlxUnderline.SingleAccounting;
                        break;
                    case 34:
                        Caching.Scoped.Underline = FlexCel.Core.TFlxUnderline.DoubleAccounting;
                        break;
                    default:
                        Caching.Scoped.Underline = FlexCel.Core.TFlxUnderline.None;
                        break;
                }
            }

            // A color of 0xFFFFFFFF marks it not applied; any other value goes through
            // RenderOneToOne.
            long Color = FlexCel.Core.LittleEndian.GetUInt32(SummaryEvents, CurrentChunk + 80);
            Caching.FlagSealed.Color = Color != 0xFFFFFFFF;
            if (Caching.FlagSealed.Color)
            {
                Caching.Scoped.Color = FlexCel.Core.TExcelColor.RenderOneToOne((int)Color);
            }

            CurrentChunk += 118;
        }

        /// <summary>
        /// Reads an 8-byte block that DoResolve never writes, because UpdateDataFrom never sets
        /// 0x08000000. A clear bit in RequiredArity means the part is present, and each present
        /// part sets its EdgeBehavior marker and its EQUALS value. Byte 0 holds a 3-bit field cast
        /// to THFlxAlignment, bit 3, a 3-bit field at bits 4-6 cast to TVFlxAlignment, and bit 7.
        /// Byte 1 is stored whole, and byte 2 supplies bit 4 and bits 6-7.
        /// </summary>
        private static void TestNone(byte[] AddressExample, OsFlavor RawDocument, ref int AsRegex, long RequiredArity, int FlyWeight)
        {
            // Both parts are reset first, so values from an earlier read never mix into this one.
            RawDocument.EdgeBehavior = default(FlexCel.XlsAdapter.BlobProperties);
            RawDocument.EQUALS = default(FlexCel.XlsAdapter.TCodeNameRecord);

            if ((RequiredArity & 1) == 0)
            {
                RawDocument.EdgeBehavior.DataSorted = true;
                RawDocument.EQUALS.CachedReads = (FlexCel.Core.THFlxAlignment)(AddressExample[AsRegex] & 0x7);
            }
            if ((RequiredArity & 4) == 0)
            {
                RawDocument.EdgeBehavior.StandAloneSig = true;
                RawDocument.EQUALS.OriginalStream = (AddressExample[AsRegex] & 8) != 0;
            }
            if ((RequiredArity & 2) == 0)
            {
                RawDocument.EdgeBehavior.FirstUpper = true;
                RawDocument.EQUALS.UpdateAddress = (FlexCel.Core.TVFlxAlignment)((AddressExample[AsRegex] >> 4) & 7);
            }
            if ((RequiredArity & 16) == 0)
            {
                RawDocument.EdgeBehavior.ChunkFile = true;
                RawDocument.EQUALS.TpType = (AddressExample[AsRegex] & 128) != 0;
            }

            if ((RequiredArity & 8) == 0)
            {
                RawDocument.EdgeBehavior.NodeStatus = true;
                RawDocument.EQUALS.HttpVerbMask = AddressExample[AsRegex + 1];
            }
            if ((RequiredArity & 64) == 0)
            {
                RawDocument.EdgeBehavior.CommandBusMock = true;
                RawDocument.EQUALS.Label1 = (AddressExample[AsRegex + 2] & 16) != 0;
            }
            // RootNamespace needs two conditions: bit 0x80000000 clear in the flag word and bit
            // 0x8000 set in FlyWeight, the word at block offset +4.
            if ((RequiredArity & 0x80000000) == 0)
            {
                if ((FlyWeight & 0x8000) != 0)
                {
                    RawDocument.EdgeBehavior.Unexpected = true;
                    RawDocument.EQUALS.RootNamespace = (byte)((AddressExample[AsRegex + 2] >> 6) & 3);
                }
            }
            if ((RequiredArity & 32) == 0)
            {
                RawDocument.EdgeBehavior.NoGrip = true;
                // The 32-bit value at +4 picks the source. 0xFF takes the low 4 bits of byte 2,
                // and 0 to 0xFA is stored directly. Any other value, negative ones included,
                // leaves FileKey unchanged while NoGrip stays set.
                long TextColor = FlexCel.Core.LittleEndian.GetInt32(AddressExample, AsRegex + 4);
                if (TextColor == 0xFF)
                    RawDocument.EQUALS.FileKey = (byte)(AddressExample[AsRegex + 2] & 0xF);
                else if (TextColor >= 0x00 && TextColor <= 0xFA)
                    RawDocument.EQUALS.FileKey = (byte)TextColor;
            }

            AsRegex += 8;
        }

        /// <summary>
        /// Reads the 8-byte border block and replaces both border objects, so only sides with a
        /// clear bit in IsFlaged end up applied. Example: a color word of 0x00800081 gives left
        /// color 1 (bits 0-6), right 1 (bits 7-13), top 0 (bits 16-22) and bottom 1 (bits 23-29).
        /// </summary>
        private static void CompleteChunk(byte[] PolicyUrl, OsFlavor Immortal, ref int ErrorsCount, long IsFlaged)
        {
            Immortal.Grocery = new FlexCel.Core.TFlxApplyBorders();
            Immortal.IndexLocals = new FlexCel.Core.TFlxBorders();

            byte Borders1 = PolicyUrl[ErrorsCount];
            byte Borders2 = PolicyUrl[ErrorsCount + 1];
            long Borders3 = FlexCel.Core.LittleEndian.GetUInt32(PolicyUrl, ErrorsCount + 2);

            if ((IsFlaged & 0x00000400) == 0)
            {
                Immortal.Grocery.Left = true;
                Immortal.IndexLocals.Left = new FlexCel.Core.TFlxOneBorder((FlexCel.Core.TFlxBorderStyle)(Borders1 & 0xF), FlexCel.Core.TExcelColor.RenderOneToOne(Borders3 & 0x7F));
            }
            if ((IsFlaged & 0x00000800) == 0)
            {
                Immortal.Grocery.Right = true;
                Immortal.IndexLocals.Right = new FlexCel.Core.TFlxOneBorder((FlexCel.Core.TFlxBorderStyle)((Borders1 >> 4) & 0xF), FlexCel.Core.TExcelColor.RenderOneToOne((Borders3 >> 7) & 0x7F));
            }
            if ((IsFlaged & 0x00001000) == 0)
            {
                Immortal.Grocery.Top = true;
                Immortal.IndexLocals.Top = new FlexCel.Core.TFlxOneBorder((FlexCel.Core.TFlxBorderStyle)(Borders2 & 0xF), FlexCel.Core.TExcelColor.RenderOneToOne((Borders3 >> 16) & 0x7F));
            }
            if ((IsFlaged & 0x00002000) == 0)
            {
                Immortal.Grocery.Bottom = true;
                Immortal.IndexLocals.Bottom = new FlexCel.Core.TFlxOneBorder((FlexCel.Core.TFlxBorderStyle)((Borders2 >> 4) & 0xF), FlexCel.Core.TExcelColor.RenderOneToOne((Borders3 >> 23) & 0x7F));
            }
            ErrorsCount += 8;
        }

        /// <summary>
        /// Reads the 4-byte fill block after resetting both fill parts. The pattern is stored minus
        /// one in bits 2-7 of byte 1, so 1 is added back. The colors come from the 16-bit word at
        /// +2 in the order DoResolve packed them.
        /// </summary>
        private static void MinCapacity(byte[] DateWithAllDay, OsFlavor ContextColumn, ref int IsNestedPublic, long RegisterUrl)
        {
            ContextColumn.SearchService = default(FlexCel.Core.TCondFmtApplyFill);
            ContextColumn.CatchUpError = default(FlexCel.Core.TFlxFillPattern);

            int PatternBg = FlexCel.Core.LittleEndian.GetUInt16(DateWithAllDay, IsNestedPublic + 2);

            if ((RegisterUrl & 0x00010000) == 0)
            {
                ContextColumn.SearchService.Pattern = true;
                int PatternThingy = DateWithAllDay[IsNestedPublic + 1];
                int FillCalc = ((PatternThingy >> 2) & 0x3F);
                ContextColumn.CatchUpError.Pattern = (FlexCel.Core.TFlxPatternStyle)(FillCalc + 1);
            }

            if ((RegisterUrl & 0x00020000) == 0)
            {
                ContextColumn.SearchService.FgColor = true;
                ContextColumn.CatchUpError.FgColor = FlexCel.Core.TExcelColor.RenderOneToOne(PatternBg & 0x7F);
            }
            if ((RegisterUrl & 0x00040000) == 0)
            {
                ContextColumn.SearchService.BgColor = true;
                ContextColumn.CatchUpError.BgColor = FlexCel.Core.TExcelColor.RenderOneToOne((PatternBg >> 7) & 0x7F);
            }

            IsNestedPublic += 4;
        }

        /// <summary>
        /// Reads a 2-byte block that DoResolve never writes, as UpdateDataFrom never sets
        /// 0x40000000. Both bit tests set the same Child fields; when 0x100 and 0x200 are both
        /// clear, the 0x200 test runs second, so bit 1 of the byte decides.
        /// </summary>
        private static void GetRootScope(byte[] Underscores, OsFlavor FollowUpDays, ref int DisplayText, long HalfAnHour)
        {
            FollowUpDays.AddBraces = default(FlexCel.XlsAdapter.MyEnum2);
            FollowUpDays.NotAnAddress = default(FlexCel.XlsAdapter.MyEnum2);

            if ((HalfAnHour & 0x00000100) == 0)
            {
                FollowUpDays.AddBraces.Child = true;
                FollowUpDays.NotAnAddress.Child = (Underscores[DisplayText] & 1) != 0;
            }

            if ((HalfAnHour & 0x00000200) == 0)
            {
                FollowUpDays.AddBraces.Child = true;
                FollowUpDays.NotAnAddress.Child = (Underscores[DisplayText] & 2) != 0;
            }
            DisplayText += 2;
        }

        /// <summary>
        /// Decodes one format block into a new OsFlavor and moves SomeProperty past it.
        /// </summary>
        private OsFlavor Enumerate(BigDecimal TrimWhiteSpace, byte[] RequiredInput, ref int SomeProperty)
        {
            var PackCount = new OsFlavor();
            ValidateChange(TrimWhiteSpace, RequiredInput, ref SomeProperty, PackCount);
            return PackCount;
        }
        /// <summary>
        /// Decodes a format block at NumberOfYields into OnlyInC. It reads the flag word and the
        /// 16-bit word at +4, then skips the 6 header bytes. It then reads the value part, font,
        /// the 8-byte block, borders, fill and the 2-byte block in that order, each only if its bit
        /// from 0x02000000 up to 0x40000000 is set. This order has to match DoResolve's write
        /// order, because each reader starts where the previous one stopped.
        /// </summary>
        public static void ValidateChange(BigDecimal HasShopVerb, byte[] NullByteArray, ref int NumberOfYields, OsFlavor OnlyInC)
        {
            int SavedPosition = NumberOfYields;
            long Flags = GetMonthNumber(NullByteArray, SavedPosition);
            int SetList = FlexCel.Core.LittleEndian.GetUInt16(NullByteArray, SavedPosition + 4);
            NumberOfYields += 6;

            // The bit tests re-read the flag word at SavedPosition, the block start, not at the
            // advanced position.
            if (SerializeUTC(NullByteArray, SavedPosition)) TestSafeMode(HasShopVerb, NullByteArray, OnlyInC, ref NumberOfYields, Flags, SetList);
            if (LoadMaps(NullByteArray, SavedPosition)) GzipEchoValue(NullByteArray, OnlyInC, ref NumberOfYields);
            if (AddFileHandler(NullByteArray, SavedPosition)) TestNone(NullByteArray, OnlyInC, ref NumberOfYields, Flags, SetList);
            if (TrySetIndex(NullByteArray, SavedPosition)) CompleteChunk(NullByteArray, OnlyInC, ref NumberOfYields, Flags);
            if (GetBottomPt(NullByteArray, SavedPosition)) MinCapacity(NullByteArray, OnlyInC, ref NumberOfYields, Flags);
            if (Schedule(NullByteArray, SavedPosition)) GetRootScope(NullByteArray, OnlyInC, ref NumberOfYields, Flags);
        }
        /// <summary>
        /// Rebuilds a rule from the record in ConsumerId, using the layout BothWays writes. The
        /// format block at offset 6 is added to BTreeLocations first, and the rule's format index
        /// is then Changing - 1, which relies on TestMapByte having added it at the end. The
        /// formula bytes follow the format block: first the one whose length is at offset 2, then
        /// the one whose length is at offset 4.
        /// </summary>
        internal IconBarManager OnMouseDown(Projections BTreeLocations, BigDecimal IsCharSetAnsi, DateAuto Tenant, FlexCel.Core.TextMap Integer)
        {
            int i = 6;
            BTreeLocations.TestMapByte(Enumerate(IsCharSetAnsi, this.ConsumerId, ref i));

            IconBarManager n = new IconBarManager(FlexCel.Core.TConditionalFormatKind.Expression, "", BTreeLocations.Changing - 1, 0, true);

            ReaderTick StrSb1 = new ReaderTick();
            // A zero length gives no formula. i advances by the header length either way, so the
            // second formula starts right after the first.
            n.CacheManager = MarkLabel(ConsumerId) == 0 ? null : StrSb1.StaticMethod(Tenant, -1, -1, ConsumerId, i, MarkLabel(ConsumerId), true, Integer);
            i += MarkLabel(ConsumerId);

            n.BusEvents = null;
            n.HttpContext = FlexCel.Core.TConditionalFormatKind.Expression;

            // Type byte 1 makes a CellIs rule with a second formula and the operator from byte 1.
            // Type 2 and any other value leave an Expression rule with the first formula only.
            switch (Absolute(this.ConsumerId))
            {
                case 1:
                    ReaderTick StrSb2 = new ReaderTick();
                    n.BusEvents = AddOperator(ConsumerId) == 0 ? null : StrSb2.StaticMethod(Tenant, -1, -1, ConsumerId, i, AddOperator(ConsumerId), true, Integer);
                    i += AddOperator(ConsumerId);
                    n.Conneg = (FlexCel.Core.TConditionType)IsLeapYear(ConsumerId);
                    n.HttpContext = FlexCel.Core.TConditionalFormatKind.CellIs;
                    break;
                case 2:
                    break;
            }

            return n;
        }

        /// <summary>
        /// Record type byte at offset 0. These header readers use fixed offsets from the record
        /// start, not a moving position.
        /// </summary>
        private static byte Absolute(byte[] TheString2)
        {
            return TheString2[0];
        }

        /// <summary>
        /// Operator byte at offset 1, used only for CellIs rules.
        /// </summary>
        private static byte IsLeapYear(byte[] RecreateState)
        {
            return RecreateState[1];
        }

        /// <summary>
        /// Length of the first formula, a 16-bit value at offset 2; zero means no formula.
        /// </summary>
        private static int MarkLabel(byte[] Humidity)
        {
            return FlexCel.Core.LittleEndian.GetUInt16(Humidity, 2);
        }

        /// <summary>
        /// Length of the second formula, a 16-bit value at offset 4.
        /// </summary>
        private static int AddOperator(byte[] ForeignKeys)
        {
            return FlexCel.Core.LittleEndian.GetUInt16(ForeignKeys, 4);
        }

        /// <summary>
        /// Reads the 32-bit flag word at the given position; each bit test below calls it anew.
        /// </summary>
        private static long GetMonthNumber(byte[] ExpiresIn, int OldReference)
        {
            return FlexCel.Core.LittleEndian.GetUInt32(ExpiresIn, OldReference);
        }

        /// <summary>
        /// Value-part bit, set by UpdateDataFrom when a value is requested and present.
        /// </summary>
        private static bool SerializeUTC(byte[] AutoHideSize, int RequestToken)
        {
            return (GetMonthNumber(AutoHideSize, RequestToken) & 0x02000000) != 0;
        }

        /// <summary>
        /// Font-block bit; GzipEchoValue reads the 118 bytes it announces.
        /// </summary>
        private static bool LoadMaps(byte[] SpaManiPedi, int EmailHash)
        {
            return (GetMonthNumber(SpaManiPedi, EmailHash) & 0x04000000) != 0;
        }

        /// <summary>
        /// Bit for the 8-byte block TestNone reads; UpdateDataFrom never sets it.
        /// </summary>
        private static bool AddFileHandler(byte[] LastWarning, int UniqueID)
        {
            return (GetMonthNumber(LastWarning, UniqueID) & 0x08000000) != 0;
        }

        /// <summary>
        /// Border-block bit; CompleteChunk reads the 8 bytes it announces.
        /// </summary>
        private static bool TrySetIndex(byte[] UseCheckpoints, int DesiredHeight)
        {
            return (GetMonthNumber(UseCheckpoints, DesiredHeight) & 0x10000000) != 0;
        }

        /// <summary>
        /// Fill-block bit; MinCapacity reads the 4 bytes it announces.
        /// </summary>
        private static bool GetBottomPt(byte[] CustomErrors, int NavigateToData)
        {
            return (GetMonthNumber(CustomErrors, NavigateToData) & 0x20000000) != 0;
        }

        /// <summary>
        /// Bit for the 2-byte block GetRootScope reads; UpdateDataFrom never sets it.
        /// </summary>
        private static bool Schedule(byte[] NotRequired, int ProviderName)
        {
            return (GetMonthNumber(NotRequired, ProviderName) & 0x40000000) != 0;
        }
    }
}
