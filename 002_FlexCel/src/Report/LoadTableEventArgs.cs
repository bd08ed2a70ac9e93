namespace FlexCel.Report;
#region Event Handlers
/// <summary>
/// Signature for a load table event.
/// </summary>
public delegate void LoadTableEventHandler(object? sender, LoadTableEventArgs e);
#endregion
