namespace FlexCel.Render;


#region Event Handlers

/// <summary>
/// Delegate for the <see cref="ExcelHtmlRenderer.GetSheetSelectorEntry"/> event.
/// </summary>
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Calling native events")]
public delegate void SheetSelectorEntryEventHandler(object? sender, SheetSelectorEntryEventArgs e);
#endregion
