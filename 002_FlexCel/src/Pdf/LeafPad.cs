/*
 * Holds four integer values and formats them as one space-separated line, each value rescaled to
 * units of one thousandth of a given size.
 */
using System.Globalization;

namespace FlexCel.Pdf
{
	#region Private Structs
	internal struct LeafPad
	{
		internal int TheNode;
		internal int JsonpItem;
		internal int SiteUrl;
		internal int UseCookies;

		internal LeafPad(int OrderReference, int RandomGuid, int DeleteLayer, int MediaPath)
		{
			TheNode = OrderReference;
			SiteUrl = DeleteLayer;
			JsonpItem = RandomGuid;
			UseCookies = MediaPath;
		}

		/// <summary>
		/// Multiplying by 1000.0 makes the division floating point, and the cast truncates toward
		/// zero. For example, 250 with size 2048 gives 122. The invariant culture keeps the digits
		/// free of locale formatting.
		/// </summary>
		internal string OnNavigatedTo(int AddressLine1)
		{
			return ((int)(TheNode * 1000.0 / AddressLine1)).ToString(CultureInfo.InvariantCulture) + " " +
				((int)(JsonpItem * 1000.0 / AddressLine1)).ToString(CultureInfo.InvariantCulture) + " " +
				((int)(SiteUrl * 1000.0 / AddressLine1)).ToString(CultureInfo.InvariantCulture) + " " +
				((int)(UseCookies * 1000.0 / AddressLine1)).ToString(CultureInfo.InvariantCulture);
		}
	}
	#endregion
}
