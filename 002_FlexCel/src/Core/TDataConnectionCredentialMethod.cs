using System;

namespace FlexCel.Core
{
	/// <summary>
	/// How a data connection logs in to its source.
	/// </summary>
	public enum TDataConnectionCredentialMethod
	{
		/// <summary>
		/// With the credentials of the user (integrated security).
		/// </summary>
		Integrated = 0,

		/// <summary>
		/// With no credentials.
		/// </summary>
		None = 1,

		/// <summary>
		/// With credentials kept in the connection.
		/// </summary>
		Stored = 2,

		/// <summary>
		/// Asking the user.
		/// </summary>
		Prompt = 3
	}
}
