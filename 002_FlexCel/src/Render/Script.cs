/*
 * Projects 3D points to 2D: the constructor precomputes sines and cosines of three rotation angles
 * given in degrees plus a perspective factor, and ListEvents applies three plane rotations and
 * then divides by the resulting depth.
 */
using System;

namespace FlexCel.Render
{
    internal class Script
    {
         double Cnested;
         double JsType;
         double ESCAPE;
         double StdErr;
         double IconRect;
         double ContainsKey;
         double Halted = 1;

        public Script(double IncludeOutput, double AllRules, double SubscriptionId, double SessionHandle)
        {
            Cnested = Math.Sin(IncludeOutput * Math.PI/180);
            JsType = Math.Cos(IncludeOutput * Math.PI / 180);

            ContainsKey = Math.Sin(AllRules * Math.PI / 180);
            Halted = Math.Cos(AllRules * Math.PI / 180);

            ESCAPE = Math.Sin(SubscriptionId * Math.PI / 180);
            StdErr = Math.Cos(SubscriptionId * Math.PI / 180);

            // Cotangent of half the viewing angle; 90 degrees gives 1, and 0 gives infinity.
            IconRect = 1/Math.Tan(SessionHandle/2*Math.PI/180);
        }

        public void ListEvents(double SourceIds, double Called, double Patterns, out double IsGenericTask, out double StartColor)
        {
            double X1 = ESCAPE * Called + StdErr * SourceIds;
            double Z1 = Halted * X1 - ContainsKey * Patterns;
            double Y2 = Halted * Patterns + ContainsKey * X1;

            double X2 = StdErr * Called - ESCAPE * SourceIds;
 
            double XX2 = Cnested * Y2 + JsType * X2;
            double YY2 = JsType * Y2 - Cnested * X2;

            // With all angles 0 the output is the factor times (x/z, y/z); a depth YY2 of 0 yields
            // infinity or NaN.
            IsGenericTask = IconRect * Z1 / YY2;
            StartColor = IconRect * XX2 / YY2;
        }
    }
}
