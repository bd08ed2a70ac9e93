using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// A ctBundle object. It has the info of the bundles and markers (not user markers) in a chart.
    /// </summary>
    internal class SetValueReport : ButtonMixin
    {
        internal SetValueReport(int graph, byte[] ArrayIn , DebuggerObject contextUri):base(graph, ArrayIn,contextUri)
        {
        }

        internal int ControlName
        {
            get { return GetThisValue(0); }
        }

        internal override ItemsSample TestBinary(OptionalOrder mode, CreateBug context)
        {
            var clonedData = (SetValueReport) base.TestBinary(mode, context);

            var from = context.MessageElement;
            var to = context.WriteConcern;

            // Remapping runs only when both sheets exist and differ; otherwise the index is kept
            // as stored.
            if (from != to && from != null && to != null)
            {
                //clone strings in deferred block.
                string bundle = from.TopExpression.BarDock(GetThisValue(0));
                // The same text is looked up or added in the destination table, and that index is
                // stored in the clone.
                clonedData.BuildTextMap(0, to.TopExpression.RunFindTest(bundle));
            }

            return clonedData;
        }
    }
}
