using System.IO;

using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Render
{
	/// <summary>
	/// This class holds the data that will be needed for each worksheet,
	/// like what files will be generated, the ranges to export and others.
	/// </summary>
	class DataBag
	{
		#region Properties

		/// <summary>
		/// Per-sheet export data: the workbook, the sheet count, the ranges to output and the base
		/// name used for generated files.
		/// </summary>
		internal ExcelFile Result;
		internal int SheetCount;
		internal TXlsCellRange[] Printables;
		internal DelayedOption Callback;
		internal string FileBaseName;
		internal bool FalseOrTrue;

		#endregion

        #region Methods

        internal DataBag(ExcelFile Result, string FileBaseName, int SheetCount, TXlsCellRange[] Printables, DelayedOption Callback, bool EvalAndNest)
        {
            this.Result = Result;
            this.FileBaseName = FileBaseName;
            this.SheetCount = SheetCount;
            this.Printables = Printables;
            this.Callback = Callback;
            this.FalseOrTrue = EvalAndNest;
        }

        /// <summary>
        /// Wraps the given writer with this bag's base file name; the writer is stored as is, not
        /// copied.
        /// </summary>
        internal ChildDto OnEndClose(TextWriter Writer)
        {
            return new ChildDto(Writer, FileBaseName);
        }

        #endregion
	}
}
