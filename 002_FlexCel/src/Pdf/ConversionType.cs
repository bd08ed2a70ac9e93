/*
 * A range of consecutive object ids: StorageKey is the first id and AnalyzedField the count, so
 * (40,3) means 40, 41, 42.
 */
namespace FlexCel.Pdf
{
	#region RowInfo
	internal struct ConversionType
	{
		public readonly int StorageKey;
		public readonly int AnalyzedField;

		public ConversionType(int IdProperty, int CompletedTask)
		{
			StorageKey = IdProperty;
			AnalyzedField = CompletedTask;
		}
	}
	#endregion
}
