/*
 * Strips trailing zero padding from a byte buffer and turns the rest into a string, either
 * decoding it as UTF-16 or passing the trimmed length to a CommandFactory.
 */
using CommandFactory = FlexCel.Core.CommandFactory;
using System.Collections.Generic;
using System.Text;

namespace FlexCel.XlsAdapter
{
	#region UpdateReason

	internal class UpdateReason
	{
		internal byte[] LastFlush;
		internal bool ExcludeRules;

		internal UpdateReason(byte[] lastFlush, bool fileUnicode)
		{
			this.LastFlush = lastFlush;
			this.ExcludeRules = fileUnicode;
		}

		internal string ScrollToEnd(FlexCel.Core.CommandFactory commandFactory)
		{
			if (ExcludeRules)
			{
				// Only whole zero byte pairs are trimmed, so a character whose high byte is zero
				// is kept; for example, 41 00 00 00 trims to 2 bytes and decodes as "A".
				int numBytes = LastFlush.Length;
				while (numBytes > 1 && LastFlush[numBytes - 1] == 0 && LastFlush[numBytes - 2] == 0) numBytes -= 2;
				if (numBytes == 0) return string.Empty;
				return Encoding.Unicode.GetString(LastFlush, 0, numBytes);
			}

			// Zero bytes are trimmed one at a time here.
			int zeroLength = LastFlush.Length;
			while (zeroLength > 0 && LastFlush[zeroLength - 1] == 0) zeroLength--;
			if (zeroLength == 0) return string.Empty;
			return commandFactory.SetItem(LastFlush, zeroLength);
		}
	}
	#endregion
	#region OpenIdLogin

	/// <summary>
	/// The properties of a property set section, by property id.
	/// </summary>
	internal sealed class OpenIdLogin : Dictionary<uint, TOleProperty>
	{

	}
	#endregion
}
