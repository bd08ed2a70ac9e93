using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Kind of a non fatal error that FlexCel reports through <see cref="TFlexCelErrorInfo"/>.
/// </summary>
public enum FlexCelError
{
	/// <summary>
	/// A metafile could not be rendered.
	/// </summary>
	RenderMetafile,

	/// <summary>
	/// An image to render is damaged.
	/// </summary>
	RenderCorruptImage,

	/// <summary>
	/// An image could not be drawn.
	/// </summary>
	RenderErrorDrawingImage,
}
