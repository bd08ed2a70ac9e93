using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A reference to the rows and columns of a table, as in Table1[[#Data],[Price]:[Total]].
	/// </summary>
	public class TTokenStructuredReference: TToken
	{
		#region Variables
		private string FWorkbookName;
		private string FTableName;
		private TStructRefSection FSections;
		private string FFirstColumn;
		private string FLastColumn;
		private bool FSpaceAfterComma;
		private bool FSpaceAfterBrackets;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new TTokenStructuredReference.
		/// </summary>
		/// <param name="aWorkbookName">File of the table when it is in another workbook; empty for this one.</param>
		/// <param name="aTableName">Name of the table.</param>
		/// <param name="aSections">Rows of the table that the reference takes.</param>
		/// <param name="aFirstColumn">First column taken; null or empty for all the columns.</param>
		/// <param name="aLastColumn">Last column taken; null or empty when only one column is taken.</param>
		/// <param name="aSpaceAfterComma">True if the text has a space after each comma inside the brackets.</param>
		/// <param name="aSpaceAfterBrackets">True if the text has a space after the opening bracket and before the closing one.</param>
		public TTokenStructuredReference(string aWorkbookName, string aTableName, TStructRefSection aSections, string aFirstColumn, string aLastColumn, bool aSpaceAfterComma, bool aSpaceAfterBrackets)
			: base(TTokenType.StructuredReference)
		{
			FWorkbookName = aWorkbookName;
			FTableName = aTableName;
			FSections = aSections;
			FFirstColumn = aFirstColumn;
			FLastColumn = aLastColumn;
			FSpaceAfterComma = aSpaceAfterComma;
			FSpaceAfterBrackets = aSpaceAfterBrackets;
		}
		#endregion

		#region Properties
		/// <summary>
		/// File of the table when it is in another workbook; empty for this one.
		/// </summary>
		public string WorkbookName { get { return FWorkbookName; } set { FWorkbookName = value; } }

		/// <summary>
		/// Name of the table.
		/// </summary>
		public string TableName { get { return FTableName; } set { FTableName = value; } }

		/// <summary>
		/// Rows of the table that the reference takes.
		/// </summary>
		public TStructRefSection Sections { get { return FSections; } set { FSections = value; } }

		/// <summary>
		/// First column taken; null or empty for all the columns.
		/// </summary>
		public string FirstColumn { get { return FFirstColumn; } set { FFirstColumn = value; } }

		/// <summary>
		/// Last column taken; null or empty when only one column is taken.
		/// </summary>
		public string LastColumn { get { return FLastColumn; } set { FLastColumn = value; } }

		/// <summary>
		/// True if the text has a space after each comma inside the brackets.
		/// </summary>
		public bool SpaceAfterComma { get { return FSpaceAfterComma; } set { FSpaceAfterComma = value; } }

		/// <summary>
		/// True if the text has a space after the opening bracket and before the closing one.
		/// </summary>
		public bool SpaceAfterBrackets { get { return FSpaceAfterBrackets; } set { FSpaceAfterBrackets = value; } }
		#endregion
	}
}
