namespace FlexCel.Core
{
	/// <summary>
	/// Kind of source of a data connection. The numbers are those of the "type" attribute of a connection in the file.
	/// </summary>
	public enum TDataConnectionType
	{
		/// <summary>
		/// A source read through ODBC.
		/// </summary>
		ODBC = 1,

		/// <summary>
		/// A source read through DAO.
		/// </summary>
		DAO = 2,

		/// <summary>
		/// A file based database or a VBA query.
		/// </summary>
		File = 3,

		/// <summary>
		/// A web query.
		/// </summary>
		WebQuery = 4,

		/// <summary>
		/// A source read through OLE DB.
		/// </summary>
		OLEDB = 5,

		/// <summary>
		/// A text file.
		/// </summary>
		Text = 6,

		/// <summary>
		/// An ADO record set.
		/// </summary>
		ADO = 7,

		/// <summary>
		/// A data source provider.
		/// </summary>
		DSP = 8,

		/// <summary>
		/// A custom OLE DB source, such as the data model of the workbook.
		/// </summary>
		CustomOLEDB = 100
	}
}
