using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// A character and the position in a formatted text where a space as wide as that character goes.
/// </summary>
public struct TCharAndPos
{
	/// <summary>
	/// The character whose width the space takes.
	/// </summary>
	public char Char;

	/// <summary>
	/// Position of the space in the formatted text, 0-based.
	/// </summary>
	public int Pos;

	/// <summary>
	/// Creates a character and position.
	/// </summary>
	public TCharAndPos(char aChar, int aPos)
	{
		Char = aChar;
		Pos = aPos;
	}
}
