/*
 * Holds one text-body field, and GrabChunk returns a new struct holding what PeekMessage returns
 * for the current TextProperties.
 */
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using System.Drawing.Drawing2D;
using FlexCel.Report;
using FlexCel.Pdf;
using FlexCel.Charts;
using FlexCel.Pptx;

namespace FlexCel.XlsAdapter
{
	internal struct AnchorSegment
	{
		internal AnchorSegment GrabChunk()
		{
			return new AnchorSegment() {
				TextProperties = TextProperties.PeekMessage()
			};
		}

		internal BlockSym32 TextProperties;
	}
}
