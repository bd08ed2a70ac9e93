/*
 * Produces a boolean that tells whether the evaluated text of a wrapped value is a key of the
 * ToolSorter given at creation. Instances come only from GetValues, because the constructor is
 * private.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ULongLiteral : Model3
    {
		TOneCellValue UsedRanges;
		ToolSorter AllColors;

		private ULongLiteral(string MacroValue, TOneCellValue Object, TOneCellValue Val, ToolSorter ParsingState):
			base(MacroValue, TValueType.DefinedFormat)
		{
			UsedRanges = Val;
			AllColors = ParsingState;
		}

		internal static ULongLiteral GetValues(string Name, TOneCellValue Run, TOneCellValue DataAccessFieldName, ToolSorter DateEntered)
		{
			return new ULongLiteral(Name, Run, DataAccessFieldName, DateEntered);
		}

		protected override void ProcessStream(int Parent, int IsNewLine, int DataReader, int DataComparisonException, FieldRVATable ScalarAttribute)
		{
			FieldRVATable str = new FieldRVATable();

			UsedRanges.SetProperties(Parent, IsNewLine, DataReader, DataComparisonException, str);

			// The lookup uses the evaluated text, so whether it matches depends on the
			// ToolSorter's own key comparison.
			bool found = AllColors.ContainsKey(MetaWrapper.LogInternal(str.Initobj));
			ScalarAttribute.ParentFactory = CacheEntries;
			ScalarAttribute.Initobj = found;
		}
	}
}
