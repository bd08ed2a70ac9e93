/*
 * Three ushorts stored together. ConstantExpr searches arrays of these and returns Detector.
 */
namespace FlexCel.Pdf
{
	internal struct GraphVizEdge
	{
		public ushort Filenames;
		public ushort SetupModeLabel;
		public ushort Detector;

		public GraphVizEdge(ushort TopExpression, ushort CodeSize, ushort AllModes)
		{
			Filenames = TopExpression;
			SetupModeLabel = CodeSize;
			Detector = AllModes;
		}
	}
}
