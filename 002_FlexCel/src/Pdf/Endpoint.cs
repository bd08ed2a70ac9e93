using System;
using System.Text;
using System.IO;
using System.Drawing.Text;
#if (FRAMEWORK30 && !COMPACTFRAMEWORK) || WPF
using System.Linq;
#endif
using FlexCel.Core;
#if (WPF)
using PdfColor=System.Windows.Media.Color;
using FlxFontFamily=FlexCel.Render.FlexCelFontFamily;
#else
using PdfColor=System.Drawing.Color;
using FlxFontFamily=System.Drawing.FontFamily;
#endif



namespace FlexCel.Pdf
{
    internal static class Endpoint
    {
        public static byte[] GetSizes(byte[] data)
        {
            return WithCount(data, false);
        }

        public static byte[] WithCount(byte[] bytes, bool forF)
        {
            return CreateMargin(bytes, forF, 0, bytes.Length);
        }

        public static byte[] CreateMargin(byte[] bytes, bool forF, int offset, int count)
        {
            using (MemoryStream result = new MemoryStream((int)(bytes.Length * 1.2)))
            {
                byte open = (byte)ThingService.ScrollToLine(TPdfToken.OpenString)[0];
                byte close = (byte)ThingService.ScrollToLine(TPdfToken.CloseString)[0];
                byte esc = (byte)ThingService.ScrollToLine(TPdfToken.EscapeString)[0];

                if (forF) result.WriteByte(open);

                for (int i = offset; i < offset + count; i++)
                {
                    byte b = bytes[i];
                    switch (b)
                    {
                        case 0xA: result.WriteByte(esc); result.WriteByte((byte)'n'); break;
                        case 0xC: result.WriteByte(esc); result.WriteByte((byte)'f'); break;
                        case 0xD: result.WriteByte(esc); result.WriteByte((byte)'r'); break;
                        case 0x9: result.WriteByte(esc); result.WriteByte((byte)'t'); break;
                        default:
                            if (b == open || b == close || b == esc)
                                result.WriteByte(esc);
                            result.WriteByte(b);
                            break;

                    }
                }

                if (forF) result.WriteByte(close);

                return result.ToArray();
            }
        }



        private static void GetCount(SimpleSource dest, ShapeTool other, int set, int count, OpType fd, double zoom, bool end, ref double countNumber, ref double countBalance, ref double iasBalance, ref double hybridBalance, ref double hybridParam3, ref double lookupBalance, ref double exceptBalance)
        {
            if (other.FHasAlloca == null || count == 0) return;

            JsonSerializer em = fd.BlogCodeSample(other, set, count, end);
            if (em.FleurCursor.Count == 0) return;

            bool hasArray = false;
            for (int i = 0; i < em.FleurCursor.Count; i++)
            {
                Severity prf = em.FleurCursor[i];
                if (TestBool(prf.History, hybridBalance, exceptBalance))
                {
                    if (i > 0) GenKeyword(dest, hasArray);
                    hasArray = false;
                    AnyNumber(dest, prf.CurIndent, prf.History, lookupBalance, exceptBalance, iasBalance, hybridBalance, ref countNumber, ref countBalance, 0.001 * zoom);
                    iasBalance = 0;
                    hybridBalance = 0;
                    hybridParam3 = prf.CurIndent;
                    lookupBalance = prf.CurIndent;
                    exceptBalance = prf.History;
                }
                else if (ReadCol(em, i, hybridParam3))
                {
                    if (!hasArray)
                    {
                        if (i > 0) GenKeyword(dest, hasArray);
                        hasArray = true;
                        ProfileFields.CacheLongTime(dest, ThingService.ScrollToLine(TPdfToken.OpenArray));
                    }
                }
                else if (i > 0 && !hasArray)
                {
                    GenKeyword(dest, hasArray);
                }

                if (hasArray)
                {
                    double pdfsin = prf.CurIndent;
                    if (i > 0) pdfsin += em.FleurCursor[i - 1].EndConstructor;
                    ProfileFields.CacheLongTime(dest, LoggedEndpoint.DoBigTest(-(pdfsin - hybridParam3)));
                    hybridParam3 = prf.CurIndent;
                }

                ProfileFields.CacheLongTime(dest, ThingService.ScrollToLine(TPdfToken.OpenString));
                dest.PerformHome(prf.FailOnLoad);
                ProfileFields.CacheLongTime(dest, ThingService.ScrollToLine(TPdfToken.CloseString));
                iasBalance += prf.FavoriteSiteId;
                hybridBalance += prf.Overwrite;
            }

            GenKeyword(dest, hasArray);
            Severity lines = em.FleurCursor[em.FleurCursor.Count - 1];
            if (lines.ResourceUrlBox > 0 || lines.EndConstructor > 0)
                AnyNumber(dest, lines.CurIndent, lines.History, lookupBalance, exceptBalance, iasBalance, hybridBalance, ref countNumber, ref countBalance, 0.001 * zoom);


        }


        private static void GenKeyword(SimpleSource pdfsin, bool arrayOpen)
        {
            if (arrayOpen)
            {
                ProfileFields.GetLogoutUrl(pdfsin, ThingService.ScrollToLine(TPdfToken.CloseArray) + ThingService.ScrollToLine(TPdfToken.CommandTextKerningWrite));
            }
            else
            {
                ProfileFields.GetLogoutUrl(pdfsin, ThingService.ScrollToLine(TPdfToken.CommandTextWrite));
            }
        }

        private static bool TestBool(double pg, double jo, double pc)
        {
            return !(pg + jo - pc == 0);
        }

        private static bool ReadCol(JsonSerializer pe, int prft, double ro)
        {
            double saveData = pe.FleurCursor[prft].CurIndent;
            if (prft > 0) saveData += pe.FleurCursor[prft - 1].EndConstructor;
            return !(saveData - ro == 0);
        }

        private static void AnyNumber(SimpleSource ist, double tg, double pf, double bc, double hc, double hc2, double pro, ref double pain, ref double cutterro, double hsc)
        {
            double pisa = (tg + hc2 - bc) * hsc;
            double pisa2 = (pf + pro - hc) * hsc;
            ProfileFields.GetLogoutUrl(ist, LoggedEndpoint.DoBigTest(pisa) + " " + LoggedEndpoint.DoBigTest(pisa2) + " " + ThingService.ScrollToLine(TPdfToken.CommandTextMove));
            pain += pisa;
            cutterro += pisa2;
        }

        public static void GetStream(SimpleSource texte, ShapeTool fe, int set, int count, double zoom, OpType fd, ref string pics, SkipClause xy, bool end, ref double span, ref double typ)
        {
            OpType lastFd = fd;
            int lastIndex = set;
            double countNumber = 0;
            double countBalance = 0;
            double iasBalance = 0;
            double hybridBalance = 0;
            double hybridParam3 = 0;


            for (int i = 0; i <= count; i++)
            {
                OpType et = null;

                if (i < count)
                {
                    if (PTable.IListAdd(fe.FHasAlloca, i + set, lastIndex))
                    {
                        et = lastFd;
                    }
                    else et = fd.Diagnostics(PTable.HasRules(fe.FHasAlloca, i + set), 0);

                    if (et == null) et = fd;
                }

                if ((object)et != (object)lastFd)
                {
                    GetCount(texte, fe, lastIndex, set + i - lastIndex, lastFd, zoom, end, ref span, ref typ, ref countNumber, ref countBalance, ref iasBalance, ref hybridBalance, ref hybridParam3);
                    lastIndex = set + i;
                    if (et != null)
                    {
                        et.ToName(texte, zoom, ref pics);

                        if (FlexCelTrace.OtherIds && (object)et != (object)fd && !xy.ContainsKey(fd.IsEmptyTag + ";" + et.IsEmptyTag))
                        {
                            xy.Add(fd.IsEmptyTag + ";" + et.IsEmptyTag, String.Empty);
                            FlexCelTrace.TransStart(new TPdfUsedFallbackFontError(FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, fd.IsEmptyTag, et.IsEmptyTag), fd.IsEmptyTag, et.IsEmptyTag));
                        }
                        lastFd = et;
                    }
                }
            }
        }

        internal static string DoInsert(string s)
        {
            if (string.IsNullOrEmpty(s)) return "";
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] >= '!' && s[i] <= '~' && s[i] != '/' && s[i] != '(' && s[i] != ')' && s[i] != '<' && s[i] != '>' && s[i] != '[' && s[i] != ']' && s[i] != '{' && s[i] != '}' && s[i] != '/' && s[i] != '%' && s[i] != '#')
                {
                    sb.Append(s[i]);
                }
                else if (s[i] <= 255) sb.Append('#' + (((int)s[i]).ToString("X2")));
            }

            return sb.ToString();
        }
    }
}
