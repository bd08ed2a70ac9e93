/*
 * Writes strings into an AddNoiseEffect output as bytes. Plain strings are encoded with
 * HintedFields, and TestRgba first appends SizeOf.RemoteUrl. GetCoClass picks between HintedFields
 * and big-endian UTF-16 with a U+FEFF mark, then passes the bytes through WithSym32.FillPolygonal
 * before writing them.
 */
using System.Text;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	internal abstract class DatabaseSchema
	{
		[Borrower]
		internal static readonly Encoding HintedFields = ScopedCulture.TableName;

		#region Ctor

		protected DatabaseSchema()
		{
		}
		#endregion

		#region Public Members
		public static void IsJsonType(AddNoiseEffect TabSize, string RequestLimit)
		{
			byte[] m = HintedFields.GetBytes(RequestLimit);
			TabSize.SetEnabled(m);
		}

		public static void TestRgba(AddNoiseEffect MainWindow, string PreviewLink)
		{
			IsJsonType(MainWindow, PreviewLink + SizeOf.RemoteUrl);
		}

		public static void GetCoClass(AddNoiseEffect Grocery, string Intent)
		{
			bool Unicode = false;
			for (int i = 0; i < Intent.Length; i++)
			{
				if (Intent[i] > 0x7f) Unicode = true;
			}
			
			MergeEnd(Grocery, Intent, Unicode, "\uFEFF");
		}

		private static void MergeEnd(AddNoiseEffect Tracking, string VisualTop, bool ServerUrl, string ReadRole)
		{
			byte[] m;
			if (ServerUrl)
			{
				// The U+FEFF mark is encoded in front of the text, so "é" becomes FE FF 00 E9.
				m = Encoding.BigEndianUnicode.GetBytes(ReadRole + VisualTop);
				
			}
			else
				m = HintedFields.GetBytes(VisualTop);

			byte[] e = WithSym32.FillPolygonal(m);
			Tracking.SetEnabled(e);
		}
		#endregion
	}
}
