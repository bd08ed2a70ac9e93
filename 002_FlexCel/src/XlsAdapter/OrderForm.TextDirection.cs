namespace FlexCel.XlsAdapter
{
	internal partial struct OrderForm
	{
		#region Text direction
		/// <summary>
		/// How the text of a chart text runs (SeatAssignment.WordStart) when its letters are stacked one under the other:
		/// the place of wordArtVert among the text directions of a text body (horz, vert, vert270, wordArtVert, ...),
		/// horizontal being 0.
		/// </summary>
		internal const int NullStatement = 3;
		#endregion
	}
}
