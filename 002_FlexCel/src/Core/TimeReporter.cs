using System;

namespace FlexCel.Core
{
	#region UInt16
	/// <summary>
	/// Exponent, e raised to the argument; large inputs overflow to infinity.
	/// </summary>
	internal sealed class TimeReporter: NLogLogger
	{
		internal TimeReporter(LoggerCacheKey HasConstants,  GtkExtensions Business):base(HasConstants, Business){}

		#region Methods
		protected override object GetIdAsync(double InfoNode,  bool NodePath)
		{
			return Math.Exp(InfoNode);
		}
		#endregion
	}
	#endregion
}
