/*
 * Holds two strings and two string arrays passed to the constructor; each read-only property
 * returns one of them as stored, and the arrays are returned by reference.
 */
namespace FlexCel.Report
{
	internal class AnyPattern
	{
		private string OrderDao, FlickrKey;
		private string[] Hanao, BetweenUnary;

		/// <summary>
		/// Arguments map in order to OptionalList, FamilyName, AllModes and NativeColor.
		/// </summary>
		public AnyPattern(string aHeaderFontName, string aHeaderName, string[] aHeaderFontStyle, string[] aExtra) 
		{
			OrderDao = aHeaderFontName;
			FlickrKey = aHeaderName;
			Hanao = aHeaderFontStyle;
			BetweenUnary = aExtra;
		}

		public string[] AllModes
		{
			get
			{
				return Hanao;
			}
		}

		public string[] NativeColor
		{
			get
			{
				return BetweenUnary;
			}
		}

		public string OptionalList
		{
			get
			{
				return OrderDao;
			}
		}

		public string FamilyName
		{
			get
			{
				return FlickrKey;
			}
		}
	}
}
