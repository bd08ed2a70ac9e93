using System;
using FlexCel.Core;


#if (MONOTOUCH)
using FlexCel.Pdf;
using RectangleF=System.Drawing.RectangleFDummy;
using Rectangle=System.Drawing.RectangleDummy;
#endif


namespace FlexCel.XlsAdapter
{
internal class CV_modifier: TIndexedRange

{

internal String Value2;


internal int SingleNodeJs;

internal String Int64N;
internal String Packed;


public String TimezoneRow;


internal AARole ILVariable;

internal int Terminating;

internal bool NumberToGet;
internal bool ItemsSource;
internal int Snapshots;
internal bool SchedThread;
internal bool Snippet;
internal int  BeforeResponse;

internal int InternalIpEnv;

internal int TypeNames;

internal int ImageDesc;

internal int IsConstant;

internal int UserToken;

internal String ReferenceStart;

internal String Granted;

internal String StreamRevision;

internal int	YyErrorCode;

internal ThreadScope					IssueDate;
internal DestChild						 RxPair;
internal IdMap3							BlobData;
internal StatusList						BinaryData;
internal XrdsPublisher					 MaxPoolSize;

internal System.Guid CreateChunk;




internal void ToResult(FlexCel.Core.TXlsCellRange SetIsSpecified)
{
	SegmentMatch = SetIsSpecified.Top;
	Locked	= SetIsSpecified.Left;
	Track	= SetIsSpecified.Bottom;
	LeasedValue	= SetIsSpecified.Right;
}

internal FlexCel.Core.TXlsCellRange ObjectParse()
{
	return new TXlsCellRange(SegmentMatch, Locked, Track, LeasedValue);
}

internal void ParseKeywords(SourceMethod OpenFailed){ConstantScope.b11f264202ff34c85a75d68e5425bd5d2(OpenFailed);}

internal int MaximumLength { get { return SchedThread? Snapshots : 0; } }

public CV_modifier u3162d3393a6344d998e672d138cf1521 (MvxImageCache AsDateTime, int WeeklyToken, int Topics)
{
	ImageService DummyCopy = AsDateTime.UnaryAddress.AllLower;
	var Result = (CV_modifier)RedirectTo();

	Result.IssueDate = ThreadScope.EditHsl(IssueDate);
	if (RxPair != null) Result.RxPair = RxPair.x1bc4f91d3f7b4821be9926b48e211a2a();
	if (BlobData != null) Result.BlobData = BlobData.EmitInt(WeeklyToken, Topics);
	if (BinaryData != null) Result.BinaryData = BinaryData.RaiseChanged();
	if (MaxPoolSize != null) Result.MaxPoolSize = MaxPoolSize.ob7607d9ce0894a6684c83e6082822c01();

	Result.BeforeResponse = AsDateTime.GetSetting2(BeforeResponse);
	Result.InternalIpEnv = AsDateTime.GetSetting2(InternalIpEnv);
	Result.TypeNames = AsDateTime.GetSetting2(TypeNames);
	Result.ImageDesc = AsDateTime.GetSetting2(ImageDesc);
	Result.IsConstant = AsDateTime.GetSetting2(IsConstant);
	Result.UserToken = AsDateTime.GetSetting2(UserToken);

	Result.Locked += Topics;
	Result.LeasedValue += Topics;
	Result.SegmentMatch += WeeklyToken;
	Result.Track += WeeklyToken;


	Result.CreateChunk = AsDateTime.Padding.StateValid;

	Result.TimezoneRow = Result.Int64N;
	DummyCopy.GetCurrentOp(Result, AsDateTime.UnaryAddress.VolumeInfo.RunOpenQasm);
	Result.Packed = Result.Int64N;

	Result.SingleNodeJs = DummyCopy.AddToTextView();

	return Result;
}

public void s8e65a61589e449819bdf14271a52672b(MvxImageCache OffsetWidth, int CurrentHeader, int IsModified, TXlsCellRange IsMissing, CV_modifier XamlSource)
{
	ConstantScope = new AbstractMargin();
	for (int Count = 0; Count < XamlSource.ConstantScope.ILRange; Count++)
	{
		ConstantScope.b11f264202ff34c85a75d68e5425bd5d2(XamlSource.ConstantScope[Count].j6bd73a34e5df4c46b6fffe804552e6b6(OffsetWidth, CurrentHeader, IsModified, IsMissing, true));
	}

}

public void h6c84fc470bca41be815c2dede86aaac1 (MvxImageCache ConnectionType)
{
	for (int Row = 0; Row < ConstantScope.ILRange; Row++) ConstantScope[Row].w7f3821eb08974d088c852c9c09375c5b(ConnectionType);
}

public void a25f13d934bd645fca8e261c61f895b93(TXlsCellRange HoistedReturn, int DefaultPoint, int Value5, MvxImageCache DateTimeField, out bool TestProperty1)
{
	if (SegmentMatch >= HoistedReturn.Top && Track <= HoistedReturn.Bottom && Locked >= HoistedReturn.Left && LeasedValue <= HoistedReturn.Right)
	{
		TestProperty1 = true;
		return;
	}
	checked
	{
		m2a849aec221645fa83354928b7b2eea4(HoistedReturn, 0 - DefaultPoint, 0 - Value5, DateTimeField);
	}

	TestProperty1 = false;
}

public void m2a849aec221645fa83354928b7b2eea4(TXlsCellRange ForwardEmails, int SchemaProvider, int OkCommand, MvxImageCache IsSetter)
{
	TXlsCellRange OldRange = ObjectParse();

	FakeEngine.CloseBrace(OldRange, ForwardEmails, SchemaProvider, OkCommand, 0);
	ToResult(OldRange);

    if (BlobData != null) FakeEngine.CloseBrace(BlobData.NewBsonInt32, ForwardEmails, SchemaProvider, OkCommand, 0);

	if (OldRange.ColCount < ConstantScope.ILRange)
	{
		int Col = checked(ForwardEmails.Left - Locked);
		ConstantScope.g237dbbf97f8d4cd7a83b33b7ac53fdd9(Col, checked(ConstantScope.ILRange - OldRange.ColCount));
	}
	else
	{
		if (OldRange.ColCount > ConstantScope.ILRange)
		{
			int Col = checked(ForwardEmails.Left - Locked);
			int DbOffset = ConstantScope.ie83b5a48ecd847e6be29fcfabd432b61();
			while (ConstantScope.ILRange < OldRange.ColCount)
			{
				SourceMethod NewCol = ConstantScope[checked(Col - 1)].j6bd73a34e5df4c46b6fffe804552e6b6(IsSetter, 0, 0, new TXlsCellRange(0, 0, -1, -1), false);
				NewCol.AlphaChannel = ConstantScope.be09b71a993284d82b86269422d055e6e(DbOffset);
				NewCol.OffExHdlr = DbOffset;
				++DbOffset;
				ConstantScope.x22bc7a0f3034423fa80b0da5bdb925bf(Col, NewCol);
				Col = checked(Col + 1);
			}
		}
	}

	for (int Row = 0; Row < ConstantScope.ILRange; Row++) ConstantScope[Row].hbed92806f60c4cc19891081c688388a4(ForwardEmails, SchemaProvider, OkCommand, IsSetter);
}

public bool gc481239461dd476ba660f550521cdcd5(TXlsCellRange OhlohUser)
{
	return SegmentMatch >= OhlohUser.Top && Track <= OhlohUser.Bottom && Locked >= OhlohUser.Left && LeasedValue <= OhlohUser.Right;
}


public void o6fda919a40304d07a9e9b0565bce35cb(GcStats StrokeColor)
{
	for (int Row = 0; Row < ConstantScope.ILRange; Row++) ConstantScope[Row].z74b574f57a87456fae8300f11dbe0d72(StrokeColor);
}


public TTableDefinition DequeueBatch(TChartFontIndexRecord IsRecording)
{
	TTableDefinition Result = new TTableDefinition();

	Result.Name = Int64N;

	Result.Range = ObjectParse().Inc();
	Result.Comment = Value2;

	if (RxPair != null) Result.Style = RxPair.gdcc93005819e46e7813720d9d5452125();

	Result.HasHeaderRow = Terminating>0;
	Result.HasTotalsRow = Snapshots>0;
	Result.HasAutofilter = BlobData != null && BlobData.NewBsonInt32 != null;

	for (int i = 0; i < ConstantScope.ILRange; i++)
	{
		Result.AddColumn(new TTableColumnDefinition(ConstantScope[i].AlphaChannel, ConstantScope[i].OffExHdlr, GetTableFormula(ConstantScope[i].OrigPos, IsRecording),
			GetTableFormula(ConstantScope[i].FakeDnsDefault, IsRecording),	ConstantScope[i].TwitterReaders, ConstantScope[i].TfPos1, ConstantScope[i].ServerBusy, ConvertTotalsRowFunction(ConstantScope[i].TheResult), ConstantScope[i].CurToken));
	}

	return Result;
}

private FlexCel.Core.TTotalsRowFunction ConvertTotalsRowFunction(ActionHandlers BirthYear)
{
	switch (BirthYear)
	{
		case ActionHandlers.Subsystems: return TTotalsRowFunction.None;
		case ActionHandlers.YubicoPanel: return TTotalsRowFunction.Sum;
		case ActionHandlers.DefaultWeight: return TTotalsRowFunction.Min;
		case ActionHandlers.ProvRsaFull: return TTotalsRowFunction.Max;
		case ActionHandlers.ConfigItems: return TTotalsRowFunction.Average;
		case ActionHandlers.RegSave: return TTotalsRowFunction.Count;
		case ActionHandlers.LastChange: return TTotalsRowFunction.CountNums;
		case ActionHandlers.Covariant: return TTotalsRowFunction.StdDev;
		case ActionHandlers.Installer: return TTotalsRowFunction.Variance;
		case ActionHandlers.ReadName: return TTotalsRowFunction.Custom;
		default: throw new ArgumentOutOfRangeException("totalsRowFunction", BirthYear, null);
	}
}
private FlexCel.Core.TTableFormula? GetTableFormula(StringBuffer WindowTitle, TChartFontIndexRecord ItemConverter)
{
	if(WindowTitle == null || ItemConverter == null) return null;
	return new TTableFormula(WindowTitle.q688e4d736e5240c1b12f512c5dcb0a14(ItemConverter), WindowTitle.AuthorityType);	
}


public static CV_modifier GetValidTypes(ExcelFile HasCoordinates, TTableDefinition SizeOfToken, int SubtypeId, System.Guid IndexCount, MasterWithList CreatedOnUtc)
{
	r1f74ae0cf3c84ed191570dc2bc31c3e0(SizeOfToken.Name);

	var Range = SizeOfToken.Range.Dec();

	CV_modifier Result = new CV_modifier();
	Result.Int64N = SizeOfToken.Name;
	Result.Packed = SizeOfToken.Name;
	
	Result.ToResult(Range);

	Result.SingleNodeJs = SubtypeId;
	Result.CreateChunk = IndexCount;
	Result.Value2 = SizeOfToken.Comment;

	Result.RxPair = DestChild.q0f6d41c50ac94a7aa177220a92b48542(SizeOfToken.Style);

	Result.Terminating = SizeOfToken.HasHeaderRow ? 1 : 0;
	Result.Snapshots = SizeOfToken.HasTotalsRow ? 1 : 0;
	Result.SchedThread = SizeOfToken.HasTotalsRow;

	if (SizeOfToken.HasAutofilter)
	{
		Result.BlobData = new IdMap3();
		Result.BlobData.NewBsonInt32 = SizeOfToken.HasTotalsRow ? new TXlsCellRange(Range.Top, Range.Left, Range.Bottom - 1, Range.Right) : (TXlsCellRange)Range.Clone(); 
	}


	Result.YyErrorCode = -1;
	Result.InternalIpEnv = -1;
	Result.ImageDesc = -1;
	Result.BeforeResponse = -1;
	Result.IsConstant = -1;
	Result.UserToken = -1;
	Result.TypeNames = -1;

	Result.ConstantScope.WriteVersion(HasCoordinates, Result, SizeOfToken, CreatedOnUtc, true);

	return Result;
}

public static void r1f74ae0cf3c84ed191570dc2bc31c3e0(string QuitMenuItem)
{
	bool IsReserved;
	if (!TXlsNamedRange.IsValidRangeName(QuitMenuItem, out IsReserved) || IsReserved)
		XlsMessages.ThrowException(XlsErr.TableNameInvalid, QuitMenuItem);
}

public void TestMaxValue(ExcelFile HasMethods, TTableDefinition HttpSource, MasterWithList Synthesized)
{
	var Range = HttpSource.Range.Dec();

	ToResult(Range);

	Value2 = HttpSource.Comment;

	RxPair = DestChild.q0f6d41c50ac94a7aa177220a92b48542(HttpSource.Style);

	Terminating = HttpSource.HasHeaderRow ? 1 : 0;
	Snapshots = HttpSource.HasTotalsRow ? 1 : 0;
	SchedThread = HttpSource.HasTotalsRow;

	BlobData = null;
	if (HttpSource.HasAutofilter)
	{
		BlobData = new IdMap3();
		BlobData.NewBsonInt32= HttpSource.HasTotalsRow? new TXlsCellRange(Range.Top, Range.Left, Range.Bottom - 1, Range.Right) : (TXlsCellRange)Range.Clone(); 
	}

	ConstantScope.WriteVersion(HasMethods, this, HttpSource, Synthesized, true);
}


internal FlexCel.Core.TFlxFormat h04d45f48b48144a79bfb7af26c1252f3(FlexCel.Core.ExcelFile IsWindows, int InnerContent, int LinkedId, FlexCel.Core.TFlxFormat EmployerIds, IsNotPartial IntoVariable)
{
	GenericWriter ti = null;
	Projections tis = IntoVariable.ThreeSection;
	if (RxPair.FIsAliased != null && !IntoVariable.LockOwners.VisitAttribute(RxPair.FIsAliased, out ti))
		if (!SensorInfo.w53b00efa5a694ea6b96c8e79ee29e5da(RxPair.FIsAliased, out ti, out tis)) ti = null;

	FlexCel.Core.TFlxFormat RetVal = null;
	if (ti != null)
	{
		ApplyTableStyle(IntoVariable, InnerContent, LinkedId, ref RetVal, EmployerIds, ti, tis);
	}

	return RetVal;
}

private void ApplyTableStyle(IsNotPartial BlogDate, int DatabaseReset,
	int PropertyFunc, ref FlexCel.Core.TFlxFormat ExpectedUser, FlexCel.Core.TFlxFormat ExternToken, GenericWriter AgeSpecified, Projections AllTasks)
{
	GsaslProperty tr;
	tr = new GsaslProperty(DatabaseReset == SegmentMatch, PropertyFunc == Locked, DatabaseReset == Track, PropertyFunc == LeasedValue);
	ApplyStyleElement(tr, BlogDate, TTableStyleType.WholeTable, ref ExpectedUser, ExternToken, AgeSpecified, AllTasks);

	if (RxPair.PostcodeRow && InFirstColumnStripe(DatabaseReset, PropertyFunc, AgeSpecified, ref tr)) ApplyStyleElement(tr, BlogDate, TTableStyleType.FirstColumnStripe, ref ExpectedUser, ExternToken, AgeSpecified, AllTasks);
	if (RxPair.PostcodeRow && InSecondColumnStripe(DatabaseReset, PropertyFunc, AgeSpecified, ref tr)) ApplyStyleElement(tr, BlogDate, TTableStyleType.SecondColumnStripe, ref ExpectedUser, ExternToken, AgeSpecified, AllTasks);

	if (RxPair.Ldexceptions && InFirstRowStripe(DatabaseReset, PropertyFunc, AgeSpecified, ref tr)) ApplyStyleElement(tr, BlogDate, TTableStyleType.FirstRowStripe, ref ExpectedUser, ExternToken, AgeSpecified, AllTasks);
	if (RxPair.Ldexceptions && InSecondRowStripe(DatabaseReset, PropertyFunc, AgeSpecified, ref tr)) ApplyStyleElement(tr, BlogDate, TTableStyleType.SecondRowStripe, ref ExpectedUser, ExternToken, AgeSpecified, AllTasks);

	if (RxPair.AMOUNT && PropertyFunc == LeasedValue)
	{
		tr = new GsaslProperty(DatabaseReset == SegmentMatch, PropertyFunc == LeasedValue, DatabaseReset == Track, PropertyFunc == LeasedValue);
		ApplyStyleElement(tr, BlogDate, TTableStyleType.LastColumn, ref ExpectedUser, ExternToken, AgeSpecified, AllTasks);
	}

	if (RxPair.TypeArgsSym && PropertyFunc == Locked)
	{
		tr = new GsaslProperty(DatabaseReset == SegmentMatch, PropertyFunc == Locked, DatabaseReset == Track, PropertyFunc == Locked);
		ApplyStyleElement(tr, BlogDate, TTableStyleType.FirstColumn, ref ExpectedUser, ExternToken, AgeSpecified, AllTasks);
	}

	if (InHeaderRow(DatabaseReset))
	{
		tr = new GsaslProperty(DatabaseReset == SegmentMatch, PropertyFunc == Locked, DatabaseReset == SegmentMatch + Terminating - 1, PropertyFunc == LeasedValue);
		ApplyStyleElement(tr, BlogDate, TTableStyleType.HeaderRow, ref ExpectedUser, ExternToken, AgeSpecified, AllTasks);
	}

	if (InTotalsRow(DatabaseReset))
	{
		tr = new GsaslProperty(DatabaseReset == Track, PropertyFunc == Locked, DatabaseReset == Track - MaximumLength + 1, PropertyFunc == LeasedValue);
		ApplyStyleElement(tr, BlogDate, TTableStyleType.TotalRow, ref ExpectedUser, ExternToken, AgeSpecified, AllTasks);
	}

	if (InHeaderRow(DatabaseReset) && PropertyFunc == Locked && RxPair.TypeArgsSym)
	{
		tr = new GsaslProperty(DatabaseReset == SegmentMatch, PropertyFunc == Locked, DatabaseReset == SegmentMatch + Terminating - 1, PropertyFunc == Locked);
		ApplyStyleElement(tr, BlogDate, TTableStyleType.FirstHeaderCell, ref ExpectedUser, ExternToken, AgeSpecified, AllTasks);
	}

	if (InHeaderRow(DatabaseReset) && PropertyFunc == LeasedValue && RxPair.AMOUNT)
	{
		tr = new GsaslProperty(DatabaseReset == SegmentMatch, PropertyFunc == LeasedValue, DatabaseReset == SegmentMatch + Terminating - 1, PropertyFunc == LeasedValue);
		ApplyStyleElement(tr, BlogDate, TTableStyleType.LastHeaderCell, ref ExpectedUser, ExternToken, AgeSpecified, AllTasks);
	}

	if (InTotalsRow(DatabaseReset) && PropertyFunc == Locked && RxPair.TypeArgsSym)
	{
		tr = new GsaslProperty(DatabaseReset == Track, PropertyFunc == Locked, DatabaseReset == Track - MaximumLength + 1, PropertyFunc == Locked);
		ApplyStyleElement(tr, BlogDate, TTableStyleType.FirstTotalCell, ref ExpectedUser, ExternToken, AgeSpecified, AllTasks);
	}

	if (InTotalsRow(DatabaseReset) && PropertyFunc == LeasedValue && RxPair.AMOUNT)
	{
		tr = new GsaslProperty(DatabaseReset == Track, PropertyFunc == LeasedValue, DatabaseReset == Track - MaximumLength + 1, PropertyFunc == LeasedValue);
		ApplyStyleElement(tr, BlogDate, TTableStyleType.LastTotalCell, ref ExpectedUser, ExternToken, AgeSpecified, AllTasks);
	}
}

private bool InTotalsRow(int NoDefaultValue) 
{
    return SchedThread && NoDefaultValue > Track - Snapshots;
}

private bool InHeaderRow(int RatingSignals)
{
	return RatingSignals < SegmentMatch + Terminating;
}

private bool InFirstColumnStripe(int RequestOptions, int FontColor, GenericWriter HandlerDef, ref GsaslProperty AmountChanged)
{
	if (InHeaderRow(RequestOptions) || InTotalsRow(RequestOptions)) return false;

	int CurCol, SeriesToCompat, CurColOffset;
	GetColumnStripe(FontColor, HandlerDef, out CurCol, out SeriesToCompat, out CurColOffset);

	AmountChanged = new GsaslProperty(RequestOptions == SegmentMatch + Terminating - 1, CurColOffset == 0, RequestOptions == Track - MaximumLength + 1, CurColOffset == CurCol - 1);

	return CurColOffset < CurCol;
}

private bool InSecondColumnStripe(int CurrentPolicy, int Member4, GenericWriter Orderings, ref GsaslProperty IsInt32)
{
	if (InHeaderRow(CurrentPolicy) || InTotalsRow(CurrentPolicy)) return false;

	int CurCol, SeriesToCompat, CurColOffset;
	GetColumnStripe(Member4, Orderings, out CurCol, out SeriesToCompat, out CurColOffset);

	IsInt32 = new GsaslProperty(CurrentPolicy == SegmentMatch + Terminating - 1, CurColOffset == CurCol, CurrentPolicy == Track - MaximumLength + 1, CurColOffset == CurCol + SeriesToCompat - 1); 

	return CurColOffset >= CurCol;
}

private void GetColumnStripe(int StatusUrl, FlexCel.XlsAdapter.GenericWriter IsDestructor,
	out int ObjectsLoaded, out int JobStoreClass, out int OuterSelector)
{
	PlacedSurface tf = IsDestructor.SeekRandomly(TTableStyleType.FirstColumnStripe);
	PlacedSurface ts = IsDestructor.SeekRandomly(TTableStyleType.SecondColumnStripe);

	ObjectsLoaded = tf == null ? 1 : tf.EventAction;
	JobStoreClass = ts == null ? 1 : ts.EventAction;
	OuterSelector = (StatusUrl - Locked) % (ObjectsLoaded + JobStoreClass);
}

private bool InFirstRowStripe(int BodyOnly, int GrandChildInt, GenericWriter ByteValue, ref GsaslProperty OpCounters)
{
	if (InHeaderRow(BodyOnly) || InTotalsRow(BodyOnly)) return false;

	int RowStripeSize, RowOffsetToStripeSize, RowOffset;
	GetRowStripe(BodyOnly, ByteValue, out RowStripeSize, out RowOffsetToStripeSize, out RowOffset);

	OpCounters = new GsaslProperty(RowOffset == 0, GrandChildInt == Locked, RowOffset == RowStripeSize -1, GrandChildInt == LeasedValue);
	return RowOffset < RowStripeSize;	
}

private bool InSecondRowStripe(int Occupied, int ReplayFrom, GenericWriter PreviousUrl, ref GsaslProperty PresetValues)
{
	if (InHeaderRow(Occupied) || InTotalsRow(Occupied)) return false;

	int RowStripeSize, RowOffsetToStripeSize, RowOffset;
	GetRowStripe(Occupied, PreviousUrl, out RowStripeSize, out RowOffsetToStripeSize, out RowOffset);

	PresetValues = new GsaslProperty(RowOffset == RowStripeSize, ReplayFrom == Locked, RowOffset == RowStripeSize + RowOffsetToStripeSize - 1, ReplayFrom == LeasedValue);
	return RowOffset >= RowStripeSize;
}

private void GetRowStripe(int ObjectIdType, GenericWriter VerticalRuler, out int ChildProperty, out int WasSuccessful, out int InvalidEmail)
{
	PlacedSurface tf = VerticalRuler.SeekRandomly(TTableStyleType.FirstRowStripe);
	PlacedSurface ts = VerticalRuler.SeekRandomly(TTableStyleType.SecondRowStripe);

	ChildProperty = tf == null ? 1 : tf.EventAction;
	WasSuccessful = ts == null ? 1 : ts.EventAction;
	InvalidEmail = (ObjectIdType - SegmentMatch - Terminating) % (ChildProperty + WasSuccessful);
}

private void ApplyStyleElement(GsaslProperty HasAutoIncPK, IsNotPartial BotServices, FlexCel.Core.TTableStyleType RunCommandFunc, ref FlexCel.Core.TFlxFormat MetaWriteRole,
	FlexCel.Core.TFlxFormat IndexBounds, GenericWriter LoginLinkText, Projections DocumentLength)
{
    var DummyCopy = LoginLinkText.SeekRandomly(RunCommandFunc);
    if (DummyCopy != null && DummyCopy.FileIsDirty >= 0 && DummyCopy.FileIsDirty < DocumentLength.Changing) MergeFormat(HasAutoIncPK, BotServices, ref MetaWriteRole, IndexBounds, DocumentLength[DummyCopy.FileIsDirty]);
}

private static void MergeFormat(GsaslProperty ParameterCount, IsNotPartial SpaRoom2, ref FlexCel.Core.TFlxFormat InReceive, FlexCel.Core.TFlxFormat
    CursorID, OsFlavor BucketColumn)
{
    if (!BucketColumn.SearchService.IsEmpty && BucketColumn.CatchUpError.Pattern != TFlxPatternStyle.None && CursorID.FillPattern.Pattern == TFlxPatternStyle.None) { EnsureFormat(ref InReceive, CursorID); BucketColumn.OnToolRemoved(ref InReceive.FillPattern); }

    if (BucketColumn.Grocery != null && BucketColumn.IndexLocals != null && !BucketColumn.Grocery.IsEmpty)
    {
		EnsureFormat(ref InReceive, CursorID);

        if (BucketColumn.WriteAs.C0Table)
        {
            if (!ParameterCount.CommentsBox) MergeBorder(ref CursorID.Borders.Left, ref InReceive.Borders.Left, BucketColumn.WriteAs.ParentFactory);
            if (!ParameterCount.UnitNormalizer) MergeBorder(ref CursorID.Borders.Right, ref InReceive.Borders.Right, BucketColumn.WriteAs.ParentFactory);
        }

        if (BucketColumn.WriteAs.Tolerence)
        {
            if (!ParameterCount.BreakTargets) MergeBorder(ref CursorID.Borders.Top, ref InReceive.Borders.Top, BucketColumn.WriteAs.Checklist);
            if (!ParameterCount.SetInformation) MergeBorder(ref CursorID.Borders.Bottom, ref InReceive.Borders.Bottom, BucketColumn.WriteAs.Checklist);
        }

        if (ParameterCount.CommentsBox && BucketColumn.Grocery.Left) MergeBorder(ref CursorID.Borders.Left, ref InReceive.Borders.Left, BucketColumn.IndexLocals.Left);
        if (ParameterCount.BreakTargets && BucketColumn.Grocery.Top) MergeBorder(ref CursorID.Borders.Top, ref InReceive.Borders.Top, BucketColumn.IndexLocals.Top);
        if (ParameterCount.UnitNormalizer && BucketColumn.Grocery.Right) MergeBorder(ref CursorID.Borders.Right, ref InReceive.Borders.Right, BucketColumn.IndexLocals.Right);
        if (ParameterCount.SetInformation && BucketColumn.Grocery.Bottom) MergeBorder(ref CursorID.Borders.Bottom, ref InReceive.Borders.Bottom, BucketColumn.IndexLocals.Bottom);
    }

    if (BucketColumn.FlagSealed != null && BucketColumn.Scoped != null)
	{
        if (BucketColumn.FlagSealed.CheckOut())
		{
            if ((BucketColumn.Scoped.Style & TFlxFontStyles.Italic) != 0)
			{
				EnsureFormat(ref InReceive, CursorID);
				InReceive.Font.Style |= TFlxFontStyles.Italic;
			}
			
            if ((BucketColumn.Scoped.Style & TFlxFontStyles.Bold) != 0)
			{
				EnsureFormat(ref InReceive, CursorID);
				InReceive.Font.Style |= TFlxFontStyles.Bold;
			}
		}

        if (BucketColumn.FlagSealed.HasStyleStrikeout() && (BucketColumn.Scoped.Style & TFlxFontStyles.StrikeOut) != 0)
		{
			EnsureFormat(ref InReceive, CursorID);
			InReceive.Font.Style |= TFlxFontStyles.StrikeOut;
		}

        if (BucketColumn.FlagSealed.Color && IsDefaultFontColor(SpaRoom2, CursorID.Font.Color))
		{
			EnsureFormat(ref InReceive, CursorID);
			InReceive.Font.Color = BucketColumn.Scoped.Color;
		}

        if (BucketColumn.FlagSealed.Underline && CursorID.Font.Underline == TFlxUnderline.None)
        {
			EnsureFormat(ref InReceive, CursorID);
            InReceive.Font.Underline = BucketColumn.Scoped.Underline;
        }
	}
}

private static void EnsureFormat(ref TFlxFormat StaticName, TFlxFormat NewStartTime)
{
    if (StaticName == null) StaticName = (TFlxFormat)NewStartTime.Clone();
}


private static bool IsDefaultFontColor(IsNotPartial ProfileName, TExcelColor EventHour)
{
    int InitialCapacity = ProfileName.HasConstraints[0].PendingInvite;

    return ProfileName.ExplicitThis.DualIdentifier(InitialCapacity).IsCompiling == EventHour;
}

private static void MergeBorder(ref TFlxOneBorder OriginalEvent, ref TFlxOneBorder Jobname, TFlxOneBorder IsSized)
{
    if (OriginalEvent.Style == TFlxBorderStyle.None)
    {
        Jobname.Style = IsSized.Style;
        Jobname.Color = IsSized.Color;
    }
}


public  void a79e4eb1b90eb445eb4085088b1eb44dd(string SkipReason, string PreviousTool)
{
	for (int cCol = 0; cCol < ConstantScope.ILRange; ++cCol)
	{
		ConstantScope[cCol].ld3162699f76949c0878fdba7149e4931(SkipReason, PreviousTool);
	}
}

public void BeginRemoval(ExcelFile ExitToken)
{
	for (int Row = 0; Row < ConstantScope.ILRange; Row++) ConstantScope[Row].m71b5a199fb724da9b46b5fcf78e5b1e9(ExitToken, this);
}

internal AbstractMargin ConstantScope = new AbstractMargin();
}}
