/*
 * Holds one workbook theme as the raw bytes of its theme record (SELECT), plus a parsed TTheme
 * (HasPredicate) and six OneExtension slots. On reading, ReadFromString takes the version stored
 * at offset 12. It returns a ready instance from a static cache built once from an embedded zip.
 * Only an unknown version leads to joining continuation records onto the bytes and parsing them.
 * On writing, EnsureIndexes produces bytes from the theme when none are held. ReadDigit then
 * splits them into a theme record followed by continuation records, and CloseAsync and TestIn
 * report the matching count and size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Variance
	/// <summary>
	/// Contains the source of a theme, as it was read from a file. Themes are not read into TMsThemePackage until really needed, as themes take a lot of
	/// space (200K for 2007) and a workbook could be full of them.
	/// </summary>
	internal class Variance: AnyEnumerable
	{
        #region Variables
        /// <summary>
        /// Length of the fixed prefix at the start of SELECT; parsing begins after it, and the
        /// version is read inside it at offset SudoRequired.
        /// </summary>
        const int MaxRead = 16;
        /// <summary>
        /// Offset of the version number, and also the length of the prefix stripped from each
        /// continuation when reading and added to each when writing.
        /// </summary>
        const int SudoRequired = MaxRead - 4;

        /// <summary>
        /// Maximum bytes carried by the first record; each continuation carries at most
        /// UnexpectedEOF - SudoRequired, 8211 bytes.
        /// </summary>
        const int UnexpectedEOF = 8223;

        internal OneExtension LpRebootMsg;
        internal OneExtension NotEqualValues;
        internal OneExtension PolyType;
        internal OneExtension ContextMock;
        internal OneExtension ActualUri;
        internal OneExtension Refanytype;

        /// <summary>
        /// Full record bytes, prefix included; null until read, after a parse failure, or after
        /// DoBuildToolBar, which lets EnsureIndexes rebuild them.
        /// </summary>
        internal byte[] SELECT;
        internal TTheme HasPredicate;
        #endregion

        #region Constructors
        internal Variance()
        {
            HasPredicate = new TTheme();
        }

        /// <summary>
        /// A known version returns the cached instance without parsing the embedded data; otherwise
        /// a new instance is built and parsed. Bytes shorter than MaxRead read as version 0.
        /// </summary>
        public static Variance ReadFromString(byte[] SpaDeepTissue, PendingEvent FavoriteNumber, WriteConcern WriteCallCount)
        {
            Variance Result;
            if (ItemQuestion3(PopLocalMinima(SpaDeepTissue), out Result)) return Result;

            return new Variance(SpaDeepTissue, FavoriteNumber, WriteCallCount);
        }

        /// <summary>
        /// ReadOptions runs last because it reads SELECT, which must already be assigned.
        /// </summary>
        internal Variance(byte[] ToolbarOrder, PendingEvent LocalVarToken, WriteConcern Permanant)
        {
            HasPredicate = null;
            SELECT = ToolbarOrder;
            ReadOptions(LocalVarToken, Permanant);
        }

        /// <summary>
        /// Used by DoRead: the theme and byte array are cloned rather than shared, and null inputs
        /// stay null.
        /// </summary>
        private Variance(TTheme HistorySize, byte[] NaughtyStuff, OneExtension SubTenantName, OneExtension ServerCount,
            OneExtension RenewalDate, OneExtension LocalFileName, OneExtension SubscriptionId, OneExtension IsThreadSafe)
        {
            if (HistorySize == null) HasPredicate = null;
            else
            {
                HasPredicate = HistorySize.Clone();
            }
            if (NaughtyStuff == null) SELECT = null;
            else
            {
                SELECT = (byte[])NaughtyStuff.Clone();
            }
            LpRebootMsg = OneExtension.ToNumber(SubTenantName);
            NotEqualValues = OneExtension.ToNumber(ServerCount);
            PolyType = OneExtension.ToNumber(RenewalDate);
            ContextMock = OneExtension.ToNumber(LocalFileName);
            ActualUri = OneExtension.ToNumber(SubscriptionId);
            Refanytype = OneExtension.ToNumber(IsThreadSafe);
        }

        private void ReadOptions(PendingEvent Iterators, WriteConcern RequestOptions)
        {
            HasPredicate = new TTheme();
            // The version is taken before continuation data is appended; appending only adds to
            // the end, so the recomputation in the catch block gets the same value.
            HasPredicate.ThemeVersion = PopLocalMinima(SELECT);
            // Runs before parsing so XML spread over continuation records is parsed as one block.
            InsertScanbeam(Iterators);
            //If the file is really corrupted (and does not contain a correct embedded theme) we just save the version, and read
            //the theme that we know corresponds to that version, to the cache.
            if (SELECT != null && SELECT.Length > MaxRead)
            {
                try
                {
                    // Parsing skips the MaxRead prefix; a record of exactly MaxRead bytes, as
                    // EnsureIndexes writes for the standard 2007 theme, is not parsed.
                    using (MemoryStream m = new MemoryStream(SELECT, MaxRead, SELECT.Length - MaxRead))
                    {
                        bool raiseErrorOnInvalidFont = false;
                        using (Content xls = new Content(m, false, null, string.Empty, TExcelFileErrorActions.All, false, true, ref raiseErrorOnInvalidFont))
                        {
                            RequestOptions.WithCookies(xls, null).BucketSort(this, true);
                        }
                    }
                }
                catch (FlexCelException)
                {
                    // Only the version survives a parse failure; with SELECT null, ReadDigit
                    // writes nothing until EnsureIndexes rebuilds the bytes.
                    HasPredicate = new TTheme();
                    HasPredicate.ThemeVersion = PopLocalMinima(SELECT);
                    SELECT = null;
                }

            }
        }

        /// <summary>
        /// Null or arrays shorter than MaxRead give 0.
        /// </summary>
        private static int PopLocalMinima(byte[] SourceProjects)
        {
            if (SourceProjects != null && SourceProjects.Length >= MaxRead)
                return (int)FlexCel.Core.MetroImage.PutTimeout(SourceProjects, SudoRequired);

            return 0;
        }
        #endregion

        #region Static read
        /// <summary>
        /// Runs once, through the static initializer of ViewEngineHost; a missing resource raises
        /// an internal error.
        /// </summary>
        private static Dictionary<int, Variance> ApplyOpacity()
        {
            Dictionary<int, Variance> Result = new Dictionary<int, Variance>();

            using (TZippyReader zippyReader = new TZippyReader(true))
            {
                Stream st = AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream("FlexCel.XlsAdapter.EmptyThemes.zip");
                if (st == null) FlxMessages.ThrowException(FlxErr.ErrInternal);
                zippyReader.Open(st, true);

                foreach (TExcelFileFormat que in UrlNewTarget.VerifyErrorUri(typeof(TExcelFileFormat)))
                {
                    // Formats for which BeginPutBlock returns null have no file and are skipped.
                    string RODCInboundConnection = BeginPutBlock(que);
                    if(RODCInboundConnection!=null)
                    using (Stream xml = zippyReader.GetFile(RODCInboundConnection))
                        using (MemoryStream Mod = new MemoryStream((int)xml.Length + 16))
                        {
                            // Copied into a MemoryStream and rewound so Content reads the entry
                            // from the start.
                            Sh.CopyStream(xml, Mod);
                            Mod.Position = 0;
                            using (Content ForeignReferenceFile = Content.CreateIfNeeded(Mod, false))
                            {
                                CSharpParser EventCount = TCodeNameRecord.Uncountables.WithCookies(ForeignReferenceFile, null);

                                // A fresh instance has SELECT null, so cached themes carry only
                                // the parsed theme and its version.
                                Variance Empty = new Variance();
                                EventCount.BucketSort(Empty, false);

                                // Entries are keyed by the version of the format, so a later
                                // format with the same version replaces an earlier entry.
                                Empty.HasPredicate.ThemeVersion = TTheme.GetThemeVersion(que);
                                Result[Empty.HasPredicate.ThemeVersion] = Empty;
                            }
                        }
                }
            }

            return Result;
        }

        /// <summary>
        /// v2003 and v2007 give null, v2021 reuses the 2019 file, and an unlisted value throws an
        /// internal error.
        /// </summary>
        private static string BeginPutBlock(TExcelFileFormat PrivateRead)
        {
            switch (PrivateRead)
            {
                case TExcelFileFormat.v2003:
                case TExcelFileFormat.v2007:
                    return null;

                case TExcelFileFormat.v2010:
                    return "theme2010.xml";

                case TExcelFileFormat.v2013:
                    return "theme2013.xml";

                case TExcelFileFormat.v2016:
                    return "theme2016.xml";

                case TExcelFileFormat.v2019:
                    return "theme2019.xml";

                case TExcelFileFormat.v2021:
                    return "theme2019.xml";

                case TExcelFileFormat.v2023:
                    return "theme2023.xml";

                default:
                    XlsMessages.ThrowException(XlsErr.ErrInternal);
                    return null;
            }
        }
        #endregion


        /// <summary>
        /// Walks the MonitorEnter chain twice, first to total the size and then to copy, appending
        /// each chunk minus its first SudoRequired bytes. A shorter chunk throws ErrExcelInvalid.
        /// Example: a 100-byte SELECT with chunks of 50 and 30 bytes grows by 38 + 18 to 156.
        /// </summary>
        private void InsertScanbeam(PendingEvent NotNullTwo)
        {
            PendingEvent CurrentClump = NotNullTwo;
            int Old = 0;
            while (CurrentClump != null)
            {
                if (CurrentClump.GroupName.Length < SudoRequired) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                Old += CurrentClump.GroupName.Length - SudoRequired;
                CurrentClump = CurrentClump.MonitorEnter;
            }

            // An empty chain, or chunks of exactly SudoRequired bytes, leave SELECT untouched.
            if (Old == 0) return;

            byte[] t = new byte[SELECT.Length + Old];
            Array.Copy(SELECT, 0, t, 0, SELECT.Length);

            CurrentClump = NotNullTwo;
            int i = SELECT.Length;
            while (CurrentClump != null)
            {
                Array.Copy(CurrentClump.GroupName, SudoRequired, t, i, CurrentClump.GroupName.Length - SudoRequired);
                i += CurrentClump.GroupName.Length - SudoRequired;
                CurrentClump = CurrentClump.MonitorEnter;
            }

            SELECT = t;
        }


        #region Abstract Members
        protected override AnyEnumerable DoRead(OperatorCast WhenExpression)
        {
            return new Variance(HasPredicate, SELECT, LpRebootMsg, NotEqualValues, PolyType, ContextMock, ActualUri, Refanytype);
        }
        #endregion

        #region Propierties
        /// <summary>
        /// Count of continuation records ReadDigit emits: bytes beyond UnexpectedEOF divided by
        /// 8211, rounded up. Example: 20000 bytes leave 11777, giving 11776 / 8211 + 1 = 2. SELECT
        /// must be non-null.
        /// </summary>
        internal int CloseAsync()
        {
            //For very large themes, we will split 1 big record into several. 

            int Result = SELECT.Length;

            if (Result <= UnexpectedEOF) return 0;

            Result -= UnexpectedEOF;

            return (Result - 1) / (UnexpectedEOF - SudoRequired) + 1;
        }

        /// <summary>
        /// Example: 20000 bytes become a theme record of 8223 bytes, then continuations carrying
        /// 8211 and 3566 bytes, matching CloseAsync.
        /// </summary>
        internal override void ReadDigit(PragmaCmd LOGOUT, OutlineData PublishedDate, int TextVersion)
        {
            if (SELECT == null) return;

            ushort l = (ushort)Math.Min(SELECT.Length, UnexpectedEOF);
            LOGOUT.SplitName((int)TExcelRecordId.xlrTheme, l);
            LOGOUT.NewLines1(SELECT, l);

            int Remaining = SELECT.Length - UnexpectedEOF;

            int Pos = l;
            while (Remaining > 0)
            {
                l = (ushort)Math.Min(Remaining, UnexpectedEOF - SudoRequired);                
                // The declared size adds SudoRequired for the prefix written ahead of the chunk,
                // the same length InsertScanbeam strips when reading.
                LOGOUT.SplitName((int)TExcelRecordId.xlrContinueFrt12, (ushort)(l + SudoRequired));
                LOGOUT.DecodeRot13((int)TExcelRecordId.xlrContinueFrt12);
                LOGOUT.NewLines1(new byte[10], 10);
                LOGOUT.GetBufferSize(SELECT, Pos, l);

                Remaining -= l;
                Pos += l;
            }
        }
        
        /// <summary>
        /// FeatureSetup plus 4 for the first record and MaxRead per continuation, that is, 4 more
        /// than the SudoRequired prefix each continuation carries.
        /// </summary>
        internal override int TestIn()
        {
            if (SELECT != null) return FeatureSetup() + 4 + MaxRead * CloseAsync();
            else return 0;
        }
        
        internal override int FeatureSetup()
        {
            if (SELECT == null) return 0;
            return SELECT.Length;
        }

        /// <summary>
        /// Does nothing when bytes exist. The standard 2007 theme becomes only the MaxRead prefix
        /// with a fixed number at offset SudoRequired, which PopLocalMinima later reads back as the
        /// version. Any other theme is written as XML after the prefix.
        /// </summary>
        internal void EnsureIndexes(EffectData ScriptPack)
        {
            if (SELECT != null) return;
            if (HasPredicate.IsStandard2007)
            {
                SELECT = new byte[MaxRead];
                FlexCel.Core.MetroImage.UnpackPointer(SELECT, 0, (int)TExcelRecordId.xlrTheme);
                FlexCel.Core.MetroImage.BeforeTest(SELECT, SudoRequired, 124226L);
            }
            else
            {
                using (MemoryStream m = new MemoryStream())
                {
                    using (AXmlObject xml = new AXmlObject(m, true, ScriptPack.ChildRules.PersonType.XlsxExtraCompatibility, ObjectWriter.Export(false)))
                    {
                        NodeOutput tw = new NodeOutput(xml, null, ScriptPack);
                        tw.GetRegions();
                        tw.KeyEquals();
                        tw.NotifyWatches(true);
                    }
                    // m is measured only after the writer's using block has ended, so the written
                    // output is complete.
                    SELECT = new byte[m.Length + 16];

                    FlexCel.Core.MetroImage.UnpackPointer(SELECT, 0, (int)TExcelRecordId.xlrTheme);
                    m.Position = 0;
                    Sh.Read(m, SELECT, MaxRead, (int)m.Length);
                }
            }
        }

        internal override int FauxResultPath
        {
            get { return (int)TExcelRecordId.xlrTheme; }
        }
        #endregion
        #region Ext methods

        internal void EndAddMessage(Assumes ModifierType)
        {
            OneExtension.SetLineLength(ref LpRebootMsg, ModifierType);
        }

        internal void EnumAddition(Assumes InheritsType)
        {
            OneExtension.SetLineLength(ref NotEqualValues, InheritsType);
        }

        internal void GetMappings(Assumes DataSubtype)
        {
            OneExtension.SetLineLength(ref PolyType, DataSubtype);
        }

        internal void AllSentence(Assumes NumPages)
        {
            OneExtension.SetLineLength(ref ContextMock, NumPages);
        }

        internal void StaticMembers(TThemeFont RenderThreads, Assumes KeepRule)
        {
            // Casting to object forces a reference comparison, so only this theme's own major or
            // minor font instance matches; any other font throws an internal error.
            if ((object)RenderThreads == (object)HasPredicate.Elements.FontScheme.MajorFont)
            {
                OneExtension.SetLineLength(ref ActualUri, KeepRule);
                return;
            }

            if ((object)RenderThreads == (object)HasPredicate.Elements.FontScheme.MinorFont)
            {
                OneExtension.SetLineLength(ref Refanytype, KeepRule);
                return;
            }

            XlsMessages.ThrowException(XlsErr.ErrInternal);
        }

        /// <summary>
        /// Clearing the bytes makes the next EnsureIndexes call rebuild them from HasPredicate.
        /// </summary>
        internal void DoBuildToolBar()
        {
            this.HasPredicate.ThemeVersion = 0;
            this.SELECT = null;
        }

        /// <summary>
        /// Looks up the cache by version; the found instance passes through PointIsVertex before
        /// being handed out.
        /// </summary>
        public static bool ItemQuestion3(int ParentControl, out Variance Collections)
        {
            bool Result = ViewEngineHost.TryGetValue(ParentControl, out Collections);
            Collections = (Variance)PointIsVertex(Collections, null);
            return Result;
        }
        #endregion
        #region Static fields
        /// <summary>
        /// Filled by ApplyOpacity at type initialization; an exception there surfaces as a
        /// TypeInitializationException on later uses of Variance.
        /// </summary>
        static readonly Dictionary<int, Variance> ViewEngineHost = ApplyOpacity();
        #endregion
    }
	#endregion
}
