/*
 * Caches one SpecialType per font, keyed by a flag digit plus an identifier that UlongParser
 * derives from the font data. OnSizeChanged gets the font bytes through NestedParens, which tries
 * three sources in order. The first is the font's own TTF tables. The second is a font-data event.
 * The third is a search of a font folder: by default Assets\Fonts under the installed package,
 * which an event can replace. OnSizeChanged also reports, through ClientSample, the bold or italic
 * styles that were requested but are missing from the data. Reverse normalizes a
 * semicolon-separated folder list.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Pdf
{
    internal sealed class CecilPdbAddin : Dictionary<string, SpecialType>
    {

        public SpecialType OnSizeChanged(TUIFont Exhaust, ServerThread NewItems, bool TimeReporter, TPdfType ToAbsolute, out TUIFontStyle ClientSample)
        {
            SpecialType Result;
            // The font data is loaded and parsed before the cache is checked, so this work runs
            // even when the key is already cached.
            var Temp = new UlongParser(new EmittedEvent(NestedParens(Exhaust, NewItems)), Exhaust.Name);

            // ClientSample holds only the styles the caller asked for that the font data lacks.
            // For example, asking for Bold when the data reports Regular gives Bold, but asking
            // for Bold when the data is already Bold gives Regular.
            ClientSample = TUIFontStyle.Regular;
            TUIFontStyle TestStyle = PopupBehavior.QSharpData(Temp.ByteArray);
            if (Exhaust.Italic && (TestStyle & TUIFontStyle.Italic) == 0)
                ClientSample |= TUIFontStyle.Italic;

            if (Exhaust.Bold && (TestStyle & TUIFontStyle.Bold) == 0)
                ClientSample |= TUIFontStyle.Bold;

            string Key = Temp.TimesTriggered;
            // The prefix keeps separate entries for the same font with TimeReporter true and
            // false. SpecialType creates its FOrdinal map only when that flag is true.
            if (TimeReporter)
                Key = "1" + Key;
            else
                Key = "0" + Key;

            // On a cache hit, ToAbsolute is ignored, and the entry keeps the TPdfType it was
            // created with.
            if (this.TryGetValue(Key, out Result))
                return Result;

            Result = new SpecialType(TimeReporter, Temp, ToAbsolute);
            this[Key] = Result;
            return Result;
        }

        private static Shortcut NestedParens(TUIFont LogFactory, ServerThread Bodytype)
        {

            if (LogFactory.SupportsTTFTables())
                return UlongParser.TestMapGuid((uint TableTag) => LogFactory.GetTTFTable(TableTag), LogFactory.Name);

            if (Bodytype.ChangeTheme())
            {
                GetFontDataEventArgs e = new GetFontDataEventArgs(LogFactory);
                Bodytype.UpdateSeats(e);
                // The handler's data is used only when it sets Applied; otherwise the folder
                // search below runs.
                if (e.Applied)
                {
                    return new Shortcut(e.FontData);
                }
            }

            string FontLib = Path.Combine(Windows.ApplicationModel.Package.Current.InstalledLocation.Path, "Assets\\Fonts");

            if (Bodytype.WithAnnotation())
            {
                GetFontFolderEventArgs e = new GetFontFolderEventArgs(LogFactory, FontLib);
                Bodytype.NonJson(e);
                if (e.Applied)
                {
                    FontLib = e.FontPath;
                }
            }

            Shortcut Result = ScriptPipeline.IsDynamic(LogFactory, FontLib, Bodytype.MovedItems);

            // A result whose PackingJsFile is zero counts as not found and throws ErrFontNotFound
            // with the font name.
            if (Result.PackingJsFile == 0)
                PdfMessages.ThrowException(PdfErr.ErrFontNotFound, LogFactory.Name);

            return Result;
        }


        /// <summary>
        /// Drops empty entries and adds a trailing directory separator to each entry that lacks
        /// one, except entries starting with the AssetId token string. For example, with neither
        /// entry starting with that token, "C:\Fonts;D:\X\;" becomes "C:\Fonts\;D:\X\".
        /// </summary>
        private static string Reverse(string AsObjectId)
        {
            System.Text.StringBuilder Result = new System.Text.StringBuilder();

            string[] Folders = AsObjectId.Split(';');

            bool First = true;

            foreach (string FolderName in Folders)
            {
                if (String.IsNullOrEmpty(FolderName))
                    continue; //Semicolon as last char.


                if (!First)
                    Result.Append(";");

                First = false;
                Result.Append(FolderName);
                if (!FolderName.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal))
                {
                    // Indexing the last character is valid because empty entries were skipped
                    // above.
                    if (FolderName[FolderName.Length - 1] != Path.DirectorySeparatorChar)
                        Result.Append(Path.DirectorySeparatorChar);
                }
            }


            return Result.ToString();
        }



    }
}
