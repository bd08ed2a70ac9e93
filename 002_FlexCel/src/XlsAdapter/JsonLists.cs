/*
 * Reads error-bar settings straight from GrfStateBits. Byte 0 drives both the direction and the
 * bar type, byte 1 is cast to the error type, and byte 2 is a flag. The eight bytes starting at
 * index 4 form a double.
 */
using FlexCel.Core;
using System;

namespace FlexCel.XlsAdapter
{
    internal class JsonLists: SourceFoo
    {
        internal JsonLists(int EndDateTime, byte[] Deployments, BindingInit Typeface)
            : base(EndDateTime, Deployments, Typeface)
        {
        }

        public TChartErrorBarDirection OutputFiles
        {
            get
            {
                // Types 1 and 2 are horizontal; every other value, including 0, 3 and 4, is
                // vertical.
                byte type = GrfStateBits[0];
                if (type == 1 ||
                    type == 2) return TChartErrorBarDirection.Horizontal;

                return TChartErrorBarDirection.Vertical;
            }
        }

        public TChartErrorBarErrorType OmitRootObject
        {
            get{return (TChartErrorBarErrorType)GrfStateBits[1];}
        }

        public bool HasScopes
        {
            get { return GrfStateBits[2] != 0; }
        }

        public double IsUsed
        {
            get { return BitConverter.ToDouble(GrfStateBits, 4); }
        }

        public TChartErrorBarBarType HasOutput
        {
            get
            {
                // Types 1 and 3 mean Plus and types 2 and 4 mean Minus; any other value, such as
                // 0, gives None.
                switch (GrfStateBits[0])
                {
                    case 1:
                    case 3:
                        return TChartErrorBarBarType.Plus;

                    case 2:
                    case 4:
                        return TChartErrorBarBarType.Minus;

                    default:
                        return TChartErrorBarBarType.None;
                }
            }
        }
    }
}
