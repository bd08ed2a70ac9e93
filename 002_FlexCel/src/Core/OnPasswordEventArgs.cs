using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Arguments of the event that asks for the password of an encrypted file.
	/// </summary>
	public class OnPasswordEventArgs : EventArgs
	{
		/// <summary>
		/// Creates the arguments for the workbook being opened.
		/// </summary>
		public OnPasswordEventArgs(ExcelFile xls)
		{
			Xls = xls;
			Password = string.Empty;
		}

		/// <summary>The workbook being opened.</summary>
		public ExcelFile Xls { get; }

		/// <summary>Password to open the file; the handler sets it.</summary>
		public string Password { get; set; }
	}
}
