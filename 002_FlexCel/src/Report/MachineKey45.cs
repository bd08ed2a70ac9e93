/*
 * Stores two doubles and a flag, all set through their properties by the constructor, so the
 * non-negative rule on ListenPrefixes also applies to the constructor argument.
 */
using FlexCel.Pdf;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class MachineKey45
    {
        private double DefaultVerSize;
        private double Accents;
        private bool BottomPt;

        internal MachineKey45(double CastTypeToken, double DefaultKey, bool KeyString)
        {
            this.ListenPrefixes = CastTypeToken;
            this.IfToken = DefaultKey;
            this.GroupHeight = KeyString;
        }



        public double ListenPrefixes
        {
            get { return DefaultVerSize; }
            set
            {
                // A negative input is stored as 0, e.g. -2.5 becomes 0; zero and positive values
                // are kept as given.
                if (value < 0) { DefaultVerSize = 0; return; }

                DefaultVerSize = value;
            }
        }

        public double IfToken
        {
            get { return Accents; }
            set
            {
                Accents = value;
            }
        }

        public bool GroupHeight
        {
            get { return BottomPt; }
            set
            {
                BottomPt = value;
            }
        }

    }
}
