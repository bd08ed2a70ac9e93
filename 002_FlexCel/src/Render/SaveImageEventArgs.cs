namespace FlexCel.Render;

#region Event Handlers

/// <summary>
/// Delegate for the <see cref="ExcelHtmlRenderer.SaveImage"/> event.
/// </summary>
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Calling native events")]
public delegate void SaveImageEventHandler(object? sender, SaveImageEventArgs e);
#endregion
