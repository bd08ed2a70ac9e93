namespace FlexCel.Core
{
	internal sealed class DraftOrderItem: PricedOrder
	{
		internal DraftOrderItem(MyController NoConflicts, TwoEndpoint AsBsonSymbol): base(2, NoConflicts, AsBsonSymbol)
		{
		}

		internal override object FindFieldProps(BlueFunction IsSilhouette, Operator ChunkNumber, HeadResponse MinHistory, SpecialsBag AXFormats, GreenFoo ServerTimeout)
		{
			// A non-array result is replaced by a 1x1 array so SchemaChanged always gets an array.
			object[,] v = IsSilhouette.GetByLocalName(ChunkNumber, CurvesEffect.Accessibility, AXFormats, ServerTimeout) as object[,] ?? new object[1,1];

			ToolBarLabel r = ToolBarLabel.SchemaChanged(v);
			if (r == null) return TFlxFormulaErrorValue.ErrNA;

			object f = IsSilhouette.GetByLocalName(ChunkNumber, r, AXFormats, ServerTimeout);
			if (f is TFlxFormulaErrorValue) return f;
			object[,] o = f as object[,];
			if (o == null) return TFlxFormulaErrorValue.ErrNA;

			return o;
		}
	}
}
