/*
 * Value struct of a ushort and two ReaderNode fields; TheService defaults to zero.
 */
using FlexCel.Core;
using FlexCel.Render;


namespace FlexCel.Pdf
{
	internal struct Dynamic
	{
		public ushort TheService;
		public ReaderNode SelectedPlugin;
		public ReaderNode ImportName;
	}
}
