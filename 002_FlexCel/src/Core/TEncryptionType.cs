using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Type of encryption of a file.
	/// </summary>
	public enum TEncryptionType
	{
		/// <summary>
		/// Excel 95 obfuscation.
		/// </summary>
		Xor = 0,

		/// <summary>
		/// Excel 97 RC4 encryption.
		/// </summary>
		Standard = 1,

		/// <summary>
		/// Excel 2007 AES encryption.
		/// </summary>
		Strong = 2,

		/// <summary>
		/// Same as Xor.
		/// </summary>
		XorStandard = Xor
	}
}
