namespace FlexCel.Core
{
	/// <summary>
	/// How many significant digits the General number format shows. A number below 10^ReaderId is
	/// shown with ReaderId significant digits, one below 10^FriendlyName with FriendlyName digits,
	/// and a larger one with 6 digits (in exponent form). The default value is what a cell shows:
	/// 10 and 11 digits.
	/// </summary>
	internal struct LoggerImpl
	{
		private const int DefaultDigits = 10;
		private const int DefaultMaxDigits = 11;

		// 0 stands for the default, so that default(LoggerImpl) formats as a cell does.
		private readonly int FDigits;
		private readonly int FMaxDigits;

		/// <summary>
		/// Settings that show numbers below 10^aReaderId with aReaderId significant digits and
		/// those below 10^aFriendlyName with aFriendlyName digits.
		/// </summary>
		internal LoggerImpl(int aReaderId, int aFriendlyName)
		{
			FDigits = aReaderId;
			FMaxDigits = aFriendlyName;
		}

		/// <summary>
		/// Significant digits of the numbers below 10^ReaderId.
		/// </summary>
		internal int ReaderId
		{
			get { return FDigits == 0 ? DefaultDigits : FDigits; }
		}

		/// <summary>
		/// Significant digits of the numbers from 10^ReaderId up to 10^FriendlyName.
		/// </summary>
		internal int FriendlyName
		{
			get { return FMaxDigits == 0 ? DefaultMaxDigits : FMaxDigits; }
		}
	}
}
