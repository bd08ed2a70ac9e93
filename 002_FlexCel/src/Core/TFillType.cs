using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Kind of fill of a shape (the values of the fillType shape option).
	/// </summary>
	public enum TFillType
	{
		/// <summary>
		/// A solid color.
		/// </summary>
		Solid = 0,

		/// <summary>
		/// A pattern.
		/// </summary>
		Pattern = 1,

		/// <summary>
		/// A tiled texture.
		/// </summary>
		Texture = 2,

		/// <summary>
		/// A stretched picture.
		/// </summary>
		Picture = 3,

		/// <summary>
		/// A linear gradient.
		/// </summary>
		Shade = 4,

		/// <summary>
		/// A gradient from a rectangle.
		/// </summary>
		ShadeCenter = 5,

		/// <summary>
		/// A gradient following the shape.
		/// </summary>
		ShadeShape = 6,

		/// <summary>
		/// A gradient with a scaled angle.
		/// </summary>
		ShadeScale = 7,

		/// <summary>
		/// A gradient from the title.
		/// </summary>
		ShadeTitle = 8,

		/// <summary>
		/// The background fill.
		/// </summary>
		Background = 9,

		/// <summary>
		/// A picture that can change.
		/// </summary>
		PictureDynamic = 10,

		/// <summary>
		/// No fill.
		/// </summary>
		NoFill = 11,

		/// <summary>
		/// Same as Shade.
		/// </summary>
		Gradient = Shade,

		/// <summary>
		/// Same as Texture.
		/// </summary>
		Tile = Texture
	}
}
