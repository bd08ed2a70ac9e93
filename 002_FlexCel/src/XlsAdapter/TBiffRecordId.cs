namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Ids of BIFF8 records, as the Pocket Excel loader (TPocketExcelLoader) maps its record tokens to them and
	/// the chart record reader (TChartRecords) tests them. TXlsRecordId is the same list under the names of
	/// the other copies of those readers (TiltBehavior, ObjectMaths), which match them token for token.
	/// The page setup records are named by the writers of the header, footer and the four margins
	/// (TSheetPageSetup, which writes them in that order, and the left, right, top and bottom margin
	/// writers EventProperty, SelectQuery, SelectionMode and TYPE_ENUM).
	/// </summary>
	internal enum TBiffRecordId
	{
		ReadyForStage = TXlsRecordId.PassedCount, // 0x0006
		DisposeMe = 0x0014, // header
		Delicious = 0x0015, // footer
		Unused = 0x0026, // left margin
		SourceSpanKey = 0x0027, // right margin
		LogFinal = 0x0028, // top margin
		Paths = 0x0029, // bottom margin
		WindowsDash = TXlsRecordId.AssemblyLists, // 0x000A
		LightDataType = TXlsRecordId.ResultEmitter, // 0x0018
		LoadString = TXlsRecordId.OrgCollection, // 0x001D
		AssignSym = TXlsRecordId.StaticMethods, // 0x002F
		HueDelta = TXlsRecordId.Positions, // 0x0031
		IsFalse = TXlsRecordId.EmailSubject, // 0x003D
		MaxDataSize = TXlsRecordId.InstanceSeed, // 0x0041
		EmptyObjects = TXlsRecordId.LoopLabelVar, // 0x0042
		RootProperty = TXlsRecordId.TaskId, // 0x0055
		V11TypeUris = TXlsRecordId.FailedMessage, // 0x007D
		Allowed = TXlsRecordId.StreamDeleter, // 0x0085
		Framer = TXlsRecordId.VnodeState, // 0x008C
		SharedKeyLite = TXlsRecordId.CurrentAwaiter, // 0x00E0
		ItemField = TXlsRecordId.AutoContinue, // 0x0201
		StartOffsets = TXlsRecordId.ResultSet, // 0x0203
		StartValue = TXlsRecordId.CModOpt, // 0x0204
		PipeLocal = TXlsRecordId.InvalidClient, // 0x0205
		EnvVar1Key = TXlsRecordId.EnumVal, // 0x0207
		BorderColour = TXlsRecordId.Oldest2, // 0x0208
		OAKLEY1024 = TXlsRecordId.MajorVersion, // 0x0225
		IdentifierPart = TXlsRecordId.NamedValue, // 0x023E
		Flash = TXlsRecordId.SymbolFile, // 0x041E
		Bubbles = TXlsRecordId.DeltaBackoff, // 0x0809
		EnvVar2Key = TXlsRecordId.GroupLocked, // 0x089E
		StartReturn = TXlsRecordId.IsCommitted, // 0x08A4
		IsFolder = TXlsRecordId.SerializeJson, // 0x1007
		Jabber = TXlsRecordId.MyNullableInt, // 0x1009
		ReceiverMock = TXlsRecordId.AllocSize, // 0x100A
		TickRecord = TXlsRecordId.HourOfDay, // 0x101E
		ValueScaleRecord = TXlsRecordId.IfPossible, // 0x101F
		CategoryRangeRecord = TXlsRecordId.RemoveBraces, // 0x1020
		AxisLineRecord = TXlsRecordId.FileBasename, // 0x1021
		MotionDataType = TXlsRecordId.VS2010Solution, // 0x1026
		Foursquare = TXlsRecordId.Ab12Tag, // 0x1033
		Exclamation = TXlsRecordId.MultiplyRole, // 0x1034
		NumberFormatRecord = TXlsRecordId.AttributeName, // 0x104E
		OperatorRecord = TXlsRecordId.HandlerBMock, // 0x1060
		CategoryScaleRecord = TXlsRecordId.INTERR, // 0x1062
		SasTableName = TXlsRecordId.ChildTokens, // 0x1066
		Base64LineSize = TXlsRecordId.Minimize, // 0x1032, the frame the text record (RootDialog) reads
		RightParen = TXlsRecordId.MockFactory, // 0x1027, the link of a text to the chart
		HTBOTTOMLEFT = TXlsRecordId.NextTask, // 0x086B, the extended contents of a data label
		FindStore = TXlsRecordId.FirstToSecond, // 0x1051, the formula of a text or series
		NoProxy = TXlsRecordId.ParsedFiles, // 0x1050, the rich text runs of a text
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
