#if (MONOTOUCH || ANDROID)
using Font = FlexCel.Render.FlxPdfFont;
using Color = FlexCel.Render.TPdfColor;
using RectangleF = System.Drawing.RectangleF;
using System.Drawing;
#else
using System.Drawing;
#endif
using FlexCel.Core;


namespace FlexCel.Core
{
	/// <summary>
	/// Class used to pass style parameters to the TTextLayouter
	/// </summary>
    internal class Traced
    {
        internal TDrawingCoordinate? ImageSep = null;
        internal TDrawingCoordinate? Checked = null;
        internal TDrawingCoordinate? Checkpoints = null;
        internal TDrawingCoordinate? HeadRe = null;
        internal TVFlxAlignment FlagSealed = TVFlxAlignment.top;
        internal bool SubKey;
        internal bool TheDisplayName;
        internal ExitCode CheckpointBuf;
        internal double? Commutes = null;
        internal string Segments;
        public bool XmlNamespace;
        public bool DecoratedDao;
        public TTextVertOverflow InnerFactory = TTextVertOverflow.Clip;
        public TTextHorzOverflow ThisProxy = TTextHorzOverflow.Clip;

        internal Traced(TTextVertOverflow Keyword, TTextHorzOverflow ActiveElements)
        {
            InnerFactory = Keyword;
            ThisProxy = ActiveElements;
        }

        internal Traced(TDrawingCoordinate? AStringArray, TDrawingCoordinate? SqlServer, TDrawingCoordinate? NumberOfYields, TDrawingCoordinate? ViewDispatcher, TVFlxAlignment ShortValue, bool NumberOfErrors, bool IsDistinct, ExitCode IDoWork, double? AddDevices, string ElementNames, bool Inputs, bool IsMain, TTextVertOverflow SpaRoom13, TTextHorzOverflow ValueIUser)
        {
            ImageSep = AStringArray;
            Checked = SqlServer;
            Checkpoints = NumberOfYields;
            HeadRe = ViewDispatcher;
            FlagSealed = ShortValue;
            SubKey = NumberOfErrors;
            TheDisplayName = IsDistinct;
            CheckpointBuf = IDoWork;
            Commutes = AddDevices;
            Segments = ElementNames;
            XmlNamespace = Inputs;
            DecoratedDao = IsMain;
            InnerFactory = SpaRoom13;
            ThisProxy = ValueIUser;
        }

        public override bool Equals(object CausedBy)
        {
            Traced asf = CausedBy as Traced;
            if (asf == null) return false;
            return asf.Segments == Segments;
        }

        public override int GetHashCode()
        {
            return (Segments == null) ? 0 : Segments.GetHashCode();
        }

        internal Traced YahooFinance()
        {
            return new Traced(ImageSep, Checked, Checkpoints, HeadRe, FlagSealed, SubKey, TheDisplayName, CheckpointBuf, Commutes, Segments, XmlNamespace, DecoratedDao, InnerFactory, ThisProxy);
        }

        public int EndpointOrder
        {
            get
            {
                int i = UtcInstance;
                if (SubKey) i += 3;
                return i;
            }
        }

        private int UtcInstance
        {
            get
            {
                switch (FlagSealed)
                {
                    case TVFlxAlignment.top:
                        return 0;
                    case TVFlxAlignment.center:
                        return 1;
                    case TVFlxAlignment.bottom:
                        return 2;
                    default:
                        return 0;
                }
            }
        }

    }
}
