/*
 * Groups small internal types that either write fixed-size values or decode values from a byte
 * buffer. Each static writer calls InitAttributes on a PlainStylizer with a numeric code and 2,
 * then passes a single ushort to MakeUsingScope, so callers only supply the value. Most
 * ComboBoxWidget subclasses only forward their constructor arguments. UrlCategory, InNamespaceFn
 * and FuncBuilder read fields at fixed positions of ConsumerId and turn them into FlexCel.Core
 * chart enums, styles and rectangles. RefSym2 pairs a 16-bit AdoConstants code with its own
 * ResponseTypes object and routes writing, sizing and copying through both.
 */
using System;
using FlexCel.XlsAdapter;
namespace FlexCel.XlsAdapter
{
    internal class InstallHost : IntHashTable
    {
        /// <summary>
        /// Turns the flag into 1 for true and 0 for false and sends it after calling InitAttributes
        /// with 17 and 2.
        /// </summary>
        internal static void TestPlugins(PlainStylizer ParentNode, bool OptionalInput)
        {
            ParentNode.InitAttributes(17, 2);
            if (OptionalInput)
                ParentNode.MakeUsingScope(1);
            else
                ParentNode.MakeUsingScope(0);
        }
    }
    internal class Common : ExistingArrays
    {
        /// <summary>
        /// Sends the calc mode's integer value as a ushort after InitAttributes(13, 2). The checked
        /// cast throws OverflowException for any mode value outside 0 to 65535, so nothing is
        /// silently truncated.
        /// </summary>
        internal static void EvaluateParams(PlainStylizer SelectColumns, FlexCel.Core.TSheetCalcMode EnableSsl)
        {
            SelectColumns.InitAttributes(13, 2);
            SelectColumns.MakeUsingScope(checked((ushort)(int)EnableSsl));
        }
    }
    internal class SslSettings : ExistingArrays
    {
        /// <summary>
        /// Follows the same pattern with code 12. A SourceFiles of 70000 or -1 throws
        /// OverflowException at the checked cast instead of being written as a wrapped value.
        /// </summary>
        internal static void NotJson1(PlainStylizer ListStore, int SourceFiles)
        {
            ListStore.InitAttributes(12, 2);
            ListStore.MakeUsingScope(checked((ushort)SourceFiles));
        }
    }
    internal class DynUtils : IntHashTable
    {
        /// <summary>
        /// Writes 1 or 0 for the flag after InitAttributes(130, 2), matching TestPlugins except for
        /// the code.
        /// </summary>
        internal static void CreateRegex(PlainStylizer ActiveEvals, bool GuidProperty)
        {
            ActiveEvals.InitAttributes(130, 2);
            if (GuidProperty)
                ActiveEvals.MakeUsingScope(1);
            else
                ActiveEvals.MakeUsingScope(0);
        }
    }
    /// <summary>
    /// Adds nothing to ComboBoxWidget beyond being a distinct type, and forwards the three
    /// constructor arguments unchanged, as do the other bodiless subclasses below.
    /// </summary>
    internal class BsonToken : ComboBoxWidget
    {
        internal BsonToken(int XriResolver, byte[] AddReferences, OptionValue SpeechRegion)
            : base(XriResolver, AddReferences, SpeechRegion)
        {
        }
    }
    internal class HashSet : ComboBoxWidget
    {
        internal HashSet(int AtTime, byte[] FalseStatement, OptionValue SomeString)
            : base(AtTime, FalseStatement, SomeString)
        {
        }
        /// <summary>
        /// Builds a 16-byte buffer from parts rather than from read data. 0x88b is passed to the
        /// base and also written at position 0, FooBar goes as a 16-bit value at position 12, and
        /// the three flags are packed into byte 14, the byte the boolean properties below test bit
        /// by bit.
        /// </summary>
        internal HashSet(int FooBar, bool FakeEvents, bool TimeFormatHour, bool MoreBlarg)
            : base(0x88b, new byte[16], (OptionValue)null)
        {
            FlexCel.Core.LittleEndian.SetUInt16(this.ConsumerId, 0, 0x88b);
            FlexCel.Core.LittleEndian.SetUInt16(this.ConsumerId, 12, FooBar);
            // The checked byte cast throws OverflowException if PackFlags returns a value outside
            // 0 to 255.
            this.ConsumerId[14] = checked((byte)FlexCel.Core.LittleEndian.PackFlags(new bool[] { FakeEvents, TimeFormatHour, MoreBlarg }));
        }
        /// <summary>
        /// Reads the value at position 12, where the four-argument constructor stored FooBar.
        /// </summary>
        internal int IsApproved
        {
            get
            {
                return this.RenderZoomIn(12);
            }
            set
            {
                // Clamps before storing. 0 is kept as 0, anything below 10 (negatives included)
                // becomes 10, and anything above 400 becomes 400. For example 5 stores 10, -3
                // stores 10, 500 stores 400 and 150 stores 150.
                if (value == 0)
                    this.VerifyFormat(12, 0);
                else if (value < 10)
                    this.VerifyFormat(12, 10);
                else if (value > 400)
                    this.VerifyFormat(12, 400);
                else
                    this.VerifyFormat(12, value);
            }
        }
        /// <summary>
        /// Uses bit 0 of byte 14. The setter clears it with mask 0xfe or sets it with 1, leaving
        /// the other bits untouched.
        /// </summary>
        internal bool HttpBadGateway
        {
            get
            {
                return ((this.ConsumerId[14] & 1) != 0);
            }
            set
            {
                if (!value)
                    this.ConsumerId[14] = (byte)(this.ConsumerId[14] & 0xfe);
                else
                    this.ConsumerId[14] = (byte)(this.ConsumerId[14] | 1);
            }
        }
        /// <summary>
        /// Uses bit 1 of byte 14, cleared with 0xfd and set with 2.
        /// </summary>
        internal bool ApprovedScope
        {
            get
            {
                return ((this.ConsumerId[14] & 2) != 0);
            }
            set
            {
                if (!value)
                    this.ConsumerId[14] = (byte)(this.ConsumerId[14] & 0xfd);
                else
                    this.ConsumerId[14] = (byte)(this.ConsumerId[14] | 2);
            }
        }
        /// <summary>
        /// The sense is inverted: the getter returns true when bit 2 of byte 14 is clear. So
        /// setting true clears the bit with 0xfb, and setting false sets it with 4.
        /// </summary>
        internal bool KnownTypeCode
        {
            get
            {
                return ((this.ConsumerId[14] & 4) == 0);
            }
            set
            {
                if (value)
                    this.ConsumerId[14] = (byte)(this.ConsumerId[14] & 0xfb);
                else
                    this.ConsumerId[14] = (byte)(this.ConsumerId[14] | 4);
            }
        }
    }
    internal class ByteSerializer : ComboBoxWidget
    {
        internal ByteSerializer(int BaseCodec, byte[] Fronttrack, OptionValue ShouldRefresh)
            : base(BaseCodec, Fronttrack, ShouldRefresh)
        {
        }
    }
    internal class LuisEntities : ComboBoxWidget
    {
        internal LuisEntities(int InputCount, byte[] MessageCount, OptionValue IdentifierType)
            : base(InputCount, MessageCount, IdentifierType)
        {
        }
        /// <summary>
        /// Extracts bits 3 to 5 of the value at position 12. For 44 (binary 101100), shifting right
        /// by 3 gives 101 and masking with 7 leaves 5.
        /// </summary>
        internal int TestTwoInts()
        {
            return (this.RenderZoomIn(12) >> 3) & 7;
        }
    }
    internal class HintAttribute : ComboBoxWidget
    {
        internal HintAttribute(int GetOnly, byte[] Sprites, OptionValue LeftExpression)
            : base(GetOnly, Sprites, LeftExpression)
        {
        }
    }
    internal class WCount : ComboBoxWidget
    {
        internal WCount(int SensorType, byte[] IncrementValue, OptionValue StatusValue)
            : base(SensorType, IncrementValue, StatusValue)
        {
        }
    }
    internal class ArrayRangeNode : ComboBoxWidget
    {
        internal ArrayRangeNode(int SomeField1, byte[] DefaultOffset, OptionValue RealmUrl)
            : base(SomeField1, DefaultOffset, RealmUrl)
        {
        }
    }
    internal class QueryLetClause : ExistingArrays
    {
        /// <summary>
        /// LocalId maps to 0, and every other value defers to ExistingArrays.SessionCulture.
        /// </summary>
        internal static int TryParse(GeoNearHits SubFlowMode)
        {
            if (SubFlowMode == GeoNearHits.LocalId) return 0;

            return ExistingArrays.SessionCulture();
        }
        internal static void TryComplete(PlainStylizer StickyVisible, GeoNearHits Artist)
        {
            // Writes the enum's integer value under code 51. The checked cast throws
            // OverflowException if it falls outside the ushort range.
            StickyVisible.InitAttributes(51, 2);
            StickyVisible.MakeUsingScope(checked((ushort)(int)Artist));
        }
    }
    internal class FileMatch : ComboBoxWidget
    {
        internal FileMatch(int InternalTcpIp, byte[] UrlPath, OptionValue SerializedData)
            : base(InternalTcpIp, UrlPath, SerializedData)
        {
        }
    }
    internal class SparkleFetcher : ComboBoxWidget
    {
        internal SparkleFetcher(int HasUsers, byte[] CanonicalUrl, OptionValue UsageTypes)
            : base(HasUsers, CanonicalUrl, UsageTypes)
        {
        }
    }
    internal class SqlCeDialect : ComboBoxWidget
    {
        internal SqlCeDialect(int KeyFile, byte[] Invoked, OptionValue MaxPoolSize)
            : base(KeyFile, Invoked, MaxPoolSize)
        {
        }
        /// <summary>
        /// Casts any int to MedianData and accepts exactly the twelve listed members. Any other
        /// value, including one with no named member, returns false.
        /// </summary>
        internal static bool TestOr(int ByteCount)
        {
            switch ((MedianData)ByteCount)
            {
                case MedianData.OptionWidth: return true;
                case MedianData.Ident: return true;
                case MedianData.DesiredSize: return true;
                case MedianData.Optional: return true;
                case MedianData.CurrentResults: return true;
                case MedianData.KeyFilter: return true;
                case MedianData.CharacterSet: return true;
                case MedianData.DeltaBackoff: return true;
                case MedianData.RenderContext: return true;
                case MedianData.Gen1Size: return true;
                case MedianData.DefaultTarget: return true;
                case MedianData.NoMangle: return true;
            }
            return false;
        }
    }
    internal class BirthDate : ComboBoxWidget
    {
        internal BirthDate(int NoWildcardUri, byte[] ToplevelTypes, OptionValue GeneratedCss)
            : base(NoWildcardUri, ToplevelTypes, GeneratedCss)
        {
        }
    }
    internal class SessionMock : ComboBoxWidget
    {
        internal SessionMock(int QueueCount, byte[] IsOnProvider, OptionValue CountyName)
            : base(QueueCount, IsOnProvider, CountyName)
        {
        }
    }
    internal class HttpEntity : ComboBoxWidget
    {
        internal HttpEntity(int PreField, byte[] DataType, OptionValue Poweroutput)
            : base(PreField, DataType, Poweroutput)
        {
        }
    }
    internal class DissocFn : ComboBoxWidget
    {
        internal DissocFn(int Centimeters, byte[] HasBeenFlushed, OptionValue MenuOrder)
            : base(Centimeters, HasBeenFlushed, MenuOrder)
        {
        }
        /// <summary>
        /// Guid's byte-array constructor needs exactly 16 bytes, so the first 16 bytes of
        /// ConsumerId are copied into a fresh array. A buffer shorter than 16 bytes makes
        /// Array.Copy throw.
        /// </summary>
        internal System.Guid Copyright
        {
            get
            {
                byte[] descId = new byte[16];
                System.Array.Copy(ConsumerId, 0, descId, 0, 16);
                return new System.Guid(descId);
            }
        }
    }
    internal class SomeInput : RootModule
    {
        /// <summary>
        /// Both arguments are ignored and nothing is stored.
        /// </summary>
        internal SomeInput(int RawOptions, byte[] ThirdOne)
        {
        }

    	/// <summary>
    	/// Writes code 427 with the fixed value 1.
    	/// </summary>
    	internal static void ReplyWith(PlainStylizer DataTypeValue)
    	{
    		DataTypeValue.InitAttributes(427, 2);
    		DataTypeValue.MakeUsingScope(1);
    	}
    	/// <summary>
    	/// Always returns 6, independent of any instance.
    	/// </summary>
    	internal static int IListInsert()
        {
            return 6;
        }
    }
    internal class UrlCategory : ComboBoxWidget
    {
        internal UrlCategory(int Coolness, byte[] ShouldReset, OptionValue JoinIdentifier)
            : base(Coolness, ShouldReset, JoinIdentifier)
        {
        }
        /// <summary>
        /// Replaces the given style only when the buffer is longer than 28 bytes, the value at 18
        /// is 2 and the value at 22 is 3. The new style is 100 plus the value at 24, so a stored 5
        /// yields ChartStyle(105). In every other case ClientName comes back unchanged.
        /// </summary>
        internal FlexCel.Core.ChartStyle InitNew(FlexCel.Core.ChartStyle ClientName)
        {
            if (ConsumerId.Length > 28)
            {
                if (RawOptions == 2 && RenderZoomIn(22) == 3)
                {
                    return new FlexCel.Core.ChartStyle(100 + RenderZoomIn(24));
                }
            }
            return ClientName;
        }
        /// <summary>
        /// Maps a marker only for a buffer of exactly 30 bytes whose values at 18 and 22 are 19 and
        /// 34. The value at 24 then selects one of ten markers, for values 35 to 44. Any other
        /// length, tag or value returns BaseAdress as given.
        /// </summary>
        internal FlexCel.Core.TChartMarkerType VisitText(FlexCel.Core.TChartMarkerType BaseAdress)
        {
            if (ConsumerId.Length == 30)
            {
                if (RenderZoomIn(18) == 19 && RenderZoomIn(22) == 34)
                {
                    switch (RenderZoomIn(24))
                    {
                        case 35:
                            return FlexCel.Core.TChartMarkerType.None;
                        case 36:
                            return FlexCel.Core.TChartMarkerType.Diamond;
                        case 37:
                            return FlexCel.Core.TChartMarkerType.Square;
                        case 38:
                            return FlexCel.Core.TChartMarkerType.Triangle;
                        case 39:
                            return FlexCel.Core.TChartMarkerType.X;
                        case 40:
                            return FlexCel.Core.TChartMarkerType.Star;
                        case 41:
                            return FlexCel.Core.TChartMarkerType.DowJones;
                        case 42:
                            return FlexCel.Core.TChartMarkerType.StandardDeviation;
                        case 43:
                            return FlexCel.Core.TChartMarkerType.Circle;
                        case 44:
                            return FlexCel.Core.TChartMarkerType.Plus;
                    }
                }
            }
            return BaseAdress;

        }
        internal int BaseAdress
        {
            get
            {
                return RenderZoomIn(12);
            }
        }
        /// <summary>
        /// The value at 18 also selects which decoder in this class applies: 2 for InitNew, 4 for
        /// CompileScript and 5 for CanGoBack.
        /// </summary>
        internal int RawOptions
        {
            get
            {
                return RenderZoomIn(18);
            }
        }
        /// <summary>
        /// Applies only when RawOptions is 4 and the length read at position 12 fits in the buffer.
        /// Entries start at position 20, with their code at entry+2. Every path in the loop body
        /// returns, so only the first entry is examined. Code 46 yields whether the byte at entry+4
        /// is 1, and anything else yields null. A length of 4 or less skips the loop and returns
        /// null.
        /// </summary>
        public bool? CompileScript()
        {
            if (RawOptions != 4) return null;
            long SomeLine = SetTextLength(12);
            if (SomeLine > ConsumerId.Length) return null;
            long i = 4;
            int CurrentIndent = 20;
            while (i < SomeLine)
            {
                // Each bounds check keeps RenderZoomIn and the byte index inside ConsumerId,
                // returning null rather than reading past the end.
                if (CurrentIndent + 4 > ConsumerId.Length) return null;

                int OpCode = RenderZoomIn(CurrentIndent + 2);
                if (OpCode == 46)
                {
                    if (CurrentIndent + 6 > ConsumerId.Length) return null;

                    return ConsumerId[CurrentIndent + 4] == 1;
                }
                else
                    return null;
            }
            return null;
        }
        /// <summary>
        /// When RawOptions is 5, walks a list of variable-size entries looking for code 102. i
        /// counts bytes consumed from 4 up to the length read at 12. CurrentIndent is the matching
        /// buffer position, always 16 ahead of i, since the two start at 4 and 20 and advance by
        /// the same step.
        /// </summary>
        public FlexCel.Core.TPlotEmptyCells? CanGoBack()
        {
            if (RawOptions != 5) return null;
            long SomeLine = SetTextLength(12);
            if (SomeLine > ConsumerId.Length) return null;
            long i = 4;
            int CurrentIndent = 20;
            while (i < SomeLine)
            {
                if (CurrentIndent + 4 > ConsumerId.Length) return null;
                int OpCode = RenderZoomIn(CurrentIndent + 2);
                // Each known code advances by its entry size, so the next code is found at the new
                // position plus 2. An unknown code returns null because its size cannot be
                // determined.
                switch (OpCode) //opcode
                {
                    case 91:
                        i += 6;
                        CurrentIndent += 6;
                        break;
                    case 53:
                    case 54:
                        i += 8;
                        CurrentIndent += 8;
                        break;
                    // Code 102 carries the answer in its value at entry+4: 103 means NotPlotted
                    // and 105 means Interpolated. Any other value skips the six-byte entry and the
                    // walk goes on.
                    case 102:
                        if (CurrentIndent + 6 > ConsumerId.Length) return null;
                        switch (RenderZoomIn(CurrentIndent + 4))
                        {
                            case 103:
                                return FlexCel.Core.TPlotEmptyCells.NotPlotted;
                            case 105:
                                return FlexCel.Core.TPlotEmptyCells.Interpolated;
                        }
                        i += 6;
                        CurrentIndent += 6;
                        break;
                    case 89:
                        i += 4;
                        CurrentIndent += 4;
                        break;
                    // The size depends on a count stored at entry+4: the count plus 8 bytes. A
                    // count of 10 gives an 18-byte entry.
                    case 30:
                    case 32:
                        if (CurrentIndent + 8 > ConsumerId.Length) return null;
                        int repeatCount = RenderZoomIn(CurrentIndent + 4);
                        int option1Size = repeatCount + 8;
                        i += option1Size;
                        CurrentIndent +=  option1Size;
                        break;
                    // Here the count is doubled. A count of 3 gives 3*2+8 = 14 bytes, so an entry
                    // at 20 is followed by one at 34, and i moves from 4 to 18.
                    case 100:
                        if (CurrentIndent + 8 > ConsumerId.Length) return null;
                        int repeatCount2 = RenderZoomIn(CurrentIndent + 4);
                        int option2Size = repeatCount2*2 + 8;
                        i += option2Size;
                        CurrentIndent += option2Size;
                        break;
                    default:
                        return null;
                }
            }
            // Reached when the walk consumes the whole length without meeting code 102 with 103 or
            // 105.
            return null;
        }
    }
    internal class InNamespaceFn : AccountStrings
    {
        internal InNamespaceFn(int LayoutName, byte[] SpaRoom5, OptionValue TestStream)
            : base (LayoutName, SpaRoom5, TestStream)
        {
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        internal bool SetRhc()
        {
            return true;
        }

        #region Validations
        /// <summary>
        /// Cuts each argument to a 16-bit signed value, XORs them, and compares the 16-bit result
        /// with the 32-bit value at position 12. For 1, 2 and 4 the XOR is 7, so the call matches
        /// only if the stored value is 7. A stored value outside -32768 to 32767 can never match.
        /// </summary>
        public bool OnLayerRemoved(Int32 LocalInstance, Int32 ObjectCount, Int32 Discount)
        {
            return (Int16)((Int16)((Int16)(0 ^ (Int16)LocalInstance) ^ (Int16)ObjectCount) ^ (Int16)Discount) == FlexCel.Core.LittleEndian.GetInt32(ConsumerId, 12);
        }
        #endregion

        #region Boolean getters
        /// <summary>
        /// Returns the 4-bit field at bits 1 to 4 of the value at 16, but only when the values at
        /// 18, 20 and 22 are all zero. For 0x0A (binary 1010), shifting right by 1 gives 101 and
        /// masking with 0xF leaves 5.
        /// </summary>
        internal int VerifyMatch()
        {
            if (RenderZoomIn(18) != 0 || RenderZoomIn(20) != 0
                || RenderZoomIn(22) != 0 || RenderZoomIn(22) != 0)
                return 7; //there are other bits: do not incluence

            return (RenderZoomIn(16) >> 1) & 0xF;
        }


        /// <summary>
        /// The four doubles sit back to back at 26, 34, 42 and 50, eight bytes each. BitConverter
        /// decodes them in the machine's byte order and throws if the buffer ends before the eighth
        /// byte.
        /// </summary>
        internal double ExplicitWidth
        {
            get
            {
                return BitConverter.ToDouble(ConsumerId, 26);
            }
        }


        internal double Dbtype
        {
            get
            {
                return BitConverter.ToDouble(ConsumerId, 34);
            }
        }

        internal double HasClrType
        {
            get
            {
                return BitConverter.ToDouble(ConsumerId, 42);
            }
        }

        internal double Probability
        {
            get
            {
                return BitConverter.ToDouble(ConsumerId, 50);
            }
        }


        /// <summary>
        /// The four modes come from the values at 18, 20, 22 and 24 through OpenCreate.
        /// </summary>
        public FlexCel.Core.TChartLayoutMode BaseTimeUtc
        {
            get
            {
                return OpenCreate(18);
            }
        }

        public FlexCel.Core.TChartLayoutMode StartsWithAny
        {
            get
            {
                return OpenCreate(20);
            }
        }

        public FlexCel.Core.TChartLayoutMode NestedSource
        {
            get
            {
                return OpenCreate(22);
            }
        }

        public FlexCel.Core.TChartLayoutMode EndCharacters
        {
            get
            {
                return OpenCreate(24);
            }
        }

        /// <summary>
        /// Maps 1 to Factor, 2 to Edge, and every other value, including 0 and unknown codes, to
        /// Auto.
        /// </summary>
        private FlexCel.Core.TChartLayoutMode OpenCreate(int VariableType)
        {
            switch (PutDefault(VariableType))
            {
                case 1:
                    return FlexCel.Core.TChartLayoutMode.Factor;
                case 2:
                    return FlexCel.Core.TChartLayoutMode.Edge;
                default:
                    return FlexCel.Core.TChartLayoutMode.Auto;
            }
        }

        /// <summary>
        /// True when the first mode's underlying integer is 0 or the second mode is Auto.
        /// </summary>
        public bool WriteReadWrite()
        {
            return ((int)BaseTimeUtc == 0 || StartsWithAny == FlexCel.Core.TChartLayoutMode.Auto);
        }
        #endregion

        #region Object creation
        /// <summary>
        /// Uses only the first two modes and the first two doubles. The other two modes are fixed
        /// to Auto and the last two numbers to 0, whereas GetDiskIo fills all eight from the
        /// buffer.
        /// </summary>
        public FlexCel.Core.TChartRelativeRectangle InitProperties()
        {
            return new FlexCel.Core.TChartRelativeRectangle(BaseTimeUtc, StartsWithAny,
                FlexCel.Core.TChartLayoutMode.Auto, FlexCel.Core.TChartLayoutMode.Auto,
                ExplicitWidth, Dbtype, 0, 0);
        }

        public FlexCel.Core.TChartRelativeRectangle GetDiskIo()
        {
            // The modes go in the order of the getters' offsets: 18, 20, 22 and 24.
            return new FlexCel.Core.TChartRelativeRectangle(BaseTimeUtc, StartsWithAny,
                NestedSource, EndCharacters,
                ExplicitWidth, Dbtype, HasClrType, Probability);
        }
        #endregion
    }
    internal class FuncBuilder : AccountStrings
    {
        internal FuncBuilder(int RequestDate, byte[] IsExtracted, OptionValue PrivateData)
            : base(RequestDate, IsExtracted, PrivateData)
        {
        }
        /// <summary>
        /// Always returns true.
        /// </summary>
        internal bool GetAssetUrls()
        {
            return true;
        }

        /// <summary>
        /// Builds the same kind of rectangle as InNamespaceFn.GetDiskIo, but reads the layout
        /// values at 26, 28, 30 and 32 and the doubles at 34, 42, 50 and 58. The buffer must
        /// therefore hold at least 66 bytes (58 plus 8) or BitConverter throws.
        /// </summary>
        public FlexCel.Core.TChartRelativeRectangle TestComparing()
        {
            return new FlexCel.Core.TChartRelativeRectangle(SetupAsset(26), SetupAsset(28), SetupAsset(30), SetupAsset(32),
                BitConverter.ToDouble(ConsumerId, 34), BitConverter.ToDouble(ConsumerId, 42), BitConverter.ToDouble(ConsumerId, 50), BitConverter.ToDouble(ConsumerId, 58));
        }

        /// <summary>
        /// Uses the same mapping as InNamespaceFn.OpenCreate: 1 to Factor, 2 to Edge, and anything
        /// else to Auto.
        /// </summary>
        private FlexCel.Core.TChartLayoutMode SetupAsset(int FaultedMessage)
        {
            switch (PutDefault(FaultedMessage))
            {
                case 1:
                    return FlexCel.Core.TChartLayoutMode.Factor;
                case 2:
                    return FlexCel.Core.TChartLayoutMode.Edge;
                default:
                    return FlexCel.Core.TChartLayoutMode.Auto;
            }
        }

        /// <summary>
        /// Only bit 0 of byte 16 counts: set gives Inner and clear gives Outer, whatever the other
        /// bits hold.
        /// </summary>
        public Core.TChartLayoutTarget DoCallback()
        {
            if ((ConsumerId[16] & 1) == 1)
                return Core.TChartLayoutTarget.Inner;
            else
                return Core.TChartLayoutTarget.Outer;
        }

        /// <summary>
        /// True when the value read by SetTextLength at position 26 is zero.
        /// </summary>
        public bool FileDelete()
        {
            return SetTextLength(26) == 0;
        }

        /// <summary>
        /// Compares the raw values at 18, 20, 22 and 24, not mapped modes, so 3 and 0 stay distinct
        /// even though SetupAsset would map both to Auto.
        /// </summary>
        public bool SwitchMode3(int RouteUrl, int CallMethod, int SomeField2, int RootVisual)
        {
            return RouteUrl == PutDefault(18) && CallMethod == PutDefault(20) &&
                SomeField2 == PutDefault(22) && RootVisual == PutDefault(24);
        }
    }
    internal class LeafVarString : ComboBoxWidget
    {
        internal LeafVarString(int RetryToolTip, byte[] FooterView, OptionValue IncludeMdc)
            : base(RetryToolTip, FooterView, IncludeMdc)
        {
        }
    }
    internal class RefSym2 : Shortie
    {
        /// <summary>
        /// The code that GetIdAsync writes as a ushort and that MovePrevious carries into copies.
        /// </summary>
        internal AdoConstants TempDir;
        /// <summary>
        /// Created per instance in the constructor, so two RefSym2 objects never start with the
        /// same ResponseTypes.
        /// </summary>
        internal ResponseTypes LeaseLost;

        internal RefSym2(AdoConstants CurrentManager)
        {
            TempDir = CurrentManager;
            LeaseLost = new ResponseTypes();
        }

        /// <summary>
        /// Takes the code from the first two bytes of LetKeyword, so the array must hold at least
        /// two bytes. HandleColumn is ignored.
        /// </summary>
        internal RefSym2(int HandleColumn, byte[] LetKeyword)
            : this((AdoConstants)FlexCel.Core.LittleEndian.GetUInt16(LetKeyword, 0))
        {
        }

        /// <summary>
        /// Creates a new RefSym2 with the same TempDir and a fresh ResponseTypes, then hands the
        /// current LeaseLost and AsString to the new object's OnErrorMessage.
        /// </summary>
        protected override Shortie MovePrevious(MvxImageCache AsString)
        {
            RefSym2 Result = new RefSym2(TempDir);
            Result.LeaseLost.OnErrorMessage(LeaseLost, AsString);
            return Result;
        }

        /// <summary>
        /// Writes 4197, the same value Collation returns, then the code as a checked ushort, and
        /// leaves the rest to LeaseLost.SkipLast.
        /// </summary>
        internal override void GetIdAsync(PlainStylizer PossiblyEmpty, ProdTypeB CommentTags, int IsOperator)
        {
            PossiblyEmpty.InitAttributes(4197, 2);
            PossiblyEmpty.MakeUsingScope(checked((ushort)(int)TempDir));
            LeaseLost.SkipLast(PossiblyEmpty, CommentTags, null);
        }

        /// <summary>
        /// Adds 6 to what LeaseLost reports. The checked cast and sum throw OverflowException
        /// rather than wrap if the result leaves the int range.
        /// </summary>
        internal override int WhenLoop()
        {
            return checked(6 + (int)LeaseLost.GetInsideThing(null));
        }

        /// <summary>
        /// Follows the same rule, adding 2 to the value from DeleteTaskTest.
        /// </summary>
        internal override int InvokeCompiler()
        {
            return checked(2 + (int)LeaseLost.DeleteTaskTest());
        }

        /// <summary>
        /// A constant equal to the code GetIdAsync writes.
        /// </summary>
        internal override int Collation { get { return 4197; } }

        /// <summary>
        /// Repeats while the Combine value of FunctionToken.EmptySelection maps to one of the
        /// MedianData members TestHexData accepts. Each pass gets a StopHost from HasLineInfo and
        /// passes SelectNumJobs a new NancyContext built from PrimaryKeySql and that StopHost. The
        /// loop ends only if those calls change Combine.
        /// </summary>
        internal void RawChildValues(NewImageDialog AccessCode, ConditionType PrimaryKeySql, EnableAll FunctionToken)
        {
            while (TestHexData((MedianData)FunctionToken.EmptySelection.Combine))
            {
                StopHost OldIdx = FunctionToken.HasLineInfo(PrimaryKeySql);
                LeaseLost.SelectNumJobs(new NancyContext(PrimaryKeySql.AllUpper, PrimaryKeySql.InitObj, OldIdx), PrimaryKeySql.AbStreams);
            }
        }
        /// <summary>
        /// Accepts exactly four members, and any other value ends the loop in RawChildValues.
        /// </summary>
        private static bool TestHexData(MedianData AutoCreate)
        {
            switch (AutoCreate)
            {
                case MedianData.CurrentForm:
                    return true;
                case MedianData.InEqualityRole:
                    return true;
                case MedianData.CorILFrame:
                    return true;
                case MedianData.Order:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Passes the position straight to LeaseLost.PopContext.
        /// </summary>
        internal void ParseKeyword(int CurrentIndent)
        {
            LeaseLost.PopContext(CurrentIndent);
        }
    }
}
