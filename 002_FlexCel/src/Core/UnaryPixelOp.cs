using System;
using System.Web;

namespace FlexCel.Core
{
	#region UInt16
	/// <summary>
	/// Absolute value of a single number.
	/// </summary>
	internal sealed class UnaryPixelOp: NLogLogger
	{
		internal UnaryPixelOp(LoggerCacheKey GetSource,  GtkExtensions HasValue):base(GetSource, HasValue){}

		#region Methods
		protected override object GetIdAsync(double Calendar,  bool TimezoneId)
		{
			return Math.Abs(Calendar);
		}
		#endregion
	}
	#endregion
}
