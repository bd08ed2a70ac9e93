using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Arguments of <see cref="FlexCelHtmlExport.GetImageInformation"/>: where an image of the export is saved, how the page links it, and its text. A handler may change any of them.
	/// </summary>
	public class ImageInformationEventArgs : EventArgs
	{
		private readonly ExcelFile FWorkbook;
		private readonly int FObjectIndex;
		private readonly TShapeProperties FShapeProps;
		private Stream FImageStream;
		private string FImageFile;
		private string FImageLink;
		private bool FImageLinkNeedsEscaping;
		private string FAlternateText;
		private string FHyperLink;
		private string FHyperLinkTitle;
		private THtmlImageFormat FSavedImageFormat;

		/// <summary>
		/// Creates the arguments.
		/// </summary>
		public ImageInformationEventArgs(ExcelFile aWorkbook, int aObjectIndex, TShapeProperties aShapeProps, Stream aImageStream, string aImageFile, string aImageLink, string aAlternateText, string aHyperLink, string aHyperLinkTitle, THtmlImageFormat aSavedImageFormat)
		{
			FWorkbook = aWorkbook;
			FObjectIndex = aObjectIndex;
			FShapeProps = aShapeProps;
			FImageStream = aImageStream;
			FImageFile = aImageFile;
			FImageLink = aImageLink;
			FImageLinkNeedsEscaping = true;
			FAlternateText = aAlternateText;
			FHyperLink = aHyperLink;
			FHyperLinkTitle = aHyperLinkTitle;
			FSavedImageFormat = aSavedImageFormat;
		}

		/// <summary>
		/// Workbook that is exported.
		/// </summary>
		public ExcelFile Workbook { get { return FWorkbook; } }

		/// <summary>
		/// Index of the object in the sheet, or -1 when the image is not an object (a range of cells, a header or footer image).
		/// </summary>
		public int ObjectIndex { get { return FObjectIndex; } }

		/// <summary>
		/// Properties of the object, or null when the image is not an object.
		/// </summary>
		public TShapeProperties ShapeProps { get { return FShapeProps; } }

		/// <summary>
		/// Stream where the image is saved. When it is set, <see cref="ImageFile"/> is not used.
		/// </summary>
		public Stream ImageStream { get { return FImageStream; } set { FImageStream = value; } }

		/// <summary>
		/// File where the image is saved.
		/// </summary>
		public string ImageFile { get { return FImageFile; } set { FImageFile = value; } }

		/// <summary>
		/// Address of the image as the page links it.
		/// </summary>
		public string ImageLink { get { return FImageLink; } set { FImageLink = value; } }

		/// <summary>
		/// True when <see cref="ImageLink"/> is a path that must be escaped to be a valid link. Set it to false when you give a link that is escaped already.
		/// </summary>
		public bool ImageLinkNeedsEscaping { get { return FImageLinkNeedsEscaping; } set { FImageLinkNeedsEscaping = value; } }

		/// <summary>
		/// Alternate text of the image.
		/// </summary>
		public string AlternateText { get { return FAlternateText; } set { FAlternateText = value; } }

		/// <summary>
		/// Hyperlink of the image, or null.
		/// </summary>
		public string HyperLink { get { return FHyperLink; } set { FHyperLink = value; } }

		/// <summary>
		/// Title of the hyperlink of the image, or null.
		/// </summary>
		public string HyperLinkTitle { get { return FHyperLinkTitle; } set { FHyperLinkTitle = value; } }

		/// <summary>
		/// Format in which the image is saved.
		/// </summary>
		public THtmlImageFormat SavedImageFormat { get { return FSavedImageFormat; } set { FSavedImageFormat = value; } }
	}
}
