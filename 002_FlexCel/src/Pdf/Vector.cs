/*
 * Static helpers that turn strings into bytes and append them to an ExitKind. Plain keywords use
 * the YyToken encoding, while GetForeignKey and GenProtoFull first pass their bytes through
 * RgbFunction.SendOk.
 */
using FlexCel.Pdf;
using System.Text;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
	[SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors")]
	internal abstract class Vector
	{
		internal static readonly Encoding YyToken = FakeTimer.IsResuming;
		protected Vector()
		{
		}

		public static void StubBundle(ExitKind mh, string s)
		{
			byte[] op = YyToken.GetBytes(s);
			mh.AppendHeader(op);
		}

		public static void GetPattern(ExitKind mh, string keyWord)
		{
			StubBundle(mh, keyWord + GlowBlendOp.InlineSwitch);
		}

		/// <summary>
		/// Any character above 127 switches the whole string to big-endian UTF-16 with a U+FEFF
		/// mark, so "é" becomes FE FF 00 E9; otherwise YyToken encodes it.
		/// </summary>
		public static void GetForeignKey(ExitKind b, string s)
		{
			bool needUnicodeSignature = false;
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] > 127) needUnicodeSignature = true;
			}

			WriteString(b, s, needUnicodeSignature, "\uFEFF");
		}

		private static void WriteString(ExitKind mh, string s, bool b, string del)
		{
			byte[] op = null;
			if (b)
			{
				op = Encoding.BigEndianUnicode.GetBytes(del + s);
			}
			else
			{
				op = YyToken.GetBytes(s);
			}

			byte[] ens = RgbFunction.SendOk(op);
			mh.AppendHeader(ens);
		}

        public static void GenProtoFull(ExitKind b, string literal, MongoUrl txt)
        {
            byte[] data = RgbFunction.SendOk(txt.GetIndent(literal));
            b.AppendHeader(data);
        }
	}
}
