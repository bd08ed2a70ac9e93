using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A reference to one cell of a workbook, as the formula engine passes it around: the workbook, the sheet
	/// (by index, and the name it was written with when there is one), the row and the column, all 1-based.
	/// A range is an array of two of these, the first and the last corner.
	/// </summary>
	/// <remarks>
	/// The formula code reads the parts under several names; each group of properties below is the same five values
	/// under the names one set of callers uses.
	/// </remarks>
	internal class TCellRef
	{
		#region Fields
		/// <summary>The workbook of the cell.</summary>
		internal ExcelFile UseProperties;

		/// <summary>The sheet name the reference was written with, or null when it was given by index only.</summary>
		internal string UseGrouping;

		/// <summary>The sheet index, 1-based.</summary>
		internal int Current;

		/// <summary>The row, 1-based.</summary>
		internal int Connection;

		/// <summary>The column, 1-based.</summary>
		internal int Forwarders;
		#endregion

		#region Constructors
		/// <summary>
		/// A reference to a cell given by sheet index.
		/// </summary>
		internal TCellRef(ExcelFile aWorkbook, int aSheet, int aRow, int aCol)
			: this(aWorkbook, null, aSheet, aRow, aCol)
		{
		}

		/// <summary>
		/// A reference to a cell, keeping the sheet name it was written with.
		/// </summary>
		internal TCellRef(ExcelFile aWorkbook, string aSheetName, int aSheet, int aRow, int aCol)
		{
			UseProperties = aWorkbook;
			UseGrouping = aSheetName;
			Current = aSheet;
			Connection = aRow;
			Forwarders = aCol;
		}
		#endregion

		#region The same parts under other names
		internal ExcelFile BaseClassMap { get { return UseProperties; } set { UseProperties = value; } }
		internal string SButton { get { return UseGrouping; } set { UseGrouping = value; } }
		internal int LicenseLines { get { return Current; } set { Current = value; } }
		internal int TheSource { get { return Connection; } set { Connection = value; } }
		internal int UserName { get { return Forwarders; } set { Forwarders = value; } }

		internal ExcelFile TheUrl { get { return UseProperties; } set { UseProperties = value; } }
		internal string Qubitization { get { return UseGrouping; } set { UseGrouping = value; } }
		internal int InvalidAddress { get { return Current; } set { Current = value; } }
		internal int Median { get { return Connection; } set { Connection = value; } }
		internal int InitObject { get { return Forwarders; } set { Forwarders = value; } }

		internal ExcelFile Person { get { return UseProperties; } set { UseProperties = value; } }
		internal string Nanosecond { get { return UseGrouping; } set { UseGrouping = value; } }
		internal int Visible { get { return Current; } set { Current = value; } }
		internal int IsMapReduce { get { return Connection; } set { Connection = value; } }
		internal int Boundary { get { return Forwarders; } set { Forwarders = value; } }

		internal ExcelFile LastMessages { get { return UseProperties; } set { UseProperties = value; } }
		internal string BuffLength { get { return UseGrouping; } set { UseGrouping = value; } }
		internal int BufferPool { get { return Current; } set { Current = value; } }
		internal int BookSearch { get { return Connection; } set { Connection = value; } }
		internal int IfMatch { get { return Forwarders; } set { Forwarders = value; } }

		internal ExcelFile OneNote { get { return UseProperties; } set { UseProperties = value; } }
		internal string WorkProfile { get { return UseGrouping; } set { UseGrouping = value; } }
		internal int Verbatim { get { return Current; } set { Current = value; } }
		internal int ScrollOffset { get { return Connection; } set { Connection = value; } }
		internal int MisfireHandler { get { return Forwarders; } set { Forwarders = value; } }
		#endregion
	}
}
