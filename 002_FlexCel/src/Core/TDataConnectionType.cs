using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Kind of source of a data connection (the type of connections in xlsx files).
	/// </summary>
	public enum TDataConnectionType
	{
		/// <summary>
		/// An ODBC source.
		/// </summary>
		ODBC = 1,

		/// <summary>
		/// A DAO source.
		/// </summary>
		DAO = 2,

		/// <summary>
		/// A file-based database.
		/// </summary>
		FileBasedDatabase = 3,

		/// <summary>
		/// A web query.
		/// </summary>
		WebQuery = 4,

		/// <summary>
		/// An OLE DB source.
		/// </summary>
		CustomOLEDB = 5,

		/// <summary>
		/// A text file.
		/// </summary>
		Text = 6,

		/// <summary>
		/// An ADO record set.
		/// </summary>
		ADORecordSet = 7,

		/// <summary>
		/// A data source provider.
		/// </summary>
		DSP = 8
	}
}
