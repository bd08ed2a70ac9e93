/*
 * Reads error-bar settings from the record bytes in NotOverridable. Byte 0 encodes both the
 * direction and the bar type. Byte 1 is the error type, byte 2 a flag, and bytes 4 to 11 a double
 * value.
 */
#region Using Directives

using System;
using FlexCel.Core;

#endregion

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Summary description for ErrorBar.
	/// </summary>
	[Serializable]
	internal class GeoNearResult: LeafRefSym
	{
		internal GeoNearResult(int row, byte[] data, YieldStatement xf) : base(row, data, xf) {}

        public  TChartErrorBarDirection WaitingForLock
        {
            get
            {
                // Values 1 and 2 mean horizontal. Anything else, including 3 and 4, means
                // vertical.
                switch (NotOverridable[0])
                {
                    case 1:
                    case 2:
                        return TChartErrorBarDirection.Horizontal;
                    default:
                        return TChartErrorBarDirection.Vertical;
                }
            }
        }

        public  TChartErrorBarErrorType SystemFlags
        {
            get
            {
                return (TChartErrorBarErrorType)NotOverridable[1];
            }
        }

        public  bool RawDocument
        {
            get { return NotOverridable[2] != 0; }
        }

        public double OnDeserialized
        {
            get { return BitConverter.ToDouble(NotOverridable, 4);}
        }



        public  TChartErrorBarBarType Ruleset
        {
            get
            {
                // Read together with WaitingForLock: 1 is horizontal plus, 2 horizontal minus, 3
                // vertical plus and 4 vertical minus. Any other value gives None.
                switch (NotOverridable[0])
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
