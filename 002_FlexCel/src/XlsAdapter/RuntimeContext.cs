/*
 * Zeroes most of the record data when constructed, keeping only the low bit of byte 16, then
 * exposes that bit as a flag and an int read at position 18.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class RuntimeContext: RegistryImport
	{
		#region Constructors
		internal RuntimeContext(int CryptoKey, byte[] SecretColumn, MongoGridFS CursorID) : base(CryptoKey, SecretColumn, CursorID)
		{
			for (int i = 0; i < 16; i++)
			{
				CommentRegEx[i] = 0;
			}
			// Only bit 0 of byte 16 survives: for example a stored 0x07 becomes 0x01, which
			// RawOptions then reports as true.
			CommentRegEx[16] = (byte)(CommentRegEx[16] & 1);
			for (int i = 17; i < 18; i++)
			{
				CommentRegEx[i] = 0;
			}
		}
		#endregion

		#region Internal Properties

		internal bool RawOptions
		{
			get {return (ToEntry(16) & 1) == 1;}
		}

		internal int ExitKind
		{
			get {return ToEntry(18);}
		}
		#endregion
	}

}
