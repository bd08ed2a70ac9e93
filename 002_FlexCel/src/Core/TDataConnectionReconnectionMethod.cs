using System;

namespace FlexCel.Core
{
	/// <summary>
	/// When a data connection reconnects to its source.
	/// </summary>
	public enum TDataConnectionReconnectionMethod
	{
		/// <summary>
		/// When it is needed.
		/// </summary>
		Required = 1,

		/// <summary>
		/// Each time it refreshes.
		/// </summary>
		Always = 2,

		/// <summary>
		/// Never.
		/// </summary>
		Never = 3
	}
}
