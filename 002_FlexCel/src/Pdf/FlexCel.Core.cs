/*
 * Supports PDF font handling in two parts: a small list of attribute objects that can be
 * serialized into one PDF array string, and a cache that finds the font file for a family name and
 * bold/italic style. The font cache is filled lazily: a lookup miss triggers a scan of either a
 * disk folder or, for paths with the asset prefix, the Android app's assets. Each font file found
 * is parsed, and every family name it reports is mapped to the file path. If no exact style is
 * found, a fixed list of fallback styles is tried in order. Folder paths and file names already
 * scanned are remembered across calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;
namespace FlexCel.Pdf
{
    #region internal XmlCodec
    internal class XmlCodec
    {
        List<BadJob1> attributes;

        internal XmlCodec()
        {
            attributes = new List<BadJob1>();
        }

        private int AttributeCount {get {return attributes.Count;}}

        /// <summary>
        /// Returns true as soon as any attribute is held; only an empty list defers the decision to
        /// the element's DispatchWrite.
        /// </summary>
        internal bool AddAttributes(TextboxHelper element, int contextId, int packageId)
        {
            if (AttributeCount > 0) return true;
            return element.DispatchWrite(contextId, packageId);
        }

        /// <summary>
        /// Attribute values come first, separated by single spaces, followed by any non-empty text
        /// from the element. With no attributes and an empty element result, the answer is the
        /// empty string rather than an empty array.
        /// </summary>
        internal string ForceSync(NullResolver stream, V1Loader type, TextboxHelper element, int objectInstance, int entityId)
        {
            StringBuilder sb = new StringBuilder();
 
            int count = AttributeCount;
            for (int i = 0; i < count; i++)
            {
                int wmfDefault1 = attributes[i].SqlDecl(type);
                if (i > 0) sb.Append(" ");
                sb.Append(PngSerializer.GetString(wmfDefault1));
            }

            string rdf = element.GetCoClass(stream, type, objectInstance, entityId);
            if (rdf.Length > 0)
            {
                // Separator always added here, so with no attributes the array body begins with a
                // space.
                sb.Append(" ");
                sb.Append(rdf);
            }

            if (sb.Length == 0) return string.Empty;

            // Wraps the collected items in the PDF open and close array tokens.
            return ManualQueue.MapField(TPdfToken.OpenArray) + sb.ToString() + ManualQueue.MapField(TPdfToken.CloseArray);
        }

        /// <summary>
        /// Forwards the same arguments to every attribute in the order they were added.
        /// </summary>
        internal void ReadContents(NullResolver document, V1Loader reader, PossibleMatch first)
        {
            int count = AttributeCount;
            for (int i = 0; i < count; i++)
            {
                attributes[i].WriteModifiers(document, reader, first);
            }

        }

        internal void GetSomeList(BadJob1 xmlAttrib)
        {
            attributes.Add(xmlAttrib);
        }
    }
    #endregion internal XmlCodec

    #region BecomeClone
    /// <summary>
    /// Adds no members to the dictionary it extends.
    /// </summary>
    internal class BecomeClone: Dictionary<string, string>
    {
        public BecomeClone()
        {
        }
    }
    #endregion BecomeClone

    #region HttpBeginSend
    internal class HttpBeginSend
    {
        /// <summary>
        /// Maps a key from CreateLookupX (family name plus style flags) to the path of the file
        /// that provides it. The indexer is read as returning null on a miss.
        /// </summary>
        private DefaultMaker cachedFiles;
        /// <summary>
        /// Records font file names already loaded so that later scans skip them. Only the keys are
        /// used; values are null.
        /// </summary>
        private DefaultMaker checkedFolders;

        internal HttpBeginSend()
            : base()
        {
            cachedFiles = new DefaultMaker(true);
            checkedFolders = new DefaultMaker(false);
        }

        /// <summary>
        /// Only the bold and italic bits affect the key, so other style flags share an entry.
        /// Example: "Arial" with Bold gives "Arial" + "\x0001" + "\0".
        /// </summary>
        private static string CreateLookupX(string LongPrimitiveN, FlexCel.Core.TUIFontStyle SchemaProvider)
        {
            string result = LongPrimitiveN;

            if ((SchemaProvider & FlexCel.Core.TUIFontStyle.Bold) != 0) result += "\x0001"; else result += "\0";
            if ((SchemaProvider & FlexCel.Core.TUIFontStyle.Italic) != 0) result += "\x0001"; else result += "\0";

            return result;
        }

        DateTime lastCheck = DateTime.MinValue;
        string lastPath = null;


        /// <summary>
        /// Images is the folder to scan and IsBsonNull is the family name. A cache miss scans the
        /// folder once, then looks the key up again.
        /// </summary>
        internal string MaxLength(string Images, string IsBsonNull, FlexCel.Core.TUIFontStyle InsertSQL)
        {
            string result = cachedFiles[CreateLookupX(IsBsonNull, InsertSQL)];

            if (result == null)
            {
                if (Images.StartsWith(ManualQueue.MapField(TPdfToken.AssetId), StringComparison.Ordinal))
                    ShowBubble(Images, IsBsonNull);
                else
                    SetContent(Images, IsBsonNull);

                result = cachedFiles[CreateLookupX(IsBsonNull, InsertSQL)];
            }

            // Still missing after the scan, so same-family entries in other bold/italic
            // combinations are tried in a fixed order.
            if (result == null)
            {
                //we did not find an exact match, we will look for equivalent styles.
                FlexCel.Core.TUIFontStyle[] mimics;
                // Both bold and italic requested: try Bold, then Italic, then Regular.
                if ((InsertSQL & (FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic)) == (FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic))
                    mimics = maxCount;
                else if ((InsertSQL & FlexCel.Core.TUIFontStyle.Italic) != 0)
                    mimics = sourceType;
                else if ((InsertSQL & FlexCel.Core.TUIFontStyle.Bold) != 0)
                    mimics = existingUrls;
                else
                    mimics = dateOnly;

                foreach (FlexCel.Core.TUIFontStyle b in mimics)
                {
                    result = cachedFiles[CreateLookupX(IsBsonNull, b)];
                    if (result != null) return result;
                }
            }

            return result;
        }

        private void SetContent(string UpdateObject, string NullByteArray)
        {
            // Skips the scan when the same folder, compared case-insensitively, was scanned less
            // than 1500 seconds ago. On the first call lastCheck is DateTime.MinValue, so the scan
            // always runs.
            if (DateTime.Now - lastCheck < TimeSpan.FromSeconds(1500) && String.Equals(UpdateObject, lastPath, StringComparison.OrdinalIgnoreCase)) 
                return;

            // Only the first pattern passes true, so a folder without files of that kind throws
            // ErrEmptyFolder, while a lack of the second kind is allowed.
            GetObject(UpdateObject, ManualQueue.MapField(TPdfToken.TTFExtension), true);
            GetObject(UpdateObject, ManualQueue.MapField(TPdfToken.TTCExtension), false);

            lastCheck = DateTime.Now;
            lastPath = UpdateObject;
        }

        /// <summary>
        /// Searches subfolders recursively. Files are tracked by name only, so two files with the
        /// same name in different subfolders load once.
        /// </summary>
        private void GetObject(string EmailAddress, string Maximum, bool ClientMode)
        {

            DirectoryInfo fontFolder = new DirectoryInfo(EmailAddress);
            FileInfo[] fontFiles = fontFolder.GetFiles(Maximum, SearchOption.AllDirectories);
            if (ClientMode && fontFiles.Length == 0)
                FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrEmptyFolder, EmailAddress, Maximum);

            foreach (FileInfo fnt in fontFiles)
            {
                if (checkedFolders.ContainsKey(fnt.Name)) continue;
                // Marked before loading, so a file that fails to parse is not retried on later
                // scans.
                checkedFolders.Add(fnt.Name, null);
                try
                {
                    CreateForSpan(fnt.FullName);
                }
                catch (Exception ex)
                {
                    // A corrupt file is reported only when tracing is on; either way the scan
                    // continues with the next file.
                    if (FlexCel.Core.FlexCelTrace.CollectionType)
                        FlexCel.Core.FlexCelTrace.GetUnvisited(new FlexCel.Core.TPdfCorruptFontInFontFolderError(ex.Message, fnt.FullName));
                    continue;
                }
            }
        }

        private void CreateForSpan(string ProvenancePath)
        {
            byte[] fontData = FlexCel.Core.TextLayer.GetObjectsSize(ProvenancePath);
            PreserveTag(ProvenancePath, fontData);
        }

        private void ShowBubble(string Synthesized, string NotFor)
        {
            // Asset folders are never rescanned while the path matches lastPath, since bundled
            // assets are fixed for the life of the app. lastPath and lastCheck are
            // shared by the disk and asset branches, so switching between the two source kinds
            // forces a new scan.
            if (String.Equals(Synthesized, lastPath, StringComparison.OrdinalIgnoreCase))
                return;

            // The asset prefix selects this branch. Unlike SetContent, no time window applies, and
            // lastCheck is left unchanged.
            ParseSpan(Synthesized, Android.App.Application.Context.Assets, ManualQueue.MapField(TPdfToken.TTFExtension), true);
            ParseSpan(Synthesized, Android.App.Application.Context.Assets, ManualQueue.MapField(TPdfToken.TTCExtension), false);

            lastPath = Synthesized;
        }

        /// <summary>
        /// Lists a single asset folder, without recursing into subfolders, and keeps entries whose
        /// extension matches the pattern case-insensitively.
        /// </summary>
        private void ParseSpan(string IsCovariant, Android.Content.Res.AssetManager OffsetWidth, string UseProperties, bool IListProperty)
        {
            string Local_FontExt = UseProperties;
            // Turns a pattern such as "*.ext" into ".ext" so it can be compared with
            // Path.GetExtension.
            if (Local_FontExt.IndexOf("*.") >= 0) 
                Local_FontExt = Local_FontExt.Substring(Local_FontExt.IndexOf("*.") + 1);

            // The asset prefix is removed because the AssetManager expects paths relative to the
            // assets root.
            IEnumerable<string> fonts = OffsetWidth.List(IsCovariant.Substring(ManualQueue.MapField(TPdfToken.AssetId).Length)).Where(fnt => String.Equals(System.IO.Path.GetExtension(fnt), Local_FontExt, StringComparison.OrdinalIgnoreCase));
            if (IListProperty && !fonts.Any())
                FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrEmptyFolder, IsCovariant, UseProperties);

            foreach (string fnt in fonts)
            {
                if (checkedFolders.ContainsKey(fnt)) continue;
                checkedFolders.Add(fnt, null);
                try
                {
                    // The combined path keeps the asset prefix. That prefixed path is what gets
                    // cached, and FindTypeOrNull strips the prefix again before opening the asset.
                    FindTypeOrNull(OffsetWidth, System.IO.Path.Combine(IsCovariant, fnt));
                }
                catch (Exception ex)
                {
                    if (FlexCel.Core.FlexCelTrace.CollectionType)
                        FlexCel.Core.FlexCelTrace.GetUnvisited(new FlexCel.Core.TPdfCorruptFontInFontFolderError(ex.Message, System.IO.Path.Combine(IsCovariant, fnt)));
                    continue;
                }
            }
        }

        private void FindTypeOrNull(Android.Content.Res.AssetManager IsCharSetAuto, string IsUnsafe)
        {
            byte[] fontData = null;
            // The asset stream is copied fully into memory because parsing needs the whole file as
            // a byte array.
            using (Stream stream = IsCharSetAuto.Open(IsUnsafe.Substring(ManualQueue.MapField(TPdfToken.AssetId).Length)))
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    fontData = memoryStream.ToArray();
                }
            }
            PreserveTag(IsUnsafe, fontData);
        }

        /// <summary>
        /// A single file can describe several fonts, and each font can have several names. Every
        /// name and style pair points to this path, and any earlier entry with the same key is
        /// overwritten.
        /// </summary>
        private void PreserveTag(string TypeUnderTest, byte[] IsReturnValue)
        {
            CV_integral[] infos = SimpleExample.EmitStatement(IsReturnValue);

            foreach (CV_integral info in infos)
            {
                foreach (string name in info.CsDemo1)
                {
                    cachedFiles[CreateLookupX(name, CV_integral.AppendResults(info.InlineI))] = TypeUnderTest;
                }
            }
        }

        /// <summary>
        /// Fallbacks for a regular request: Bold, then Italic, then Bold+Italic.
        /// </summary>
        static readonly FlexCel.Core.TUIFontStyle[] dateOnly =
            new FlexCel.Core.TUIFontStyle[] { FlexCel.Core.TUIFontStyle.Bold,  FlexCel.Core.TUIFontStyle.Italic, FlexCel.Core.TUIFontStyle.Italic | FlexCel.Core.TUIFontStyle.Bold };
        
        /// <summary>
        /// Fallbacks for a bold-only request: Bold+Italic, then Regular, then Italic.
        /// </summary>
        static readonly FlexCel.Core.TUIFontStyle[] existingUrls =
            new FlexCel.Core.TUIFontStyle[] { FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic, FlexCel.Core.TUIFontStyle.Regular, FlexCel.Core.TUIFontStyle.Italic };
        
        /// <summary>
        /// Fallbacks for an italic-only request: Bold+Italic, then Regular, then Bold.
        /// </summary>
        static readonly FlexCel.Core.TUIFontStyle[] sourceType =
            new FlexCel.Core.TUIFontStyle[] { FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic, FlexCel.Core.TUIFontStyle.Regular, FlexCel.Core.TUIFontStyle.Bold };

        /// <summary>
        /// Fallbacks for a Bold+Italic request: Bold, then Italic, then Regular.
        /// </summary>
        static readonly FlexCel.Core.TUIFontStyle[] maxCount =
            new FlexCel.Core.TUIFontStyle[] { FlexCel.Core.TUIFontStyle.Bold,  FlexCel.Core.TUIFontStyle.Italic, FlexCel.Core.TUIFontStyle.Regular };


    }
    #endregion HttpBeginSend

}
