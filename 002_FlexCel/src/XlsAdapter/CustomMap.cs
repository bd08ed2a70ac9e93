/*
 * Holds a LeafChar and an optional GsaslSession array, and builds copies of itself; a null array
 * stays null in the copy.
 */
namespace FlexCel.XlsAdapter
{
	internal class CustomMap
	{
		internal GsaslSession[] InitialType = null;
		public LeafChar ScrollViewer;

		internal void GetBehaviors(CachedResource CanAccept)
		{
			// The field is passed by ref, so the helper can reassign it.
			LeafChar.HandleInclude(ref ScrollViewer, CanAccept);
			// No stream to delete.
		}

		#region IDeepCloneable Members

		internal CustomMap ClearTypeMap()
		{
			CustomMap Result =new CustomMap();
			Result.ScrollViewer = LeafChar.BindSingle(ScrollViewer);
			if (this.InitialType != null)
			{
				Result.InitialType = new GsaslSession[InitialType.Length];
				// Each copied element comes from calling SetBatchSize on the matching source
				// element.
				for (int i=0; i<InitialType.Length; i++)
				{
					Result.InitialType[i] = InitialType[i].SetBatchSize();
				}
			}
			return Result;
		}

		#endregion
	}
}
