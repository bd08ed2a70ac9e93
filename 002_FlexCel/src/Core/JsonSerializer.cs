/*
 * Models a reference to a rectangular area on the current sheet, held as two corners: the rows are
 * in Escalate and BottomFiller and the columns in MethodMapKey and CONTINUE, each with its own
 * flag. Evaluate and ReadResolution resolve the four coordinates through GoAfter and Intersects,
 * check each corner with LessThanTest, and report them with 1 added, either to a TRangeAggregator
 * or as two TCellRef values. AskForEmail and OutputNode adjust the rows or columns against a
 * TXlsCellRange. They read coordinates through the virtual TestDivRem and AddTerminal, then either
 * edit the corners through GetIntensity or pass the token to DeleteAsync.
 */
using System;

#nullable disable
#pragma warning disable 0169
namespace FlexCel.Core;

internal class JsonSerializer : CastExpression
{
    internal int Escalate;
    internal int BottomFiller;
    /// <summary>
    /// Both columns are shorts, so every write to them casts back from int.
    /// </summary>
    internal short MethodMapKey;
    internal short CONTINUE;
    /// <summary>
    /// WriteLine, InsertModeImpl, CbRange and Pushr8 are the flags for Escalate, MethodMapKey,
    /// BottomFiller and CONTINUE, in that order, and each always travels with its coordinate.
    /// </summary>
    internal bool WriteLine;
    internal bool InsertModeImpl;
    internal bool CbRange;
    internal bool Pushr8;

    internal JsonSerializer(TParsedTokenKind NullPointer, int DotToken, int MessageCount, bool IsWarnEnabled, bool PackageVersion, int OperatorName, int OnSerializing, bool ChunkHeader, bool UnexpectedType) : base(0, NullPointer)
    {
        Escalate = DotToken;
        MethodMapKey = (short)MessageCount;
        WriteLine = IsWarnEnabled;
        InsertModeImpl = PackageVersion;
        BottomFiller = OperatorName;
        CONTINUE = (short)OnSerializing;
        CbRange = ChunkHeader;
        Pushr8 = UnexpectedType;
    }

    internal override object Evaluate(TParsedTokenList PrivateGetter, TFormulaCellContext OsVersion, TRangeAggregator PrefixString, TEvalState FieldType, TEvaluationId NumberToSkip)
    {
        // A failed check yields ErrRef as the value instead of throwing.
        if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;
        // Each flag fills both flag positions of GoAfter or Intersects, whereas NoopPublisher puts
        // a wider condition in the second position.
        var pubKeyBytes = GoAfter(Escalate, WriteLine, WriteLine, OsVersion);
        var IfNullType = Intersects(MethodMapKey, InsertModeImpl, InsertModeImpl, OsVersion);
        var pubKeyProperty = GoAfter(BottomFiller, CbRange, CbRange, OsVersion);
        var ShouldSkipErrorsOnNonDefaultValues = Intersects(CONTINUE, Pushr8, Pushr8, OsVersion);
        // Both corners are checked against the current sheet, so a single rejected corner makes
        // the whole area ErrRef.
        if (!LessThanTest(OsVersion, OsVersion.Sheet, pubKeyBytes, IfNullType)) return TFlxFormulaErrorValue.ErrRef;
        if (!LessThanTest(OsVersion, OsVersion.Sheet, pubKeyProperty, ShouldSkipErrorsOnNonDefaultValues)) return TFlxFormulaErrorValue.ErrRef;
        // The aggregator gets an empty string, the current sheet as both sheet bounds and the
        // coordinates plus 1, so a resolved row 0 and column 2 arrive as 1 and 3.
        return (object)(PrefixString.OnFailed(OsVersion, "", OsVersion.Sheet, OsVersion.Sheet, pubKeyBytes + 1, IfNullType + 1, pubKeyProperty + 1, ShouldSkipErrorsOnNonDefaultValues + 1, FieldType, NumberToSkip));
    }

    internal override object ReadResolution(TParsedTokenList ContinueKind, TFormulaCellContext LOGOUT, TEvalState OldState, TEvaluationId Previous)
    {
        if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;
        var Ex = GoAfter(Escalate, WriteLine, WriteLine, LOGOUT);
        var parametersStart = Intersects(MethodMapKey, InsertModeImpl, InsertModeImpl, LOGOUT);
        var DeadLock = GoAfter(BottomFiller, CbRange, CbRange, LOGOUT);
        var right = Intersects(CONTINUE, Pushr8, Pushr8, LOGOUT);
        if (!LessThanTest(LOGOUT, LOGOUT.Sheet, Ex, parametersStart)) return TFlxFormulaErrorValue.ErrRef;
        if (!LessThanTest(LOGOUT, LOGOUT.Sheet, DeadLock, right)) return TFlxFormulaErrorValue.ErrRef;
        // This always returns two TCellRef values, first corner then second, even when the two
        // corners coincide.
        return new TCellRef[] { new TCellRef(LOGOUT.Workbook, LOGOUT.Sheet, Ex + 1, parametersStart + 1), new TCellRef(LOGOUT.Workbook, LOGOUT.Sheet, DeadLock + 1, right + 1) };
    }

    internal override bool GetCursorPos(TParsedToken HttpResponse)
    {
        // The as cast accepts any JsonSerializer, including subclasses, so beyond the eight fields
        // any distinction between them rests on base.GetCursorPos.
        if (!base.GetCursorPos(HttpResponse)) return false;
        JsonSerializer OleGetObject = HttpResponse as JsonSerializer;
        if (OleGetObject == null) return false;
        if (OleGetObject.Escalate != Escalate || OleGetObject.MethodMapKey != MethodMapKey || OleGetObject.WriteLine != WriteLine || OleGetObject.InsertModeImpl != InsertModeImpl) return false;
        if (OleGetObject.BottomFiller != BottomFiller || OleGetObject.CONTINUE != CONTINUE || OleGetObject.CbRange != CbRange || OleGetObject.Pushr8 != Pushr8) return false;
        return true;
    }

    internal int Mutate(int GitCommitId)
    {
        // Passes the stored row, its flag twice, the offset and a final 0; in CacheItem, a false
        // flag makes this return the sum.
        return TestDivRem(Escalate, WriteLine, WriteLine, GitCommitId, 0);
    }

    internal int FormatLines(int AllowOverflow)
    {
        return AddTerminal(MethodMapKey, InsertModeImpl, InsertModeImpl, AllowOverflow, 0);
    }

    internal int ConvertToBson(int LockToken)
    {
        return TestDivRem(BottomFiller, CbRange, CbRange, LockToken, 0);
    }

    internal int ArrayMarshaler(int IsCData)
    {
        return AddTerminal(CONTINUE, Pushr8, Pushr8, IsCData, 0);
    }

    internal override void DeleteAsync()
    {
        if (GetRowType()) return;
        // Raises the kind by 6 unless GetRowType reports true; CacheItem overrides this with its
        // own shift.
        BloggerTab = (TParsedTokenKind)((int)BloggerTab + 6);
    }

    internal void MovePrevious(int IfToken, int RunTicks, int SkipFrames, bool Jobtype)
    {
        GetIntensity(ref Escalate, IfToken, RunTicks, SkipFrames, Jobtype);
    }

    internal void GetCachePath(int NumberOfErrors, int CultureService, int Libexec, bool Changed)
    {
        // A short field cannot be passed as ref int, so the value goes through a local and is cast
        // back.
        int TempMethodMapKey = MethodMapKey;
        GetIntensity(ref TempMethodMapKey, NumberOfErrors, CultureService, Libexec, Changed);
        MethodMapKey = (short)TempMethodMapKey;
    }

    internal void IsStartToken(int LoggerName, int EventCategory, int Checklist, bool IncrementValue)
    {
        GetIntensity(ref BottomFiller, LoggerName, EventCategory, Checklist, IncrementValue);
    }

    internal void AsImage(int ThirdItem, int Printer, int TimeFormatDay, bool MessageBuilder)
    {
        int TempCONTINUE = CONTINUE;
        GetIntensity(ref TempCONTINUE, ThirdItem, Printer, TimeFormatDay, MessageBuilder);
        CONTINUE = (short)TempCONTINUE;
    }

    internal void AskForEmail(int DataTypeValue, int IndexHint, TXlsCellRange DetailColumn)
    {
        // When LayoutProperty is true, as in CacheItem, rows change only if both row flags are
        // true.
        if (LayoutProperty)
        {
            if (!WriteLine || !CbRange) return;
        }
        // Mutate and ConvertToBson give the first and second row as adjusted by the DataTypeValue
        // offset.
        if (Mutate(DataTypeValue) >= DetailColumn.Top)
        {
            // With Top 10, RowCount 3 and IndexHint -1 the threshold is 13, so an area whose rows
            // run from 10 to 12 is handed to DeleteAsync.
            if (ConvertToBson(DataTypeValue) < DetailColumn.Top + DetailColumn.RowCount * (0 - IndexHint))
            {
                DeleteAsync();
                return;
            }
            // The first row's shift is the larger of Top minus that row and IndexHint times
            // RowCount; with the numbers above and a first row of 11 that is max(-1, -3) = -1.
            MovePrevious(DetailColumn.Top, Math.Max(DetailColumn.Top - Mutate(DataTypeValue), IndexHint * DetailColumn.RowCount), FlxConsts.Max_Rows, false);
            // The second row is passed on only while it stays below FlxConsts.Max_Rows.
            if (ConvertToBson(DataTypeValue) < FlxConsts.Max_Rows)
                IsStartToken(DetailColumn.Top, IndexHint * DetailColumn.RowCount, FlxConsts.Max_Rows, false);
        }
        else
        {
            // When the first row lies above Top, only the second row may change, and it does not
            // change when it is at or beyond Max_Rows.
            if (ConvertToBson(DataTypeValue) >= FlxConsts.Max_Rows) return;
            if (ConvertToBson(DataTypeValue) >= DetailColumn.Top)
            {
                // With a second row of 12, Top 10, IndexHint -1 and RowCount 3, the shift is
                // max(10 - 12 - 1, -3) = -3.
                IsStartToken(DetailColumn.Top, Math.Max(DetailColumn.Top - ConvertToBson(DataTypeValue) - 1, IndexHint * DetailColumn.RowCount), FlxConsts.Max_Rows, false);
            }
        }
    }

    internal void OutputNode(int Languages, int NewLineChars, TXlsCellRange TwitterSearch)
    {
        // This is the column version of AskForEmail, using Left, ColCount and
        // FlxConsts.Max_Columns, and it has no LayoutProperty check.
        if (FormatLines(Languages) >= TwitterSearch.Left)
        {
            if (ArrayMarshaler(Languages) < TwitterSearch.Left + TwitterSearch.ColCount * (0 - NewLineChars))
            {
                DeleteAsync();
                return;
            }
            GetCachePath(TwitterSearch.Left, Math.Max(TwitterSearch.Left - FormatLines(Languages), NewLineChars * TwitterSearch.ColCount), FlxConsts.Max_Columns, false);
            if (ArrayMarshaler(Languages) < FlxConsts.Max_Columns)
                AsImage(TwitterSearch.Left, NewLineChars * TwitterSearch.ColCount, FlxConsts.Max_Columns, false);
        }
        else
        {
            if (ArrayMarshaler(Languages) >= FlxConsts.Max_Columns) return;
            if (ArrayMarshaler(Languages) >= TwitterSearch.Left)
            {
                AsImage(TwitterSearch.Left, Math.Max(TwitterSearch.Left - ArrayMarshaler(Languages) - 1, NewLineChars * TwitterSearch.ColCount), FlxConsts.Max_Columns, false);
            }
        }
    }

    internal override TParsedToken TestNoLock()
    {
        // The clone copies the kind and all eight fields directly into the constructor.
        return new JsonSerializer(BloggerTab, Escalate, MethodMapKey, WriteLine, InsertModeImpl, BottomFiller, CONTINUE, CbRange, Pushr8);
    }
    
}
#pragma warning restore 0169
