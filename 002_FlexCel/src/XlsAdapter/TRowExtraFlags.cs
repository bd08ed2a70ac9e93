using System;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The extra flags of a row record that sit apart from its option byte. Each flag is one bit,
	/// so several can be set at once.
	/// </summary>
	[Flags]
	internal enum TRowExtraFlags : int
	{
		/// <summary>No flag set.</summary>
		None = 0,
		/// <summary>Stored in the row record as 4096 above the format index.</summary>
		GenericWrite = 1,
		/// <summary>Stored in the row record as 8192 above the format index.</summary>
		ShortInlineVar = 2,
		/// <summary>Stored in the row record as 16384 above the format index.</summary>
		BaseMockUriSsl = 4,
		/// <summary>Kept with the row only; the binary row record has no bit for it.</summary>
		Attempt1 = 8,
		/// <summary>Kept with the row only; the binary row record has no bit for it.</summary>
		NestedScope = 16,
	}
}
