/*
 * ParentSource stands for one font embedded in the PDF output. It reserves its object id on first
 * use and can track a glyph subset. It writes the font stream, then a separate length object, then
 * an XMP metadata stream. Redirectable caches one ParentSource per font file and subset mode.
 * Through GetFontData it finds the font bytes from the UI font's own tables, from a callback, or
 * from system, application-data or custom folders searched via CallsiteInfo. GetUser must have run
 * before PeekFirst, or nothing is written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Pdf
{
    internal class ParentSource
    {
        private const string RdfNamespaceUri = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";

        /// <summary>
        /// -1 until GetUser reserves an object id.
        /// </summary>
        private int FontObjectId;

        /// <summary>
        /// Makes PeekFirst write the font at most once.
        /// </summary>
        private bool Written;

        internal HashSet<int> ConfirmMore = new HashSet<int>();

        public TPdfType MaxCount;

        /// <summary>
        /// Created only for subsets. While it is null, ReleaseHandle, InputLoop and TestSort treat
        /// the font as embedded whole.
        /// </summary>
        internal AndConnector MetaReadRoles;

        internal readonly UsageVector MappedStrings;

        internal ParentSource(bool subset, UsageVector fontFile, TPdfType pdfType)
        {
            FontObjectId = -1;
            if (subset)
            {
                MetaReadRoles = new AndConnector();
                MetaReadRoles.HandleCreated(0, 0);
            }
            MappedStrings = fontFile;
            MaxCount = pdfType;

            Written = false;
        }

        /// <summary>
        /// Reserves an id on the first call and returns that same id on later calls; the writer is
        /// not used.
        /// </summary>
        internal int GetUser(Widget1 writer, DifferentItem2 ids)
        {
            if (FontObjectId == -1)
            {
                FontObjectId = ids.RemapMany();
            }

            return FontObjectId;
        }

        internal void PeekFirst(Widget1 writer, DifferentItem2 ids, bool compress, string title)
        {
            // If no id was ever reserved, nothing referenced this font, so nothing is written.
            if (Written || FontObjectId == -1) return;

            Written = true;

            // Both ids are reserved before the font object starts, so its dictionary can point to
            // the length object and the metadata object ahead of time.
            int lengthObj = ids.RemapMany();
            int metadataObj = ids.RemapMany();

            IconCache.GoNext(ids, writer, FontObjectId);

            // The subset tracker is passed in; it is null when the whole font is embedded.
            TChunkByteArray stream = MappedStrings.TestOrderBy(MetaReadRoles);

            TPdfToken[] keys;
            string[] values;

            // When StartPoint is set, the stream is also tagged with the CIDFontType0C subtype.
            // Otherwise only Length1 and Metadata are written. Length1 holds the uncompressed size
            // of the font data.
            if (MappedStrings.StartPoint)
            {
                keys = new[]
                {
                    TPdfToken.Length1Name,
                    TPdfToken.MetadataName,
                    TPdfToken.SubtypeName
                };
                values = new[]
                {
                    stream.Length.ToString(CultureInfo.InvariantCulture),
                    IconCache.MapWithRemap2(metadataObj),
                    TPdfTokens.GetString(TPdfToken.CIDFontType0CName)
                };
            }
            else
            {
                keys = new[]
                {
                    TPdfToken.Length1Name,
                    TPdfToken.MetadataName
                };
                values = new[]
                {
                    stream.Length.ToString(CultureInfo.InvariantCulture),
                    IconCache.MapWithRemap2(metadataObj)
                };
            }

            XmlMockAdapter.ResolveMember(writer, lengthObj, compress, keys, values);

            // The stored length is measured as the change in output position, so it counts
            // compressed bytes when compression is on. The finally block restores the writer's
            // compression flag even if writing throws.
            long start = writer.BooleanValue;
            bool temp = writer.PortType;
            try
            {
                writer.PortType = compress;

                stream.Walk(b => writer.GetNames(b));
            }
            finally
            {
                writer.PortType = temp;
            }
            long length = writer.BooleanValue;

            XmlMockAdapter.RowSeparator(writer);
            IconCache.TestFalse(writer);

            // The byte count is known only after the stream is written, so it is emitted as its
            // own indirect object that the dictionary already referenced.
            IconCache.GoNext(ids, writer, lengthObj);
            LeafEnumerate.VisitChoice(writer, (length - start).ToString(CultureInfo.InvariantCulture));

            IconCache.TestFalse(writer);
            WriteMetadata(writer, ids, metadataObj, title);
        }

        /// <summary>
        /// Writes the metadata stream the same way as the font stream, with its own deferred length
        /// object, but never compressed.
        /// </summary>
        private void WriteMetadata(Widget1 writer, DifferentItem2 ids, int metadataObj, string title)
        {
            IconCache.GoNext(ids, writer, metadataObj);

            int lengthObj = ids.RemapMany();

            XmlMockAdapter.ResolveMember(writer, lengthObj, false, new[] { TPdfToken.TypeName, TPdfToken.SubtypeName },
                                     new[] { TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName) });

            long start = writer.BooleanValue;
            bool temp = writer.PortType;
            try
            {
                writer.PortType = false;
                WriteXmp(writer, title);
            }
            finally
            {
                writer.PortType = temp;
            }
            long length = writer.BooleanValue;

            XmlMockAdapter.RowSeparator(writer);
            IconCache.TestFalse(writer);

            IconCache.GoNext(ids, writer, lengthObj);
            LeafEnumerate.VisitChoice(writer, (length - start).ToString(CultureInfo.InvariantCulture));

            IconCache.TestFalse(writer);
        }

        /// <summary>
        /// Writes the title and the font's rights text in the Dublin Core namespace. It then writes
        /// Marked=True, the owner and the usage terms in the XMP rights namespace.
        /// </summary>
        private void WriteXmp(Widget1 writer, string title)
        {
            using (XmlWriter xmlWriter = VNodeFSM.InstanceMethod(writer))
            {
                VNodeFSM.TestClear(xmlWriter);

                string dc = VNodeFSM.DoCommit(xmlWriter, "dc", "http://purl.org/dc/elements/1.1/");
                VNodeFSM.StartNewTask(title, "title", xmlWriter, RdfNamespaceUri, dc);
                VNodeFSM.StartNewTask(MappedStrings.TabIndex, "rights", xmlWriter, RdfNamespaceUri, dc);
                xmlWriter.WriteEndElement();

                string xmpRights = VNodeFSM.DoCommit(xmlWriter, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");
                xmlWriter.WriteElementString("Marked", xmpRights, "True");
                VNodeFSM.EqualsNullSafe(MappedStrings.IsLocalHoliday, "Owner", xmlWriter, RdfNamespaceUri, xmpRights);
                VNodeFSM.StartNewTask(MappedStrings.ForwardEmails, "UsageTerms", xmlWriter, RdfNamespaceUri, xmpRights);
                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
            }
            VNodeFSM.ClearBindings(writer);
        }

        /// <summary>
        /// Without a subset this returns 0. Otherwise it maps the character code to a glyph and
        /// records that glyph, under the next free index, together with its Unicode mapping if it
        /// is not already recorded. It returns the glyph id, not the new index.
        /// </summary>
        internal int ReleaseHandle(int charCode)
        {
            if (MetaReadRoles == null)
                return 0;

            int xobj = MappedStrings.CheckIsFrozen(charCode, true, MaxCount, ConfirmMore);

            if (!MetaReadRoles.ReadOperator(xobj))
                MetaReadRoles.TestDateUTC(xobj, MetaReadRoles.AddressType, new TToUnicodeEntry(charCode));

            return xobj;
        }

        /// <summary>
        /// Without a subset the glyph index passes through unchanged. A glyph already recorded
        /// returns its existing new index. Otherwise it is assigned AddressType and recorded with
        /// the given mapping.
        /// </summary>
        internal int InputLoop(int glyphIndex, TToUnicodeEntry mapping)
        {
            if (MetaReadRoles == null)
                return glyphIndex;

            if (MetaReadRoles.NtlmEmailTest(glyphIndex, out int val))
                return val;

            int result = MetaReadRoles.AddressType;

            MetaReadRoles.TestDateUTC(glyphIndex, result, mapping);

            return result;
        }

        /// <summary>
        /// Valid only for subset fonts; without a subset it raises an internal error.
        /// </summary>
        internal int TestSort()
        {
            if (MetaReadRoles == null)
                FlxMessages.ThrowException(FlxErr.ErrInternal);

            return MetaReadRoles.ReadLocals();
        }
    }

    internal sealed class Redirectable : Dictionary<string, ParentSource>
    {
        /// <summary>
        /// Set after a SecurityException so that later calls skip the folder lookup that failed.
        /// </summary>
        static bool NoSystemFontAccess = false;
        static bool NoAppDataAccess = false;

        /// <summary>
        /// Font bytes read from UI fonts, shared by all instances and keyed by name plus bold and
        /// italic. Access is guarded by FontDataCacheLock.
        /// </summary>
        private static readonly Dictionary<string, TChunkByteArray> FontDataCache = new Dictionary<string, TChunkByteArray>();
        private static readonly Lock FontDataCacheLock = new Lock();

        /// <summary>
        /// Loads the font bytes, then reports in ZoomIn the styles that were requested but are
        /// missing from the file. For example, a bold italic request served by a bold-only file
        /// gives Italic. Keys are prefixed '1' for subset and '0' for whole, so one font can be
        /// cached in both modes. Weight is used only when the entry is first created.
        /// </summary>
        public ParentSource TestOut(TUIFont MatchCase, ChildClass RequestQueue, bool IsNull, TPdfType Weight, out TUIFontStyle ZoomIn)
        {
            UsageVector fontFile = new UsageVector(new TFontDataReader(GetFontData(MatchCase, RequestQueue)), MatchCase.Name);

            ZoomIn = TUIFontStyle.Regular;
            TUIFontStyle fontStyle = Student.CheckTarget(fontFile.LocalBinding);
            if (MatchCase.Italic && ((fontStyle & TUIFontStyle.Italic) == TUIFontStyle.Regular))
                ZoomIn |= TUIFontStyle.Italic;

            if (MatchCase.Bold && ((fontStyle & TUIFontStyle.Bold) == TUIFontStyle.Regular))
                ZoomIn |= TUIFontStyle.Bold;

            string key = fontFile.Squirrel;
            if (IsNull)
                key = '1' + key;
            else
                key = '0' + key;

            if (TryGetValue(key, out ParentSource cachedFont))
                return cachedFont;

            cachedFont = new ParentSource(IsNull, fontFile, Weight);
            this[key] = cachedFont;

            return cachedFont;
        }

        /// <summary>
        /// Uses the same key layout as the folder index: one marker character each for bold and
        /// italic.
        /// </summary>
        private static string GetFontKey(string fontName, TUIFontStyle style)
        {
            string Ret = fontName;
            if ((style & TUIFontStyle.Bold) != 0)
                Ret = Ret + '\x0001';
            else
                Ret = Ret + '\0';
            if ((style & TUIFontStyle.Italic) != 0)
                Ret = Ret + '\x0001';
            else
                Ret = Ret + '\0';
            return Ret;
        }


        /// <summary>
        /// Sources are tried in order. First come the font's own TrueType tables, unless disk fonts
        /// are forced. Next comes the font-data callback. Last is a folder search built from the
        /// system fonts folder and the application-data font folder. The folder callback may
        /// replace that list. An empty list falls back to the Linux folder or a folder next to the
        /// application.
        /// </summary>
        private static TChunkByteArray GetFontData(TUIFont font, ChildClass events)
        {
            if (font.SupportsTTFTables() &&!FlexCelConfig.ForcePdfFontsFromDisk)
            {
                TChunkByteArray ret;
                string key = GetFontKey(font.Name, font.Style);
                lock (FontDataCacheLock)
                {
                    if (FontDataCache.TryGetValue(key, out ret))
                        return ret;
                    ret = UsageVector.CheckGuidMatch(fnt => font.GetTTFTable(fnt), font.Name);
                    // The whole cache is cleared once it exceeds the limit, and the new entry is
                    // added afterwards. It can therefore hold one entry more than MaxFontsToCache.
                    if (FontDataCache.Count > FlexCelConfig.MaxFontsToCache) FontDataCache.Clear();
                    FontDataCache.Add(key, ret);

                    return ret;
                }
            }

            //Check for a callback event.
            if (events.GetILCode())
            {
                GetFontDataEventArgs args = new GetFontDataEventArgs(font);
                events.GetLeaseId(args);
                // If the handler did not set Applied, the search continues with the folders.
                if (args.Applied)
                {
                    return new TChunkByteArray(args.FontData);
                }
            }

            string FontFolder = "";

            try
            {
                string SystemFolder = "";
                if (!NoSystemFontAccess) SystemFolder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
                if (!string.IsNullOrEmpty(SystemFolder) && Directory.Exists(SystemFolder))
                    FontFolder = SystemFolder;
            }
            catch (System.Security.SecurityException)
            {
                NoSystemFontAccess = true;
                FontFolder = "";
            }

            try
            {
                string ApplicationFonts = "";
                if (!NoAppDataAccess)
                {
                    ApplicationFonts = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    if (!string.IsNullOrEmpty(ApplicationFonts)) ApplicationFonts = Path.Combine(ApplicationFonts, TPdfTokens.GetString(TPdfToken.UserFontFolder));
                }

                if (!String.IsNullOrEmpty(ApplicationFonts) && Directory.Exists((ApplicationFonts)))
                {
                    // The two folders are joined with ';', the separator that ScanFontFolders
                    // splits on.
                    if (String.IsNullOrEmpty(FontFolder))
                        FontFolder = ApplicationFonts;
                    else
                        FontFolder = FontFolder + ';' + ApplicationFonts;
                }
            }
            catch (System.Security.SecurityException)
            {
                NoAppDataAccess = true;
            }


            if (events.StripQuotes())
            {
                GetFontFolderEventArgs args = new GetFontFolderEventArgs(font, FontFolder);
                events.ToggleBookmark(args);
                if (args.Applied)
                    FontFolder = args.FontPath;
            }

            if (string.IsNullOrEmpty(FontFolder))
            {
                if (Directory.Exists(TPdfTokens.GetString(TPdfToken.LinuxFontFolder)))
                    FontFolder = TPdfTokens.GetString(TPdfToken.LinuxFontFolder);
                else
                    FontFolder = GetDefaultFontFolder(FontFolder);
            }
            // Entries starting with the AssetId token are left without a trailing separator.
            if (!string.IsNullOrEmpty(FontFolder)
                 && !FontFolder.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal)
                 && FontFolder[FontFolder.Length - 1] != Path.DirectorySeparatorChar)
                FontFolder = AddTrailingSeparators(FontFolder);

            TChunkByteArray Ret = CallsiteInfo.WriteStringTo(font, FontFolder, events.AverageColor);
            // A zero-length file is reported as font-not-found, just as a missing file is.
            if (Ret.Length == 0)
                PdfMessages.ThrowException(PdfErr.ErrFontNotFound, font.Name);
            return Ret;
        }

        /// <summary>
        /// Prefers the directory of the path returned by CheckedExpr.DoAsserts and falls back to
        /// AppContext.BaseDirectory. The font-folder token is appended to that directory. If
        /// GetDirectoryName returns null, the input is returned unchanged.
        /// </summary>
        private static string GetDefaultFontFolder(string fontFolder)
        {
            string SourceFolder = CheckedExpr.DoAsserts();
            if (string.IsNullOrEmpty(SourceFolder))
                SourceFolder = AppContext.BaseDirectory;
            else
                SourceFolder = Path.GetDirectoryName(SourceFolder);

            if (SourceFolder != null)
                fontFolder = Path.Combine(SourceFolder, TPdfTokens.GetString(TPdfToken.FontFolder));
            return fontFolder;
        }

        /// <summary>
        /// Drops empty entries and ends each entry with a directory separator. For example, on
        /// Windows "C:\Fonts;;D:\More" becomes "C:\Fonts\;D:\More\".
        /// </summary>
        private static string AddTrailingSeparators(string fontFolders)
        {
            StringBuilder Ret = new StringBuilder();
            string[] Elements = fontFolders.Split(new[] { ';' });

            bool first = true;
            foreach (string s in Elements)
            {
                if (string.IsNullOrEmpty(s)) continue;
                if (!first)
                    Ret.Append(';');
                first = false;

                Ret.Append(s);
                if (!s.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal)
                    && s[s.Length - 1] != Path.DirectorySeparatorChar)
                    Ret.Append(Path.DirectorySeparatorChar);
            }

            return Ret.ToString();
        }
    }
}
