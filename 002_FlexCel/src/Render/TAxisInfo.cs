using FlexCel.Core;
using System;

namespace FlexCel.Render
{
/// <summary>
/// Describes one chart axis. Min and max are stored as real values and read through the log
/// transform when the axis is logarithmic.
/// </summary>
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
    internal bool Vbpoff;
    
    internal double ClrTypes;
    internal double Last32Mask;
    internal bool ThreadRand;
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
    internal bool FdSpecialName;
    internal bool BodyBlock;
    internal double StatsPeriodCmd;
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
    /// FdSpecialName says.
    /// </summary>
    public bool EffectiveReverse
    {
        get
        {
            if (SingleLine && Obsolete ) return false;
            return FdSpecialName;
        }
    }

    internal TAxisInfo(double min, double max, double realMin, double realMax, bool users, bool vbpoff, bool completedEvent, bool oauth2Version)
    {
        ParamMin = min;
        ParamMax = max;
        RealMin = realMin;
        RealMax = realMax;
        Users = users;
        Vbpoff = vbpoff;
        CompletedEvent = completedEvent;
        Oauth2Version = oauth2Version;
        }


    /// <summary>
    /// Maps a real value onto the axis scale. For example, on a base 10 log axis, 1000 maps to 3.
    /// Non-positive values give NaN or infinity. Bases 2 and 10 use the dedicated functions.
    /// </summary>
    internal double FromHsv(double value)
    {
        if (!BodyBlock) return value;

        if (StatsPeriodCmd == 2) return Math.Log(value, 2);
        if (StatsPeriodCmd == 10) return Math.Log10(value);

        return Math.Log(value, StatsPeriodCmd);
    }
    
    /// <summary>
    /// The inverse of FromHsv. For example, on a base 10 log axis, 3 maps to 1000.
    /// </summary>
    internal double HandleApply(double value)
    {
        if (!BodyBlock) return value;
        return Math.Pow(StatsPeriodCmd, value);
    }

    internal double ScaledUnit
    {
        get
        {
            return FromHsv(ClrTypes);
        }
        set
        {
            ClrTypes = HandleApply(value);
        }
    }
    internal double ScaledMin
    {
        get
        {
            return FromHsv(ParamMin);
        }
        set
        {
            ParamMin = HandleApply(value);
        }
    }

    internal double ScaledMax
    {
        get
        {
            return FromHsv(ParamMax);
        }
        set
        {
            ParamMax = HandleApply(value);
        }
    }

    internal double RealMaxValue
    {
        get
        {
            return HandleApply(RealMax);
        }
        set
        {
            // On a log axis, a value below the base is raised to the base, so the stored scaled
            // limit is never below 1.
            if (BodyBlock && value < StatsPeriodCmd)
            {
                RealMax = FromHsv(StatsPeriodCmd);
            }
            else
            {
                RealMax = FromHsv(value);
            }
        }
    }

    internal double RealMinValue
    {
        get
        {
            return HandleApply(RealMin);
        }
        set
        {
            if (BodyBlock && value < StatsPeriodCmd)
            {
                RealMin = FromHsv(StatsPeriodCmd);
            }
            else
            {
                RealMin = FromHsv(value);
            }
        }
    }
}
}
