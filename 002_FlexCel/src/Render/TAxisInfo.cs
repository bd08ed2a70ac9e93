/*
 * Holds the state of one chart axis and converts between data values and axis-scale positions.
 * When Logarithmic is set, ToAxisScale takes the logarithm in LogBase and FromAxisScale raises
 * LogBase to that power; otherwise both return their input unchanged. ParamMin, ParamMax and
 * CrossesAt are kept in data units and read through the Scaled properties. RealMin and RealMax are
 * kept in axis-scale units and read back as data through the Value properties. Logarithmic starts
 * false, so conversions stay identity until it is set.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Render
{
internal class TAxisInfo
{
    /// <summary>
    /// Parametric min.
    /// </summary>
    internal double ParamMin;
    
    /// <summary>
    /// Parametric max.
    /// </summary>
    internal double ParamMax;
    
    /// <summary>
    /// Real axis min.
    /// </summary>
    internal double RealMin;
    
    /// <summary>
    /// Real axis max.
    /// </summary>
    internal double RealMax;

    internal bool Users;
    internal bool CompletedEvent;
    internal bool Horizontal;
    
    internal double CrossesAt;
    internal double Last32Mask;
    internal bool CrossesAtMax;
    internal TFlxChartFont Graph1;
    internal string LabelWidget;
    internal string MaxSignature;

    [Borrower]
    internal TAxisLineOptions UncachedChunk;

    [Borrower]
    internal TAxisTickOptions FIsAggregated;
    
    [Borrower]
    internal TAxisRangeOptions Requests;
    internal bool Obsolete;
    internal bool Reversed;
    internal bool Logarithmic;
    /// <summary>
    /// Read only when Logarithmic is true, and then also used as the smallest data value that
    /// RealMinValue and RealMaxValue will store.
    /// </summary>
    internal double LogBase;
    internal bool FirstEvent;

    internal TDateUnits Barrier;
    internal TDateUnits Transparency;
    internal TDateUnits FailOperation;

    internal bool TypeIconCache;
    internal bool Oauth2Version;
    internal TUIRectangle Trace;
    internal object[,] Cstyle;

    internal string[,] XapUri;
    internal bool NoCode;
    internal TDataLabel Painting;
    internal JsonLists FleurCursor;
    internal JsonLists WholeDocument;

    /// <summary>
    /// True if the axis making transformations can also invert the order of the axis. False if the order needs to always be left to right or bottom to top.
    /// </summary>
    public bool TheFilePath;

    public bool CmapType;
    public bool Preferred32Bit;
    public bool RecordRead;
    public bool TheRights;
    public bool RightPadding;
    public int OffsetPattern;

    public bool SingleLine;

    public int IUnknown;

    /// <summary>
    /// When both SingleLine and Obsolete are set, the axis is never reversed, whatever
    /// Reversed says.
    /// </summary>
    public bool EffectiveReverse
    {
        get
        {
            if (SingleLine && Obsolete ) return false;
            return Reversed;
        }
    }

    internal TAxisInfo(double min, double max, double realMin, double realMax, bool users, bool horizontal, bool completedEvent, bool oauth2Version)
    {
        ParamMin = min;
        ParamMax = max;
        RealMin = realMin;
        RealMax = realMax;
        Users = users;
        Horizontal = horizontal;
        CompletedEvent = completedEvent;
        Oauth2Version = oauth2Version;
        }


    /// <summary>
    /// Bases 2 and 10 use dedicated library calls and any other base uses the general Math.Log. On
    /// a base 10 axis 1000 gives 3, zero gives negative infinity and a negative value gives NaN,
    /// which the radar plotting checks for.
    /// </summary>
    internal double ToAxisScale(double value)
    {
        if (!Logarithmic) return value;

        if (LogBase == 2) return Math.Log(value, 2);
        if (LogBase == 10) return Math.Log10(value);

        return Math.Log(value, LogBase);
    }
    
    /// <summary>
    /// The inverse of ToAxisScale. For example, on a base 10 log axis, 3 maps to 1000.
    /// </summary>
    internal double FromAxisScale(double value)
    {
        if (!Logarithmic) return value;
        return Math.Pow(LogBase, value);
    }

    /// <summary>
    /// Shows CrossesAt, which stays in data units, in axis-scale units, so setting 2 on a base 10
    /// log axis stores 100.
    /// </summary>
    internal double ScaledCrossesAt
    {
        get
        {
            return ToAxisScale(CrossesAt);
        }
        set
        {
            CrossesAt = FromAxisScale(value);
        }
    }
    internal double ScaledMin
    {
        get
        {
            return ToAxisScale(ParamMin);
        }
        set
        {
            ParamMin = FromAxisScale(value);
        }
    }

    internal double ScaledMax
    {
        get
        {
            return ToAxisScale(ParamMax);
        }
        set
        {
            ParamMax = FromAxisScale(value);
        }
    }

    /// <summary>
    /// RealMax is stored in axis-scale units, so both accessors convert. On a log axis any value
    /// below LogBase is raised to LogBase: setting 5 with base 10 stores ToAxisScale(10) = 1, and
    /// reading then returns 10.
    /// </summary>
    internal double RealMaxValue
    {
        get
        {
            return FromAxisScale(RealMax);
        }
        set
        {
            if (Logarithmic && value < LogBase)
            {
                RealMax = ToAxisScale(LogBase);
            }
            else
            {
                RealMax = ToAxisScale(value);
            }
        }
    }

    internal double RealMinValue
    {
        get
        {
            return FromAxisScale(RealMin);
        }
        set
        {
            // Same lower bound as RealMaxValue, so a log axis never stores a scaled minimum below
            // 1.
            if (Logarithmic && value < LogBase)
            {
                RealMin = ToAxisScale(LogBase);
            }
            else
            {
                RealMin = ToAxisScale(value);
            }
        }
    }
}
}
