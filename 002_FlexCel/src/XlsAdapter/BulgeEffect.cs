using FlexCel.Core;


#if FRAMEWORK30
#endif

namespace FlexCel.XlsAdapter
{
	internal class BulgeEffect
	{
		internal LeafBitfield TypeIdentity;
		#region Constructors

		public BulgeEffect()
		{
			TypeIdentity = new LeafBitfield();
		}
		#endregion

		#region Functions
		internal BulgeEffect NoCallback(MvxImageCache LastEvent)
		{
			BulgeEffect a = new BulgeEffect();
			a.TypeIdentity.TypeToString(TypeIdentity, LastEvent);
			return a;
		}

		internal void VerifyHost(PlainStylizer CurrentPalette, ProdTypeB TimeAcquiring)
		{
			TypeIdentity.GetBitmap(CurrentPalette, TimeAcquiring, 0);
			return;
		}

		internal int ReadAsync()
		{
			return (int)TypeIdentity.AddedItems;
		}
		#endregion
	}
}
