/*
 * Dictionary of CustomerDTO objects keyed by the font data's Tagger, prefixed by the subset flag,
 * so that requests which resolve to the same font share one entry. WriteRegex obtains raw font
 * data from one of three sources. Fonts that can supply TTF tables themselves are read that way
 * and cached process-wide under a lock. Otherwise an event handler may supply the data, and if it
 * does not, the font is searched for on disk. Static flags remember a SecurityException from a
 * folder lookup so that later calls skip that lookup.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.Pdf
{
    /// <summary>
    /// Caches all generated fonts, so we don't create more than one font definintion if not necessary.
    /// </summary>
    internal sealed class EndpointModel : System.Collections.Generic.Dictionary<string, CustomerDTO>
    {
        /// <summary>
        /// Static, so once the Fonts folder lookup fails with a SecurityException, every later call
        /// skips it.
        /// </summary>
        private static bool SpeechKey = false;
        /// <summary>
        /// Endpoint collects each style bit the caller requested that the font's own flags
        /// (HasNext) do not report. The key starts with "1" for subset and "0" otherwise, so a
        /// Tagger of "X" gives "1X" or "0X", and the two modes never share an entry.
        /// </summary>
        public CustomerDTO CopyDatabase(TUIFont OriginalString, VariableSlot NotifyChange, bool ByKeyword, TPdfType RotationX, out TUIFontStyle Endpoint)
        {
            TextAnchorNode Chunk = new TextAnchorNode(new DateAuto(WriteRegex(OriginalString, NotifyChange)), OriginalString.Name);
            Endpoint = TUIFontStyle.Regular;
            TUIFontStyle Italic = BasicBehavior.SetIndexSize(Chunk.HasNext);
            if (OriginalString.Italic && ((Italic & TUIFontStyle.Italic) == 0)) Endpoint |= TUIFontStyle.Italic;
            if (OriginalString.Bold && ((Italic & TUIFontStyle.Bold) == 0)) Endpoint |= TUIFontStyle.Bold;

            string ConcurrentQueue2 = Chunk.Tagger;

            if (ByKeyword)
            {
                ConcurrentQueue2 = "1" + ConcurrentQueue2;
            }
            else
            {
                ConcurrentQueue2 = "0" + ConcurrentQueue2;
            }

            CustomerDTO Trigger1;
            if (TryGetValue(ConcurrentQueue2, out Trigger1))
            {
                return Trigger1;
            }

            Trigger1 = new CustomerDTO(ByKeyword, Chunk, RotationX);
            base[ConcurrentQueue2] = Trigger1;

            return Trigger1;
        }

        /// <summary>
        /// Adds two characters, one for bold and one for italic, so the same name in different
        /// styles is cached separately.
        /// </summary>
        private static string TestIPv4(string IsShutdown, TUIFontStyle IntValue)
        {
            string Value = IsShutdown;

            if ((IntValue & TUIFontStyle.Bold) != 0)
                Value += "\x0001";
            else
                Value += "\x0000";

            if ((IntValue & TUIFontStyle.Italic) != 0)
                Value += "\x0001";
            else
                Value += "\x0000";


            return Value;
        }

        private static bool FdHasFieldRVA = false;
        /// <summary>
        /// Static cache shared across all instances and threads. It is read and written only inside
        /// the lock on ExactMatch.
        /// </summary>
        private static Dictionary<string, BoolParser> OtherEntries = new Dictionary<string, BoolParser>();

        private static readonly object ExactMatch = new Object();

        private static BoolParser WriteRegex(TUIFont Sessions, VariableSlot ReflectionEx)
        {
            // The TTF-table path is skipped when the configuration forces reading fonts from disk.
            if (Sessions.SupportsTTFTables() && !FlexCelConfig.ForcePdfFontsFromDisk)
            {
                string MultiCallback = TestIPv4(Sessions.Name, Sessions.Style);

                lock (EndpointModel.ExactMatch)
                {
                    BoolParser UnselectedFields;
                    //We only store the data once, because when generating the same pdf file twice, we don't want to get new embedded fonts.
                    if (OtherEntries.TryGetValue(MultiCallback, out UnselectedFields)) return UnselectedFields;

                    UnselectedFields = TextAnchorNode.GetReadPoint(delegate (uint AnchorInPolyfillMode)
                    {
                        return Sessions.GetTTFTable(AnchorInPolyfillMode);
                    }, Sessions.Name);

                    // The whole cache is cleared instead of one entry being removed. With a limit
                    // of 10 it can hold 11 entries, and the next miss empties it and stores one.
                    if (OtherEntries.Count > FlexCelConfig.MaxFontsToCache)
                        OtherEntries.Clear();
                    OtherEntries.Add(MultiCallback, UnselectedFields);
                    return UnselectedFields;
                }
            }

            // When the handler does not set Applied, the search falls through to the disk folders.
            if (ReflectionEx.ToServiceXml())
            {
                GetFontDataEventArgs e = new GetFontDataEventArgs(Sessions);

                ReflectionEx.Exists(e);
                if (e.Applied) return new BoolParser(e.FontData);
            }

            string FontPath = null;


            //The font is searched first in the system folder, then in the user font folder, and if not found, in the application folder.

            //This is for system fonts
            try
            {
                string FontFolder = null;
                if (!SpeechKey) FontFolder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
                if (FontFolder != null && System.IO.Directory.Exists(FontFolder)) FontPath = FontFolder; //Some times the folder does not exist.
            }
            catch (System.Security.SecurityException)
            {
                SpeechKey = true;
                FontPath = null;
            }

            //This is for user fonts
            try
            {
                string FontFolder2 = null;
                if (!FdHasFieldRVA)
                {
                    // User fonts are looked for under a subfolder of local application data, and
                    // found folders are joined to any system folder with ";".
                    FontFolder2 = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    if (FontFolder2 != null && FontFolder2.Length > 0)
                        FontFolder2 = System.IO.Path.Combine(FontFolder2, CommandBinder.GetAccessToken(TPdfToken.UserFontFolder));
                }

                if (FontFolder2 != null && System.IO.Directory.Exists(FontFolder2))
                {
                    if (string.IsNullOrEmpty(FontPath)) FontPath = FontFolder2;
                    else FontPath += ";" + FontFolder2;
                }
            }
            catch (System.Security.SecurityException)
            {
                FdHasFieldRVA = true;
            }

            // A handler may replace the whole ";"-separated path list.
            if (ReflectionEx.ForMode())
            {
                GetFontFolderEventArgs e = new GetFontFolderEventArgs(Sessions, FontPath);
                ReflectionEx.Resize(e);
                if (e.Applied) FontPath = e.FontPath;
            }

            // Used only when no folder was found or the handler cleared the path. It prefers the
            // Linux folder and otherwise uses a folder next to the assembly from NumberComplex.
            if (string.IsNullOrEmpty(FontPath))
            {
                FontPath = System.IO.Directory.Exists(CommandBinder.GetAccessToken(TPdfToken.LinuxFontFolder)) ?
                    CommandBinder.GetAccessToken(TPdfToken.LinuxFontFolder) :
                    System.IO.Path.Combine(System.IO.Path.GetDirectoryName(FieldBinder.NumberComplex().Location), CommandBinder.GetAccessToken(TPdfToken.FontFolder));
            }

            //ensure folder ends with "\" or that is an URL.
            if (!string.IsNullOrEmpty(FontPath) && !FontPath.StartsWith(CommandBinder.GetAccessToken(TPdfToken.AssetId), System.StringComparison.Ordinal)
                && FontPath[FontPath.Length - 1] != System.IO.Path.DirectorySeparatorChar)
            {
                // The check only looks at the last character of the whole list, so TestInsert
                // rebuilds each entry on its own.
                FontPath = TestInsert(FontPath);
            }

            // A KeyType of zero means nothing was found, and an error naming the font is thrown.
            BoolParser Rules = GenProxy.GDCTest1(Sessions, FontPath, ReflectionEx.DetailKey);

            if (Rules.KeyType == 0) PdfMessages.ThrowException(PdfErr.ErrFontNotFound, Sessions.Name);
            return Rules;
        }

        /// <summary>
        /// Splits on ";", drops empty entries, and adds a separator to each entry that neither
        /// starts with the AssetId token nor ends in one. On Unix, "a;;b/" becomes "a/;b/".
        /// </summary>
        private static string TestInsert(string AutoIndexId)
        {
            System.Text.StringBuilder Message = new System.Text.StringBuilder();
            string[] IsCSSHack = AutoIndexId.Split(new char[] { ';' });

            bool And3 = true;
            foreach (string Spec in IsCSSHack)
            {
                if (string.IsNullOrEmpty(Spec)) continue;
                if (!And3) Message.Append(";");
                And3 = false;
                Message.Append(Spec);

                if (!Spec.StartsWith(CommandBinder.GetAccessToken(TPdfToken.AssetId), System.StringComparison.Ordinal)
                    && Spec[Spec.Length - 1] != System.IO.Path.DirectorySeparatorChar) Message.Append(System.IO.Path.DirectorySeparatorChar);
            }
            return Message.ToString();
        }
    }
}
