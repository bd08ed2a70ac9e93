namespace FlexCel.Core
{
	/// <summary>
	/// A range of a protected sheet that users can edit, optionally with a password.
	/// </summary>
	public class TProtectedRange
	{
		/// <summary>Name of the range.</summary>
		public string Name { get; set; }

		/// <summary>Cells of the range.</summary>
		public TXlsCellRange[] Ranges { get; set; }

		/// <summary>Hash of the password, as hexadecimal text; null or empty for none.</summary>
		public string PasswordHash { get; set; }

		/// <summary>Security descriptor of the users that can edit the range, as xls files keep it.</summary>
		public byte[] SecurityDescriptorXLS { get; set; }

		/// <summary>Security descriptor of the users that can edit the range, as xlsx files keep it.</summary>
		public string SecurityDescriptorXLSX { get; set; }

		/// <summary>
		/// Returns a copy of this range; the cell ranges and the descriptor are copied too.
		/// </summary>
		public TProtectedRange Clone()
		{
			TProtectedRange result = (TProtectedRange)MemberwiseClone();
			if (Ranges != null)
			{
				result.Ranges = new TXlsCellRange[Ranges.Length];
				for (int i = 0; i < Ranges.Length; i++)
				{
					result.Ranges[i] = Ranges[i] == null ? null : (TXlsCellRange)Ranges[i].Clone();
				}
			}
			if (SecurityDescriptorXLS != null) result.SecurityDescriptorXLS = (byte[])SecurityDescriptorXLS.Clone();
			return result;
		}
	}
}
