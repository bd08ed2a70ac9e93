using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal partial class ArraySeq_byte
	{
		#region Test
		/// <summary>
		/// Converts a stored header or footer byte array into a text string.
		/// </summary>
		/// <param name="HyperTrust">The stored bytes</param>
		/// <returns>The converted text string</returns>
		internal static string TestAddition(byte[] HyperTrust)
		{
			// Null or empty storage gives an empty string, not null.
			if (HyperTrust == null || HyperTrust.Length == 0) return string.Empty;
			long Pos;
			string FontAndModbuff;
			TRecordStrings.GetSession(true, HyperTrust, 0, false, 0, out FontAndModbuff, out Pos);

			return  FontAndModbuff;
		}
		#endregion
	}
}
