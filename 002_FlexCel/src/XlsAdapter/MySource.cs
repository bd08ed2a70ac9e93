/*
 * Reads a location element's ref range and five integer attributes from a Content, writes them
 * back, and moves the range when the sheet is edited. ShowVars reads each integer with a default
 * of 0 and calls AppendSelector only after all the values are read. PlusRegister2 writes the same
 * fields in the same order and closes with SwitchMode6. TestEditAlpha and JoinInto act only when
 * CommandKind equals Reservation, and they hand the stored range to HelperResult.
 */
using FlexCel.Core;

#pragma warning disable 1591			// Disable "Missing XML Comment" warning

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Represents a location element.
    /// </summary>
    internal class MySource: TCellRangeRecordList
    {
        private FlexCel.Core.TXlsCellRange DocA2;
        private int RequireSuccess;
        private int SectThunk;
        private int RemotePath;
        private int Enterprise;
        private int Newval;

        /// <summary>
        /// The constructor is private and passes null to the base, so instances come only from
        /// ShowVars.
        /// </summary>
        private MySource() : base(null) { }

        internal static MySource ShowVars(Content SysInfo)
        {
            MySource res = new MySource();

            res.DocA2 = SysInfo.AddConverter("ref", false);
			res.RequireSuccess = SysInfo.IsUnfixed("firstHeaderRow", 0);
			res.SectThunk = SysInfo.IsUnfixed("firstDataRow", 0);
			res.RemotePath = SysInfo.IsUnfixed("firstDataCol", 0);
			res.Enterprise = SysInfo.IsUnfixed("rowPageCount", 0);
			res.Newval = SysInfo.IsUnfixed("colPageCount", 0);
            SysInfo.AppendSelector();

            return res;
        }

        internal override void PlusRegister2(AXmlObject PingWindow)
        {
            PingWindow.RoundTrip("location");
            PingWindow.GetHttpClient("ref", this.DocA2, false);
            PingWindow.OnStatusLong("firstHeaderRow", this.RequireSuccess);
            PingWindow.OnStatusLong("firstDataRow", this.SectThunk);
            PingWindow.OnStatusLong("firstDataCol", this.RemotePath);
            // Unlike the three values above, these two are written with an extra 0, which is also
            // their read default.
            PingWindow.AnyCpuModule("rowPageCount", this.Enterprise, 0);
            PingWindow.AnyCpuModule("colPageCount", this.Newval, 0);
            PingWindow.SwitchMode6();
        }

        internal override void TestEditAlpha(FlexCel.Core.TXlsCellRange ILOffset, int SourceIds, int StartTag, OperatorCast RawValues)
        {
            // For any other command kind the stored range is left unchanged.
            if (RawValues.CommandKind != RawValues.Reservation) return;
            HelperResult.SelectTrigger(this.DocA2, ILOffset, SourceIds, StartTag, 1);
        }

        internal override void JoinInto(FlexCel.Core.TXlsCellRange EventHubName, int ThreadPoolSize, int TitleCaps, OperatorCast Confidence)
        {
            if (Confidence.CommandKind != Confidence.Reservation) return;
            HelperResult.TestBsonDouble(this.DocA2, EventHubName, ThreadPoolSize, TitleCaps);
        }

    }
}
#pragma warning restore 1591			// Restore "Missing XML Comment" warning
