/*
 * Exposes an integer from CreateMatch(0) and a rectangle built from four ParseOneGate values at
 * offsets 2, 6, 10 and 14.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class CaseLabel : SourceFoo
	{
        internal CaseLabel(int HookFormSubmit, byte[] AddDevices, BindingInit Subtype)
            : base(HookFormSubmit, AddDevices, Subtype)
        {
        }

        internal int DesiredValue
		{
			get{return CreateMatch(0);}
		}

		internal TChartRelativeRectangle BinaryData
		{
			get
            {
                // A new rectangle is built on every read, and each raw value is divided by 4000,
                // so 1000 yields 0.25.
                return new TChartRelativeRectangle(
                        TChartLayoutMode.Edge,
                        TChartLayoutMode.Edge,
                        TChartLayoutMode.Factor,
                        TChartLayoutMode.Factor,
                        (double)ParseOneGate(2) / 4000d,
                        (double)ParseOneGate(6) / 4000d,
                        (double)ParseOneGate(10) / 4000d,
                        (double)ParseOneGate(14) / 4000d);
            }
        }
	}
}
