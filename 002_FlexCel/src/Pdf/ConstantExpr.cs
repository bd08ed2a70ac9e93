/*
 * Maps a ushort key to the Detector of the GraphVizEdge that Array.BinarySearch finds with the
 * FirstEventId comparer, or to 0 when there is no match.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ConstantExpr: ShortConstant
	{
		private GraphVizEdge[] Deserialize;

		internal void CreateAsync(int IndexCount)
		{
			Deserialize = new GraphVizEdge[IndexCount];
		}

		internal void RunTask(int AffectedEntity, ushort Studio, ushort VisualTop, ushort BaseText)
		{
			Deserialize[AffectedEntity] = new GraphVizEdge(Studio, VisualTop, BaseText);
		}

		internal override ushort VisitAccessor(ushort CommitCalled)
		{
			GraphVizEdge gr = new GraphVizEdge(CommitCalled, CommitCalled, 0);

			// Deserialize must be sorted as that comparer expects. The probe carries the key in
			// both of its first two fields.
			int Pos = Array.BinarySearch(Deserialize, gr, SomeEndpoint.FirstEventId);
			if (Pos < 0) return 0;
			return Deserialize[Pos].Detector;
		}
	}
}
