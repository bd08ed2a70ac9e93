/*
 * Static helpers that walk the token stream of a TimerData and react to particular token kinds,
 * rewrite or resize tokens, run the MyEnum2 or EntryAuto visitors, and check the formula length
 * limit before writing the result of RejectOrder.DoReplace. WriteOpCode and TestEndOfFile capture
 * the value of ItemStar3 and hand it back to Remove2 in a finally block, so those two scans leave
 * that state as they found it. TestEvalNoArgs, SetPath and UnsafePeek do not restore it.
 * TestEvalNoArgs sends each non-BinderTarget token through UnmapMember and then GetSizes, which
 * share a DynamicSchema.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal static class GoodDest
{
    #region Interface 0
    public static TimerData GetRoutes(OutlineEffect OPIdentifier, int SomeInt, int SubFlowMode, byte[] NewLine, int PathExample, int IsReusable, bool Jobdatamap, MvxBinding LoadedAssembly, out bool AThing, out bool Value2fff)
    {
        AspNetResponse todyCallback = new();
        // Passes false for the flag and returns both out values, unlike Mutate.
        return todyCallback.TryGetMember(OPIdentifier, SomeInt, SubFlowMode, NewLine, PathExample, IsReusable, Jobdatamap, out AThing, out Value2fff, false, LoadedAssembly);
    }

    internal static TimerData Mutate(OutlineEffect CancelAdjust, int FormatProvider, int IsCached, byte[] SensorDataType, int SpaRoom14, int AllPlans, bool ResultPath, MvxBinding Filepath)
    {
        AspNetResponse todyCallback = new();
        // Same call as GetRoutes, but with the flag set to true and both out results discarded.
        return todyCallback.TryGetMember(CancelAdjust, FormatProvider, IsCached, SensorDataType, SpaRoom14, AllPlans, ResultPath, out var _, out var _, true, Filepath);
    }

    internal static bool WriteOpCode(TimerData OfficeLocation, bool OffsetWidth)
    {
        // The finally block passes this value back to Remove2, so state is restored on every exit:
        // a normal end, an early return or an exception.
        int startPos = OfficeLocation.ItemStar3();
        try
        {
            OfficeLocation.Test2793();
            while (!OfficeLocation.Tokenize())
            {
                Hresult RObracket = OfficeLocation.AddFolder().AssemblyList;
                switch (RObracket)
                {
                    case Hresult.AppSettings:
                    case Hresult.OrdersRepo:
                    case Hresult.TypeToLog:
                        // Any of these three kinds ends the scan at once with true.
                        return true;

                    case Hresult.TextPos:
                        // TextPos counts only when OffsetWidth is set; otherwise the loop goes on
                        // to the next token.
                        if (OffsetWidth) return true;
                        break;
                }
            }
        }
        finally
        {
            OfficeLocation.Remove2(startPos);
        }

        return false;
    }

    internal static bool TestEndOfFile(TimerData IsDisabled, SubDest1 GroupHeight)
    {
        int startPos = IsDisabled.ItemStar3();
        try
        {
            IsDisabled.Test2793();
            while (!IsDisabled.Tokenize())
            {
                ConvCast SubToken = IsDisabled.AddFolder();
                Hresult RObracket = SubToken.AssemblyList;
                switch (RObracket)
                {
                    case Hresult.AppSettings:
                    case Hresult.OrdersRepo:
                    case Hresult.TypeToLog:
                        // With a null GroupHeight no token can make this return true, so the
                        // method returns false after the scan.
                        if (GroupHeight != null)
                        {
                            int pos = SubToken.PasswordFormat;
                            // The method returns true on the first matching token whose
                            // PasswordFormat is rejected by GetJoinClauses.
                            if (!GroupHeight.GetJoinClauses(pos))
                                return true;
                        }
                        break;
                }
            }
        }
        finally
        {
            IsDisabled.Remove2(startPos);
        }

        return false;
    }

    /// <summary>
    /// Builds a MyEnum2 from the arguments and runs ParseThousands over PathInfo; the last argument
    /// is true only when HasOutput.WidthPattern equals HasOutput.NameColumn.
    /// </summary>
    internal static void RestartProcess(TimerData PathInfo, TXlsCellRange BreakBefore, int IsCool, int Predecessor, int RBracketToken, int LinkMetaData, int ZoomToWindow, int ImageName, FakePolicy3 HasOutput, bool NumberToReturn, YubikeyResult Decorator)
    {
        (new MyEnum2(BreakBefore, RBracketToken, LinkMetaData, ZoomToWindow, ImageName, HasOutput, false, NumberToReturn, IsCool, Predecessor, Decorator)).ParseThousands(HasOutput.FastDecode, PathInfo, HasOutput.WidthPattern == HasOutput.NameColumn);
    }

    internal static void SetValue2(TimerData IsConnecting, TXlsCellRange TimeExecution, int BirthDay, int TextSnapshot, int Int16Property, int HasBody, FakePolicy3 TextConvert, YubikeyResult ConferenceName)
    {
        (new EntryAuto(TimeExecution, BirthDay, TextSnapshot, Int16Property, HasBody, TextConvert, ConferenceName)).ParseThousands(TextConvert.FastDecode, IsConnecting, TextConvert.WidthPattern == TextConvert.NameColumn);
    }

    internal static void ReadTextUntil(TimerData SitePrecedence, FakePolicy3 ReservedSeats)
    {
        (new MyEnum2(new TXlsCellRange(0, 0, -1, -1), 0, 0, 0, 0, ReservedSeats, true, true, 0, 0, null)).ParseThousands(ReservedSeats.FastDecode, SitePrecedence, ReservedSeats.WidthPattern == ReservedSeats.NameColumn);
    }

    internal static void TestEvalNoArgs(TimerData DummyParameter, DynamicSchema IsUnreachable)
    {
        DummyParameter.Test2793();
        // Scans every token with no saved start and no call to Remove2.
        while (!DummyParameter.Tokenize())
        {
            ConvCast SubToken = DummyParameter.AddFolder();
            BinderTarget reqVal = SubToken as BinderTarget;
            if (reqVal != null)
            {
                if (reqVal.BuildNodeData().WhiteList)
                {
                    // DoClearToolBar is searched from -1, and only a non-negative result is added
                    // through AppendAction.
                    if (IsUnreachable.DownloadUrl.DoClearToolBar(-1, reqVal.BuildNodeData().MoveTimeSpan) is >= 0 and var again)
                    {
                        IsUnreachable.AppendAction(again);
                    }
                }
            }
            else
            {
                // UnmapMember runs before GetSizes for each token that is not a BinderTarget.
                UnmapMember(IsUnreachable, SubToken);
                GetSizes(DummyParameter, IsUnreachable, SubToken);
            }
        }
    }

    private static void GetSizes(TimerData IsSilhouette, DynamicSchema SettingName, ConvCast RChevronToken)
    {
        FlexCel.Core.MethodExpr dwo = RChevronToken as FlexCel.Core.MethodExpr;
        if (dwo == null)
            return;

        // A negative PasswordFormat skips the GetJoinClauses check entirely.
        if (dwo.PasswordFormat >= 0 && !SettingName.Calls.GetJoinClauses(dwo.PasswordFormat)) return;

        if (!SettingName.UnaryPlus)
        {
            DwordMod(IsSilhouette, dwo, SettingName);
        }
    }

    private static void DwordMod(TimerData MINUTE, FlexCel.Core.MethodExpr DefaultTitle, DynamicSchema Succeed)
    {

        string refreshDataName = DefaultTitle.DataSource;
        if (string.IsNullOrEmpty(refreshDataName))
            return;

        // Calls IsRedirectable only when the DataSource name is non-empty and GoToFile1 returns a
        // negative index.
        if (Succeed.DownloadUrl.DataOffset.Servers.GoToFile1(refreshDataName) >= 0)
            return;

        MINUTE.IsRedirectable();
    }

    private static void UnmapMember(DynamicSchema Myself, ConvCast LastDocument)
    {
        Contributor sel = LastDocument as Contributor;
        if (sel == null)
            return;

        // Only TypeToLog tokens are gated by GetJoinClauses; other Contributor kinds always go on.
        if (sel.AssemblyList == Hresult.TypeToLog)
        {
            if (!Myself.Calls.GetJoinClauses(sel.PasswordFormat))
                return;
        }

        if (Myself.UnaryPlus)
        {
            GetIdMemberMap(sel, Myself);
            return;
        }

        IsDelegate(sel, Myself);
    }

    private static void GetIdMemberMap(Contributor MachineName, DynamicSchema LastMessage)
    {
        // QueueDisabled is one-based. For example, 5 gives index 4, and if ValidPath(4) returns 2,
        // the index becomes 2 and QueueDisabled is stored as 3.
        int actuallyDeletedFrom = MachineName.QueueDisabled - 1;
        // Indexes outside 0 to ScriptPack - 1 leave the token untouched.
        if (actuallyDeletedFrom < 0 || actuallyDeletedFrom >= LastMessage.ScriptPack)
            return;
        int numberOfPageBreaksDeleted = LastMessage.ValidPath(actuallyDeletedFrom);
        if (numberOfPageBreaksDeleted == 0)
            return;

        actuallyDeletedFrom -= numberOfPageBreaksDeleted;
        MachineName.QueueDisabled = actuallyDeletedFrom + 1;
    }

    private static void IsDelegate(Contributor ReturnToken, DynamicSchema IsUnreadOnly)
    {
        int actuallyDeletedFrom = ReturnToken.QueueDisabled - 1;
        if (actuallyDeletedFrom < 0 || actuallyDeletedFrom >= IsUnreadOnly.ScriptPack)
            return;
        // When CreateEdge(index) is true, nothing is appended and GetPeopleAsync is not called.
        if (IsUnreadOnly.CreateEdge(actuallyDeletedFrom))
            return;
        // The index is appended before the entry's GetPeopleAsync runs with the same schema.
        IsUnreadOnly.AppendAction(actuallyDeletedFrom);
        IsUnreadOnly.DownloadUrl[actuallyDeletedFrom].GetPeopleAsync(IsUnreadOnly);
    }
    #endregion

    #region Interface 1

    internal static void SetPath(TimerData CanRemove, int DesiredXPos, int OptionFlags, QueueStats Subtype)
    {
        CanRemove.Test2793();
        while (!CanRemove.Tokenize())
        {
            Hresult RObracket = CanRemove.AddFolder().AssemblyList;
            switch (RObracket)
            {
                case Hresult.Width:
                case Hresult.WidthText:
                    CanRemove.AsyncMethod(DesiredXPos, OptionFlags, Subtype);
                    // Here continue does what break would do: the scan moves to the next token.
                    continue;
            }
        }
    }

    internal static void UnsafePeek(TimerData ContainerPort, int MinimumLength, int MarshalInfo, QueueStats AreChanged)
    {
        ContainerPort.Test2793();
        while (!ContainerPort.Tokenize())
        {
            Hresult RObracket = ContainerPort.AddFolder().AssemblyList;
            switch (RObracket)
            {
                case Hresult.Width:
                case Hresult.Height:
                case Hresult.WidthText:
                case Hresult.HeightText:
                    // Unlike SetPath, this also handles Height and HeightText tokens.
                    ContainerPort.ShowNextPage(MinimumLength, MarshalInfo, AreChanged);
                    continue;
            }
        }
    }

    internal static int ListQueues(TimerData FontStyle, IndexHelper PurgeStorage)
    {
        // A formula longer than Max_FormulaLen97_2003 throws ErrFormulaTooLong before any bytes
        // are built.
        if (FontStyle.InkOutline > FlxConsts.Max_FormulaLen97_2003)
        {
            FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, Inserter.Important(FontStyle, 0, 0, null, Histogram.CachedValue));
        }
        int nameLenght;
        byte[] buff = RejectOrder.DoReplace(null, FontStyle, PurgeStorage, out nameLenght);
        // Returns the byte count that DoReplace would produce, without writing anything.
        return buff.Length;
    }

    internal static void AttackOnKey(OutlineEffect AsBsonSymbol, JReMatcher Extrainfo, IndexHelper ByteProperty, TimerData PairwiseUnique, bool ResponseFlags)
    {
        if (PairwiseUnique.InkOutline > FlxConsts.Max_FormulaLen97_2003)
        {
            FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, Inserter.Important(PairwiseUnique, 0, 0, null, Histogram.CachedValue));
        }
        int nameLenght;
        byte[] buff = RejectOrder.DoReplace(AsBsonSymbol, PairwiseUnique, ByteProperty, out nameLenght);

        // When ResponseFlags is set, the length from DoReplace is written before the bytes; the
        // ushort cast wraps values above 65535.
        if (ResponseFlags) Extrainfo.TestSQLite10((ushort)nameLenght);
        Extrainfo.GenericMethod(buff, buff.Length);
    }
    #endregion
}
