/*
 * Writes a signature-related PDF object when a `TPdfSignature` is supplied. The constructor loads
 * the signature into `BoxedFalse`, and a positive `DefaultKey` then enables the write and output
 * methods. `OnEnter` writes the object under a lazily cached number. `Supervise` finds the
 * zero-based page the signature belongs to, so the page methods act on that page only.
 */
using FlexCel.Core;

namespace FlexCel.Pdf;
// ReSharper disable UseObjectOrCollectionInitializer
// ReSharper disable ConvertIfToOrExpression
// ReSharper disable ReplaceWithRangeClear
// ReSharper disable IntroduceOptionalParameters.Local
internal class SqlObservable : HashedSet
{
    /// <summary>
    /// Object number, -1 until `ClearBit` first fetches it.
    /// </summary>
    private int Parrot = -1;
    private readonly int StreamDelete = 0;
    private readonly MedianEffect BoxedFalse = new();
        
    [Borrower]
    private readonly TPdfSignature UuidLegacy;

    public SqlObservable(TPdfSignature IsInValidState)
    {
        UuidLegacy = IsInValidState;
        if (UuidLegacy != null)
        {
            BoxedFalse.ReadDate(new NancySparkView(UuidLegacy));
            // Written under `SigFlagsName` by `OnEnter`; it stays 0 when no signature is given.
            StreamDelete = 3;
        }
    }

    internal int ClearBit(CV_Line_Flags TypeOfParsing)
    {
        if (BoxedFalse.DefaultKey <= 0) return -1;
        if (Parrot < 0)
            Parrot = TypeOfParsing.BrokenMethod();

        return Parrot;
    }

    /// <summary>
    /// The order matters: the number is fetched, then `GetSizeInBytes` and `ComposeEmail` run, then
    /// the entries are written, and `SetFieldProps` and `ProcessChange` close it before
    /// `ReadAttribulte` runs.
    /// </summary>
    internal void OnEnter(OptionType TrueStatement, CV_Line_Flags EraseSelection, DiscardedSym IsSane)
    {
        if (BoxedFalse.DefaultKey <= 0) return;

        ClearBit(EraseSelection);
        HeapBuffer.GetSizeInBytes(EraseSelection, TrueStatement, Parrot); 
        ComposeEmail(TrueStatement);
        
        string IrisComponent = BoxedFalse.Forward(TrueStatement, EraseSelection, false);
        HashedSet.ScalePoint(TrueStatement, TPdfToken.FieldsName, IrisComponent); 
        HashedSet.DoEdge2(TrueStatement, TPdfToken.SigFlagsName, StreamDelete); 
        SetFieldProps(TrueStatement);
        HeapBuffer.ProcessChange(TrueStatement);
        BoxedFalse.ReadAttribulte(TrueStatement, EraseSelection, IsSane);
    }

    /// <summary>
    /// Example with 5 pages: a visible signature on `Page` 2 gives 1, and `Page` 0 or 9 is clamped
    /// to 4. A non-visible signature gives 0, and zero pages give -1.
    /// </summary>
    internal static int Supervise(TPdfSignature IsLocalHoliday, int CountChanging)
    {
        int fEndBefore = 0;
        if (IsLocalHoliday is TPdfVisibleSignature sig)
        {
            fEndBefore = sig.Page - 1; //page number is 1 based.
        }

        if (fEndBefore < 0 || fEndBefore >= CountChanging) fEndBefore = CountChanging - 1;
        return fEndBefore;
    }

    /// <summary>
    /// Returns an empty string for every page except the signature's page.
    /// </summary>
    internal string ReplaceChar1(OptionType Mirror, CV_Line_Flags NextLine, int ItemLayouts, int MenuBar)
    {
        if (Supervise(UuidLegacy, MenuBar) != ItemLayouts)
            return string.Empty;
        return BoxedFalse.Forward(Mirror, NextLine, true);
    }

    internal bool BindGetIndex(int ViewType, int CreatesType)
    {
        if (Supervise(UuidLegacy, CreatesType) != ViewType)
            return false;
        return BoxedFalse.LogError();
    }


    internal int GetRecipients(OptionType SensorReading, CV_Line_Flags MainAssembly)
    {
        return BoxedFalse.ReleaseAll(SensorReading, MainAssembly);
    }

    internal void GetSentences3(OptionType HashBitLength)
    {
        BoxedFalse.BeginAbortCopy(HashBitLength);
    }
}
