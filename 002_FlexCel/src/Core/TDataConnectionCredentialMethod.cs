namespace FlexCel.Core
{
	/// <summary>
	/// How a data connection authenticates with its source.
	/// </summary>
	public enum TDataConnectionCredentialMethod
	{
		/// <summary>
		/// Integrated authentication. This is the default.
		/// </summary>
		Integrated = 0,

		/// <summary>
		/// No credentials are used.
		/// </summary>
		None = 1,

		/// <summary>
		/// Stored credentials are used.
		/// </summary>
		Stored = 2,

		/// <summary>
		/// The user is asked for credentials.
		/// </summary>
		Prompt = 3
	}
}
