/*
 * Caches font objects in a dictionary keyed by the parsed font's LastExtent and an embed flag.
 * GetVarNames gets the raw font bytes, parses them, and works out which requested styles the font
 * data itself lacks, returning these in ss. It then returns the cached Emitter for the key or
 * creates and stores a new one. GetFontData tries several sources in order: bytes from the font,
 * its TrueType tables, the document's font-data event, and finally a search of a font folder. It
 * throws if none gives data.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;
using System.Security;

#pragma warning disable 1591
namespace FlexCel.Pdf
{
    internal sealed class ToolBarSlider: Dictionary<string, Emitter>
    {
        /// <summary>
        /// Set once reading the system folder raises a security exception; it is static, so every
        /// later call skips that lookup.
        /// </summary>
        private static bool noFF = false;

        public Emitter GetVarNames(FlexCel.Core.TUIFont _font, SharpTreeView _document,  bool embed, bool subset, out FlexCel.Core.TUIFontStyle ss)
        {
            Emitter f; 

            byte[] _fontdata = GetFontData(_font, _document);

            StartOption ch = new StartOption(_fontdata, _font.Name, subset);

            ss = FlexCel.Core.TUIFontStyle.Regular;
            FlexCel.Core.TUIFontStyle realStyle = Executor.InsertReadable(ch.InnerException);
            // ss gets only the styles that are requested but absent from the font data; for
            // example, asking for bold from a font whose flags already mark bold leaves ss
            // Regular.
            if (_font.Italic && (realStyle & FlexCel.Core.TUIFontStyle.Italic) == 0)
                ss |= FlexCel.Core.TUIFontStyle.Italic;
            if (_font.Bold && (realStyle & FlexCel.Core.TUIFontStyle.Bold) == 0)
                ss |= FlexCel.Core.TUIFontStyle.Bold;
            

            string key = ch.LastExtent;
            // Embedded and non-embedded uses of the same font are cached apart by a leading "1" or
            // "0".
            if (embed)
                key = "1" + key;
            else
                key = "0" + key;

            if (TryGetValue(key, out f)) return f;

            f = new Emitter(embed, ch);
            this[key] = f;
            return f;
        }

        private static byte[] GetFontData(FlexCel.Core.TUIFont font, SharpTreeView document)
        {
            byte[] _fontdata;

            _fontdata = font.GetBytes();
            if (_fontdata != null) return _fontdata;

            if (font.SupportsTTFTables())
            {
                // Builds the font from tables fetched one by one through the delegate.
                return StartOption.ToTimeSpan(delegate(uint tablename) { return font.GetTTFTable(tablename); }, font.Name); 
            }

            if (document.FdHasFieldRVA != null)
            {
                GetFontDataEventArgs GetFontDataEvenArgs = new GetFontDataEventArgs(font);
                document.FdHasFieldRVA(document.NormalState, GetFontDataEvenArgs);
                // The event result counts only if the handler sets Applied.
                if (GetFontDataEvenArgs.Applied) { _fontdata = GetFontDataEvenArgs.FontData; }
            }

            if (_fontdata == null)
            {
                string fontfolder = null;
                try
                {
                    // The default folder is built from the system folder, then the UpDir token,
                    // then the FontFolder token.
                    if (!noFF) fontfolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
                    if (fontfolder != null) fontfolder = Path.Combine(Path.Combine(fontfolder, PersonModel.SessionEnded(TPdfToken.UpDir)), PersonModel.SessionEnded(TPdfToken.FontFolder));
                }
                catch (SecurityException)
                {
                    noFF = true;
                    fontfolder = null;
                }

                // A handler may replace the folder, including the null left after a security
                // exception.
                if (document.StreamRevision != null)
                {
                    GetFontFolderEventArgs GetFontFolderEvenArgs = new GetFontFolderEventArgs(font, fontfolder);
                    document.StreamRevision(document.NormalState, GetFontFolderEvenArgs);
                    if (GetFontFolderEvenArgs.Applied)
                    {
                        fontfolder = GetFontFolderEvenArgs.FontPath;
                    }
                }

                // With no folder yet, a Linux font folder is used if it exists; otherwise a
                // FontFolder next to the executing assembly is used.
                if (fontfolder == null || fontfolder.Length == 0)
                {
                    if (Directory.Exists(PersonModel.SessionEnded(TPdfToken.LinuxFontFolder)))
                        fontfolder = PersonModel.SessionEnded(TPdfToken.LinuxFontFolder);
                    else
                        fontfolder = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), PersonModel.SessionEnded(TPdfToken.FontFolder));
                }

                // A trailing separator is added unless the path already ends with one or starts
                // with the AssetId token.
                if (fontfolder != null && fontfolder.Length > 0 && !fontfolder.StartsWith(PersonModel.SessionEnded(TPdfToken.AssetId), StringComparison.Ordinal) && fontfolder[fontfolder.Length - 1] != Path.DirectorySeparatorChar)
                    fontfolder += Path.DirectorySeparatorChar.ToString();
                _fontdata = SimpleFactory.GetCommand(font, fontfolder);
            }

            // Every source has failed, so the font name is reported as not found.
            if (_fontdata == null) PdfMessages.ThrowException(PdfErr.ErrFontNotFound, font.Name);

            return _fontdata;
        }
    }
}
