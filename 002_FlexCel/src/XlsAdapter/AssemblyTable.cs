/*
 * Defines record types that each hold a numeric id and a raw little-endian byte payload, with
 * typed accessors at fixed offsets. OAuthToken is the shared base: it clones the payload deeply,
 * adds up sizes and writes itself through a MessageOpcode. Each record may point to one chained
 * DebuggerObject record, which is written and counted after it. Subclasses read and write fields
 * at fixed payload offsets, and FindAssemblies overrides call the base first, then append a tag
 * and selected values to a DailyCalendar. AMapEntry carries the context handed to every GetProfile
 * call.
 */
using System;
using FlexCel.Core;
using System.Security.Cryptography;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Passes null and 0 to the base constructor and reports -1 from ListTypeIds for every
    /// instance.
    /// </summary>
    internal class AssemblyTable : CombinerFunc
	{
        #region Constructors
        internal AssemblyTable() : base(null, 0)
		{
		}
        #endregion

        #region Overriden Methods
        internal override int ListTypeIds
		{
			get
			{
				return -1;
			}
		}
        #endregion
	}

	/// <summary>
	/// Value type bundling the palette, border list, model, version, error actions and exclusion
	/// flags that GetProfile overrides read while writing.
	/// </summary>
	internal struct AMapEntry
	{
		#region Variables
		internal IFlexCelPalette Resouces;
		internal OutputCache IsEnumeration;
		internal TSharedBorderList Where;
		internal Model4 Expressions;
		internal TExcludedRecords InDoubleQuote;
		internal bool SchemaSet;
		internal TXlsBiffVersion OldState;
		private readonly TExcelFileErrorActions PrivateField;
		internal double TestTemplate;
		internal bool ImportLess;
		internal int[] RegistryUrlKey;
		internal int[] ModifierKeys;
		#endregion

		#region Constructors
		/// <summary>
		/// Defaults the exclusion flags to TExcludedRecords.None and SchemaSet to false.
		/// </summary>
		internal AMapEntry(IFlexCelPalette AccessorRemove, TSharedBorderList RenderThreads, Model4 SomeList, TXlsBiffVersion ReadEncoding, TExcelFileErrorActions Downloadurl): this(AccessorRemove, RenderThreads, SomeList, ReadEncoding, Downloadurl, TExcludedRecords.None, false)
		{
		}

		internal AMapEntry(IFlexCelPalette SubName, TSharedBorderList UpdateMD5, Model4 FooValue, TXlsBiffVersion HasDefault, TExcelFileErrorActions IsSynchronized, TExcludedRecords MessageFactory, bool SpaceAsPlus)
		{
			Resouces = SubName;
			Where = UpdateMD5;
			Expressions = FooValue;
			InDoubleQuote = MessageFactory;
            SchemaSet = SpaceAsPlus;
            OldState = HasDefault;
            PrivateField = IsSynchronized;

            RegistryUrlKey = null;
            // Because this is an array, every copy of the struct made from this one shares the
            // same element, so a change to ModifierKeys[0] through any copy is seen by all of
            // them.
            ModifierKeys = new int[1];
            TestTemplate = 0;
            ImportLess = false;

            IsEnumeration = null;
        }
        #endregion

        #region Properties
        /// <summary>
        /// True only when the ErrorOnTooManyPageBreaks flag is present in the stored error actions.
        /// </summary>
        internal bool PropertyKeys
		{
			get
			{ 
				return (PrivateField & TExcelFileErrorActions.ErrorOnTooManyPageBreaks) != 0; 
			}
		}
        #endregion

        #region Methods
        /// <summary>
        /// Negative input gives 0 and zero gives 15. Otherwise the result is FixedToken plus
        /// Expressions.LoginRequired.RestCMD plus ModifierKeys[0]; for example 3 + 20 + 1 gives 24.
        /// The checked cast throws OverflowException when the sum falls outside 0..65535.
        /// </summary>
        internal UInt16 OrOperator(Int32 FixedToken)
		{
			if (FixedToken < 0)
			{
				return 0;
			}

			if (FixedToken == 0)
			{
				return 15;
			}

			return checked((UInt16)(FixedToken + Expressions.LoginRequired.RestCMD + ModifierKeys[0]));
		}
        #endregion
    }

    /// <summary>
    /// Base record holding an id, a raw payload and an optional chained DebuggerObject that is
    /// written, cloned and sized together with this record.
    /// </summary>
    internal class OAuthToken : ItemsSample
    {
        #region Variables
        internal int NNumberOfLinks;
	    internal byte[] DirtyBaseText;
        internal DebuggerObject Loadsize;
	    #endregion		
		
	    #region Constructors
		
        internal OAuthToken(int UserSetupUrl, byte[] SystemTitle, DebuggerObject TypeParsers)
		{
			NNumberOfLinks = UserSetupUrl;
			DirtyBaseText = SystemTitle;
			Loadsize = TypeParsers;

		}
	    #endregion

	    #region Properties
        /// <summary>
        /// Payload length in bytes; it throws if DirtyBaseText is null.
        /// </summary>
        internal Int32 OptionIndex
		{
			get {return DirtyBaseText.Length; }
		}
	    #endregion

	    #region Methods

	    #region Access Methods
        protected Byte UpdateTitle(Int32 RawOptions)
		{
			return DirtyBaseText[RawOptions];
		}

		/// <summary>
		/// Reads two bytes as an unsigned little-endian value, so bytes 0x34, 0x12 give 0x1234
		/// (4660). TableMappings+1 must lie inside the payload.
		/// </summary>
		protected Int32 GetThisValue(Int32 TableMappings)
		{
			return (UInt16)(DirtyBaseText[TableMappings] 
				+ (DirtyBaseText[TableMappings+1] << 8));
		}


		/// <summary>
		/// Same read as GetThisValue but cast to Int16, so the value is sign-extended: bytes 0xFF,
		/// 0xFF give -1 here instead of 65535.
		/// </summary>
		protected Int32 ConvertFinally(Int32 FillSelection)
		{
			return (Int16)(DirtyBaseText[FillSelection]
				+ (DirtyBaseText[FillSelection+1] << 8));
		}

		/// <summary>
		/// Writes a 16-bit value at the given offset through ByteArrayOps.SetUInt16; GetThisValue
		/// and ConvertFinally read it back.
		/// </summary>
		protected void BuildTextMap(Int32 TextContent, Int32 Surname)
		{
			FlexCel.Core.ByteArrayOps.SetUInt16(DirtyBaseText, TextContent, Surname);
		}

        /// <summary>
        /// Reads a 32-bit value at the offset and widens it to Int64.
        /// </summary>
        protected Int64 RemoveFolding(Int32 ChildSpaces)
        {
            return FlexCel.Core.ByteArrayOps.GetUInt32(DirtyBaseText, ChildSpaces);
        }

        protected void OutputXml(Int32 ByteValue, Int64 ThirdOne)
        {
            FlexCel.Core.ByteArrayOps.SetUInt32(DirtyBaseText, ByteValue, ThirdOne);
        }


        /// <summary>
        /// Returns a new array with ValueIndexes bytes starting at IsEventBus; Array.Copy throws
        /// when that range runs past the payload.
        /// </summary>
        protected Byte[] ParseArray(Int32 IsEventBus, Int32 ValueIndexes)
        {
            Byte[] r = new byte[ValueIndexes];
            Array.Copy(DirtyBaseText, IsEventBus, r, 0, ValueIndexes);
            return r;
        }

        #endregion

        #endregion
		
		#region Overriden Methods
        internal override int InterfaceName
		{
			get
			{
				return NNumberOfLinks;
			}
		}

        /// <summary>
        /// Writes the header from the id and the length of DirtyBaseText, then the body from
        /// TypeLoadHelper. GetProfile passes DirtyBaseText itself, so the header length and body
        /// agree there. The checked casts throw when the id or length exceed 65535.
        /// </summary>
        internal void Encrypt(MessageOpcode ProductName, Byte[] TypeLoadHelper)
		{
			ProductName.CharTest1(checked((UInt16)NNumberOfLinks), checked((UInt16)DirtyBaseText.Length));
			ProductName.CleanUp(TypeLoadHelper, TypeLoadHelper.Length);
		}

        /// <summary>
        /// MemberwiseClone alone would share the payload array, so the payload is cloned to let the
        /// copy be edited independently. The chained record is cloned through
        /// ItemsSample.CreateMatch with the same RawDocuments.
        /// </summary>
        protected override ItemsSample SetPluralizer(CreateBug RawDocuments)
		{
			OAuthToken a = (OAuthToken)MemberwiseClone();
			
			if (DirtyBaseText != null) 
			{
				a.DirtyBaseText = (byte[])DirtyBaseText.Clone();
			}

            a.NNumberOfLinks = this.NNumberOfLinks;
			
			if (Loadsize != null) 
			{
				a.Loadsize = (DebuggerObject)ItemsSample.CreateMatch(Loadsize, RawDocuments);
			}

			return a;
		}

        /// <summary>
        /// Writes this record first, then the whole chain, since each chained record recurses
        /// through its own GetProfile.
        /// </summary>
        internal override void GetProfile(MessageOpcode NumberOfFiles, AMapEntry ElseToken, int RenderResult)
		{
			Encrypt(NumberOfFiles, DirtyBaseText);
			if (Loadsize != null)
			{
				Loadsize.GetProfile(NumberOfFiles, ElseToken, RenderResult);
			}
		}

        /// <summary>
        /// Counts 4 bytes plus the payload for each record in the chain. For example, an 18-byte
        /// payload followed by a link whose own total is 14 gives 22 + 14 = 36.
        /// </summary>
        internal override Int32 InitToolbar()
		{
			int r = checked(4 + DirtyBaseText.Length);
			if (Loadsize != null)
			{
				r = checked(r + Loadsize.InitToolbar());
			}
			return r;
		}

		/// <summary>
		/// Like InitToolbar but with payload bytes only; the same chain gives 18 + 10 = 28.
		/// </summary>
		internal override Int32 GetTsiToken()
		{
			int r = DirtyBaseText.Length;
			if (Loadsize != null)
			{
				r = checked(r + Loadsize.GetTsiToken());
			}
			return r;
		}
		#endregion

    }
 
	/// <summary>
	/// A record that can itself be a chained link. IntSize attaches one link and calls
	/// FlxMessages.ThrowException with ErrInternal if a link is already present, so longer chains
	/// must be built by calling it on the last link.
	/// </summary>
	internal class DebuggerObject : OAuthToken
	{
        #region Constructors
        internal DebuggerObject(Int32 TokenResponse, Byte[] Value5, DebuggerObject PrimaryKey) : base(TokenResponse, Value5, PrimaryKey)
		{
		}
        #endregion

        #region Public Methods
        internal void IntSize(DebuggerObject ExternalTcpIp)
		{
			if (Loadsize != null)
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			Loadsize = ExternalTcpIp;
		}
        #endregion
    }

    /// <summary>
    /// Record with fixed 16-bit fields at payload offsets 0 through 16, plus a LeafChar reference
    /// kept outside the payload.
    /// </summary>
    internal class ModelProcessor : OAuthToken
    {
        #region Variables
        internal LeafChar Bitbucket;
        #endregion

        #region Constructors
        internal ModelProcessor(Int32 PossiblyEmpty, Byte[] Oridinal, DebuggerObject Values3) : base(PossiblyEmpty, Oridinal, Values3)
        {
        }

        /// <summary>
        /// Default record with id 61, an 18-byte default payload and no chained link.
        /// </summary>
        internal ModelProcessor() : base(61, new byte[] { 0, 0, 0, 0, 0xF9, 0x51, 0x47, 0x31, 0x38, 0, 0, 0, 0, 0, 1, 0, 0x58, 0x02 }, null)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Read signed and stored through a UInt16 cast, so setting -1 stores 0xFFFF and reads back
        /// as -1.
        /// </summary>
        internal Int32 HasBeenStopped
        {
            get { return ConvertFinally(0); }
            set { BuildTextMap(0, (UInt16)value); }
        }

        internal Int32 SubjectFormat
        {
            get { return ConvertFinally(2); }
            set { BuildTextMap(2, (UInt16)value); }
        }

        internal Int32 Counter4
        {
            get { return NoNaN(4); }
            set { BuildTextMap(4, value); }
        }

        internal Int32 NonSerialized
        {
            get { return NoNaN(6); }
            set { BuildTextMap(6, value); }
        }

        /// <summary>
        /// Unsigned read in which a stored 0 is reported as 1 (300 stays 300). GetThisValue never
        /// returns negatives, so only zero takes that branch.
        /// </summary>
        Int32 NoNaN(Int32 EnableSsl)
        {
            int r = GetThisValue(EnableSsl);

            if (r <= 0) { return 1; }
            return r;
        }

        internal Int32 Signum
        {
            get { return GetThisValue(8); }
            set { BuildTextMap(8, value); }
        }

        internal Int32 IsInProgress
        {
            get { return GetThisValue(10); }
            // Setting this field also resets LookupIndex (offset 12) to 0 and TextSnapshot (offset
            // 14) to 1.
            set
            {
                BuildTextMap(10, value);
                BuildTextMap(12, 0);
                BuildTextMap(14, 1);
            }
        }

        internal Int32 LookupIndex
        {
            get { return GetThisValue(12); }
            set { BuildTextMap(12, value); }
        }

        internal Int32 TextSnapshot
        {
            get { return GetThisValue(14); }
            set { BuildTextMap(14, value); }
        }

        internal Int32 HasNestedTypes
        {
            get { return GetThisValue(16); }
            set { BuildTextMap(16, value); }
        }
        #endregion

        #region Overriden Methods
        internal override void GetProfile(MessageOpcode IsStartTag, AMapEntry CanRedo, Int32 DialogName)
        {
            // When SheetSelected is among the exclusion flags nothing is written, not even the
            // chained record.
            if ((CanRedo.InDoubleQuote & TExcludedRecords.SheetSelected) != 0) { return; }

            // Assigning each property to itself writes the value back through NoNaN, so stored
            // zeros become 1 before the payload goes out.
            Counter4 = Counter4;
            NonSerialized = NonSerialized;
            // Clears the high byte of the 16-bit Signum field at offset 8 in the written payload.
            DirtyBaseText[9] = 0;
            base.GetProfile(IsStartTag, CanRedo, DialogName);
        }

        /// <summary>
        /// After normalizing the same two fields and calling the base, appends tag 61, a zero, and
        /// the two bytes at offset 10 that hold IsInProgress.
        /// </summary>
        internal override void FindAssemblies(DailyCalendar Desription, Int32 Pathname, AttributeBlock EventEntryHTML)
        {
            Counter4 = Counter4;
            NonSerialized = NonSerialized;
            base.FindAssemblies(Desription, Pathname, EventEntryHTML);

            Desription.ElementSizeOf(61);
            Desription.AddMoreTask(0);
            Desription.GetUriString(DirtyBaseText, 10, 2);		
        }
        #endregion

        #region Methods

        internal void ParseResult(CachedResource SummaryEvents)
        {
            // Passes Bitbucket by reference, so HandleInclude can replace the stored LeafChar.
            LeafChar.HandleInclude(ref Bitbucket, SummaryEvents);
        }

        /// <summary>
        /// Clears bits 0x01 and 0x04 of Signum, then sets 0x04 for VeryHidden or 0x01 for Hidden;
        /// Visible leaves both clear. For example, 0x07 with Hidden becomes 0x02 | 0x01 = 0x03.
        /// Other enum values change nothing.
        /// </summary>
        internal void TestFindOneAs(TXlsSheetVisible MediaPath)
        {
            switch (MediaPath)
            {
                case TXlsSheetVisible.VeryHidden:

                    this.Signum &= ~0x05;
                    this.Signum |= 0x04;
                    return;
                case TXlsSheetVisible.Hidden:
                    this.Signum &= ~0x05;
                    this.Signum |= 0x01;
                    return;
                case TXlsSheetVisible.Visible:
                    this.Signum &= ~0x05;
                    return;
                default:
                    return;
            }
        }
        #endregion
    }

    /// <summary>
    /// Record whose fields are parsed from a 10- or 18-byte payload and written back field by
    /// field. Its flag word lives in GroupDecrease and is reached mostly through HttpWebRequest.
    /// </summary>
    internal class MyColumnMapper : ItemsSample
    {

        #region Variables
        internal int DirectorySize;
        private int GroupDecrease;
        internal int ClassPattern;
        internal int Decimal32;
        private TExcelColor Outputs;
        internal int NLogTestUser;
        internal int ContentBuilder;
        internal int MaxHistory;
        internal int HandledEof;
        internal bool Discovery;

        /// <summary>
        /// Mask of the option bits that the CopyFrom setter accepts; any other bits passed in are
        /// dropped.
        /// </summary>
        private const TSheetOptions SecretUri =	TSheetOptions.ShowFormulaText | TSheetOptions.ShowGridLines | TSheetOptions.ShowRowAndColumnHeaders |
        TSheetOptions.ZeroValues | TSheetOptions.AutomaticGridLineColors | TSheetOptions.RightToLeft | TSheetOptions.OutlineSymbols |
        TSheetOptions.PageBreakView;
        #endregion		

        #region Constructors
        /// <summary>
        /// Builds a default record with id 0x23E, flags 0xB6 and color index 64. True selects the
        /// 10-byte form and false the 18-byte form.
        /// </summary>
        internal MyColumnMapper(bool DecimalValue)
        {
            DirectorySize = 0x23E;
            HttpWebRequest = 0xB6;

            Outputs = TExcelColor.CollectionName(64);
            if (DecimalValue) { HandledEof = 0x0A; } else { HandledEof = 0x12; }
        }

        /// <summary>
        /// Reads 16-bit fields at offsets 0, 2, 4 and 6, and also 10, 12 and 14 when the buffer is
        /// longer than 10. Any length other than 0x0A or 0x12 calls ThrowException with
        /// ErrExcelInvalid after the fields are read.
        /// </summary>
        internal MyColumnMapper(int BusyToolTip, Byte[] BufferedOutput)
        {
            this.DirectorySize = BusyToolTip;
            this.HttpWebRequest = FlexCel.Core.ByteArrayOps.GetUInt16(BufferedOutput, 0);
            this.ClassPattern = FlexCel.Core.ByteArrayOps.GetUInt16(BufferedOutput, 2);
            this.Decimal32 = FlexCel.Core.ByteArrayOps.GetUInt16(BufferedOutput, 4);
            this.Outputs = TExcelColor.CollectionName(FlexCel.Core.ByteArrayOps.GetUInt16(BufferedOutput, 6));
            if (BufferedOutput.Length > 10)
            {
                this.NLogTestUser = FlexCel.Core.ByteArrayOps.GetUInt16(BufferedOutput, 10);
                this.ContentBuilder = FlexCel.Core.ByteArrayOps.GetUInt16(BufferedOutput, 12);
                this.MaxHistory = FlexCel.Core.ByteArrayOps.GetUInt16(BufferedOutput, 14);
            }
            HandledEof = BufferedOutput.Length;
            if (HandledEof != 0x0A && HandledEof != 0x12)
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            }
        }


        #endregion

        #region Overriden Methods
        internal override Int32 InterfaceName
        {
            get
            {
                return DirectorySize;
            }
        }


        protected override ItemsSample SetPluralizer(CreateBug ExitToken)
        {
            // Clears ProxyType on the copy, which removes bits 0x600 from its GroupDecrease.
            MyColumnMapper r = MemberwiseClone() as MyColumnMapper;
            r.ProxyType = false;
            return r;
        }

        #endregion

        #region Properties
        /// <summary>
        /// While Discovery is set, the getter returns 0x10 plus only bit 0x200 of the stored flags;
        /// for example, 0x2B6 reads as 0x210. Bit properties that do read-modify-write through this
        /// property during that time store the masked value and drop the other stored bits.
        /// </summary>
        internal Int32 HttpWebRequest
        {
            get
            {
                if (this.Discovery) { return 0x10 | (GroupDecrease & 0x200); }
                return GroupDecrease;
            }
            set { GroupDecrease = value; }
        }

        /// <summary>
        /// The getter keeps bits 0x8F7. The setter preserves the bits outside 0x8F7 and replaces
        /// those inside with the value masked by SecretUri.
        /// </summary>
        internal TSheetOptions CopyFrom
        {
            get { return (TSheetOptions)(HttpWebRequest & 0x8F7); }
            set
            {
                TSheetOptions newOptions = value & SecretUri;
                TSheetOptions oldOptions = (TSheetOptions)(HttpWebRequest & ~0x8F7);

                HttpWebRequest = ((int)oldOptions) | (int)newOptions;
            }
        }

        internal Int32 Surrounding
        {
            get
            {
                return HttpWebRequest;
            }
            set
            {
                HttpWebRequest = value;
            }
        }

        internal Boolean DerivedPerson
        {
            get { return (HttpWebRequest & 0x100) != 0; }
            set
            {
                if (value) { HttpWebRequest |= 0x100; } else { HttpWebRequest &= ~0x100; }
            }
        }


        internal Boolean ConcreteType
        {
            get { return (HttpWebRequest & 0x08) != 0; }
            set
            {
                if (value) { HttpWebRequest |= 0x08; } else { HttpWebRequest &= ~0x08; }
            }
        }

        /// <summary>
        /// Reads bit 0x200 through HttpWebRequest, but the setter changes bits 0x600 directly on
        /// GroupDecrease, bypassing the Discovery masking.
        /// </summary>
        internal Boolean ProxyType
        {
            get { return (HttpWebRequest & 0x200) != 0; }
            set
            {
                if (value) { GroupDecrease |= 0x600; } else { GroupDecrease &= ~0x600; }
            }
        }

        /// <summary>
        /// Clamps to 10..400 with 0 kept as 0. Negatives and 1..9 become 10; for example, 5 gives
        /// 10 and 450 gives 400. Restarted applies the same rule to NLogTestUser.
        /// </summary>
        internal Int32 LineEnding
        {
            get { return ContentBuilder; }
            set
            {
                if (value == 0)
                {
                    ContentBuilder = 0;
                }
                else
                    if (value < 10)
                    {
                        ContentBuilder = 10;
                    }
                    else if (value > 400)
                    {
                        ContentBuilder = 400;
                    }
                    else ContentBuilder = value;
            }
        }

        internal Int32 Restarted
        {
            get
            {

                return NLogTestUser;
            }
            set
            {
                if (value == 0)
                {
                    NLogTestUser = 0;
                }
                else
                    if (value < 10)
                    {
                        NLogTestUser = 10;
                    }
                    else if (value > 400)
                    {
                        NLogTestUser = 400;
                    }
                    else NLogTestUser = value;
            }
        }

        internal Boolean ImageFileName
        {
            get { return (HttpWebRequest & 0x02) != 0; }
            set
            {
                if (value) { HttpWebRequest |= 0x02; } else { HttpWebRequest &= ~0x02; }
            }
        }

        internal Boolean ShowIcon
        {
            get { return (HttpWebRequest & 0x04) != 0; }
            set
            {
                if (value) { HttpWebRequest |= 0x04; } else { HttpWebRequest &= ~0x04; }
            }
        }

        internal Boolean ErrorsCount
        {
            get { return (HttpWebRequest & 0x01) != 0; }
            set
            {
                if (value) { HttpWebRequest |= 0x01; } else { HttpWebRequest &= ~0x01; }
            }
        }

        /// <summary>
        /// Inverted flag: true when bit 0x10 is clear.
        /// </summary>
        internal Boolean CustomerName
        {
            get { return (HttpWebRequest & 0x10) == 0; }
            set
            {
                if (!value) { HttpWebRequest |= 0x10; } else { HttpWebRequest &= ~0x10; }
            }
        }



        #endregion

        #region Methods
        /// <summary>
        /// Returns color index 64 whenever bit 0x20 is set in the stored flags, regardless of
        /// Outputs.
        /// </summary>
        internal TExcelColor Route7(ExcelFile SecretLength)
        {
            if ((this.GroupDecrease & 0x20) != 0) { return TExcelColor.CollectionName(64); }
            return Outputs;
        }

        /// <summary>
        /// Clearing bit 0x20 makes Route7 and GetProfile use the stored color instead of index 64.
        /// </summary>
        internal void OnInit(TExcelColor BlockStack)
        {
            Outputs = BlockStack;
            HttpWebRequest &= ~0x20; //Is Automatic
        }
        #endregion

        #region Overriden Methods
        /// <summary>
        /// After the base call, appends tag 62, ClassPattern as 16 bits, Decimal32 as a byte (the
        /// checked cast throws above 255), and a word carrying only bits 0x08 and 0x100.
        /// </summary>
        internal override void FindAssemblies(DailyCalendar Employee, Int32 MyCookie, AttributeBlock BadExtension)
        {
            base.FindAssemblies(Employee, MyCookie, BadExtension);

            Employee.ElementSizeOf(62);
            Employee.AddMoreTask(checked((UInt16)ClassPattern));
            Employee.ElementSizeOf(checked((Byte)Decimal32));

            UInt16 r = 0;
            if (ConcreteType) { r |= 0x08; }
            if (DerivedPerson) { r |= 0x100; }

            Employee.AddMoreTask(r);
        }

        /// <summary>
        /// Writes raw GroupDecrease rather than HttpWebRequest, so the Discovery masking does not
        /// reach the output. For the 0x12 length, three more fields and a zero follow, matching the
        /// fields read at offsets 10 to 14.
        /// </summary>
        internal override void GetProfile(MessageOpcode PackingJsFile, AMapEntry EventType, Int32 AnIEnumerable)
        {
            PackingJsFile.CharTest1(checked((UInt16)DirectorySize), checked((UInt16)HandledEof));
            PackingJsFile.OnValueChanged(checked((UInt16)GroupDecrease));
            PackingJsFile.OnValueChanged(checked((UInt16)ClassPattern));
            PackingJsFile.OnValueChanged(checked((UInt16)Decimal32));
            if ((this.GroupDecrease & 0x20) != 0)
            {
                PackingJsFile.OnValueChanged(64);
            } else
            {
                // Converts the stored color to an index using the palette from the AMapEntry, with
                // DefaultForeground as the automatic fallback.
                PackingJsFile.OnValueChanged(checked((UInt16)Outputs.TransEnd(EventType.Resouces, TAutomaticColor.DefaultForeground)));
            }
            PackingJsFile.OnValueChanged(0);
            if (HandledEof == 0x12)
            {
                PackingJsFile.OnValueChanged(checked((UInt16)NLogTestUser));
                PackingJsFile.OnValueChanged(checked((UInt16)ContentBuilder));
                PackingJsFile.OnValueChanged(checked((UInt16)MaxHistory));
                PackingJsFile.OnValueChanged(0);
            }

        }

        /// <summary>
        /// The total is 4 plus the stored length, so 22 for the 18-byte form; no chained record is
        /// counted.
        /// </summary>
        internal override Int32 InitToolbar()
        {
            return checked(4 + GetTsiToken());
        }

        internal override Int32 GetTsiToken()
        {
            return HandledEof;
        }
        #endregion
    }

    internal class SepiaEffect : TypeTuple
    {
        /// <summary>
        /// Writes a header with id 153 and length 2, then the value; the checked cast throws
        /// outside 0..65535.
        /// </summary>
        static internal void FixObjectType(MessageOpcode BirthDay, Int32 ThrowToken)
        {
            BirthDay.CharTest1(153, 2);
            BirthDay.OnValueChanged(checked((UInt16)ThrowToken));
        }
    }

    internal class Configure : OAuthToken
    {
        internal Configure(Int32 WriteWindow, Byte[] IsFamily, DebuggerObject SequenceNumber) : base(WriteWindow, IsFamily, SequenceNumber)
        {
        }

        /// <summary>
        /// Default record with id 549 and a zeroed 4-byte payload, with the field at offset 2 set
        /// to 0xFF through the clamping setter.
        /// </summary>
        internal Configure() : base(549, new byte[4], null)
        {
            DateWithAllDay = 0xFF;
        }

        /// <summary>
        /// Clamps to 0..FlxConsts.MaxRowHeight before storing at offset 2; -5 stores 0.
        /// </summary>
        internal Int32 DateWithAllDay
        {
            get { return GetThisValue(2); }
            set
            {
                if (value < 0) { BuildTextMap(2, 0); return; }
                if (value > FlxConsts.MaxRowHeight) { BuildTextMap(2, FlxConsts.MaxRowHeight); return; }
                BuildTextMap(2, value);
            }
        }

        internal Int32 HadErrors
        {
            get { return GetThisValue(0); }
            set { BuildTextMap(0, value); }
        }

        /// <summary>
        /// After the base call, appends tag 37, then 1 or 0 depending on bit 0x02 of payload byte
        /// 0, then the two bytes at offset 2.
        /// </summary>
        internal override void FindAssemblies(DailyCalendar RoomId, Int32 NoOptimization, AttributeBlock ReleaseNotes)
        {
            base.FindAssemblies(RoomId, NoOptimization, ReleaseNotes);

            RoomId.ElementSizeOf(37);
            if ((DirtyBaseText[0] & 0x02) != 0)
            {
                RoomId.AddMoreTask(1);
            }
            else
            {
                RoomId.AddMoreTask(0);
            }
            RoomId.GetUriString(DirtyBaseText, 2, 2);
        }
    }
}
