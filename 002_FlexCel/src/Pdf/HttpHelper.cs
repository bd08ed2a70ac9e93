/*
 * Holds four integer counts and formats them as a space-separated line, each scaled to thousandths
 * of a unit given in RealPateBytes.
 */
namespace FlexCel.Pdf
{
	/// <summary>
	/// To represent operator counts
	/// </summary>
	internal struct HttpHelper
	{
		internal int Exists;
		internal int TabSize;
		internal int CheckRed;
		internal int HttpErrorMask;
		internal HttpHelper(int MaxIndex, int CurrentHost, int Operator2, int Operator3)
		{
			this.Exists = MaxIndex;
			this.CheckRed = Operator2;
			this.TabSize = CurrentHost;
			this.HttpErrorMask = Operator3;
		}

		internal string SetWithBuffer(int RealPateBytes)
		{
			// Integer division truncates: Exists 500 with RealPateBytes 2048 gives 500000/2048 =
			// 244. A zero divisor throws, and a count above about 2.1 million overflows before the
			// division.
			return (Exists * 1000 / RealPateBytes).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " +
				(TabSize * 1000 / RealPateBytes).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + 
				(CheckRed * 1000 / RealPateBytes).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + 
				(HttpErrorMask * 1000 / RealPateBytes).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
