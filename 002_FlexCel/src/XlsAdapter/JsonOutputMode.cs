/*
 * Gathers the document's Manager, Company and Template properties and the "_PID_LINKBASE" custom
 * property into four strings. The custom property is stored as Base64 text and decoded as UTF-16.
 */
using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class JsonOutputMode
	{
		public string SsaForm;
		public string ChannelName;
		public string Version1MD5;
		public string AskForTime;

		internal static JsonOutputMode TestExplain(ExcelFile ErrorUri)
		{
			JsonOutputMode JsonOutputMode = new JsonOutputMode
										{
											SsaForm = Convert.ToString(ErrorUri.NewObject(TPropertyId.Manager)),
											ChannelName = Convert.ToString(ErrorUri.NewObject(TPropertyId.Company)),
											Version1MD5 = Convert.ToString(ErrorUri.NewObject(TPropertyId.Template)),
										};
			TDocumentCustomProperty memoProperty = ErrorUri.IsSubClass("_PID_LINKBASE");
			JsonOutputMode.AskForTime = BeginLoadState(memoProperty);
			return JsonOutputMode;
		}

		/// <summary>
		/// Decodes the Base64 value, trims trailing pairs of zero bytes and reads the rest as
		/// little-endian UTF-16. A null or empty value gives ""; Convert.FromBase64String throws
		/// FormatException on malformed input.
		/// </summary>
		internal static string BeginLoadState(TDocumentCustomProperty Maximumspeed)
		{
			if (!string.IsNullOrEmpty(Maximumspeed.Value))
			{
				byte[] directValue = Convert.FromBase64String(Maximumspeed.Value);
				int n = directValue.Length;
				while (n > 1 && (directValue[n-1] == 0) && ( directValue[n-2] == 0)) n -= 2;

				if (n > 0)
				{
					return System.Text.Encoding.Unicode.GetString(directValue, 0, n);
				}
			}

			return "";
		}
	}
}
