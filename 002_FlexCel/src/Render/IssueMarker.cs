/*
 * Draws onto a CV_CFL_DATA canvas after reflecting coordinates. Each drawing method receives two
 * CV_PUBSYMFLAGS objects. EnsurePositive lets the first non-null object whose HZTerms is true
 * decide X, and SetSource lets the first non-null one whose HZTerms is false decide Y. If the
 * deciding object has ModifierKeys set, the coordinate is reflected inside readonlyCheckBox;
 * otherwise it passes through unchanged. The adjusted values then go to the matching canvas call.
 */
using FlexCel.Core;
using System.Resources;

namespace FlexCel.Render;
/// <summary>
/// Draws on a canvas, mirroring the coordinates when an axis is reversed.
/// </summary>
internal sealed class IssueMarker
{
    internal readonly CV_CFL_DATA readonlyValuePrimitives;

    /// <summary>
    /// readonlyCheckBox supplies the bounds that every reflection is taken within.
    /// </summary>
    internal TUIRectangle readonlyCheckBox, sourceValue, basicNode;
    private readonly double epsilon;

    internal IssueMarker(CV_CFL_DATA constantAddress, TUIRectangle staticText, TUIRectangle byLength, TUIRectangle tunneledHost, double constantString)
    {
        readonlyValuePrimitives = constantAddress;

        readonlyCheckBox = staticText;
        sourceValue = byLength;
        basicNode = tunneledHost;

        epsilon = constantString;
    }
    /// <summary>
    /// Forwards to the canvas unchanged; no coordinates are involved, so nothing is mirrored.
    /// </summary>
    internal TUISize AddToCache(UnassignSeat cursorPosition, TUIFont fixedStart, MethodSpec leftSide)
    {
        return readonlyValuePrimitives.GetNode(cursorPosition, fixedStart, leftSide);
    }

    /// <summary>
    /// A null object, or one with HZTerms false, returns false so that the caller can try the other
    /// object. An object with HZTerms true returns true even without mirroring, which ends the
    /// search. Example: with bounds Left 10 and Right 110, a start of 20 and a span of 30 gives 10
    /// + 110 - 20 - 30 = 70, so the span 20..50 becomes 70..100.
    /// </summary>
    internal bool OnFrameLeave(CV_PUBSYMFLAGS number, ref double arrayAddition, double symbolListExclusions)
    {
        if (number is { HZTerms: true })
        {
            if (number.ModifierKeys)
                arrayAddition = readonlyCheckBox.Left + readonlyCheckBox.Right - arrayAddition - symbolListExclusions;

            return true;
        }
        return false;
    }
    /// <summary>
    /// The second object is consulted only when the first is null or vertical. If neither object is
    /// horizontal, propertyRange comes back as given.
    /// </summary>
    internal double EnsurePositive(CV_PUBSYMFLAGS localAddressIndex, CV_PUBSYMFLAGS operatorToken, double propertyRange, double propertyCheckup)
    {
        if (!OnFrameLeave(localAddressIndex, ref propertyRange, propertyCheckup))
            OnFrameLeave(operatorToken, ref propertyRange, propertyCheckup);
        return propertyRange;
    }

    /// <summary>
    /// Works like OnFrameLeave for the vertical direction: it reflects inside Top and Bottom and
    /// claims objects whose HZTerms is false.
    /// </summary>
    internal bool SameSign(CV_PUBSYMFLAGS memberIndex, ref double arrayAddition, double symbolListExclusions)
    {
        if (memberIndex is { HZTerms: false })
        {
            if (memberIndex.ModifierKeys)
                arrayAddition = readonlyCheckBox.Top + readonlyCheckBox.Bottom - arrayAddition - symbolListExclusions;
            return true;
        }
        return false;
    }

    internal double SetSource(CV_PUBSYMFLAGS firstSemicolonIdx, CV_PUBSYMFLAGS lastSemicolonIdx, double arrayAddition, double symbolListExclusions)
    {
        if (!SameSign(firstSemicolonIdx, ref arrayAddition, symbolListExclusions))
            SameSign(lastSemicolonIdx, ref arrayAddition, symbolListExclusions);
        return arrayAddition;
    }

    /// <summary>
    /// Both origins are mirrored using the rectangle's own width and height as spans, so the
    /// rectangle keeps its size.
    /// </summary>
    internal void TryPeekAnyOf(CV_PUBSYMFLAGS noCheck, CV_PUBSYMFLAGS noContent, ref TUIRectangle toWorker)
    {
        toWorker.X = EnsurePositive(noCheck, noContent, toWorker.Left, toWorker.Width);
        toWorker.Y = SetSource(noCheck, noContent, toWorker.Top, toWorker.Height);
    }

    /// <summary>
    /// oldY is captured first so that every currentVariants entry can be shifted by exactly the
    /// distance Y moved. Each previousReference entry is mirrored with a span of ExchangeItem *
    /// hashRoomMap minus DateRange * lengthZ, taken from the predecessor entry at the same index. X
    /// is mirrored last, using the width.
    /// </summary>
    internal void GetNextState(CV_PUBSYMFLAGS noCount, CV_PUBSYMFLAGS noValue, ref TUIRectangle facetType, ref double[] previousReference, ref double[] currentVariants, Functional predecessor, double lengthZ, double hashRoomMap)
    {
        var oldY = facetType.Y;
        facetType.Y = SetSource(noCount, noValue, facetType.Y, facetType.Height);
        for (var incrementNode = 0; incrementNode < currentVariants.Length; incrementNode++)
            currentVariants[incrementNode] += facetType.Y - oldY;
        for (var columnValue = 0; columnValue < previousReference.Length; columnValue++)
            previousReference[columnValue] = EnsurePositive(noCount, noValue, previousReference[columnValue], predecessor[columnValue].ExchangeItem * hashRoomMap - predecessor[columnValue].DateRange * lengthZ);
        facetType.X = EnsurePositive(noCount, noValue, facetType.X, facetType.Width);
    }

    /// <summary>
    /// Mirrors only the rectangle's origin and passes the unchanged width and height to the canvas.
    /// </summary>
    internal void GetClient(CV_PUBSYMFLAGS firstReadingIndex, CV_PUBSYMFLAGS lastReadingIndex, TUIBrush webClient, TUIRectangle rgn)
    {
        readonlyValuePrimitives.GetSearchUrl(webClient, EnsurePositive(firstReadingIndex, lastReadingIndex, rgn.Left, rgn.Width), SetSource(firstReadingIndex, lastReadingIndex, rgn.Top, rgn.Height), rgn.Width, rgn.Height);
    }
    internal void WrapQuery(CV_PUBSYMFLAGS dateOccurred, CV_PUBSYMFLAGS onStartDate, TUIBrush backgroundClient, double areaPageMarginRight, double areaCellMarginTop, double legendWidth, double legendHeight)
    {
        readonlyValuePrimitives.GetSearchUrl(backgroundClient, EnsurePositive(dateOccurred, onStartDate, areaPageMarginRight, legendWidth), SetSource(dateOccurred, onStartDate, areaCellMarginTop, legendHeight), legendWidth, legendHeight);
    }
    internal void LastLine(CV_PUBSYMFLAGS firstTake, CV_PUBSYMFLAGS lastTake, TUIPen forwarder, TUIBrush foreground, double areaPageMarginLeft, double areaPageMarginTop, double width, double height)
    {
        readonlyValuePrimitives.ObjectEquals(forwarder, foreground, EnsurePositive(firstTake, lastTake, areaPageMarginLeft, width), SetSource(firstTake, lastTake, areaPageMarginTop, height), width, height);
    }

    /// <summary>
    /// A null image draws nothing. The destination origin is mirrored, and the source rectangle
    /// always covers the whole image.
    /// </summary>
    internal void OpenAppend(CV_PUBSYMFLAGS transfererIndex, CV_PUBSYMFLAGS serverIndex, TUIImage sourceImage, double referrer, double lastFilter, double external, double nonExternal)
    {
        if (sourceImage == null) return;
        readonlyValuePrimitives.SetWithBuffer(sourceImage, new TUIRectangle(EnsurePositive(transfererIndex, serverIndex, referrer, external), SetSource(transfererIndex, serverIndex, lastFilter, nonExternal), external, nonExternal), new TUIRectangle(0, 0, sourceImage.Width, sourceImage.Height), -1, 0, 1 << 16, 0, TUIColor.Empty, null);
    }
    /// <summary>
    /// Endpoints are mirrored with a span of zero, so each coordinate maps to Left + Right - x or
    /// Top + Bottom - y.
    /// </summary>
    internal void TagToType(CV_PUBSYMFLAGS stringSource, CV_PUBSYMFLAGS fileIdOperator, TUIPen outline, double axisMapX, double axisMapY, double startingAxisMapX, double startingAxisMapY)
    {
        readonlyValuePrimitives.ReadAttributes(outline,
            EnsurePositive(stringSource, fileIdOperator, axisMapX, 0),
            SetSource(stringSource, fileIdOperator, axisMapY, 0),
            EnsurePositive(stringSource, fileIdOperator, startingAxisMapX, 0),
            SetSource(stringSource, fileIdOperator, startingAxisMapY, 0)
            );
    }
    /// <summary>
    /// A new array is built only when either object has ModifierKeys set, so this method never
    /// writes into the caller's array; otherwise the same array goes straight to the canvas. Points
    /// use zero spans.
    /// </summary>
    internal void GetNextWidth(CV_PUBSYMFLAGS reservedIndex, CV_PUBSYMFLAGS fingerprintsIndex, TUIPen from, TPointF[] points)
    {
        var points2 = points;
        if (reservedIndex is { ModifierKeys: true } || fingerprintsIndex is { ModifierKeys: true })
        {
            points2 = new TPointF[points.Length];
            for (var point2 = 0; point2 < points.Length; point2++)
                points2[point2] = new TPointF(EnsurePositive(reservedIndex, fingerprintsIndex, points[point2].X, 0), SetSource(reservedIndex, fingerprintsIndex, points[point2].Y, 0));
        }
        readonlyValuePrimitives.SkipNSessions(from, points2);
    }
    /// <summary>
    /// Handles the points the same way as GetNextWidth before calling HandleMore.
    /// </summary>
    internal void ApplyFunction(CV_PUBSYMFLAGS reflectionSource, CV_PUBSYMFLAGS reflectionSource2, TUIPen to, TUIBrush brush, TPointF[] points, bool forceReload)
    {
        var points2 = points;
        if (reflectionSource is { ModifierKeys: true } || reflectionSource2 is { ModifierKeys: true })
        {
            points2 = new TPointF[points.Length];
            for (var point2 = 0; point2 < points.Length; point2++)
                points2[point2] = new TPointF(EnsurePositive(reflectionSource, reflectionSource2, points[point2].X, 0), SetSource(reflectionSource, reflectionSource2, points[point2].Y, 0));
        }
        readonlyValuePrimitives.HandleMore(to, brush, points2, forceReload);
    }
    /// <summary>
    /// Handles the points the same way as GetNextWidth before calling LoadString.
    /// </summary>
    internal void CreatePanels(CV_PUBSYMFLAGS externalIndex, CV_PUBSYMFLAGS textIndex, TUIPen outline, TUIBrush brush, TPointF[] points)
    {
        var points2 = points;
        if (externalIndex is { ModifierKeys: true } || textIndex is { ModifierKeys: true })
        {
            points2 = new TPointF[points.Length];
            for (var point2 = 0; point2 < points.Length; point2++)
                points2[point2] = new TPointF(EnsurePositive(externalIndex, textIndex, points[point2].X, 0), SetSource(externalIndex, textIndex, points[point2].Y, 0));
        }
        readonlyValuePrimitives.LoadString(outline, brush, points2);
    }

    /// <summary>
    /// This method and TestMod pass straight through to the canvas without touching any
    /// coordinates.
    /// </summary>
    public void TestObject()
    {
        readonlyValuePrimitives.BuildEvent();
    }

    public void TestMod()
    {
        readonlyValuePrimitives.GetParents();
    }
}
