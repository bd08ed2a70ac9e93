namespace FlexCel.Report
{
#region Event Handlers
/// <summary>
/// Signature for a customize chart event.
/// </summary>
public delegate void CustomizeChartEventHandler(object? sender, CustomizeChartEventArgs e);
#endregion
}
