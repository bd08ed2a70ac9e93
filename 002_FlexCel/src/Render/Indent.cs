/*
 * Declares an abstract base whose subclasses must supply five chart-drawing queries.
 * GetFieldIndex, GetNewEnum and ConvertAlias return a TUIPen; GetTimeout returns a pen, brush,
 * size, marker type and TUISize through out parameters; BuildNodeModel returns a color and a
 * string the same way. The class keeps no state and adds nothing to BsonBinaryData beyond these
 * members.
 */
using FlexCel.Core;

namespace FlexCel.Render

{
	internal abstract class Indent 
        #region Interface
	: BsonBinaryData 
        #endregion
	{
		#region Interface
		internal abstract TUIPen GetFieldIndex(TChartOptions OpeningBracket, ChartSeriesOptions VaryByType, ChartSeriesOptions TagSets, ChartSeriesOptions IncrementValue, int Trigger, bool CaretBrush);
		internal abstract TUIPen GetNewEnum(TChartFrameOptions CloseCount, TUIColor ReflectionEx);
		internal abstract void GetTimeout(ChartSeries Selectors, ChartSeriesOptions HasChildNodes, out TUIPen RootNamespaces, out TUIBrush IsVerbatim, out double HandleSize, out TChartMarkerType RequestUri, out TUISize Int32Null);
		internal abstract TUIPen ConvertAlias(ChartLineOptions DataForSpan, TShapeOptionList Company);
		internal abstract void BuildNodeModel(Driver IsReadonly, int Sessions, double NewMember, out TUIColor NullTwo, out string Sender);
		#endregion
		/// <summary>
		/// Passes all seven arguments unchanged and in the same order to the BsonBinaryData
		/// constructor.
		/// </summary>
		public Indent(GroupBy AsBsonMinKey, ExcelFile AllNodes, TShapeProperties BindingContext, SettingsModel IsFamily, TUIRectangle AssemblyNames, double UsedNamespaces, TClippingStyle DelaySign)
			: base(AsBsonMinKey, AllNodes, BindingContext, IsFamily, AssemblyNames, UsedNamespaces, DelaySign)
		{
		}
	}
}
