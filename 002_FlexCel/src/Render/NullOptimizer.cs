namespace FlexCel.Render
{

#region Event Delegates

/// <summary>Delegate for the <see cref="ExcelPageRenderer.Page"/> event.</summary>
public delegate void PageEventHandler(object? sender, PageEventArgs e);
/// <summary>Delegate for the <see cref="ExcelImgRenderer.Paint"/> event.</summary>
public delegate void PaintEventHandler(object? sender, ImgPaintEventArgs e);
/// <summary>Delegate for the <see cref="ExcelPrintDocumentRenderer.PrintHardMargins"/> event.</summary>
public delegate void PrintHardMarginsEventHandler(object? sender, PrintHardMarginsEventArgs e);

#endregion

}
