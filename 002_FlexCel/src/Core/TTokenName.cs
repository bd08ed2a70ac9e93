using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A defined name, local to a sheet or global, in this workbook or in another one.
	/// </summary>
	public class TTokenName: TToken
	{
		#region Variables
		private string FName;
		private string FWorkbookName;
		private string FSheet;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new TTokenName.
		/// </summary>
		/// <param name="aName">Name as it is written.</param>
		/// <param name="aWorkbookName">File of the name when it is in another workbook; null or empty for this one.</param>
		/// <param name="aSheet">Sheet of a local name; null or empty for a global one.</param>
		public TTokenName(string aName, string aWorkbookName, string aSheet)
			: base(TTokenType.Name)
		{
			FName = aName;
			FWorkbookName = aWorkbookName;
			FSheet = aSheet;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Name as it is written.
		/// </summary>
		public string Name { get { return FName; } set { FName = value; } }

		/// <summary>
		/// File of the name when it is in another workbook; null or empty for this one.
		/// </summary>
		public string WorkbookName { get { return FWorkbookName; } set { FWorkbookName = value; } }

		/// <summary>
		/// Sheet of a local name; null or empty for a global one.
		/// </summary>
		public string Sheet { get { return FSheet; } set { FSheet = value; } }
		#endregion
	}
}
