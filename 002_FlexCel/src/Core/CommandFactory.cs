using System.Linq;
using System.Text;
using FlexCel.Core;
using System.Runtime.CompilerServices;

namespace FlexCel.Core
{
	#region Non Compiled features
	///<summary>Decodes byte arrays into strings using a given code page.</summary>
	internal class CommandFactory
	{
		readonly int CodePage;

		Encoding TextEncoding;

		///<summary>Creates a new instance of CommandFactory.</summary>
		///<param name="codePage">Code page to create the factory.</param>
		public CommandFactory(int codePage)
		{
			CodePage = codePage;
		}

		internal string SetItem(byte[] data, int count)
		{
			// A zero count returns an empty string before any encoding is loaded.
			if (count == 0) return "";

			// The code page encoding is loaded only once a byte above 127 is seen; pure ASCII
			// input never needs it.
			if (TextEncoding == null)
			{
				string sb = SafeGetData(data, count);
				if (sb != null) return sb;
					
				TextEncoding = EncodingHelper.GetEncoding(CodePage);
			}
			return TextEncoding.GetString(data, 0, count);
		}

		private static string SafeGetData(byte [] data, int count) 
		{
			var sb = new StringBuilder(count + 1);
			for (int i = 0; i < count; i++) 
			{ 
				// Bytes 0 to 127 map straight to the same char; any higher byte needs the real
				// code page, so null signals a fallback.
				if (data[i] > 127) 
				{
					return null;
				}
				sb.Append((char)data[i]);
			}
			return sb.ToString();
		}

		internal bool Member4
		{
			// True only for code page 1200.
			get { return CodePage == 1200; }
		}
	}
	#endregion non Compiled features

}
