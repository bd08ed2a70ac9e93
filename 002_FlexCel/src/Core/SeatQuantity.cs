/*
 * A value whose four fields are set once in the constructor: two bytes, each paired with a
 * GuidList.
 */
namespace FlexCel.Core
{
	internal struct SeatQuantity
	{
		public readonly byte Function;
        public readonly GuidList CaseLabelRole;
		public readonly byte UseFullRange;
		public readonly GuidList ExpiryDate;

		public SeatQuantity(byte DispatchIntent, GuidList Boolean2, byte HasErrors, GuidList FormValues)
		{
            Function = DispatchIntent;
			CaseLabelRole = Boolean2;
            UseFullRange = HasErrors;
			ExpiryDate = FormValues;
		}

        /// <summary>
        /// A preset with both bytes 0, GuidList.CookieName and GuidList.IndexHint. The field itself
        /// is not readonly.
        /// </summary>
        public static SeatQuantity ValidPassword = new SeatQuantity(0, GuidList.CookieName, 0, GuidList.IndexHint);
	}
}
