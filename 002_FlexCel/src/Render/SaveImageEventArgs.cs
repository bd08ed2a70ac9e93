using System;
using FlexCel.Core;

namespace FlexCel.Render;

#region Event Handlers

/// <summary>
/// Delegate for the <see cref="ExcelHtmlRenderer.SaveImage"/> event.
/// </summary>
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Calling native events")]
public delegate void SaveImageEventHandler(object? sender, SaveImageEventArgs e);
#endregion

/// <summary>
/// Arguments of <see cref="FlexCelHtmlExport.SaveImage"/>: an image that the export is about to save. A handler that saves it itself sets <see cref="Processed"/>, and the export doesn't save it.
/// </summary>
public class SaveImageEventArgs : EventArgs
{
	private readonly ExcelFile FWorkbook;
	private readonly int FObjectIndex;
	private readonly TShapeProperties FShapeProps;
	private readonly string FImageFile;
	private readonly string FImageLink;
	private readonly string FAlternateText;
	private readonly THtmlImageFormat FSavedImageFormat;
	private readonly TUIImage FImageToSave;
	private bool FProcessed;

	/// <summary>
	/// Creates the arguments.
	/// </summary>
	public SaveImageEventArgs(ExcelFile aWorkbook, int aObjectIndex, TShapeProperties aShapeProps, string aImageFile, string aImageLink, string aAlternateText, THtmlImageFormat aSavedImageFormat, TUIImage aImageToSave)
	{
		FWorkbook = aWorkbook;
		FObjectIndex = aObjectIndex;
		FShapeProps = aShapeProps;
		FImageFile = aImageFile;
		FImageLink = aImageLink;
		FAlternateText = aAlternateText;
		FSavedImageFormat = aSavedImageFormat;
		FImageToSave = aImageToSave;
	}

	/// <summary>
	/// Workbook that is exported.
	/// </summary>
	public ExcelFile Workbook { get { return FWorkbook; } }

	/// <summary>
	/// Index of the object in the sheet, or -1 when the image is not an object.
	/// </summary>
	public int ObjectIndex { get { return FObjectIndex; } }

	/// <summary>
	/// Properties of the object, or null when the image is not an object.
	/// </summary>
	public TShapeProperties ShapeProps { get { return FShapeProps; } }

	/// <summary>
	/// File where the export would save the image.
	/// </summary>
	public string ImageFile { get { return FImageFile; } }

	/// <summary>
	/// Address of the image as the page links it.
	/// </summary>
	public string ImageLink { get { return FImageLink; } }

	/// <summary>
	/// Alternate text of the image.
	/// </summary>
	public string AlternateText { get { return FAlternateText; } }

	/// <summary>
	/// Format in which the image is saved.
	/// </summary>
	public THtmlImageFormat SavedImageFormat { get { return FSavedImageFormat; } }

	/// <summary>
	/// The image. Null for images that the export writes as SVG from the object.
	/// </summary>
	public TUIImage ImageToSave { get { return FImageToSave; } }

	/// <summary>
	/// Set it to true when the handler has saved the image, so that the export doesn't.
	/// </summary>
	public bool Processed { get { return FProcessed; } set { FProcessed = value; } }
}
