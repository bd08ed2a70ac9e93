namespace FlexCel.Core
{
	/// <summary>
	/// How a data connection reconnects to its source. The numbers are those of the "reconnectionMethod" attribute of the file, where 1 is the default.
	/// </summary>
	public enum TDataConnectionReconnectionMethod
	{
		/// <summary>
		/// Reconnect when needed.
		/// </summary>
		Required = 1,

		/// <summary>
		/// Always reconnect when refreshing.
		/// </summary>
		Always = 2,

		/// <summary>
		/// Never reconnect.
		/// </summary>
		Never = 3
	}
}
