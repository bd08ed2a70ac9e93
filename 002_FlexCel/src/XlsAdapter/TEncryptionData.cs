using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The password and cipher of a file being read or written. It starts with the open password of
	/// the workbook's protection (empty when there is none), asks the protection's OnPassword event for
	/// another one when the file needs it, and holds the cipher that the FILEPASS record sets up.
	/// </summary>
	internal class TEncryptionData
	{
		[Borrower]
		private readonly TProtection Protection;

		/// <summary>
		/// Password tried when the file is encrypted.
		/// </summary>
		internal string Password;

		/// <summary>
		/// Cipher of the records, or null when the file is not encrypted.
		/// </summary>
		internal SentinelType Cipher;

		/// <summary>
		/// Size of the record being written, handed to the cipher with each write.
		/// </summary>
		internal int RecordSize;

		/// <summary>
		/// A null protection is allowed: the password is then empty and no event is raised.
		/// </summary>
		internal TEncryptionData(TProtection aProtection)
		{
			Protection = aProtection;
			Password = Protection == null ? string.Empty : Protection.OpenPassword;
		}

		/// <summary>
		/// The workbook whose password is asked for.
		/// </summary>
		internal ExcelFile w2216d51b9eb64fde951d02426a295755
		{
			get
			{
				if (Protection == null) return null;
				return Protection.Workbook;
			}
		}

		/// <summary>
		/// True when something handles the OnPassword event of the protection.
		/// </summary>
		internal bool GenUnboxArg()
		{
			if (Protection == null) return false;
			return Protection.AssignedOnPassword();
		}

		/// <summary>
		/// Raises the OnPassword event of the protection.
		/// </summary>
		internal void ToFullUrl(OnPasswordEventArgs e)
		{
			if (Protection == null) return;
			Protection.DoPassword(e);
		}
	}
}
