/*
 * Maps a font family name and bold/italic style to the path of a font file. VisitFieldSig looks up
 * a key built by Intern. On a miss it scans the folder recursively for TTF and TTC files, reads
 * each file name once, and registers every family name and style each file declares. It then looks
 * again and, if still missing, tries the other styles of the family in a fixed order. Folder scans
 * are skipped for 1500 seconds when the same folder is asked for again.
 */
using System;
using System.IO;
using FlexCel.Core;
#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal class Executor
    {
        /// <summary>
        /// Maps a key from Intern to a font file path; a key not found comes back as null here.
        /// </summary>
        private LogEventInfo FontFiles;
        /// <summary>
        /// File names already read, stored without their folder, so a file with the same name in
        /// another subfolder is not read again.
        /// </summary>
        private LogEventInfo ProcessedFiles;

        //------      Internal      ------

        internal Executor()
        {
            FontFiles = new LogEventInfo();
            ProcessedFiles = new LogEventInfo();
        }

        /// <summary>
        /// The key is the font name followed by one character for bold and one for italic; for
        /// example, an italic, non-bold font named A gives A + '\x0' + '\x1'.
        /// </summary>
        private static string Intern(string fontName, FlexCel.Core.TUIFontStyle style)
        {
            string k = fontName;
            if ((style & FlexCel.Core.TUIFontStyle.Bold) != 0) k = k + '\x1';
            else k = k + '\x0';

            if ((style & FlexCel.Core.TUIFontStyle.Italic) != 0) k = k + '\x1';
            else k = k + '\x0';

            return k;
        }

        /// <summary>
        /// Bold comes from the bit with value 262144 and italic from the bit with value 64; for
        /// example, flags 262208 give Bold | Italic, and flags 0 give Regular.
        /// </summary>
        internal static FlexCel.Core.TUIFontStyle InsertReadable(int flags)
        {
            FlexCel.Core.TUIFontStyle ss = FlexCel.Core.TUIFontStyle.Regular;
            if ((flags & 262144) != 0) ss = ss | FlexCel.Core.TUIFontStyle.Bold;
            if ((flags & 64) != 0) ss = ss | FlexCel.Core.TUIFontStyle.Italic;

            return ss;
        }

        internal string VisitFieldSig(string fontFolder, string fontName, FlexCel.Core.TUIFontStyle style)
        {
            string filename = FontFiles[Intern(fontName, style)];

            if (filename == null)
            {
                // On a miss the folder is scanned (subject to the time check) and the lookup is
                // tried once more.
                LoadFontFolder(fontFolder, fontName);
                filename = FontFiles[Intern(fontName, style)];
            }

            if (filename == null)
            {
                // Still missing: the other three styles of the same family are tried in the order
                // set by the requested style, and the first one found wins; null is returned if
                // none is found.
                FlexCel.Core.TUIFontStyle[] search;
                if ((style & (FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic)) == (FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic)) search = s_BoldItalic;
                else if ((style & FlexCel.Core.TUIFontStyle.Italic) != 0) search = s_Italic;
                else if ((style & FlexCel.Core.TUIFontStyle.Bold) != 0) search = s_Bold;
                else search = s_Regular;

                for (int i = 0; i < search.Length; i++)
                {
                    filename = FontFiles[Intern(fontName, search[i])];

                    if (filename != null) break;
                }
            }

            return filename;
        }
        //------   End Of Internal   ------

        //------      Private       ------
        DateTime lastfonttime = DateTime.MinValue;
        string lastfontfolder = null;

        /// <summary>
        /// Fallback orders, one per requested style, each listing the three remaining styles.
        /// </summary>
        static readonly FlexCel.Core.TUIFontStyle[] s_Bold = new FlexCel.Core.TUIFontStyle[3] {FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic, FlexCel.Core.TUIFontStyle.Regular, FlexCel.Core.TUIFontStyle.Italic};

        static readonly FlexCel.Core.TUIFontStyle[] s_Italic = new FlexCel.Core.TUIFontStyle[3] {FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic, FlexCel.Core.TUIFontStyle.Regular, FlexCel.Core.TUIFontStyle.Bold};

        static readonly FlexCel.Core.TUIFontStyle[] s_BoldItalic = new FlexCel.Core.TUIFontStyle[3] {FlexCel.Core.TUIFontStyle.Bold, FlexCel.Core.TUIFontStyle.Italic, FlexCel.Core.TUIFontStyle.Regular};

        static readonly FlexCel.Core.TUIFontStyle[] s_Regular = new FlexCel.Core.TUIFontStyle[3] {FlexCel.Core.TUIFontStyle.Bold, FlexCel.Core.TUIFontStyle.Italic, FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic};

        private void LoadFontFolder(string FontFolder, string fontName)
        {
            // Reloads are skipped for 1500 seconds when the folder is the same, compared without
            // case. The time and folder are kept per instance.
            if ((DateTime.Now - lastfonttime) < TimeSpan.FromSeconds(1500) && string.Equals(FontFolder, lastfontfolder, StringComparison.OrdinalIgnoreCase)) return;

            DirectoryInfo di = new DirectoryInfo(FontFolder);
            // At least one TTF file is required and an empty result throws; TTC files are
            // optional.
            AddFontFiles(FontFolder, di, PersonModel.SessionEnded(TPdfToken.TTFExtension), true);
            AddFontFiles(FontFolder, di, PersonModel.SessionEnded(TPdfToken.TTCExtension), false);

            lastfonttime = DateTime.Now;
            lastfontfolder = FontFolder;
        }

        private void AddFontFiles(string fontFolder, DirectoryInfo dir, string mask, bool mustExist)
        {
            FileInfo[] files = dir.GetFiles(mask, SearchOption.AllDirectories);
            if (mustExist && files.Length == 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrEmptyFolder, fontFolder, mask);

            foreach (FileInfo file in files)
            {
                // The name is marked before reading, so a file that fails to parse is not tried
                // again on later scans.
                if (!ProcessedFiles.ContainsKey(file.Name))
                {
                    ProcessedFiles.Add(file.Name, null);
                    try
                    {
                        AddFontFile(file.FullName);
                    }
                    catch (Exception e)
                    {
                        // A font file that cannot be read is skipped, and it is reported only when
                        // tracing is on.
                        if (FlexCel.Core.FlexCelTrace.ControllerType)
                            FlexCel.Core.FlexCelTrace.TestOutReplace(new TPdfCorruptFontInFontFolderError(e.Message, file.FullName));
                    }
                }
            }
        
        }

        private void AddFontFile(string fileName)
        {
            byte[] data = null;
            // Reads the whole file into memory; the share mode lets other processes keep the file
            // open for writing.
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                data = new byte[fs.Length];
                FlexCel.Core.SubDest2.MakeType(fs, data, 0, (int)fs.Length);
            }
            AddFontData(fileName, data);
        }

        private void AddFontData(string fileName, byte[] TTFBuf)
        {
            // A file may hold several families. Every name of every family is registered with its
            // style, and a later file overwrites an earlier one for the same key.
            DataStream[] families = StartOption.AddService(TTFBuf);
            foreach (DataStream descriptor in families)
                foreach (string Header in descriptor.Sender)
                    FontFiles[Intern(Header, InsertReadable(descriptor.CenterThumb))] = fileName;
        }
        //------    End Of Private      ------
    }
}
