/*
 * Bundles a chart series, an array of points, its series options and two InvalidFilter3 values
 * into one value type filled by its constructor.
 */
namespace FlexCel.Render
{
	internal struct JsonSchemaNode
	{
		internal FlexCel.Core.ChartSeries TheAddress;
		/// <summary>
		/// Copying this struct copies only the array reference, so every copy sees the same points.
		/// </summary>
		internal FlexCel.Core.TPointF[] VnodeState;
		internal FlexCel.Core.ChartSeriesOptions YammerUserCode;
		internal InvalidFilter3 OrderList;
		internal InvalidFilter3 Occurs;
		internal JsonSchemaNode(FlexCel.Core.ChartSeries NewNode, FlexCel.Core.TPointF[] Extensions, FlexCel.Core.ChartSeriesOptions Workspaces, InvalidFilter3 Representation, InvalidFilter3 ScopeCompleted)
		{
			this.TheAddress = NewNode;
			this.VnodeState = Extensions;
			this.YammerUserCode = Workspaces;
			this.OrderList = Representation;
			this.Occurs = ScopeCompleted;
		}
	}
}
