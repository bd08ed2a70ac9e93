/*
 * Keeps a workbook, text, number, cell range array, EncodeMethod and flag as given, and makes a
 * Consts from a caller's writer plus the stored text.
 */
namespace FlexCel.Render
{
	#region Using Directives
	using System.IO;
    using FlexCel.Core;
	#endregion //Using Directives

	internal class DerivedDto
	{
		#region Variables
        internal ExcelFile DefaultWidth;
        internal int CallvirtGetter;
        internal TXlsCellRange[] Stencil;
        internal EncodeMethod TotalCount;
        internal string OriginalStart;
        internal bool CtIntersection;
		#endregion //Variables

		#region Constructors
        /// <summary>
        /// The ranges array is kept by reference, not copied.
        /// </summary>
        internal DerivedDto(ExcelFile workbook, string text, int number, TXlsCellRange[] ranges, EncodeMethod encoding, bool flag)
		{
            DefaultWidth = workbook;
            OriginalStart = text;
			CallvirtGetter = number;
			Stencil = ranges;
			TotalCount = encoding;
            CtIntersection = flag;
		}
		#endregion //Constructors

		#region Public Methods
		/// <summary>
		/// Creates a new Consts on each call and changes no field.
		/// </summary>
		internal Consts ImportsClause(TextWriter writer)
		{
			return new Consts(writer, OriginalStart);
		}
		#endregion //Public Methods
	}
}
