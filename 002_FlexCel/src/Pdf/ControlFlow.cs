/*
 * Declares an empty internal class with no fields or methods.
 */
using FlxImage = FlexCel.Core.TUIImage;

namespace FlexCel.Pdf
{
	internal class ControlFlow
	{
	}
}
