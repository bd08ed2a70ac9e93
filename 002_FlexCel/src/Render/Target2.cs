/*
 * Groups one series with its point array, its chart options and two UserCast references into a
 * single record. ToggleSwitch stores these records in order.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct Target2
    {
        internal ChartSeries FHasSetJmp;
        internal TPointF[] Prepayment;
        internal TChartOptions IdentifierPart;
        internal UserCast OutputMode;
        internal UserCast ByNavigation;
        internal Target2(ChartSeries Mirror, TPointF[] ItemLayouts, TChartOptions MenuBar, UserCast ViewType, UserCast SensorReading)
        {
            FHasSetJmp = Mirror;
            Prepayment = ItemLayouts;
            IdentifierPart = MenuBar;
            OutputMode = ViewType;
            ByNavigation = SensorReading;
        }
    }
}
