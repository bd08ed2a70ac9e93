namespace FlexCel.Report;
#region Event Handlers
/// <summary>
/// Signature for a userTable event.
/// </summary>
public delegate void UserTableEventHandler(object? sender, UserTableEventArgs e);
#endregion
