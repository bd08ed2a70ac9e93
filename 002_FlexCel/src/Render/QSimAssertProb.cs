/*
 * Projects a 3D point to 2D. The constructor turns three rotation angles in degrees into sines and
 * cosines, and a fourth angle into the cotangent of its half. MaybeInit rotates the point three
 * times and divides by the resulting depth.
 */
using System;

namespace FlexCel.Render
{
    internal class QSimAssertProb
    {
        private readonly double Anchors;
        private readonly double ASCENDING;
        private readonly double WButton;
        private readonly double HandoffPending;
        private readonly double EmptyTagList;
        private readonly double NetModule;
        private readonly double ReceivePort = 1.0;


        public QSimAssertProb(double RetrieveRowKey, double Permissions, double Workspace, double Aggregator)
        {
            Anchors = Math.Sin(RetrieveRowKey * Math.PI / 180.0);
            ASCENDING = Math.Cos(RetrieveRowKey * Math.PI / 180.0);

            NetModule = Math.Sin(Permissions * Math.PI / 180.0);
            ReceivePort = Math.Cos(Permissions * Math.PI / 180.0);

            WButton = Math.Sin(Workspace * Math.PI / 180.0);
            HandoffPending = Math.Cos(Workspace * Math.PI / 180.0);

            // A 90-degree angle gives cot 45 = 1, which leaves the projected values as plain
            // ratios to depth.
            EmptyTagList = 1 / Math.Tan(Aggregator / 2.0 * Math.PI / 180.0);
        }

        public void MaybeInit(double HasGetHashCode, double PreviousChar, double OrderOfLoading, out double IncludeLength, out double SecureTcpPort)
        {
            double a1 = WButton * PreviousChar + HandoffPending * HasGetHashCode;
            
            double b1 = this.ReceivePort * a1 - NetModule * OrderOfLoading;
            double c1 = this.ReceivePort * OrderOfLoading + NetModule * a1;

            double a2 = HandoffPending * PreviousChar - WButton * HasGetHashCode;
            double b2 = Anchors * c1 + ASCENDING * a2;
            double c2 = ASCENDING * c1 - Anchors * a2;

            // With all rotation angles 0 and scale 1, input 2, 4, 8 gives 0.25 and 0.5, which are
            // the first two inputs over the third.
            IncludeLength = EmptyTagList * b1 / c2;
            SecureTcpPort = EmptyTagList * b2 / c2;
        }
    }
}
