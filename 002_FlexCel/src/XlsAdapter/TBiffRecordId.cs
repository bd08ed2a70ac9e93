namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Ids of BIFF8 records, as the Pocket Excel loader (TPocketExcelLoader) maps its record tokens to them and
	/// the chart record reader (TChartRecords) tests them. LoadFileFn is the same list under the names of
	/// the other copies of those readers (TiltBehavior, ObjectMaths), which match them token for token.
	/// The page setup records are named by the writers of the header, footer and the four margins
	/// (TSheetPageSetup, which writes them in that order, and the left, right, top and bottom margin
	/// writers EventProperty, SelectQuery, SelectionMode and TYPE_ENUM).
	/// </summary>
	internal enum TBiffRecordId
	{
		ReadyForStage = LoadFileFn.PassedCount, // 0x0006
		DisposeMe = 0x0014, // header
		Delicious = 0x0015, // footer
		Unused = 0x0026, // left margin
		SourceSpanKey = 0x0027, // right margin
		LogFinal = 0x0028, // top margin
		Paths = 0x0029, // bottom margin
		WindowsDash = LoadFileFn.AssemblyLists, // 0x000A
		LightDataType = LoadFileFn.ResultEmitter, // 0x0018
		LoadString = LoadFileFn.OrgCollection, // 0x001D
		AssignSym = LoadFileFn.StaticMethods, // 0x002F
		HueDelta = LoadFileFn.Positions, // 0x0031
		IsFalse = LoadFileFn.EmailSubject, // 0x003D
		MaxDataSize = LoadFileFn.InstanceSeed, // 0x0041
		EmptyObjects = LoadFileFn.LoopLabelVar, // 0x0042
		RootProperty = LoadFileFn.TaskId, // 0x0055
		V11TypeUris = LoadFileFn.FailedMessage, // 0x007D
		Allowed = LoadFileFn.StreamDeleter, // 0x0085
		Framer = LoadFileFn.VnodeState, // 0x008C
		SharedKeyLite = LoadFileFn.CurrentAwaiter, // 0x00E0
		ItemField = LoadFileFn.AutoContinue, // 0x0201
		StartOffsets = LoadFileFn.ResultSet, // 0x0203
		StartValue = LoadFileFn.CModOpt, // 0x0204
		PipeLocal = LoadFileFn.InvalidClient, // 0x0205
		EnvVar1Key = LoadFileFn.EnumVal, // 0x0207
		BorderColour = LoadFileFn.Oldest2, // 0x0208
		OAKLEY1024 = LoadFileFn.MajorVersion, // 0x0225
		IdentifierPart = LoadFileFn.NamedValue, // 0x023E
		Flash = LoadFileFn.SymbolFile, // 0x041E
		Bubbles = LoadFileFn.DeltaBackoff, // 0x0809
		EnvVar2Key = LoadFileFn.GroupLocked, // 0x089E
		StartReturn = LoadFileFn.IsCommitted, // 0x08A4
		IsFolder = LoadFileFn.SerializeJson, // 0x1007
		Jabber = LoadFileFn.MyNullableInt, // 0x1009
		ReceiverMock = LoadFileFn.AllocSize, // 0x100A
		TickRecord = LoadFileFn.HourOfDay, // 0x101E
		ValueScaleRecord = LoadFileFn.IfPossible, // 0x101F
		CategoryRangeRecord = LoadFileFn.RemoveBraces, // 0x1020
		AxisLineRecord = LoadFileFn.FileBasename, // 0x1021
		MotionDataType = LoadFileFn.VS2010Solution, // 0x1026
		Foursquare = LoadFileFn.Ab12Tag, // 0x1033
		Exclamation = LoadFileFn.MultiplyRole, // 0x1034
		NumberFormatRecord = LoadFileFn.AttributeName, // 0x104E
		OperatorRecord = LoadFileFn.HandlerBMock, // 0x1060
		CategoryScaleRecord = LoadFileFn.INTERR, // 0x1062
		SasTableName = LoadFileFn.ChildTokens, // 0x1066
		Base64LineSize = LoadFileFn.Minimize, // 0x1032, the frame the text record (RootDialog) reads
		RightParen = LoadFileFn.MockFactory, // 0x1027, the link of a text to the chart
		HTBOTTOMLEFT = LoadFileFn.NextTask, // 0x086B, the extended contents of a data label
		FindStore = LoadFileFn.FirstToSecond, // 0x1051, the formula of a text or series
		NoProxy = LoadFileFn.ParsedFiles, // 0x1050, the rich text runs of a text
		// The query table records that follow a QSI record (JsonOutput.LoadSession), as MedianData
		// has them for the copy of that test (SqlCeDialect.TestOr).
		KeyColumns = MedianData.OptionWidth, // 0x01AD
		ReadQuery = MedianData.Ident, // 0x00DC
		Overridable = MedianData.DesiredSize, // 0x00CD
		InKeywordRole = MedianData.Optional, // 0x0802
		XmlIdentifier = MedianData.CurrentResults, // 0x0803
		TheDictionary = MedianData.KeyFilter, // 0x0804
		CurrentStream = MedianData.CharacterSet, // 0x080A
		FirstCheckIn = MedianData.DeltaBackoff, // 0x0805
		MemberList = MedianData.RenderContext, // 0x0864
		SatFactor = MedianData.Gen1Size, // 0x0806
		Unchanged = MedianData.DefaultTarget, // 0x0807
		CustomPath = MedianData.NoMangle, // 0x0895
		DrawingGroup = 0x00EB, // the drawing group of the sheets' objects (MSODRAWINGGROUP)
		MovableWidth = 0x0866 // the drawing group of the header and footer images (HFPicture)
	}
}
