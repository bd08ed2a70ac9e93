using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Encryption algorithm of a file.
	/// </summary>
	public enum TEncryptionAlgorithm
	{
		/// <summary>
		/// AES with a 128 bit key.
		/// </summary>
		AES_128 = 0,

		/// <summary>
		/// AES with a 192 bit key.
		/// </summary>
		AES_192 = 1,

		/// <summary>
		/// AES with a 256 bit key.
		/// </summary>
		AES_256 = 2
	}
}
