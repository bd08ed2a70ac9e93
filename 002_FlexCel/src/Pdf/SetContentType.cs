/*
 * Holds an ordered array of ShapeTool candidates plus two ushort values; OnPreviewKeyUp must size
 * the array before FinalizeType fills it.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class SetContentType
	{
		internal ushort Codec;
		internal ushort NiCompiler;

		internal ShapeTool[] ChunkIsDirty;
		public void OnPreviewKeyUp(int Handlers)
		{
			ChunkIsDirty = new ShapeTool[Handlers];
		}

		public void FinalizeType(int MessageCounter, ShapeTool Opacity)
		{
			ChunkIsDirty[MessageCounter] = Opacity;
		}

		public bool WrapIntoQuotes(bool IsExpando)
		{
			// True only when asked for and Codec equals 8.
			return IsExpando && Codec == 8;
		}
	}
}
