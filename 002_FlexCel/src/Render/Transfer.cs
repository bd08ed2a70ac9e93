/*
 * Enumeration whose members are each pinned to an explicit value from 0x0001 to 0x007A. Because
 * the numbers are written out, reordering or adding members does not change any member's value.
 */
namespace FlexCel.Render
{
#pragma warning disable 436

	/// <summary>
	/// No member equals 0, so default(Transfer) or an unset field matches no named case. The values
	/// 0x0045, 0x006B and 0x0075 are also unassigned, so casting those integers gives unnamed
	/// values.
	/// </summary>
	internal enum Transfer
	{
		CurrentToken			= 0x0001,

		ExpiresUtc				= 0x0002,

		IndentString				= 0x0003,

		BaseMockUriSsl					= 0x0004,

		TheDisplayName					= 0x0005,

		OfType					= 0x0006,

		RemoteUrl					= 0x0007,

		/// <summary>
		/// Written with five hex digits but equal to 8, which continues the sequence after
		/// RemoteUrl at 7.
		/// </summary>
		Simple	= 0x00008,

		BacAdjustment		= 0x0009,

		Jabber            = 0x000A,

		VariableRefB    = 0x000B,

		Incoming = 0x000C,


		CursorIds = 0x000D,

		Streaming      = 0x000E,

		HasHeight    = 0x000F,

		MinimumAge      = 0x0010,

		Direction     = 0x0011,

		MemberList    = 0x0012,

		TheOutput    = 0x0013,

		ZoneNumeric = 0x0014,


		BeforeStop = 0x0015,

        ForceDescr = 0x0016,

		Commit = 0x0017,

		Vruler   = 0x0018,

		SelectedFont   = 0x0019,

		SampleCount   = 0x001A,

		QuadPart      = 0x001B,

		CantAutoHide      = 0x001C,

		InitOnly   = 0x001D,

        SubKey = 0x001E,

		TotalLength = 0x001F,

        PropertiesFile = 0x0020,

		Stopped = 0x0021,

		FirstPrepareId = 0x0022,

		SavedHomePath = 0x0023,

		XmlMetadata = 0x0024,

		OffTarget = 0x0025,

		Tutorial = 0x0026,

		RegisterType = 0x0027,

		MD5NotPossible = 0x0028,

		IpDescr = 0x0029,

		ChannelType = 0x002A,

        RPRealmUriSsl = 0x002B,


		KeyboardId = 0x002C,

		FNoName = 0x002D,

		AnchorTree = 0x002E,

		Stamps = 0x002F,

		TypeVisibility = 0x0030,

		ResourceXml = 0x0031,

        Decimal64 = 0x0032,

        UseMetadata = 0x0033,

        Aspect43 = 0x0034,

        CountryLabel = 0x0035,

		GetterRole						= 0x0036,

        CurToken = 0x0037,

        ColumnJobName = 0x0038,

		GreaterEqual = 0x0039,

		NextId = 0x003A,

		IsSource = 0x003B,

		SeatTypes = 0x003C,

		ReadyForStage = 0x003D,

		UniqueColumns = 0x003E,

		OriginalMethod = 0x003F,

        LoadCalled = 0x0040,

		SigBlob = 0x0041,

        BlockIdPrefix = 0x0042,

        MappedStrings = 0x0043,

		TypeDict					= 0x0044,

        /// <summary>
        /// The value 0x0045 is skipped, so this member follows TypeDict at 0x0044.
        /// </summary>
        CommitCountCmd = 0x0046,

        NextLocalIndex = 0x0047,

		IsInType = 0x0048,

        PssymStream = 0x0049,

		TabPage1 = 0x004A,

		MaxChunksCount = 0x004B,

        BeginButton = 0x004C,

        EndLineKey = 0x004D,

        MdFamANDAssem = 0x004E,

        GetModules = 0x004F,

		OauthVersion = 0x0050,

        ViaWiFiNetwork = 0x0051,

		FromPositions = 0x0052,

        YuiLoaderHttp = 0x0053,

        Definitions = 0x0054,

        DragSize = 0x0055,

        DeviceImpl = 0x0056,

        SubStructInfo = 0x0057,

        SignedVersion = 0x0058,

        ChildModels = 0x0059,

        InvocableOnly = 0x005A,

		IsReadOnly = 0x005B,

		RowKey = 0x005C,

		Origin = 0x005D,

		Dimensions = 0x005E,

		NewState = 0x005F,

		ProbingMode = 0x0060,

		Conventions = 0x0061,

		Negate = 0x0062,

		LastPunct = 0x0063,

        CharacterData = 0x0064,

		FInlSpec = 0x0065,

		Extractor = 0x0066,

		PencilTipSize = 0x0067,

		Completed = 0x0068,

		ParameterValue = 0x0069,

		LayoutTurkishF      = 0x006A,

		/// <summary>
		/// The value 0x006B is skipped; this member follows LayoutTurkishF at 0x006A.
		/// </summary>
		ExternAlias = 0x006C,

		FieldMap = 0x006D,

        NetStream = 0x006E,

        CellSize = 0x006F,

		Country = 0x0070,

        CbSyms = 0x0071,

        SlashChar = 0x0072,

        Details = 0x0073,

        SetSaturation = 0x0074,

		/// <summary>
		/// The value 0x0075 is skipped; this member follows SetSaturation at 0x0074.
		/// </summary>
		TfPosition = 0x0076,

		CurrentVersion = 0x0077,

		OrderDate = 0x0078,

		MoveAllBack = 0x0079,

		/// <summary>
		/// Highest member, 0x007A, which is 122, so a plain range check from 1 to 122 still lets
		/// the three gaps through.
		/// </summary>
		Conversion = 0x007A,

	}
#pragma warning restore 436


}
