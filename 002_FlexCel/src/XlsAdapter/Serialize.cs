/*
 * Defines copyable holder classes: each copy method assigns value fields directly and copies
 * reference members through their own copy methods, skipping any member that is null. In
 * GuidGenerator, TestAsInt32 gets a blank instance from the subclass through InsertRecords, then
 * GetNextHi fills it, so an override of GetNextHi should call the base to keep the shared fields.
 * Many methods forward events to an optional nested object and quietly do nothing when any link of
 * that chain is null.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
internal abstract class GuidGenerator
{
    /// <summary>
    /// Must return a new instance of the concrete subclass; TestAsInt32 copies fields into it
    /// afterwards.
    /// </summary>
    public abstract GuidGenerator InsertRecords();
    internal long JoinOuter;
    internal long ReadSide;
    internal CompiledScript MaximumAge;
    internal TObjectProperties LastTotalTime;
    public TypeDefProps Required32Bit;

    public abstract ChartSeries NoLayoutsTest(ExcelFile IsDestructor, FakeObject FontStyle, int EmailHash, bool ShowError, bool DefaultClosed, bool NamedProperty, double BytesSent, IgnoredRoute DateTime1, bool NLogDir, int TextBackground);
    public abstract void Rebase(ExcelFile DirectionToken, int KnownKeys, ChartSeries ObjectCount, int IsLinkMetaData);

    /// <summary>
    /// Copies this instance's state into TileHeight. When a source member is null, the matching
    /// field on TileHeight is left as it was rather than set to null.
    /// </summary>
    public virtual void GetNextHi(GuidGenerator TileHeight)
    {
        TileHeight.JoinOuter = JoinOuter;
        TileHeight.ReadSide = ReadSide; 
        if (MaximumAge != null) TileHeight.MaximumAge = (CompiledScript)MaximumAge.TestCount();
        if (LastTotalTime != null)TileHeight.LastTotalTime = (TObjectProperties)LastTotalTime.Clone();

        // Unlike the members above, Required32Bit is passed to TypeDefProps.ApplyCondition even
        // when it is null.
        TileHeight.Required32Bit = TypeDefProps.ApplyCondition(Required32Bit); 	
    }
    
   #region ICloneable Members

    /// <summary>
    /// Creation must come before GetNextHi, since GetNextHi only writes into an existing target.
    /// </summary>
    public GuidGenerator TestAsInt32()
    {
        GuidGenerator Result = InsertRecords();
        GetNextHi(Result);
        return Result;		
    }


    #endregion

    internal void CreateView(SparkleFetcher AsObjectId)
    {
        // Passed by ref so the call can replace the Required32Bit field itself.
        TypeDefProps.GetViewFolder(ref Required32Bit, AsObjectId);
    }

    internal virtual void BaseTestMethod(TXlsCellRange TravelMode, int CuisinesIndian, int ShortcutKey, HorzJoinRec TrimTo)
    {
        // This and the forwarding methods below do nothing unless both MaximumAge and its
        // EndNodeDict are set.
        if (MaximumAge != null && MaximumAge.EndNodeDict != null) MaximumAge.EndNodeDict.AddInstance(TravelMode, CuisinesIndian, ShortcutKey, TrimTo);
    }

    internal virtual void SaveSession(TXlsCellRange IsImported, int WelcomeAboard, int RememberMe, HorzJoinRec EmployerIds)
    {
        if (MaximumAge != null && MaximumAge.EndNodeDict != null) MaximumAge.EndNodeDict.MakeVisible(IsImported, WelcomeAboard, RememberMe, EmployerIds);
    }
    
    internal virtual void ParseInt(string DecimalValue, string FireCount)
    {
        if (MaximumAge != null && MaximumAge.EndNodeDict != null) MaximumAge.EndNodeDict.FileModified(DecimalValue, FireCount);
    }
    
    internal virtual void GetStartOffset(HorzJoinRec NextRowKey)
    {
        if (MaximumAge != null && MaximumAge.EndNodeDict != null) MaximumAge.EndNodeDict.SerializeList(NextRowKey);
    }   

    internal virtual void FilterEndpoint()
    {
        if (MaximumAge != null && MaximumAge.EndNodeDict != null) MaximumAge.EndNodeDict.CastAndInvoke();
    }
    
    internal virtual void LookupToken(int InlineCssFiles, int NotNullOne, HorzJoinRec OPIdentifier)
    {
        if (MaximumAge != null && MaximumAge.EndNodeDict != null) MaximumAge.EndNodeDict.PathIsRoot(InlineCssFiles, NotNullOne, OPIdentifier);
    }

    internal virtual bool DeleteTestCase()
    {
        // Returns false when MaximumAge or EndNodeDict is missing, as well as when RenewLease
        // returns false.
        if (MaximumAge != null && MaximumAge.EndNodeDict != null && MaximumAge.EndNodeDict.RenewLease()) return true;
        return false;
    }

    /// <summary>
    /// The base version always returns null; subclasses may override it.
    /// </summary>
    public virtual ChartBubbleSeries ReplaceMode2(ExcelFile LayoutName, FakeObject ServerCount, int Pooled, bool UserStateId, bool RequiredText,
		IgnoredRoute ArrayRank, bool SerializedType)
    {
        return null;
    }

    public static QueryMessage SetNewTime(ExcelFile SecondId, int CallConcierge, string Performers)
    {
        // The sheet name comes from SecondId using the same index, CallConcierge, that is passed
        // as the second argument.
        ETagDto Etag = new ETagDto(SecondId, CallConcierge, true, Performers, true, false, true, SecondId.GetSheetName(CallConcierge), TFmReturnType.Ref, true);
        // ResolveAll runs before FindImpl, whose value is wrapped in a new QueryMessage.
        Etag.ResolveAll();
        return new QueryMessage(Etag.FindImpl());
    }
}

internal class CompiledScript
{
    #region ICloneable Members

    internal StringLower EndNodeDict;
    internal string GetNameButton;

    /// <summary>
    /// EndNodeDict is copied through HeaderMotion. GetNameButton is a string, which cannot be
    /// changed in place, so both copies can hold the same reference.
    /// </summary>
    internal CompiledScript TestCount()
    {
        CompiledScript Result = new CompiledScript();

        if (EndNodeDict != null) Result.EndNodeDict = EndNodeDict.HeaderMotion();
        Result.GetNameButton = GetNameButton;
        return Result;
    }

    #endregion



}

internal class MapObserver
{
    internal bool IsInChange;
    internal PushNegation PageBlobSize;


    #region ICloneable Members

    /// <summary>
    /// IsInChange is copied by value. PageBlobSize is copied only when it is set, so a null source
    /// gives a null copy.
    /// </summary>
    internal MapObserver ToScalarArray()
    {
        MapObserver Result = new MapObserver();
        Result.IsInChange = IsInChange;
        if (PageBlobSize != null) Result.PageBlobSize = (PushNegation)PageBlobSize.GetStreamCount();

        return Result;
    }


    internal void SelectTrigger(TXlsCellRange SkipDbVerify, int SourceIds, int BaseMarkTask, HorzJoinRec ModuleType)
    {
        // This and the methods below forward to PageBlobSize and do nothing when it is null.
        if (PageBlobSize != null) PageBlobSize.AddInstance(SkipDbVerify, SourceIds, BaseMarkTask, ModuleType);
    }

    internal void IsSize(TXlsCellRange TimeoutDefault, int TypeUnderTest, int FilePattern, HorzJoinRec Dashes)
    {
        if (PageBlobSize != null) PageBlobSize.MakeVisible(TimeoutDefault, TypeUnderTest, FilePattern, Dashes);
    }
    
    internal void GetPrecedence(string HeadRevision, string ServerUrl)
    {
        if (PageBlobSize != null) PageBlobSize.FileModified(HeadRevision, ServerUrl);
    }
    
    internal void GetBufferSize(HorzJoinRec IsConstructor)
    {
        if (PageBlobSize != null) PageBlobSize.SerializeList(IsConstructor);
    }   

    internal void WriteOutput()
    {
        if (PageBlobSize != null) PageBlobSize.CastAndInvoke();
    }
    
    internal void IncludeType(int InputDateTime, int ShowTitleBar, HorzJoinRec IsConnecting)
    {
        if (PageBlobSize != null) PageBlobSize.PathIsRoot(InputDateTime, ShowTitleBar, IsConnecting);
    }

    internal bool AddCalendar()
    {
        // False when PageBlobSize is null or when RenewLease reports false.
        if (PageBlobSize != null && PageBlobSize.RenewLease()) return true;
        return false;
    }

    
    #endregion
}

internal class RequiresEx
{
    internal long NdProperty;
    internal bool Tentative;
    internal MemberGetter NegPattern;
    internal bool AngleValue;
    /// <summary>
    /// A nullable value type, so assigning it copies the value, including the no-value state.
    /// </summary>
    internal long? ScoreProperty;
    internal TObjectProperties OnlyNancy;
    internal TwoFactorInput HideBySig;
    public TypeDefProps Detach;
    /// <summary>
    /// Copies scalars directly; NegPattern, OnlyNancy and HideBySig are copied only when they are
    /// not null.
    /// </summary>
    internal RequiresEx PopPosition()
    {
        RequiresEx Result = new RequiresEx();
        Result.NdProperty = NdProperty;
        Result.Tentative = Tentative;
        if (NegPattern != null) Result.NegPattern = NegPattern.AddQueryInput();
        Result.AngleValue = AngleValue;
        Result.ScoreProperty = ScoreProperty;
        if (OnlyNancy != null)Result.OnlyNancy = (TObjectProperties)OnlyNancy.Clone();
        if (HideBySig != null) Result.HideBySig = HideBySig.LoadPostData();
        // Called without a null check, the same way GetNextHi treats Required32Bit.
        Result.Detach = TypeDefProps.ApplyCondition(Detach);

        return Result;
    }

    internal void StopListening(SparkleFetcher LastIndexSize)
    {
        // Passed by ref so the call can replace the Detach field.
        TypeDefProps.GetViewFolder(ref Detach, LastIndexSize);
    }
}





}
