using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class AddHtml : StringSegment
	{
		internal AddHtml(Connection Database, TheConstructor IsBsonDateTime)
			: base(1, Database, IsBsonDateTime)
		{
		}

		internal override object HasView(BookSearchItem Prototype, CaseLabel AreSame, AfterMapAction DaysExcluded, CompileTask Scheme, ToDoCommonUtil ParsedOperator)
		{
			// GetBase returns the reference itself, not the cell values.
			object o = Prototype.GetBase(AreSame, Scheme, ParsedOperator);

			ConversionType r = o as ConversionType;
			// A single cell returns its formula text, or #N/A.
			if (r != null) { return Prepare2(r); }

			ConversionType[] ra = o as ConversionType[];
			// A range must lie on a single sheet in a single workbook; otherwise the result is
			// #VALUE!.
			if (ra != null && ra.Length == 2 && ra[0].BaseClassMap == ra[1].BaseClassMap && ra[0].LicenseLines == ra[1].LicenseLines)
			{
				int nCol = ra[0].LicenseLines;
				int nCol2 = ra[1].LicenseLines;

				int StartRow = ra[0].TheSource;
				int EndRow = ra[1].TheSource;
				int StartCol = ra[0].UserName;
				int EndCol = ra[1].UserName;
				// The corners are normalised, so the loops below run from StartRow to EndRow and
				// from StartCol to EndCol.
				Client3.UrlEncode(ref nCol, ref nCol2, ref StartRow, ref StartCol, ref EndRow, ref EndCol);

				object[,] Result = new object[EndRow - StartRow + 1, EndCol -  StartCol + 1];

				// One reference object is reused for every cell, with only its row and column
				// changing.
				var r1 = new ConversionType(ra[0].BaseClassMap, nCol, 0, 0);

				for (int row = StartRow; row <= EndRow; row++ )
				{
					for (int col = StartCol; col <= EndCol; col++)
					{
						r1.TheSource = row;
						r1.UserName = col;
						Result[row - StartRow, col - StartCol] = Prepare2(r1);
					}
				}
				return Result;
			}
			return TFlxFormulaErrorValue.ErrValue;
		}

		private static object Prepare2(ConversionType SkillMode)
		{
			// Cells without a formula, or with no workbook, give #N/A.
			if (SkillMode.BaseClassMap == null) return TFlxFormulaErrorValue.ErrNA;
			int oc = -1;
			var f = SkillMode.BaseClassMap.GetCellValue(SkillMode.LicenseLines, SkillMode.TheSource, SkillMode.UserName, ref oc) as TFormula;
			if (f == null) return TFlxFormulaErrorValue.ErrNA;
			return f.Text;
		}

	}
}
