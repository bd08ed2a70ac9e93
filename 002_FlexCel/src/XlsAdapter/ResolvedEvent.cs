/*
 * Represents a defined name and moves it between a binary record and memory. A private constructor
 * parses the record bytes, and the other constructors build one from a named-range description or
 * from explicit values. FindTool writes the name back out, with an optional comment record. The
 * formula lives in PlusAssign and ConditionTrue holds the sheet index minus one. The shift,
 * insert, recalc and rebuild methods pass the formula to GoodDest helpers and rethrow token errors
 * as bad-name errors carrying the name. HistCount and GetIntProperty compute sizes that must agree
 * with what FindTool writes, so the two sides have to change together.
 */
namespace FlexCel.XlsAdapter
{
    #region Using Directives

    using System;
    using System.Text;
    using System.Runtime.CompilerServices;

    using FlexCel.Core;

    #endregion

    #region Defined Names
    
    internal class ResolvedEvent: TheBuildMethod
    {
        #region Private Members
        private readonly int Detailed;
        internal TimerData PlusAssign;
        private string FirstString;
        internal int InternalError;
        private readonly int ExternalHttp;
        internal readonly string ConsumerKey;
        /// <summary>
        /// Zero-based sheet index. Parsing subtracts one from the stored value and both writers add
        /// it back, so -1 here corresponds to a stored 0.
        /// </summary>
        internal int ConditionTrue;
        internal readonly string Labeled;
        internal readonly string FakeDnsIpsJson;
        internal readonly string ServerProxy;
        internal readonly string NullHandle;
        /// <summary>
        /// Optional comment text, exposed through MaxSideLength; when non-empty, FindTool writes it
        /// in a second record and RenderBody adds its size.
        /// </summary>
        private string WuQuantizer;
        #endregion

        #region Constructors
        internal static ResolvedEvent IntMinValue(OutlineEffect HttpBadGateway, int RotationZ, byte[] CardText, MvxBinding Padding)
        {
            return new ResolvedEvent(HttpBadGateway, RotationZ, CardText, Padding);
        }

        /// <summary>
        /// Parses a raw record body. The first 14 bytes are fixed fields, followed by the name,
        /// then the formula, then up to four optional strings; bPos tracks how far into that
        /// variable part reading has got. Lengths come from header byte 3 (name), the value at
        /// offset 4 (formula) and bytes 10 to 13 (optional strings).
        /// </summary>
        private ResolvedEvent(OutlineEffect CanonicalUrl, int FormatVersion, byte[] InnerScheduler, MvxBinding OrderVersion)
        {
            // Overflow throws instead of wrapping here, including the (int)l casts of lengths
            // returned by the string reader.
            checked
            {
                Detailed = FormatVersion;
                ExternalHttp = FlexCel.Core.ChildDto.GetAndSet(InnerScheduler, 0);
                // A zero byte at offset 2 leaves ConsumerKey null; otherwise it holds that single
                // character.
                if (InnerScheduler[2] != 0) 
                    ConsumerKey = Convert.ToString((char)InnerScheduler[2], System.Globalization.CultureInfo.InvariantCulture);

                long l = 0;
                int bPos = 0;

                // With a zero name length, l stays 0, so bPos does not move and the formula is
                // read right at offset 14.
                if (InnerScheduler[3] > 0) 
                    DoubleClass.CountOfOneItem(false, InnerScheduler, 14, true, InnerScheduler[3], out FirstString, out l);
                bPos += (int)l;

                // A record that ends before the formula gets an empty formula instead of a read
                // past the array.
                if (14 + bPos >= InnerScheduler.Length) PlusAssign = new TimerData(null);
                else
                {
                    bool Struct, HasErrorInfo;
                    PlusAssign = GoodDest.GetRoutes(CanonicalUrl, -1, -1, InnerScheduler, 14 + bPos, FlexCel.Core.ChildDto.GetAndSet(InnerScheduler, 4), true, OrderVersion, out Struct, out HasErrorInfo);
                }
                // bPos advances by the declared formula length whether or not a formula was
                // parsed, so the optional strings are looked for after it.
                bPos += FlexCel.Core.ChildDto.GetAndSet(InnerScheduler, 4);

                // A stored 3 becomes 2 and a stored 0 becomes -1.
                ConditionTrue = FlexCel.Core.ChildDto.GetAndSet(InnerScheduler, 8) - 1;

                // Each optional string is read only when its length byte is non-zero and data
                // remains; a skipped one stays null and bPos is unchanged.
                if (14 + bPos < InnerScheduler.Length && InnerScheduler[10] > 0)
                {
                    DoubleClass.CountOfOneItem(false, InnerScheduler, 14 + bPos, true, InnerScheduler[10], out Labeled, out l);
                    bPos += (int)l;
                }

                if (14 + bPos < InnerScheduler.Length && InnerScheduler[11] > 0)
                {
                    DoubleClass.CountOfOneItem(false, InnerScheduler, 14 + bPos, true, InnerScheduler[11], out FakeDnsIpsJson, out l);
                    bPos += (int)l;
                }

                if (14 + bPos < InnerScheduler.Length && InnerScheduler[12] > 0)
                {
                    DoubleClass.CountOfOneItem(false, InnerScheduler, 14 + bPos, true, InnerScheduler[12], out ServerProxy, out l);
                    bPos += (int)l;
                }

                if (14 + bPos < InnerScheduler.Length && InnerScheduler[13] > 0)
                {
                    DoubleClass.CountOfOneItem(false, InnerScheduler, 14 + bPos, true, InnerScheduler[13], out NullHandle, out l);
                    bPos += (int)l;
                }
            }
        }

        /// <summary>
        /// Record id 24 is fixed here; ConsumerKey and the four optional strings stay null.
        /// </summary>
        internal ResolvedEvent(TXlsNamedRange KeysAsRegexs, ExcelFile OperatorName, TCustomTableStyleData WriteTimeout)

        {
            Detailed = 24;
            PlusAssign = KeysAsRegexs.ReadSemantics(OperatorName, 0);

            ExternalHttp = KeysAsRegexs.OptionFlags;
            ConditionTrue = KeysAsRegexs.NameSheetIndex;

            FirstString = KeysAsRegexs.Name;
            WuQuantizer = KeysAsRegexs.Comment;
        }

        /// <summary>
        /// Assigns every field directly; DeleteObject, OnSeatAssigned, ComputeFlags and TestEditRed
        /// all build through this constructor.
        /// </summary>
        internal ResolvedEvent(int YadisLocation, TimerData Values2, int ServerVersion, string IsAutoInc, string MinRange,
            int ProvenancePath, string RestartMessage, string HostScreen, string SomeString, string InDocument, string RequestedScope)

        {
            Detailed = YadisLocation;
            PlusAssign = Values2;
            ExternalHttp = ServerVersion;
            FirstString = IsAutoInc;
            ConsumerKey = MinRange;
            ConditionTrue = ProvenancePath;
            Labeled = RestartMessage;
            FakeDnsIpsJson = HostScreen;
            ServerProxy = SomeString;
            NullHandle = InDocument;
            WuQuantizer = RequestedScope;
        }

        /// <summary>
        /// Creates a name with an empty formula, flags 0 and the given sheet index.
        /// </summary>
        internal static ResolvedEvent DeleteObject(string ForToken, int ExpiresColumn)
        {
            TimerData NewPtgs = new TimerData(null);
            unchecked { return new ResolvedEvent(24, NewPtgs, 0, ForToken, null, ExpiresColumn, null, null, null, null, null); }
        }

        /// <summary>
        /// With Answers true the formula is a single ErrName error value and the flags are 11
        /// instead of 14. Both values have bits 0x02 and 0x08 set, so IsSerializable is true either
        /// way; they differ in bits 0x01 (the one CallReset writes) and 0x04. The sheet index is
        /// -1.
        /// </summary>
        internal static ResolvedEvent OnSeatAssigned(string Products, bool Answers)
        {
            TimerData NewPtgs;
            int MinCch = 14;

            if (Answers)
            {
                NewPtgs = new TimerData(new ConvCast[] { new BindingMixins(TFlxFormulaErrorValue.ErrName) });
                MinCch = 11;
            }
            else
            {
                NewPtgs = new TimerData(null);
            }

            unchecked { return new ResolvedEvent(24, NewPtgs, MinCch, Products, null, -1, null, null, null, null, null); }
        }
        #endregion

        #region Properties
        internal override int RawValues
        {
            get { return Detailed; }
        }
        #endregion

        #region Methods

        #region On Change

        /// <summary>
        /// Shifts the sheet index by Capabilities when it is at or after Configurates; 0xFFFF and
        /// smaller indexes stay put. Example: index 5, Configurates 3, Capabilities 2 gives 7,
        /// while index 2 stays 2. A result above 65531 throws ErrTooManySheets.
        /// </summary>
        internal void ParseFormData(int Configurates, int Capabilities)
        {
            if (ConditionTrue == 0xFFFF || ConditionTrue < Configurates) return;

            ConditionTrue += Capabilities;
		    if (ConditionTrue > 65531)  
                XlsMessages.ThrowException(XlsErr.ErrTooManySheets, ConditionTrue, 65531);
        }
        #endregion

        #region Shift values

        /// <summary>
        /// Shared path for both shift entry points: applies the range and offsets to the formula
        /// through GoodDest and turns a token error into ErrBadName carrying the name and the
        /// failing token.
        /// </summary>
        private void MakeVariable(TXlsCellRange Cancel, int ArrowVisible, int IsComment, int WhiteSpaceText, int OtherGuid, FakePolicy3 ListenPort)
        {
            try
            {
                GoodDest.RestartProcess(PlusAssign, Cancel, -1, -1, ArrowVisible, IsComment, WhiteSpaceText, OtherGuid, ListenPort, true, null);
            }
            catch (ETokenException e)
            {
                XlsMessages.ThrowException(XlsErr.ErrBadName, TextLength, e.Token);
            }
        }

        internal void UploadStreams(TXlsCellRange InputItems, int TheString1, int NewStartTime, FakePolicy3 EscapedValue)
        {
            MakeVariable(InputItems, TheString1, NewStartTime, 0, 0, EscapedValue);
        }


        internal void SetBreakpoint(int TimeFormatHour, int IsReadyForSend, FakePolicy3 ToStringHelper)
        {
            // Passes the range (0, 0, -1, -1) and zeros for the first two offsets, so only
            // TimeFormatHour and IsReadyForSend vary.
            MakeVariable(new TXlsCellRange(0, 0, -1, -1), 0, 0, TimeFormatHour, IsReadyForSend, ToStringHelper);
        }
        #endregion

        #region Insert rows/cols
        /// <summary>
        /// Same error wrapping as MakeVariable, around GoodDest.SetValue2.
        /// </summary>
        private void EnumTypeSpecs(TXlsCellRange IncludeFiles, int ExecutingQuery, int LastExtentSize, FakePolicy3 AutoScroll)
        {
            try
            {
                GoodDest.SetValue2(PlusAssign, IncludeFiles, -1, -1, ExecutingQuery, LastExtentSize, AutoScroll, null);
            }
		    catch (ETokenException e)
            {
                XlsMessages.ThrowException(XlsErr.ErrBadName, TextLength, e.Token);
            }
        }

        internal void MakeAvailable(TXlsCellRange TypeElements, int HoistedThis, int FSNormalize, FakePolicy3 SpaRoom4)
        {
            EnumTypeSpecs(TypeElements, HoistedThis, FSNormalize, SpaRoom4);
        }
        #endregion

        #region Copy
		
        /// <summary>
        /// Forwards both strings straight to the formula, without the token-error wrapping the
        /// other formula operations use.
        /// </summary>
        internal void GetSecretKey(string SpaDeepTissue, string NeedLocation) 
        {
            PlusAssign.GetSpanStack(SpaDeepTissue, NeedLocation);
        }
        #endregion

        #region Calc Deps
        internal void GetPeopleAsync(DynamicSchema SyncingFolder)
        {
            try
            {
                GoodDest.TestEvalNoArgs(PlusAssign, SyncingFolder);
            }
            catch (ETokenException e)
            {
                XlsMessages.ThrowException(XlsErr.ErrBadName, TextLength, e.Token);
            }
        }
        #endregion

        #region Dim
        /// <summary>
        /// Works on the copy returned by SearchWraps: sets its sheet index to RequiredInput without
        /// overflow checks, then shifts its formula through SetBreakpoint. Both changes act on
        /// Result, not on this.
        /// </summary>
        internal ResolvedEvent IsBuiltInType(int RequiredInput, int GuidProperty, int SubscriptionId, FakePolicy3 AuthorAge)
        {
            ResolvedEvent Result = (ResolvedEvent)SearchWraps(this, AuthorAge);
            unchecked { Result.ConditionTrue = RequiredInput; }
            Result.SetBreakpoint(GuidProperty, SubscriptionId, AuthorAge);

            return Result;
        }			
        #endregion

        #region Assembly
        /// <summary>
        /// After the base output, writes a compact entry in this order: a name-record byte, a
        /// ushort holding only flag bit 0, the name's character count as a byte, the token count,
        /// the sheet index plus one, the UTF-16 name bytes, then the tokens. If ModifyStack returns
        /// non-null, nothing after the base output is written.
        /// </summary>
        internal override void CallReset(OidGenerator HasProperties, int UpdateObject, WriteDelegate LoginLabel)
        {
            base.CallReset(HasProperties, UpdateObject, LoginLabel);
            ProcSymMips RPNList = new ProcSymMips();

            {
                int Len;
                byte[] RNBefore = RejectOrder.DoReplace(LoginLabel.Friendly.NewLineType, PlusAssign, IndexHelper.DisplayName, out Len);
                if (RPNList.ModifyStack(RNBefore, 0, LoginLabel.Friendly, LoginLabel.Friendly.MessageCount) != null) return;

                HasProperties.ScheduleExpire((byte) RecordId.Name);
                HasProperties.NoSemiColon2((ushort)((SupportsMeta & 1)));
                // Encoding.Unicode uses two bytes per character, so halving the length gives the
                // character count; the checked byte cast then throws for names over 255
                // characters.
                byte[] lBuff = Encoding.Unicode.GetBytes(TextLength);

                checked {
			        HasProperties.ScheduleExpire((byte) (lBuff.Length / 2));}
                int nTokens = RPNList.Permanant;
                checked {
			        HasProperties.NoSemiColon2((ushort) nTokens);}
                ushort SheetIndex = checked((ushort)(ConditionTrue + 1)); //Lotus considers 0 undefined, so we add 1.
                // ConditionTrue -1 gives 0, which becomes 0xFFFF; an index of 65535 or more makes
                // the checked cast above throw.
                if (SheetIndex == 0) SheetIndex = 0xFFFF;
                HasProperties.NoSemiColon2(SheetIndex);
                HasProperties.CountSnapshot(lBuff, 0, lBuff.Length);

                byte[] OData = new byte[nTokens];
                RPNList.SafeGetValue(OData, 0);
                HasProperties.CountSnapshot(OData, 0, nTokens);
            }

        }
        #endregion

        #region Public Properties
        internal string TextLength
        {
            get 
            {
                if (FirstString== null) return string.Empty; //Id must be string.empty
                return FirstString; 
            }
            set 
            {
                // The comparison ignores case, so a change only in letter case is dropped: with
                // "Total" stored, setting "TOTAL" keeps "Total".
                if (string.Equals(TextLength, value, StringComparison.OrdinalIgnoreCase))
                    return;
                FirstString = value; 
            }
        }


        internal string MaxSideLength
        {
            get{return WuQuantizer;}
            set{WuQuantizer = value;}
        }

        internal int WhatsNearby
        {
            get {return TextLength.Length;}
        }

		internal int SupportsMeta
		{
			get{return ExternalHttp;}
		}

        /// <summary>
        /// True only when bits 0x02 and 0x08 are both set, e.g. for 14 or 11 but not 0.
        /// </summary>
        internal bool IsSerializable { get { return (SupportsMeta & 0x0A) == 0x0A; } }
        internal TimerData ModifierType
        {
            get
            {
                return PlusAssign;
            }
            set
            {
                PlusAssign = value;
            }
        }

        internal bool LastCheckpoint { get { return PlusAssign.CurrentExtents > 0; } }
        #endregion

        #region Name

        /// <summary>
        /// Copy with an empty formula; a null name becomes the empty string because TextLength is
        /// what gets passed.
        /// </summary>
        internal ResolvedEvent ComputeFlags()
        {
            return new ResolvedEvent(Detailed, new TimerData(null), SupportsMeta, TextLength, ConsumerKey, ConditionTrue,
                                          Labeled, FakeDnsIpsJson, ServerProxy, NullHandle, WuQuantizer);
        }


        /// <summary>
        /// Runs the formula through ReadTextUntil, then takes the sheet index from
        /// LowerDashes.NameColumn, changing this instance in place and returning it.
        /// </summary>
        internal ResolvedEvent PromptToDelete(FakePolicy3 LowerDashes)
        {
            try
            {
                GoodDest.ReadTextUntil(PlusAssign, LowerDashes);
            }
            catch (ETokenException e)
            {
                XlsMessages.ThrowException(XlsErr.ErrBadName, TextLength, e.Token);
            }

            ConditionTrue = LowerDashes.NameColumn;

            return this;
        }

        /// <summary>
        /// Evaluates the formula and turns the reference result into five zero-based values by
        /// subtracting one from each. A single reference fills the second pair from the same values
        /// as the first. A pair takes one side from each element, and DateTimeNull is -1 when their
        /// Mapped2 values differ. Any other result gives -1 everywhere. Example: one reference with
        /// Mapped2 3, SendAsync 5 and SupportedFlags 2 yields 2, 4, 1, 4, 1.
        /// </summary>
        internal void InternalUpdate(ExcelFile BundleInit, out int DateTimeNull, out int QuotedName, out int CalculatedSize, out int IsPublicAPI, out int InstanceCache)
        {
            checked
            {
                object Res = PlusAssign.AttachTokens(new Product(BundleInit, 0, 0, 0, 0, 0, 0, 0, false), new SettingsModule(), default(CV_SourceFile));

                FlexCel.Core.SystemHeaders HttpErrorRaised = Res as FlexCel.Core.SystemHeaders;
                if (HttpErrorRaised != null)
                {
                    DateTimeNull = HttpErrorRaised.Mapped2 - 1;
                    QuotedName = HttpErrorRaised.SendAsync - 1;
                    CalculatedSize = HttpErrorRaised.SupportedFlags - 1;

                    IsPublicAPI = HttpErrorRaised.SendAsync - 1;
                    InstanceCache = HttpErrorRaised.SupportedFlags - 1;

                    return;
                }

                FlexCel.Core.SystemHeaders[] refs = Res as FlexCel.Core.SystemHeaders[];
                if (refs == null || refs.Length != 2)
                {
                    DateTimeNull = -1;
                    QuotedName = -1;
                    IsPublicAPI = -1;
                    CalculatedSize = -1;
                    InstanceCache = -1;

				    return;
			    }
			    if (refs[0].Mapped2 == refs[1].Mapped2)
				    DateTimeNull = refs[0].Mapped2 - 1; 
			    else
				    DateTimeNull = -1;//#REF to be displayed
			    QuotedName = refs[0].SendAsync - 1;
			    CalculatedSize = refs[0].SupportedFlags - 1;

			    IsPublicAPI = refs[1].SendAsync - 1;
			    InstanceCache = refs[1].SupportedFlags - 1;			
            }
        }

        /// <summary>
        /// Only the first output of InternalUpdate is used; -1 means no usable reference, or two
        /// with different Mapped2.
        /// </summary>
        internal int ZipFill(ExcelFile KbQuestion)
        {
            int re;
            int ce;
            int ni;
            int nl;
            int i2;

            InternalUpdate(KbQuestion, out re, out ce, out ni, out nl, out i2);
            return re;
        }

        internal bool ObjectToString(SubDest1 AsBsonDocument)
        {
            return GoodDest.TestEndOfFile(PlusAssign, AsBsonDocument);
        }

        /// <summary>
        /// Main record body, plus 4, plus the comment record part; FindTool writes two record
        /// headers when a comment exists.
        /// </summary>
        internal override int GetIntProperty()
        {
            checked
            {
                return HistCount() + 4 + RenderBody();
            }
        }

        /// <summary>
        /// 14 fixed bytes, then the encoded formula, name and optional strings. MultiFileWrite
        /// measures these with the same encoder ResolveBuilder writes with. FindTool passes this
        /// value as the main record's length.
        /// </summary>
        internal override int HistCount()
        {
            checked
            {
                return 14 + GoodDest.ListQueues(PlusAssign, IndexHelper.DisplayName) +
                    MultiFileWrite(FirstString) + MultiFileWrite(Labeled) + MultiFileWrite(FakeDnsIpsJson) + MultiFileWrite(ServerProxy) + MultiFileWrite(NullHandle);
            }
        }

        /// <summary>
        /// Zero without a comment; otherwise 4 plus the comment record body.
        /// </summary>
        private int RenderBody()
        {
            if (WuQuantizer == null || WuQuantizer.Length == 0) return 0;
            return checked(4 + FillFromStatic());
        }
        /// <summary>
        /// 16 fixed bytes plus the GetAccountById sizes of the comment, first truncated to 255
        /// characters as FindTool writes it, and the name.
        /// </summary>
        private int FillFromStatic()
        {
            if (WuQuantizer == null || WuQuantizer.Length == 0) return 0;
            var mime = AcquireToken(WuQuantizer);
            checked
            {
                return 16 + GetAccountById(mime) + GetAccountById(FirstString);
            }
        }

        /// <summary>
        /// Caps the string at 255 characters so WriteModuleTo does not throw for a long comment;
        /// null and shorter strings come back unchanged.
        /// </summary>
        private static string AcquireToken(string HttpSource)
        {
            if (HttpSource == null || HttpSource.Length <= 255) return HttpSource;
            return HttpSource.Substring(0, 255);
        }

        /// <summary>
        /// Encoded size minus 1 for a non-empty string, 0 otherwise; this equals the buffer length
        /// ResolveBuilder allocates, so computed and written sizes agree.
        /// </summary>
        private int MultiFileWrite(string StatusId)
        {
            if (StatusId == null || StatusId.Length == 0) return 0;
            QnAMakerResult ForceRotation = new QnAMakerResult(Attendee.Ckfinite, StatusId, null, false);
            checked{return ForceRotation.SpecAbsTests() - 1;}
        }

        private int GetAccountById(string Supported)
        {
            if (Supported == null || Supported.Length == 0) return 0;
            QnAMakerResult ForceRotation = new QnAMakerResult(Attendee.DumpResponse, Supported, null, false);
            checked { return ForceRotation.SpecAbsTests() - 2; }
        }

        /// <summary>
        /// Adds a string length into the byte at bit offset ImportsClauses; null or empty adds
        /// nothing and a length over 255 throws ErrNameTooLong. Example: length 3 at shift 0 and 5
        /// at shift 8 give 3 + 1280 = 1283.
        /// </summary>
        private void WriteModuleTo(ref uint CamelCaseText, string IsRemoveOn, int ImportsClauses)
        {
            if (IsRemoveOn == null || IsRemoveOn.Length == 0) return;
            if (IsRemoveOn.Length > 255) FlxMessages.ThrowException(FlxErr.ErrNameTooLong, 255);
            checked { CamelCaseText += ((uint)IsRemoveOn.Length) << ImportsClauses; }
        }

        /// <summary>
        /// Encodes the string into a buffer sized like MultiFileWrite and writes it; nothing is
        /// written for null or empty.
        /// </summary>
        private static void ResolveBuilder(JReMatcher DateTimeUtc, string FixedLength)
        {
            if (FixedLength == null || FixedLength.Length == 0) return;
            QnAMakerResult ForceRotation = new QnAMakerResult(Attendee.Ckfinite, FixedLength, null, false);

            byte[] ValueDescriptions = new byte[checked(ForceRotation.SpecAbsTests() - 1)];
            ForceRotation.TestFalseTrue(ValueDescriptions, 0, false);
            DateTimeUtc.GenericMethod(ValueDescriptions, ValueDescriptions.Length);
        }

        /// <summary>
        /// Writes the main record with id Detailed and size HistCount, then the flags, the letter
        /// and name length, the formula length, a zero, the sheet index plus one and the packed
        /// optional lengths. The name, the formula and the four optional strings follow. A
        /// non-empty comment adds a second record with id 2196.
        /// </summary>
        internal override void FindTool(JReMatcher SeatName, CompletionData TextArea, int LogDate)
        {
            checked
            {
                // The checked ushort cast throws when HistCount exceeds 65535.
                SeatName.DeserializeId((ushort)Detailed, (ushort)HistCount());
                SeatName.TestSQLite10(unchecked((ushort)ExternalHttp));
                if (WhatsNearby > 0xFF) FlxMessages.ThrowException(FlxErr.ErrNameTooLong, 255);

                byte First = 0;
                // Only a single ASCII letter is kept; any other ConsumerKey writes 0.
                if (ConsumerKey != null && ConsumerKey.Length == 1)
                {
                    if (ConsumerKey[0] >= 'A' && ConsumerKey[0] <= 'Z') First = (byte)ConsumerKey[0];
                    else if (ConsumerKey[0] >= 'a' && ConsumerKey[0] <= 'z') First = (byte)ConsumerKey[0];
                }

                // Letter in the low byte, name length in the high byte: 'K' (75) with a
                // 5-character name gives 75 + 1280 = 1355.
                SeatName.TestSQLite10((ushort)(First + (WhatsNearby << 8)));

                {
                    int Len;
                    byte[] RNBefore = RejectOrder.DoReplace(TextArea.ElementNames.NewLineType, PlusAssign, IndexHelper.DisplayName, out Len);

                    SeatName.TestSQLite10((ushort)Len);
                    SeatName.TestSQLite10(0);
                    // Unchecked here, so -1 becomes 0, whereas CallReset replaces 0 with 0xFFFF.
                    SeatName.TestSQLite10(unchecked((ushort)(ConditionTrue + 1))); //Lotus considers 0 undefined, so we add 1. 
                    uint SizeOptionals = 0;
                    // One length per byte, in the same order the strings are written below.
                    WriteModuleTo(ref SizeOptionals, Labeled, 0);
                    WriteModuleTo(ref SizeOptionals, FakeDnsIpsJson, 8);
                    WriteModuleTo(ref SizeOptionals, ServerProxy, 16);
                    WriteModuleTo(ref SizeOptionals, NullHandle, 24);
                    SeatName.EmitEpilogue(SizeOptionals);

                    ResolveBuilder(SeatName, TextLength);
                    SeatName.GenericMethod(RNBefore, RNBefore.Length);

                    ResolveBuilder(SeatName, Labeled);
                    ResolveBuilder(SeatName, FakeDnsIpsJson);
                    ResolveBuilder(SeatName, ServerProxy);
                    ResolveBuilder(SeatName, NullHandle);
                }

                // The comment goes in its own record sized by FillFromStatic, carrying the name
                // and the comment truncated to 255 characters.
                if (WuQuantizer != null && WuQuantizer.Length > 0)
                {
                    SeatName.DeserializeId(2196, (ushort)FillFromStatic());
                    SeatName.TestSQLite10(2196);
                    SeatName.GenericMethod(new byte[10], 10);
                    uint SizeOptionals = 0;
                    WriteModuleTo(ref SizeOptionals, FirstString, 0);
                    WriteModuleTo(ref SizeOptionals, AcquireToken(WuQuantizer), 16);
                    SeatName.EmitEpilogue(SizeOptionals);

                    ResolveBuilder(SeatName, TextLength);
                    ResolveBuilder(SeatName, AcquireToken(WuQuantizer));
                }
            }
        }
        #endregion

        #region Clone
        /// <summary>
        /// Copies every field but takes the formula from PlusAssign.BehaviorToEnd(), and passes
        /// TextLength so a null name becomes empty.
        /// </summary>
        protected override TheBuildMethod TestEditRed(FakePolicy3 FullJobName)
        {
            return new ResolvedEvent(Detailed, PlusAssign.BehaviorToEnd(), SupportsMeta, TextLength, ConsumerKey, ConditionTrue, Labeled, FakeDnsIpsJson, ServerProxy, NullHandle, WuQuantizer);
        }
        #endregion

        #endregion
    }

    #endregion
}
