using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// A set of workbooks that are open together, each under the file name that formulas of the others
	/// use to link to it. A workbook added here knows its workspace (ExcelFile.RoutedEvent), so a reference
	/// without a file name can be made into one that names the workbook it comes from.
	/// </summary>
	public sealed class TWorkspace
	{
		#region Variables
		private readonly Dictionary<string, ExcelFile> FFiles = new Dictionary<string, ExcelFile>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<ExcelFile, string> FNames = new Dictionary<ExcelFile, string>();
		#endregion

		#region Methods
		/// <summary>
		/// Adds a workbook to the workspace under a file name. Formulas in the other workbooks of the
		/// workspace reach it with this name. A workbook already in another workspace leaves it.
		/// </summary>
		/// <param name="fileName">Name under which the workbook is linked, without path.</param>
		/// <param name="xls">Workbook to add.</param>
		public void Add(string fileName, ExcelFile xls)
		{
			if (xls == null) throw new ArgumentNullException("xls");
			if (fileName == null) throw new ArgumentNullException("fileName");

			string oldName;
			if (FNames.TryGetValue(xls, out oldName)) FFiles.Remove(oldName);
			ExcelFile oldFile;
			if (FFiles.TryGetValue(fileName, out oldFile)) FNames.Remove(oldFile);

			FFiles[fileName] = xls;
			FNames[xls] = fileName;
			xls.RoutedEvent = this;
		}

		/// <summary>
		/// The workbook added under this file name, or null if there is none.
		/// </summary>
		public ExcelFile this[string fileName]
		{
			get
			{
				if (fileName == null) return null;
				ExcelFile Result;
				if (FFiles.TryGetValue(fileName, out Result)) return Result;
				return null;
			}
		}

		/// <summary>
		/// The file name under which a workbook was added, or null if it is not in this workspace.
		/// </summary>
		internal string CreateSection(ExcelFile xls)
		{
			if (xls == null) return null;
			string Result;
			if (FNames.TryGetValue(xls, out Result)) return Result;
			return null;
		}
		#endregion
	}
}
