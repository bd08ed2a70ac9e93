/*
 * Caches font entries by font identity and resolves the TrueType bytes for a font. FormatLong
 * loads the data, works out which requested styles the font lacks, and returns a shared entry for
 * the key. LoadSession tries, in turn, the font's own bytes, its table access, a font-data event
 * on the owner book and a font folder search, and it throws when nothing is found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace FlexCel.Pdf
{
	using FlexCel.Core;

    internal sealed class Operator : Dictionary<string, IntRect>
	{
        /// <summary>
        /// This flag is static, so once the fonts folder lookup has thrown a SecurityException, no
        /// later call in the process tries it again.
        /// </summary>
        private static bool securityException;

        public IntRect FormatLong(TUIFont f, ATransientSet ownerBook, bool main, bool caption, out TUIFontStyle remove)
        {
		    IntRect result;

            byte[] ttfData = LoadSession(f, ownerBook);
            XFixupData fontI = new XFixupData(ttfData, f.Name, caption);
            remove = TUIFontStyle.Regular;
            TUIFontStyle style = AboutDialog.EnumParamProps(fontI.Discount);
            // Styles asked for but missing from the font data are returned in remove, so a bold
            // request on a regular-only font gives Bold.
            if (f.Italic && (style & TUIFontStyle.Italic) == 0) remove |= TUIFontStyle.Italic;
            if (f.Bold && (style & TUIFontStyle.Bold) == 0) remove |= TUIFontStyle.Bold;
            
            string key = fontI.OpenIdChannel;

            // The 1 or 0 prefix keeps the entries for main and non-main use apart, even for the
            // same font.
            if (main) key = "1" + key; else key = "0" + key;

            if (TryGetValue(key, out result)) return result;

            result = new IntRect(main, fontI);
		    this[key] = result;

            return result;

        }

        private static byte[] LoadSession(TUIFont f, ATransientSet ownerBook)
        {
            byte[] ttfData = f.GetBytes();
            if (ttfData != null) return ttfData;

            if (f.SupportsTTFTables())
            {
                return XFixupData.DoCompare(delegate(uint tableid) { return f.GetTTFTable(tableid); }, f.Name);
            }

            if (ownerBook.EmitEmbedded())
            {
                GetFontDataEventArgs e = new GetFontDataEventArgs(f);
                ownerBook.OnLostFocus(e);
                if (e.Applied)
                {
                    ttfData = e.FontData;
                }
            }


            // The folder search runs only if no earlier source returned data.
            if (ttfData == null)
            {
                string fontFolder = null;
                try
                {
                    if (!securityException) fontFolder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
                }
                catch (System.Security.SecurityException)
                {
                    securityException = true;
                    fontFolder = null;
                }
                // The owner book can replace the folder found so far through its event.
                if (ownerBook.MakeArrayType())
                {
                    GetFontFolderEventArgs e = new GetFontFolderEventArgs(f, fontFolder);
                    ownerBook.HandleSee(e);
                    if (e.Applied)
                    {
                        fontFolder = e.FontPath;
                    }
                }

                // With no folder, a fixed folder is used if it exists, and otherwise a folder next
                // to the executing assembly.
                if (fontFolder == null || fontFolder.Length == 0)
                {
                    if (Directory.Exists(OrderStatus.CheckIt(TPdfToken.LinuxFontFolder))) fontFolder = OrderStatus.CheckIt(TPdfToken.LinuxFontFolder);
                    else fontFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), OrderStatus.CheckIt(TPdfToken.FontFolder));
                }

                // A trailing separator is added unless the path already ends in one or starts with
                // the AssetId token text.
                if (fontFolder != null && fontFolder.Length > 0 && !fontFolder.StartsWith(OrderStatus.CheckIt(TPdfToken.AssetId), StringComparison.Ordinal) && fontFolder[fontFolder.Length - 1] != Path.DirectorySeparatorChar) fontFolder += Path.DirectorySeparatorChar;

                ttfData = SubBarr.CheckedHandler(f, fontFolder);
            }

            if (ttfData == null) PdfMessages.ThrowException(PdfErr.ErrFontNotFound, f.Name);

            return ttfData;
        }
    }
}
