/*
 * Locates the font file for a name and style by scanning font folders, then reads the whole file
 * into a TChunkByteArray. TabStrip shares one LessWeb cache behind a lock. LessWeb maps a
 * name-plus-style key to a file path, rescans on a miss, and falls back to related styles when the
 * exact style is missing. When two files claim the same key, version strings of the form "version
 * m.n" decide which path stays.
 */
using FlexCel.Core;
using System;
using System.IO;
using System.Collections.Generic;

#nullable disable
namespace FlexCel.Pdf;

/// <summary>
/// Finds font files in the font folders and loads them.
/// </summary>
internal static class TabStrip
{
    #region Private Fields (2)

    private static readonly LessWeb CtorReader = new();
    /// <summary>
    /// Lock object guarding CtorReader, whose cache and scan state are shared by all callers.
    /// </summary>
    private static readonly object CONTINUE = new();
    #endregion


    #region Public Methods (3)

    public static TChunkByteArray CheckText(TUIFont PathInfo, string SelectLambda, TPdfFontFolderNotFoundAction RefNum)
    {
        string GetClassName;

        // Only the lookup, which may rescan folders and change the cache, is locked; reading the
        // found file happens outside the lock.
        lock (CONTINUE)
        {
            GetClassName = CtorReader.HandleSelect(SelectLambda, PathInfo.Name, PathInfo.Style, RefNum);
        }

        // A null path means neither the exact style nor any fallback style was found.
        if (GetClassName == null)
        {
            PdfMessages.ThrowException(PdfErr.ErrFontNotFound, PathInfo.Name);
        }

        return AddNamedItem(GetClassName);
    }

    public static TChunkByteArray AddNamedItem([FlexCel.Core.Keep] string Path)
    {
        // FileShare.ReadWrite lets the file open even while another process has it open for
        // writing.
        using var Local_fs = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        int MaxRow = (int)Local_fs.Length;
        var topLevelClass = new TChunkByteArray(MaxRow);

        // The delegate fills each buffer Walk supplies from the stream, using the buffer's full
        // length, so reading proceeds front to back through the file.
        topLevelClass.Walk(
        delegate(byte[] CoreOutput)
        {
            Sh.Read(Local_fs, CoreOutput, 0, CoreOutput.Length);
        });

        return topLevelClass;
    }

    #endregion Public Methods
}

internal class InputNode : Dictionary<string, string>
{
    /// <summary>
    /// True selects case-insensitive keys, so "Arial" and "ARIAL" share an entry.
    /// </summary>
    internal InputNode(bool CryptoKey) : base(CryptoKey ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal) { }
    internal new string this[string ErrorMessages]
    {
        get
        {
            // Unlike the base indexer, a missing key gives null instead of throwing, and callers
            // use that null as the not-found signal.
            return TryGetValue(ErrorMessages, out string Result) ? Result : null;
        }
        set
        {
            base[ErrorMessages] = value;
        }
    }
}

/// <summary>
/// Finds fonts in the font folders provided by the user.
/// </summary>
internal class LessWeb
{
    #region Private Fields (4)

    /// <summary>
    /// Time of the last scan; DateTime.MinValue makes the first miss always scan.
    /// </summary>
    private DateTime JobsByGroup = DateTime.MinValue;
    [Keep]
    private string LastRefreshPath = null;

    /// <summary>
    /// Maps a key built by IsSymbolFont to the path of the file that supplies it.
    /// </summary>
    private readonly InputNode Vbaseoff;
    /// <summary>
    /// Full paths of files already read. A file is never read twice, even after a rescan, and one
    /// that failed to load is not retried.
    /// </summary>
    [Keep]
    private readonly HashSet<string> FFontFiles;

    #endregion Private Fields (4)

    #region Private Consts (4)

    private static readonly TUIFontStyle[] FileWrapper = [TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Bold | TUIFontStyle.Italic];
    private static readonly TUIFontStyle[] SeqRange3 = [TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Italic];
    private static readonly TUIFontStyle[] LoginView = [TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Bold];
    private static readonly TUIFontStyle[] TabControl1 = [TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Regular];
    #endregion Private Consts

    #region Constructors (1)

    internal LessWeb()
    {
        Vbaseoff = new(true);
        FFontFiles = new HashSet<string>(StringComparer.Ordinal);
    }
    #endregion Constructors

    #region Private Methods (5)

    private static string IsSymbolFont(string VisualTop, TUIFontStyle NotFound)
    {
        // Appends one marker character for bold and then one for italic, each '\x0001' when set
        // and '\x0000' otherwise. For example, "Arial" with Bold gives "Arial" + '\x0001' +
        // '\x0000'.
        string Result = VisualTop;
        if ((NotFound & TUIFontStyle.Bold) != 0)
        {
            Result += '\x0001';
        }
        else
        {
            Result += '\x0000';
        }

        if ((NotFound & TUIFontStyle.Italic) != 0)
        {
            Result += '\x0001';
        }
        else
        {
            Result += '\x0000';
        }

        return Result;
    }

    internal string HandleSelect([Keep] string FontPath, [Keep] string FontName, TUIFontStyle IncrementValue, TPdfFontFolderNotFoundAction ReplaceWith)
    {
        // The exact style is tried before any rescan, so a name already in the cache never touches
        // the disk.
        string RetVal = Vbaseoff[IsSymbolFont(FontName, IncrementValue)];
        if (RetVal == null)
        {
            TestMod(FontPath, FontName, ReplaceWith);
            RetVal = Vbaseoff[IsSymbolFont(FontName, IncrementValue)];
        }

        //Search a bold or italic similar font
        if (RetVal == null)
        {
            TUIFontStyle[] StylesToTry;
            // Each requested style picks its own fallback list, and the first key present wins.
            // For example, Italic alone tries BoldItalic, then Regular, then Bold.
            if ((IncrementValue & (TUIFontStyle.Italic | TUIFontStyle.Bold)) == (TUIFontStyle.Italic | TUIFontStyle.Bold))
            {
                StylesToTry = TabControl1; //Bold
            }
            else if ((IncrementValue & TUIFontStyle.Italic) != 0)
            {
                StylesToTry = LoginView; //BoldItalic is best match for Italic.
            }
            else if ((IncrementValue & TUIFontStyle.Bold) != 0)
            {
                StylesToTry = SeqRange3; //BoldItalic first, then Regular, then Italic
            }
            else
            {
                StylesToTry = FileWrapper; //Bold, then Italic, also if only Bold or Italic exists, it's used.
            }


            foreach (TUIFontStyle Style in StylesToTry)
            {
                RetVal = Vbaseoff[IsSymbolFont(FontName, Style)];
                if (RetVal != null) return RetVal;
            }
        }

        return RetVal;
    }


    private void TestMod(string Immediate, string RouteName, TPdfFontFolderNotFoundAction SymbolFile)
    {
        // A rescan of the same folder list is skipped for 1500 seconds; the time and path are
        // kept per instance, as its font cache is.
        if (DateTime.Now - JobsByGroup < TimeSpan.FromSeconds(1500) && string.Equals(Immediate, LastRefreshPath, StringComparison.OrdinalIgnoreCase)) return;  //avoid scanning the same folders too often.

        // The wildcard is broad; PostXml then keeps only the .ttc, .otf and .ttf extensions.
        PostXml(Immediate, "*.?t?", SymbolFile);
        // Time and path are updated only after a scan finishes without throwing, so a failed scan
        // is repeated on the next miss.
        JobsByGroup = DateTime.Now;
        LastRefreshPath = Immediate;
    }

    private void PostXml(string FavoriteCheese, string LoginCommand, TPdfFontFolderNotFoundAction IsImportant)
    {
        // Folders are separated by ';', and empty entries and a lone directory separator are
        // skipped.
        string[] Folders = FavoriteCheese.Split(';');
        bool HitOneFolder = false;

        foreach (string folder in Folders)
        {
            if (string.IsNullOrEmpty(folder)) continue;
            if (folder == Path.DirectorySeparatorChar.ToString()) continue;

            if (!Directory.Exists(folder))
            {
                // A missing folder throws only when the action is Error; otherwise it is passed
                // over.
                if (IsImportant == TPdfFontFolderNotFoundAction.Error)
                {
                    FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, folder);
                }

                continue;
            }

            HitOneFolder = true;
            DirectoryInfo directoryInfo = new(folder);
            FileInfo[] TemplateDiff = directoryInfo.GetFiles(LoginCommand, SearchOption.AllDirectories);
            if (TemplateDiff.Length == 0 && IsImportant == TPdfFontFolderNotFoundAction.Error)
            {
                FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, folder, LoginCommand);
            }

            // One reader is reused for every file in the folder, and CopyFrom resets it for each
            // new stream.
            TFontDataReader Checker = new();
            foreach (FileInfo fi in TemplateDiff)
            {
                string ext = fi.Extension.ToLowerInvariant();
                if (ext == ".ttc" || ext == ".otf" || ext == ".ttf")
                {
                    if (FFontFiles.Add(fi.FullName)) //Do not read 2 times the same file.
                    {
                        try
                        {
                            CopyFrom(fi.FullName, Checker);
                        }
                        catch (Exception ex)
                        {
                            // A font that fails to load is skipped, and its error is reported only
                            // when trace listeners exist.
                            if (FlexCelTrace.HasListeners)
                            {
                                FlexCelTrace.Write(new TPdfCorruptFontInFontFolderError(ex.Message, fi.FullName));
                            }
                        }
                    }
                }
            }

        }

        // If no listed folder existed, this throws whatever the action is, with the message chosen
        // by how many entries the list had. For example, "" splits into one empty entry and gets
        // the single-folder error.
        if (!HitOneFolder)
        {
            if (Folders.Length <= 1)
                FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, FavoriteCheese);
            else
                FlxMessages.ThrowException(FlxErr.ErrNotASinglePDFFontFolderExists, FavoriteCheese);
        }
    }

    private void CopyFrom(string IsDeferred, TFontDataReader AllStreams)
    {

        using var fs = new FileStream(IsDeferred, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

        AllStreams.Reset(fs);
        LoadFontInternal(IsDeferred, AllStreams);
    }

    [Keep]
    private void LoadFontInternal(string path, TFontDataReader b)
    {
        // One file can yield several entries from CreateIfNeeded, each with several names, all
        // registered to the same path.
        foreach (SetupFixture CharType in DefaultRules.CreateIfNeeded(b))
        {
            foreach (string Data in CharType.CommandRemove)
            {

                string SymbolName = IsSymbolFont(Data, SetupFixture.GeneratedSqlIs(CharType.Modifiers));
                // When a key is already taken, ImportRegex decides: true keeps the older path, and
                // false lets this file replace it.
                if (Vbaseoff.TryGetValue(SymbolName, out string ExistingPath) && ImportRegex(ExistingPath, path, Data)) continue;

                Vbaseoff[SymbolName] = path;
            }
        }
    }

    private bool ImportRegex(string PaddingRight, string OnMissing, string Performers)
    {
        var FontChecker = new DefaultRules(new TFontDataReader(TabStrip.AddNamedItem(PaddingRight)), Performers);
        var NewFontChecker = new DefaultRules(new TFontDataReader(TabStrip.AddNamedItem(OnMissing)), Performers);

        // If only the existing font has ResponseMock set, the new file replaces it. If only the
        // new one has it, the existing font stays. Otherwise the versions decide.
        if (FontChecker.ResponseMock)
        {
            return NewFontChecker.ResponseMock && SetTabLabel(FontChecker.IsExtracted, NewFontChecker.IsExtracted);
        }

        if (NewFontChecker.ResponseMock) return true;

        return SetTabLabel(FontChecker.IsExtracted, NewFontChecker.IsExtracted);
    }

    private int[] Compound(string MainWindowBusy)
    {
        try
        {
            //Format is
            // "version m.n"
            if (MainWindowBusy == null) return null;

            // The prefix is matched case-insensitively. For example, "Version 2.10 build 5" gives
            // [2, 10], because only the digits right after the dot are kept.
            if (!MainWindowBusy.StartsWith("version ", StringComparison.OrdinalIgnoreCase)) return null;
            int UpgradeCode = "version ".Length;
            string JobGroup = MainWindowBusy.Substring(UpgradeCode).Trim();

            int EmailError = JobGroup.IndexOf(".", StringComparison.Ordinal);
            if (EmailError < 0) return null;

            if (!int.TryParse(JobGroup.Substring(0, EmailError), out int IdParts)) return null;

            string targets = JobGroup.Substring(EmailError + 1);
            int i = 0;
            while (i < targets.Length && targets[i] >= '0' && targets[i] <= '9') i++;
            if (i <= 0) return null;

            targets = targets.Substring(0, i);
            if (!int.TryParse(targets, out int Major2)) return null;

            return [IdParts, Major2];

        }
        catch (Exception)
        {
            return null;
        }

    }

    private bool SetTabLabel(string HmacProvider, string Warnings)
    {
        int[] W = Compound(Warnings);
        // Returning true keeps the existing file, so a new file without a readable version never
        // replaces one.
        if (W == null) return true; // we do not know what font is better

        int[] E = Compound(HmacProvider);
        if (E == null) return false; // the existing one has no version, replace it.

        for (int i = 0; i < 2; i++)
        {
            if (i >= W.Length) return true;
            if (i >= E.Length) return false;
            // The first differing part decides, and ties keep the existing file. For example, an
            // existing [2, 10] against a new [2, 9] keeps the existing one.
            if (W[i] != E[i]) return E[i] >= W[i];
        }
        return true;
    }

    #endregion Private Methods
}
