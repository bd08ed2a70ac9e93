using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Builds "data:" URIs, which carry a file (an image for example) inside the HTML that links it.
	/// </summary>
	public static class THtmlDataUri
	{
		/// <summary>
		/// Returns a data URI with the data in base 64, as in "data:image/png;base64,iVBOR...".
		/// </summary>
		/// <param name="mimeType">Mime type of the data, for example "image/png".</param>
		/// <param name="data">Data to carry.</param>
		public static string GetUriBase64(string mimeType, byte[] data)
		{
			return "data:" + mimeType + ";base64," + Convert.ToBase64String(data ?? new byte[0]);
		}
	}
}
