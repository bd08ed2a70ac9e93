/*
 * Holds axis line, tick and range options along with position, size and flags, and converts values
 * between linear and logarithmic form. When dwFlags is set, TestMinimal takes the logarithm in
 * base numRows and TryAddRule raises numRows to a power, so each undoes the other. When dwFlags is
 * clear, both return their input. HourlyWage, MetadataType and OfficeLocation store linear values
 * and expose logarithms, while IsSetter and Deletions store logarithms and expose linear values.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render;
internal class CV_PUBSYMFLAGS
{
    #region Variables

    internal double fX, xWidth, yHeight, yTop;

    internal bool HDONTCARE;
    internal bool SetStyle;
    /// <summary>
    /// IssueMarker uses this flag to choose a coordinate: true makes this object decide X
    /// mirroring, and false makes it decide Y mirroring.
    /// </summary>
    internal bool HZTerms;
    internal double kwIndex;
    internal double auxValue;
    internal bool IMLDG;

    internal FlexCel.Core.TFlxChartFont topLevelObject;
    internal string shouldFold, yOffset;

    [Borrower]
    internal FlexCel.Core.TAxisLineOptions via;
    [Borrower]
    internal FlexCel.Core.TAxisTickOptions belowCircle;
    [Borrower]
    internal FlexCel.Core.TAxisRangeOptions endrow;

    internal bool CREATESUBEVENT;
    /// <summary>
    /// When set, IssueMarker reflects the coordinates this object decides inside its bounds
    /// rectangle.
    /// </summary>
    internal bool ModifierKeys;
    /// <summary>
    /// Turns on the logarithmic conversion in TestMinimal and TryAddRule, with numRows as the base.
    /// </summary>
    internal bool dwFlags;
    internal double numRows;

    internal bool HWND;

    internal TDateUnits UICheck;
    internal TDateUnits EVENTPRIORITY;
    internal TDateUnits RFR;

    internal bool HTBOTTOMLEFT;
    internal bool CHECKSTATE;

    internal FlexCel.Core.TUIRectangle downFlags;
    internal object[] Area;

    internal FlexCel.Core.TDataLabel IsDigit;

    internal double? nTop;
    internal double? nLeft_Normalised;
    internal double? lastKeyPressed;
    internal double? nWidth;

    public bool IsRemote;
    public bool WriterType;
    public bool ChildBody;
    public bool Foreground;
    public bool HiddenForm;
    public bool YammerUserCode;
    #endregion

    #region Constructors
    /// <summary>
    /// The four doubles go in order into fX, xWidth, yHeight and yTop, and the four flags into
    /// HDONTCARE, HZTerms, SetStyle and CHECKSTATE. Every other field keeps its default.
    /// </summary>
    internal CV_PUBSYMFLAGS(double headerLeft, double headerHeight, double headerWidth, double headerTop,
            bool stackID, bool cBSKIPDATA, bool IMLStub, bool IMLControl
        )
    {
        fX = headerLeft;
        xWidth = headerHeight;
        yHeight = headerWidth;
        yTop = headerTop;

        HDONTCARE = stackID;
        HZTerms = cBSKIPDATA;
        SetStyle = IMLStub;
        CHECKSTATE = IMLControl;
    }
    #endregion

    #region Functions

    /// <summary>
    /// Bases 2 and 10 use the dedicated Math functions, and any other base uses Math.Log(x, base).
    /// With base 10, an input of 1000 gives 3, zero gives negative infinity and a negative input
    /// gives NaN.
    /// </summary>
    internal double TestMinimal(double pixelLeft)
    {
        if (!dwFlags)
            return pixelLeft;

        if (numRows == 2.0)
            return System.Math.Log(pixelLeft, 2);

        if (numRows == 10.0)
            return System.Math.Log10(pixelLeft);

        return System.Math.Log(pixelLeft, numRows);
    }

    internal double TryAddRule(double xr)
    {
        if (!dwFlags)
            return xr;

        return Math.Pow(numRows, xr);
    }
    #endregion

    #region Properties
    internal double HourlyWage
    {
        get
        {
            return TestMinimal(kwIndex);
        }
        set
        {
            kwIndex = TryAddRule(value);
        }
    }

    internal double MetadataType
    {
        get
        {
            return TestMinimal(fX);
        }
        set
        {
            fX = TryAddRule(value);
        }
    }

    internal double OfficeLocation
    {
        get
        {
            return TestMinimal(xWidth);
        }
        set
        {
            xWidth = TryAddRule(value);
        }
    }

    internal double IsSetter
    {
        get
        {
            return TryAddRule(yTop);
        }
        set
        {
            // In logarithmic mode, a value below the base is raised to the base, so yTop is never
            // stored below 1. With base 10, setting 5 stores log10(10) = 1, and the getter then
            // returns 10.
            if (dwFlags && value < numRows)
            {
                yTop = TestMinimal(numRows);
                return;
            }
            yTop = TestMinimal(value);
        }
    }

    internal double Deletions
    {
        get
        {
            return TryAddRule(yHeight);
        }
        set
        {
            // Applies the same clamp as IsSetter, here to yHeight.
            if (dwFlags && value < numRows)
            {
                yHeight = TestMinimal(numRows);
                return;
            }
            yHeight = TestMinimal(value);
        }
    }
    #endregion
}
