using System;

namespace FlexCel.Core
{
	#region UInt16
	/// <summary>
	/// Sign of a number, returned as a double: -1, 0 or 1. NaN makes Math.Sign throw.
	/// </summary>
	internal sealed class ProxyGenerator: NLogLogger
	{
		internal ProxyGenerator(LoggerCacheKey Label,  GtkExtensions Verbose):base(Label, Verbose){}

		#region Methods
		protected override object GetIdAsync(double WhereRight,  bool ScriptConnection)
		{
			return (double)Math.Sign(WhereRight);
		}
		#endregion
	}
	#endregion
}
