/*
 * Pairs a 16-bit value with an integer stored plus one, so a default-initialized instance reports
 * ContentVisible as -1, not 0.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct HttpRequestMessage
    {
        public  readonly ushort StateField;
        private  readonly int  DesiredFlags;

        public  HttpRequestMessage(int  FirstStep, ushort WarningEmitted)
        {
            DesiredFlags = FirstStep + 1;
            StateField = WarningEmitted;
        }

        public  int  ContentVisible { get { return DesiredFlags - 1; } }
    }
}
