/*
 * Base for the entries Shopper holds. Each entry lazily takes one id from Notify.TestCount and
 * opens its object with that id.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Pdf
{
	internal abstract class StubConnection: ScopeFixture
	{
		private int AttributeInfo = -1;

		internal StubConnection()
		{
		}

		#region Public Methods
		protected void AsNumberValue(MethodExpr Anonymous, Notify AllSchedulers)
		{
			// Opens with -1 if TryFindColumn has not yet assigned the id.
			SeatQuantity.GenericUri(AllSchedulers, Anonymous, AttributeInfo);
			ScopeFixture.WriteChars(Anonymous);
		}

		protected static void AddMethodLists(MethodExpr Document, Notify DBPassword)
		{
			ScopeFixture.WrapMessage(Document);
			SeatQuantity.AddReader(Document);
		}
        #endregion

        #region Internal Methods
        internal abstract void LoadBaml(MethodExpr AvatarUrl, Notify HRefType, Handlers Diagnostics);

        /// <summary>
        /// Returns -1 when CornerRadius is true. Otherwise it assigns the id on the first call and
        /// returns that same id afterwards.
        /// </summary>
        internal virtual int TryFindColumn(MethodExpr TildeToken, Notify PrefixText, bool CornerRadius)
        {
            if (CornerRadius) return -1;
            if (AttributeInfo < 0) AttributeInfo = PrefixText.TestCount();
            return AttributeInfo;
        }

        internal virtual void CreateBlendOp(MethodExpr ImageFormats)
        {
        }
        #endregion
    }
}
