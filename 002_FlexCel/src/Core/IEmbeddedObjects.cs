using System;
using System.IO;

namespace FlexCel.Core
{
	/// <summary>
	/// A container of drawing objects whose images and texts the renderers and reports read and write: a
	/// sheet (<see cref="ExcelFile"/>) or a chart (<see cref="ExcelChart"/>).
	/// </summary>
	public interface IEmbeddedObjects
	{
		/// <summary>
		/// Writes an image of the container to a stream.
		/// </summary>
		/// <param name="imageIndex">Index of the image, or of the object when <paramref name="usesObjectIndex"/> is true (1 based).</param>
		/// <param name="objectPath">Path to the object inside a group, or null.</param>
		/// <param name="imageType">Gets the format of the image.</param>
		/// <param name="outStream">Stream where the image is written.</param>
		/// <param name="usesObjectIndex">True when <paramref name="imageIndex"/> is an object index.</param>
		void GetImage(int imageIndex, string objectPath, ref TXlsImgType imageType, Stream outStream, bool usesObjectIndex);

		/// <summary>
		/// Writes the alternate (svg) image of an object to a stream.
		/// </summary>
		void GetImageAlternate(int imageIndex, string objectPath, out TXlsImgType imageType, Stream outStream, bool usesObjectIndex);

		/// <summary>
		/// Changes the text of an object.
		/// </summary>
		/// <param name="objectIndex">Index of the object (1 based), or 0 to find it by <paramref name="objectPath"/>.</param>
		/// <param name="objectPath">Path to the object inside a group.</param>
		/// <param name="text">New text.</param>
		void SetObjectText(int objectIndex, string objectPath, TRichString text);
	}
}
