using System;

namespace FlexCel.Core
{
	/// <summary>
	/// System a text file imported by a data connection comes from, which sets its line ends and code page.
	/// </summary>
	public enum TDataConnectionFileType
	{
		/// <summary>
		/// Macintosh.
		/// </summary>
		Mac = 0,

		/// <summary>
		/// Windows.
		/// </summary>
		Windows = 1,

		/// <summary>
		/// MS-DOS.
		/// </summary>
		Dos = 2,

		/// <summary>
		/// Linux or Unix.
		/// </summary>
		Linux = 3,

		/// <summary>
		/// Another system.
		/// </summary>
		Other = 4
	}
}
