namespace FlexCel.XlsAdapter
{
	#region Using Directives

	#endregion //Using Directives

	internal class TSupBookList:TRecordListBase<TSupBookRecord>
	{
		/// <summary>
		/// Returns the sum of TotalStreamSize over all items, so each item's external names are
		/// included; summed as long (the base sums in int). The list's byte size
		/// (e279926d871864f6eb4fb720e18169eed) reads it.
		/// </summary>
		internal override long snapshot
		{
			get 
			{
				long r = 0;
				for (int j = 0; j < this.h3afd4e0c73584368a0ef42f3ce351f21; j++)
				{
					r += this[j].TotalStreamSize();
				}
				return r;
			}
		}
	}
}
