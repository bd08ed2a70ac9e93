/*
 * Maps a font name plus a bold/italic style to the path of a font file by scanning font folders.
 * FalseStatement maps name-and-style keys to file paths, and CommandStore records file names
 * already scanned so that each name is parsed only once per instance. Bitpos first looks up the
 * key. On a miss it rescans through AsLine, which is throttled, and then tries fallback styles.
 * HasHeader walks each folder recursively, and FromExpression and ToServiceXml register every name
 * found in each file.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class DerivedDto
    {
        /// <summary>
        /// The pattern matches any three-letter extension with 't' in the middle, so HasHeader
        /// filters again for .ttf, .otf and .ttc.
        /// </summary>
        private const string DEFAULT_SEARCH_PATTERN = "*.?t?";

        /// <summary>
        /// This timestamp and the folder string below belong to each instance, so the rescan
        /// throttle matches the instance's own font maps.
        /// </summary>
        private DateTime IsCompatibleApi = DateTime.MinValue;
        private string FChecked = null;
        /// <summary>
        /// Keys come from AddItem; a null read is treated as "not found" by Bitpos.
        /// </summary>
        private readonly ChannelCurve FalseStatement;
        /// <summary>
        /// Used as a set of scanned file names; values are always null.
        /// </summary>
        private readonly ChannelCurve CommandStore;

        internal DerivedDto()
        {
            FalseStatement = new ChannelCurve(true);
            CommandStore = new ChannelCurve(false);
        }

    


        /// <summary>
        /// Appends one marker character each for bold and italic: '\x001' when the style is set and
        /// '\x000' when it is not. For example, "Arial" with Bold gives "Arial" + '\x001' +
        /// '\x000'.
        /// </summary>
        private static string AddItem(string APIToken, TUIFontStyle HasPublicKey)
        {
            string Result = APIToken;

            if ((HasPublicKey & TUIFontStyle.Bold) != 0)
                Result += '\x001';
            else
                Result += '\x000';

            if ((HasPublicKey & TUIFontStyle.Italic) != 0)
                Result += '\x001';
            else
                Result += '\x000';

            return Result;
        }


        /// <summary>
        /// Returns null if the exact style and every fallback style are missing after the rescan.
        /// </summary>
        internal string Bitpos(string ModelBinders, string MemberMapping, TUIFontStyle ObjectIdType, TPdfFontFolderNotFoundAction ItemType)
        {
            string Result = FalseStatement[AddItem(MemberMapping, ObjectIdType)];

            if (Result == null)
            {
                AsLine(ModelBinders, MemberMapping, ItemType);
                Result = FalseStatement[AddItem(MemberMapping, ObjectIdType)];
            }

            if (Result == null)
            {
                TUIFontStyle[] TestStyles;

                // Both bits must be tested first, because a Bold|Italic request would also pass
                // the italic-only test. A Bold-only request tries Bold|Italic, then Regular, then
                // Italic.
                if ((ObjectIdType & (TUIFontStyle.Bold | TUIFontStyle.Italic)) == (TUIFontStyle.Bold | TUIFontStyle.Italic))
                    TestStyles = PendingCalls;
                else if ((ObjectIdType & TUIFontStyle.Italic) != 0)
                    TestStyles = Static;
                else if ((ObjectIdType & TUIFontStyle.Bold) != 0)
                    TestStyles = CallerFilePath;
                else
                    TestStyles = SubHeaps;

                foreach (TUIFontStyle TestStyle in TestStyles)
                {
                    Result = FalseStatement[AddItem(MemberMapping, TestStyle)];
                    if (Result != null)
                        return Result;
                }
            }

            return Result;
        }

        private static readonly TUIFontStyle[] SubHeaps = new TUIFontStyle[] { TUIFontStyle.Bold, TUIFontStyle.Italic, (TUIFontStyle.Bold | TUIFontStyle.Italic) };
        private static readonly TUIFontStyle[] CallerFilePath = new TUIFontStyle[] { (TUIFontStyle.Bold | TUIFontStyle.Italic), TUIFontStyle.Regular, TUIFontStyle.Italic };
        private static readonly TUIFontStyle[] Static = new TUIFontStyle[] { (TUIFontStyle.Bold | TUIFontStyle.Italic), TUIFontStyle.Regular, TUIFontStyle.Bold };
        private static readonly TUIFontStyle[] PendingCalls = new TUIFontStyle[] { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Regular };

        private void AsLine(string InnerRoot, string DisabledMode, TPdfFontFolderNotFoundAction IsDefaultPort)
        {
            // Skips the scan if one ran less than 1500 seconds ago for the same folder string,
            // compared case-insensitively. On the first call IsCompatibleApi is MinValue, so a
            // scan always runs. If HasHeader throws, the timestamp is not updated, so the next
            // call scans again.
            if (DateTime.Now - IsCompatibleApi < TimeSpan.FromSeconds(1500) && String.Equals(InnerRoot, FChecked, StringComparison.OrdinalIgnoreCase))
                return;

            HasHeader(InnerRoot, DEFAULT_SEARCH_PATTERN, IsDefaultPort);
            IsCompatibleApi = DateTime.Now;
            FChecked = InnerRoot;
        }

        private void HasHeader(string AllLanguages, string NickNames, TPdfFontFolderNotFoundAction ExceptionCode)
        {
            string[] Folders = AllLanguages.Split(';');
            bool AtLeastOneFolderExists = false;

            foreach (string FolderName in Folders)
            {
                if (String.IsNullOrEmpty(FolderName))
                    continue; //Semicolon as last char.


                string ProcessedFolderName = FolderName;

                // An entry that is only the directory separator, such as the root, is not scanned.
                if (ProcessedFolderName == Path.DirectorySeparatorChar.ToString())
                    continue;

                if (!Directory.Exists(FolderName))
                {
                    // A missing folder is skipped unless the action is Error, in which case the
                    // scan throws at once.
                    if (ExceptionCode != TPdfFontFolderNotFoundAction.Error) 
                        continue;

                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrPDFFontFolderDoesntExist, FolderName);
                }

                AtLeastOneFolderExists = true;
                DirectoryInfo dFolder = new DirectoryInfo(FolderName);
                FileInfo[] Files = dFolder.GetFiles(NickNames, SearchOption.AllDirectories);
                // An empty folder throws only in Error mode; otherwise the folder still counts as
                // existing.
                if (Files.Length == 0 && ExceptionCode == TPdfFontFolderNotFoundAction.Error)
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrEmptyFolder, FolderName, NickNames);

                var BufferPool = new EmittedEvent();
                foreach (FileInfo file in Files)
                {
                    string Ext = file.Extension.ToLowerInvariant();
                    if (Ext != ".ttc" && Ext != ".otf" && Ext != ".ttf")
                        continue;

                    // Files are tracked by name only, so a file with the same name in a later
                    // folder, or on a later rescan, is not parsed again.
                    if (CommandStore.ContainsKey(file.Name))
                        continue;

					// The file is recorded before it is parsed, so a file that fails to parse is
					// not retried on the next scan.
					CommandStore.Add(file.Name, null);
                    try
                    {
                        FromExpression(file.FullName, BufferPool);
                    }
                    catch (Exception ex)
                    {
                        // A parse failure is swallowed and reported only through the trace, and
                        // only when tracing is enabled; scanning continues with the next file.
                        if (FlexCelTrace.JsonResponses)
                            FlexCelTrace.GetGetMethod(new TPdfCorruptFontInFontFolderError(ex.Message, file.FullName));
                    }
                }
            }


            // This is reached only when no folder existed. Folders.Length counts empty entries
            // too, so "C:\F;" splits into two and uses the "not a single folder" message.
            if (!AtLeastOneFolderExists)
            {
                if (Folders.Length <= 1)
                    FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, AllLanguages);
                else
                    FlxMessages.ThrowException(FlxErr.ErrNotASinglePDFFontFolderExists, AllLanguages);
            }
        }


        private void FromExpression(string OpenCount, EmittedEvent DefaultModel)
        {
            // The file is opened for reading, with ReadWrite sharing so it can still be opened
            // while other processes have it open for writing.
            using (Stream stream = new FileStream(OpenCount, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                DefaultModel.HeaderNameFor(stream);
                ToServiceXml(OpenCount, DefaultModel);
            }
        }

        private void ToServiceXml(string Afternoon, EmittedEvent IsConfigurable)
        {
            // A single file can yield several fonts, as in a .ttc collection. Each name of each
            // font is registered with the style read from that font's header.
            var fonts = UlongParser.NewLines1(IsConfigurable);
            foreach (PopupBehavior item in fonts)
            {
                foreach (string includesPrefix in item.IsoDateFormat)
                {
                    FalseStatement[AddItem(includesPrefix, PopupBehavior.QSharpData(item.HEADER))] = Afternoon;
                }
            }
        }
    }
}
