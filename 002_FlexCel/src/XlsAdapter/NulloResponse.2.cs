namespace FlexCel.XlsAdapter
{
	internal sealed partial class NulloResponse
	{
		#region Adding
		/// <summary>
		/// Adds the next XF record of the file, which takes the next XF index.
		/// </summary>
		internal void GetFoldingsAt(SimpleJson xf)
		{
			if (xf.IsStyle)
			{
				OwnIndex.Add(StyleCount);
				StyleCount++;
			}
			else
			{
				OwnIndex.Add(CellFormatCount);
				CellFormatCount++;
			}
			IsStyle.Add(xf.IsStyle);
		}
		#endregion
	}
}
