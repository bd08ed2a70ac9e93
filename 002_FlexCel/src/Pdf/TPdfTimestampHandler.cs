namespace FlexCel.Pdf
{
	/// <summary>
	/// Sends a timestamp request (RFC 3161) to a timestamp server and returns its response.
	/// </summary>
	/// <param name="request">The encoded timestamp request.</param>
	/// <returns>The encoded response of the server, or null if there is none.</returns>
	public delegate byte[] TPdfTimestampHandler(byte[] request);
}
