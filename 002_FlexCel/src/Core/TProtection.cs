namespace FlexCel.Core
{
	/// <summary>
	/// Protection of a workbook: the password to open it, how it is encrypted, and the protection of its
	/// structure.
	/// </summary>
	public class TProtection
	{
		private readonly ExcelFile FWorkbook;

		/// <summary>
		/// Creates the protection of a workbook.
		/// </summary>
		public TProtection(ExcelFile workbook)
		{
			FWorkbook = workbook;
			OpenPassword = string.Empty;
			EncryptionType = TEncryptionType.Strong;
			EncryptionAlgorithm = TEncryptionAlgorithm.AES_128;
		}

		/// <summary>
		/// Fires when an encrypted file is opened with no <see cref="OpenPassword"/> or a wrong one.
		/// </summary>
		public event OnPasswordEventHandler OnPassword;

		/// <summary>Password used to open and save the file; empty for none.</summary>
		public string OpenPassword { get; set; }

		/// <summary>How the file is encrypted when saved with a password.</summary>
		public TEncryptionType EncryptionType { get; set; }

		/// <summary>Algorithm of Strong encryption.</summary>
		public TEncryptionAlgorithm EncryptionAlgorithm { get; set; }

		/// <summary>The structure of the workbook is protected with a password.</summary>
		public bool HasWorkbookPassword { get; set; }

		/// <summary>The shared workbook is protected with a password.</summary>
		public bool HasSharedWorkbookPassword { get; set; }

		/// <summary>Excel recommends opening the file read-only.</summary>
		public bool RecommendReadOnly { get; set; }

		/// <summary>The workbook this protection belongs to.</summary>
		public ExcelFile Workbook
		{
			get { return FWorkbook; }
		}

		internal ExcelFile NuSpec
		{
			get { return FWorkbook; }
		}

		internal ExcelFile Behaviors
		{
			get { return FWorkbook; }
		}

		internal ExcelFile ExceptionText
		{
			get { return FWorkbook; }
		}

		/// <summary>
		/// True when something handles <see cref="OnPassword"/>.
		/// </summary>
		internal bool AssignedOnPassword()
		{
			return OnPassword != null;
		}

		/// <summary>
		/// Raises <see cref="OnPassword"/>.
		/// </summary>
		internal void DoPassword(OnPasswordEventArgs e)
		{
			OnPassword?.Invoke(e);
		}

		internal void TestInnerEnums(OnPasswordEventArgs e)
		{
			DoPassword(e);
		}

		internal void ConvertImport(OnPasswordEventArgs e)
		{
			DoPassword(e);
		}

		internal void Unsubscribe(OnPasswordEventArgs e)
		{
			DoPassword(e);
		}
	}
}
