using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Input method (IME) mode a data validation sets for East Asian input.
	/// </summary>
	public enum TDataValidationImeMode
	{
		/// <summary>
		/// The mode is not changed.
		/// </summary>
		NoControl = 0,

		/// <summary>
		/// The IME is on.
		/// </summary>
		On = 1,

		/// <summary>
		/// The IME is off.
		/// </summary>
		Off = 2,

		/// <summary>
		/// The IME is disabled.
		/// </summary>
		Disabled = 3,

		/// <summary>
		/// Hiragana.
		/// </summary>
		Hiragana = 4,

		/// <summary>
		/// Full width katakana.
		/// </summary>
		FullKatakana = 5,

		/// <summary>
		/// Half width katakana.
		/// </summary>
		HalfKatakana = 6,

		/// <summary>
		/// Full width letters.
		/// </summary>
		FullAlpha = 7,

		/// <summary>
		/// Half width letters.
		/// </summary>
		HalfAlpha = 8,

		/// <summary>
		/// Full width hangul.
		/// </summary>
		FullHangul = 9,

		/// <summary>
		/// Half width hangul.
		/// </summary>
		HalfHangul = 10
	}
}
