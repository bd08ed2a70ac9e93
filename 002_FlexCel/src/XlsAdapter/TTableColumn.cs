using System;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A column of a table (tableColumn): its id, names, totals row function and label, differential
	/// formats, cell styles, calculated and totals formulas, XML mapping and extensions. The table
	/// (<see cref="TTable"/>) keeps them in its column list, the xlsx reader fills them under
	/// the plain names and the writer writes them under the hash names.
	/// </summary>
	internal class TTableColumn
	{
		#region Variables
		internal int xb98c233da6c64492ab42dd5ba2da565f;
		internal string hda2a8d49f2c94e08bc449e0f13bcde5f;
		internal string jfbb17450c0cf40ce900cd4dffae29f37;
		internal TTableTotalsFunction u19286a75788b4335885c8b9bf04eba54 = TTableTotalsFunction.laf3c3ac443684b919e04acdda1d5e43f;
		internal string a51690088bab342c3b281381499a91926;
		internal int b539e7873f77c4ded8b8b4599b97d5ee6 = -1;
		internal int l5703a03ab333474ab30e7c5b949cf245 = -1;
		internal int u676629246b084504957e93df98028b53 = -1;
		internal int w39225417b8ae4b47830704935bca6df3 = -1;
		internal string z45f2a4b312b7428bb4b814da69fe4018;
		internal string r08ce931fd411416fa7ec1fbc5c6eb646;
		internal string n93c11c3bc09240eca86026d6e83b00d8;
		/// <summary>The calculated column formula, parsed.</summary>
		internal NanoContainer f1b5630b246034890a4acfc0f36bfa92b;
		/// <summary>The totals row formula, parsed.</summary>
		internal NanoContainer v26d021ed5969497ab17ef6de1f225b43;
		/// <summary>The calculated column formula of a table definition, as text until the workbook parses it (<see cref="bd4351cd192d5458abf7c9e0d0251c557"/>).</summary>
		internal TTableFormula? h6f1df1dbb05a44a29efb4d710bd29ff2 = null;
		/// <summary>The totals row formula of a table definition, as text until the workbook parses it.</summary>
		internal TTableFormula? z48c11c5ac6ab45acb9c2acdd092d4185 = null;
		/// <summary>The xmlColumnPr element.</summary>
		internal ArraySeq n65c565bda68f4059b39951e062e625c7;
		/// <summary>The extLst element.</summary>
		internal TKeptXmlElementList ef94efcad242141c1ac97d20155e2ff30;
		#endregion

		#region Names the xlsx reader uses
		internal ref int Id => ref xb98c233da6c64492ab42dd5ba2da565f;
		internal ref string UniqueName => ref hda2a8d49f2c94e08bc449e0f13bcde5f;
		internal ref string Name => ref jfbb17450c0cf40ce900cd4dffae29f37;
		internal ref TTableTotalsFunction TotalsRowFunction => ref u19286a75788b4335885c8b9bf04eba54;
		internal ref string TotalsRowLabel => ref a51690088bab342c3b281381499a91926;
		internal ref int QueryTableFieldId => ref b539e7873f77c4ded8b8b4599b97d5ee6;
		internal ref int HeaderRowDxfId => ref l5703a03ab333474ab30e7c5b949cf245;
		internal ref int DataDxfId => ref u676629246b084504957e93df98028b53;
		internal ref int TotalsRowDxfId => ref w39225417b8ae4b47830704935bca6df3;
		internal ref string HeaderRowCellStyle => ref z45f2a4b312b7428bb4b814da69fe4018;
		internal ref string DataCellStyle => ref r08ce931fd411416fa7ec1fbc5c6eb646;
		internal ref string TotalsRowCellStyle => ref n93c11c3bc09240eca86026d6e83b00d8;
		internal ref NanoContainer CalculatedColumnFormula => ref f1b5630b246034890a4acfc0f36bfa92b;
		internal ref NanoContainer TotalsRowFormula => ref v26d021ed5969497ab17ef6de1f225b43;
		internal ref ArraySeq XmlColumnPr => ref n65c565bda68f4059b39951e062e625c7;
		internal ref TKeptXmlElementList ExtensionList => ref ef94efcad242141c1ac97d20155e2ff30;
		#endregion

		#region Copy
		/// <summary>
		/// A copy of the column for a table copied by rowOffset rows and colOffset columns from
		/// sourceRange: the formulas are moved with it, the differential formats are those the
		/// context gives back for the source's (the query table field id stays), the XML mapping and
		/// extensions are copied.
		/// </summary>
		internal TTableColumn v2c27438b315d4d02b1a7c8f5525c1450(TCopyContext context, int rowOffset, int colOffset, TXlsCellRange sourceRange, bool withCells)
		{
			TTableColumn result = (TTableColumn)MemberwiseClone();
			if (context == null)
			{
				result.f1b5630b246034890a4acfc0f36bfa92b = null;
				result.v26d021ed5969497ab17ef6de1f225b43 = null;
				return result;
			}

			if (f1b5630b246034890a4acfc0f36bfa92b != null) result.f1b5630b246034890a4acfc0f36bfa92b = f1b5630b246034890a4acfc0f36bfa92b.Reshow(context, rowOffset, colOffset, sourceRange);
			if (v26d021ed5969497ab17ef6de1f225b43 != null) result.v26d021ed5969497ab17ef6de1f225b43 = v26d021ed5969497ab17ef6de1f225b43.Reshow(context, rowOffset, colOffset, sourceRange);
			if (n65c565bda68f4059b39951e062e625c7 != null) result.n65c565bda68f4059b39951e062e625c7 = n65c565bda68f4059b39951e062e625c7.Duplicate();
			result.ef94efcad242141c1ac97d20155e2ff30 = TKeptXmlElementList.GetRootScope(ef94efcad242141c1ac97d20155e2ff30);

			result.l5703a03ab333474ab30e7c5b949cf245 = context.Test2x2x0(l5703a03ab333474ab30e7c5b949cf245);
			result.u676629246b084504957e93df98028b53 = context.Test2x2x0(u676629246b084504957e93df98028b53);
			result.w39225417b8ae4b47830704935bca6df3 = context.Test2x2x0(w39225417b8ae4b47830704935bca6df3);
			return result;
		}
		#endregion

		#region Formulas
		/// <summary>
		/// Brings the references of the formulas up to date with the context (a sheet copied or moved).
		/// </summary>
		internal void hcbc68951f3804cb3b69b43104660f812(TCopyContext context)
		{
			if (f1b5630b246034890a4acfc0f36bfa92b != null) f1b5630b246034890a4acfc0f36bfa92b.SetBoundary(context);
			if (v26d021ed5969497ab17ef6de1f225b43 != null) v26d021ed5969497ab17ef6de1f225b43.SetBoundary(context);
		}

		/// <summary>
		/// Cells inserted or deleted in the sheet: the column formulas refer to the table by its
		/// structured references, which the table range (moved by the table) keeps right, so nothing
		/// in the column changes, as in the other copy of this class (QValueList.TDivEx).
		/// </summary>
		internal void o61875d3b66ab498a9818772b2c5ca75a(TXlsCellRange cellRange, int rowCount, int colCount, TCopyContext context)
		{
		}

		/// <summary>
		/// Hands the formulas to the target that collects what they use (names, external references).
		/// </summary>
		internal void r45c861fedd174cd69a2f99113798e772(TNameUsageMap target)
		{
			if (f1b5630b246034890a4acfc0f36bfa92b != null) f1b5630b246034890a4acfc0f36bfa92b.SetAlias(target);
			if (v26d021ed5969497ab17ef6de1f225b43 != null) v26d021ed5969497ab17ef6de1f225b43.SetAlias(target);
		}

		/// <summary>
		/// A table renamed from oldName to newName: the formulas that refer to it follow.
		/// </summary>
		internal void k98fc243687dd4b04995aa9d4bb222724(string oldName, string newName)
		{
			if (f1b5630b246034890a4acfc0f36bfa92b != null) f1b5630b246034890a4acfc0f36bfa92b.RemoveHead(oldName, newName);
			if (v26d021ed5969497ab17ef6de1f225b43 != null) v26d021ed5969497ab17ef6de1f225b43.RemoveHead(oldName, newName);
		}

		/// <summary>
		/// Parses the formula texts a table definition gave (<see cref="h6f1df1dbb05a44a29efb4d710bd29ff2"/>,
		/// <see cref="z48c11c5ac6ab45acb9c2acdd092d4185"/>) on the sheet of the table, once the table is in
		/// the workbook, and drops the texts so that they are parsed once.
		/// </summary>
		internal void bd4351cd192d5458abf7c9e0d0251c557(ExcelFile xls, TTable table)
		{
			if (!h6f1df1dbb05a44a29efb4d710bd29ff2.HasValue && !z48c11c5ac6ab45acb9c2acdd092d4185.HasValue) return;
			int sheet = xls.GetSheetIndexFromID(table.Uid);
			if (z48c11c5ac6ab45acb9c2acdd092d4185.HasValue)
			{
				v26d021ed5969497ab17ef6de1f225b43 = ParseFormula(xls, sheet, z48c11c5ac6ab45acb9c2acdd092d4185.Value);
				z48c11c5ac6ab45acb9c2acdd092d4185 = null;
			}
			if (h6f1df1dbb05a44a29efb4d710bd29ff2.HasValue)
			{
				f1b5630b246034890a4acfc0f36bfa92b = ParseFormula(xls, sheet, h6f1df1dbb05a44a29efb4d710bd29ff2.Value);
				h6f1df1dbb05a44a29efb4d710bd29ff2 = null;
			}
		}

		private static NanoContainer ParseFormula(ExcelFile xls, int sheet, TTableFormula formula)
		{
			FlexCel.Core.TFormulaParser parser = new FlexCel.Core.TFormulaParser(xls, true, sheet, true, formula.Formula, FlexCel.Core.TParseErrorMode.RaiseUnlessRecovering);
			parser.Parse();
			return new NanoContainer(parser.GetParsedTokens(), formula.IsArray);
		}
		#endregion
	}
}
