/*
 * Looks up a font's PDF name through one shared NullAstType under a lock, then encodes a found
 * name to bytes with CustomCodec; when no name is found it returns null.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal static class NullLogger
	{
        public static byte[] BeginCreate(TUIFont Font, string FontKey)
        {
            string nameInPdf = null;
            lock (FontCache)
            {
                nameInPdf = Fonts.WriteSpecials(FontKey, Font.Name, Font.Style);
            }
            if (nameInPdf != null) return TestOneDouble(nameInPdf);
            return null;
        }

        public static byte[] TestOneDouble(string Text)
        {
            return CustomCodec.MakeDataJoin(Text);
        }

        static NullAstType Fonts = new NullAstType();
        private static object FontCache = new object();
	}
}
