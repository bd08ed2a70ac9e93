using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Spaces or line feeds that the formula text holds before a token or a parenthesis.
	/// </summary>
	public class TTokenWhitespace: TToken
	{
		#region Variables
		private int FWhitespaceCount;
		private TTokenWhitespaceCharacter FCharacter;
		private TTokenWhitespacePosition FPosition;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new TTokenWhitespace.
		/// </summary>
		/// <param name="aWhitespaceCount">How many characters.</param>
		/// <param name="aCharacter">Which character is repeated.</param>
		/// <param name="aPosition">Where the characters go.</param>
		public TTokenWhitespace(int aWhitespaceCount, TTokenWhitespaceCharacter aCharacter, TTokenWhitespacePosition aPosition)
			: base(TTokenType.Whitespace)
		{
			FWhitespaceCount = aWhitespaceCount;
			FCharacter = aCharacter;
			FPosition = aPosition;
		}
		#endregion

		#region Properties
		/// <summary>
		/// How many characters.
		/// </summary>
		public int WhitespaceCount { get { return FWhitespaceCount; } set { FWhitespaceCount = value; } }

		/// <summary>
		/// Which character is repeated.
		/// </summary>
		public TTokenWhitespaceCharacter Character { get { return FCharacter; } set { FCharacter = value; } }

		/// <summary>
		/// Where the characters go.
		/// </summary>
		public TTokenWhitespacePosition Position { get { return FPosition; } set { FPosition = value; } }
		#endregion
	}
}
