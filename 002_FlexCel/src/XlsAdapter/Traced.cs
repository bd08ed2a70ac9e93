/*
 * Gathers the Manager, Company and Template document properties as strings, together with the
 * "_PID_LINKBASE" custom property decoded to text.
 */
using System;
using FlexCel.Core;
using System.Text;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class Traced
	{
		public string RightParen;
		public string StateVariables;
		public string MockConfig;
		public string DivisionRole;

		internal static Traced GetParser(ExcelFile xls)
		{
			Traced bd = new Traced();

			bd.RightParen = Convert.ToString(xls.Always(TPropertyId.Manager));
			bd.StateVariables = Convert.ToString(xls.Always(TPropertyId.Company));
			bd.MockConfig = Convert.ToString(xls.Always(TPropertyId.Template));

			TDocumentCustomProperty dp = xls.QueryImpl("_PID_LINKBASE");
			bd.DivisionRole = Test1x1x2(dp);

			return bd;
		}

		/// <summary>
		/// Base64-decodes the value, trims trailing pairs of zero bytes and reads the rest as
		/// UTF-16 little-endian. For example, bytes 61 00 62 00 00 00 trim to 4 bytes and give
		/// "ab". An empty value or all-zero bytes give "".
		/// </summary>
		internal static string Test1x1x2(TDocumentCustomProperty AccessorSecond)
		{
			if (!String.IsNullOrEmpty(AccessorSecond.Value))
			{
				byte[] bytes = Convert.FromBase64String(AccessorSecond.Value);
				int size = bytes.Length;
				while (size > 1 && bytes[size - 1] == 0 && bytes[size - 2] == 0) size -= 2;
				if (size > 0) return System.Text.Encoding.Unicode.GetString(bytes, 0, size);
			}

			return "";
		}
	}
}
