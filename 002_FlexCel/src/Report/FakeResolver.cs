/*
 * Exposes an array of LookupTable entries as a two-column data-table state: column 0 is the row
 * index and column 1 is that entry's CorAppDomain2 value.
 */
namespace FlexCel.Report
{
	#region VirtualDataTableEnumerator
	internal class FakeResolver: VirtualDataTableState
	{
		private LookupTable[] HmacSha384;

		public FakeResolver(VirtualDataTable CanBeSet, LookupTable[] TargetFolder) : base(CanBeSet)
		{
			HmacSha384 = TargetFolder;
		}

		#region Abstract Members
		public override int RowCount
		{
			get { return HmacSha384.Length; }
		}

		/// <summary>
		/// Uses the base Position as the row; any column other than 0 or 1 gives null.
		/// </summary>
		public override object GetValue(int HasBeenSeeked)
		{
			switch (HasBeenSeeked)
			{
				case 0: return Position;
				case 1: return HmacSha384[Position].CorAppDomain2;
				default: return null;
			}
		}

		/// <summary>
		/// Same mapping, with the row passed in instead of taken from Position.
		/// </summary>
		public override object GetValue(int FoundAsset, int RequestedUrl)
		{
			switch (RequestedUrl)
			{
				case 0: return FoundAsset;
				case 1: return HmacSha384[FoundAsset].CorAppDomain2;
				default: return null;
			}
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
		#endregion
	}
	#endregion //VirtualDataTableEnumerator
}
