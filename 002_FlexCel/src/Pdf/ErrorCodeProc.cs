/*
 * Writes one object built around an optional TPdfSignature, with a DummyLogger holding the items
 * listed under it. The constructor adds a Driver for the signature and sets the SigFlagsName value
 * to 3; with no signature the list stays empty and nothing is written. HandleGrouping gets this
 * object's number (reserved once through PerformSearch), writes its FieldsName array and
 * SigFlagsName value, closes it, and then lets every listed item write itself. SetFixture turns
 * the signature's one-based page into a zero-based index, and BreakLeaseImpl and ScaffoldAction
 * answer only for that page.
 */
using FlexCel.Core;

namespace FlexCel.Pdf;

internal class ErrorCodeProc : OAuthChannel
{
    /// <summary>
    /// Cached object number; -1 means it has not been reserved yet.
    /// </summary>
    private int ContextMock;

    /// <summary>
    /// Written under SigFlagsName: 0 with no signature, 3 once a Driver has been added.
    /// </summary>
    private readonly int Rotate90CCW;

    private readonly DummyLogger DefaultHeapId;

    [Borrower]
    private readonly TPdfSignature IoIncomplete;

    public ErrorCodeProc(TPdfSignature BusyToolTip)
    {
        ContextMock = -1;
        Rotate90CCW = 0;
        DefaultHeapId = new DummyLogger();
        IoIncomplete = BusyToolTip;
        if (IoIncomplete != null)
        {
            DefaultHeapId.VarArgs(new Driver(IoIncomplete));
            Rotate90CCW = 3;
        }
    }

    internal int PerformSearch(DifferentItem2 IsUnreachable)
    {
        // An empty list reserves nothing and reports -1.
        if (DefaultHeapId.HasVariables <= 0)
        {
            return -1;
        }
        if (ContextMock < 0)
        {
            ContextMock = IsUnreachable.RemapMany();
        }
        return ContextMock;
    }

    internal void HandleGrouping(Widget1 EmitCount, DifferentItem2 RemoveDevices, AXmlText LifetimeEvent)
    {
        if (DefaultHeapId.HasVariables > 0)
        {
            // The number must be cached before GoNext receives ContextMock below.
            PerformSearch(RemoveDevices);
            IconCache.GoNext(RemoveDevices, EmitCount, ContextMock);
            OAuthChannel.UpdatePosition(EmitCount);
            // Passing false makes AddParent return the bracketed form of the item numbers.
            OAuthChannel.EditSeat(EmitCount, TPdfToken.FieldsName, DefaultHeapId.AddParent(EmitCount, RemoveDevices, false));
            OAuthChannel.ExistingEvent(EmitCount, TPdfToken.SigFlagsName, Rotate90CCW);
            OAuthChannel.ShiftByte(EmitCount);
            IconCache.TestFalse(EmitCount);
            // The items are written only after this object has been closed by ShiftByte and
            // TestFalse.
            DefaultHeapId.GetGacPaths(EmitCount, RemoveDevices, LifetimeEvent);
        }
    }

    /// <summary>
    /// For a visible signature on Page 2 in a 5-page document the result is 1. Page 0 or Page 9 is
    /// clamped to the last index, 4, and any other signature type uses page 0.
    /// </summary>
    internal static int SetFixture(TPdfSignature EpochPosition, int ToolbarOrder)
    {
        int num = 0;
        if (EpochPosition is TPdfVisibleSignature tPdfVisibleSignature)
        {
            num = checked(tPdfVisibleSignature.Page - 1);
        }
        if (num < 0 || num >= ToolbarOrder)
        {
            num = checked(ToolbarOrder - 1);
        }
        return num;
    }

    internal string BreakLeaseImpl(Widget1 SizeLimit, DifferentItem2 MyAddress, int CanToggle, int Counter1)
    {
        // Only the page that holds the signature gets any text; every other page gets an empty
        // string.
        if (SetFixture(IoIncomplete, Counter1) != CanToggle)
        {
            return string.Empty;
        }
        return DefaultHeapId.AddParent(SizeLimit, MyAddress, true);
    }

    internal bool ScaffoldAction(int FavoriteNumber, int ExecutingJobs)
    {
        if (SetFixture(IoIncomplete, ExecutingJobs) != FavoriteNumber)
        {
            return false;
        }
        // True only on the signature's page, and only when the list holds a Driver.
        return DefaultHeapId.CheckState();
    }

    internal int Iterate(Widget1 DrawChart, DifferentItem2 ColumnNumber)
    {
        return DefaultHeapId.ConfirmNumber(DrawChart, ColumnNumber);
    }

    internal void TestAddRange(Widget1 CommandLine)
    {
        DefaultHeapId.Publish(CommandLine);
    }
}
