/*
 * Reads a fixed-layout byte block through offset-based accessors on GrfStateBits and turns it into
 * chart layout data: four layout modes stored at 18, 20, 22 and 24, and four doubles at 26, 34, 42
 * and 50. SendPut and ContainsNo combine these into a TChartRelativeRectangle, the first with
 * position data only and the second with size data as well.
 */
using System;

namespace FlexCel.XlsAdapter
{
        internal class GetHandler : SourceFoo
        {
            internal GetHandler(int MaxValueCount, byte[] OtherValue, BindingInit RenderResult)
                : base(MaxValueCount, OtherValue, RenderResult)
            {
            }

            internal bool ParseSingle()
            {
                // Always true; nothing in the stored bytes is checked.
                return true;
            }
            public bool FindAs(int LockType, int Component1, int DeleteEmails)
            {
                // XORs the low 16 bits of the three arguments and compares the result with the
                // value at offset 12; for 1, 2 and 4 the stored value must be 7.
                return (short)
                    ((short)((short)(0 ^ (short)LockType)
                    ^ (short)Component1)
                    ^ (short)DeleteEmails) == FlexCel.Core.ChildDto.VisitRule(GrfStateBits, 12);
            }

            internal int ToTimeSpan()
            {
                // Any nonzero mode word forces 0x07; otherwise bits 1–4 of the word at 16 are
                // returned, so 0x0A gives 5.
                if (CreateMatch(18) != 0 || CreateMatch(20) != 0 || CreateMatch(22) != 0 || CreateMatch(24) != 0) return 0x07;
                return (CreateMatch(16) >> 1) & 0x0F;
            }

            /// <summary>
            /// Reads 8 bytes at offset 26 as a double in the machine's byte order, as BitConverter
            /// does; the next three read at 34, 42 and 50.
            /// </summary>
            internal double SecondId { get { return BitConverter.ToDouble(GrfStateBits, 26); } }

            internal double PrimaryMail { get { return BitConverter.ToDouble(GrfStateBits, 34); } }

            internal double PressAnyKey { get { return BitConverter.ToDouble(GrfStateBits, 42); } }

            internal double TokenResponse { get { return BitConverter.ToDouble(GrfStateBits, 50); } }

            public FlexCel.Core.TChartLayoutMode ConnectionType { get { return Splice(18); } }
            public FlexCel.Core.TChartLayoutMode RegisterValue { get { return Splice(20); } }
            public FlexCel.Core.TChartLayoutMode HmacLength { get { return Splice(22); } }
            public FlexCel.Core.TChartLayoutMode ForeachToken { get { return Splice(24); } }

            private FlexCel.Core.TChartLayoutMode Splice(int PostProperty)
            {
                // 1 maps to Factor, 2 to Edge, and any other value, including 0, to Auto.
                switch (ParseOneGate(PostProperty))
                {
                    case 0x1:
                        return FlexCel.Core.TChartLayoutMode.Factor;

                    case 0x2:
                        return FlexCel.Core.TChartLayoutMode.Edge;
                }

                return FlexCel.Core.TChartLayoutMode.Auto;
            }

                    ///             <summary>
                    /// Returns true if the plot area size should be automatically calculated by Excel.
                    /// </summary>
                    public bool UpdateSize()
            {
                // ConnectionType is compared by its raw value 0, while RegisterValue is compared
                // with Auto.
                return (int)ConnectionType == 0x00 || RegisterValue == FlexCel.Core.TChartLayoutMode.Auto;
            }

             ///             <summary>
            /// Returns a TChartRelativeRectangle with the info of this record.
            /// </summary>
            public FlexCel.Core.TChartRelativeRectangle SendPut()
            {
                // The size modes are fixed at Auto and the sizes at 0, so only this record's
                // position data is passed on.
                return new FlexCel.Core.TChartRelativeRectangle(ConnectionType, RegisterValue, FlexCel.Core.TChartLayoutMode.Auto, FlexCel.Core.TChartLayoutMode.Auto,
                    SecondId, PrimaryMail, 0.00, 0.00);
            }

            ///             <summary>
            /// Returns a TChartRelativeRectangle with the info of this record.
            /// </summary>
            public FlexCel.Core.TChartRelativeRectangle ContainsNo()
            {
                // The argument order matches SendPut, with the size modes and size values filled
                // in as well.
                return new FlexCel.Core.TChartRelativeRectangle(ConnectionType, RegisterValue, HmacLength, ForeachToken,
                    SecondId, PrimaryMail, PressAnyKey, TokenResponse);
            }


        }
}
