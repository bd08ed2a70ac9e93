/*
 * Holds values handed in once at construction: a workbook, a count, cell ranges, a SampleWcf2, a
 * flag and the Warnings string. ToCairoColor pairs a given TextWriter with that stored string in a
 * new MetaDataImport.
 */
namespace FlexCel.Render
{
	internal class FoldingSection
	{
		internal FlexCel.Core.ExcelFile COMMITTED;
		internal int StateBusy;
		internal FlexCel.Core.TXlsCellRange[] ShowFullPaths;
		internal SampleWcf2 QueryFailure;
		internal string Warnings;
		internal bool SearchFor;

		internal FoldingSection(FlexCel.Core.ExcelFile commitStampEnd, string ver, int runner, FlexCel.Core.TXlsCellRange[] universalTime, SampleWcf2 bsonType, bool vimData)
		{
			this.COMMITTED = commitStampEnd;
			this.Warnings = ver;
			this.StateBusy = runner;
			this.ShowFullPaths = universalTime;
			this.QueryFailure = bsonType;
			this.SearchFor = vimData;
		}


		internal MetaDataImport ToCairoColor(System.IO.TextWriter eShapeType)
		{
			return new MetaDataImport(eShapeType, Warnings);
		}
	}
}
