/*
 * Chooses and writes the font objects used for PDF text. TrickyCast6 decides whether a requested
 * font becomes a built-in standard font or one of two font-data classes. Along the way it reports
 * simulated bold or italic, applies the unlicensed-font policy, and retries with an alias font
 * when that policy calls for replacement. The QueryOptions base keeps each font's resource number,
 * object id and style. It writes font selection, simulated bold through the text rendering mode
 * and simulated italic through a sheared text matrix, and finds fallback fonts for characters.
 * CastEnumerable is the standard-font case: it maps names to four families, splits text at kerning
 * pairs and writes a Type1 font dictionary.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace FlexCel.Pdf
{
    #region QueryOptions
    internal abstract class QueryOptions
    {
        /// <summary>
        /// Font name; CastEnumerable overwrites it with its family's name.
        /// </summary>
        public string RegisterText { get { return ResourceUrlBox; } }
        /// <summary>
        /// Number appended to the FontPrefix token to form this font's resource name in page
        /// content.
        /// </summary>
        protected int DataCapture;
        protected string ResourceUrlBox;

        /// <summary>
        /// Requested style; IsBsonMinKey and TiltFactor read its italic and bold flags.
        /// </summary>
        protected TUIFontStyle NumLineNumbers;
        /// <summary>
        /// Comes from the constructor's Shared argument; CastEnumerable loads kerning pairs only
        /// when it is set.
        /// </summary>
        protected bool IsArgb;
        
        /// <summary>
        /// Style the subclass must simulate; EnsureValue stores it in the state that GetMembers
        /// compares.
        /// </summary>
        protected abstract TUIFontStyle DataTokens { get; }

        internal abstract ProductType EndsWith(WindowsNewLine TotalAmount, int CategoryName, int IsJson, bool FamilyName);
        public abstract QueryOptions AddWarningOnly(int IsZeroInteger, int RawUrl);
        public abstract double DoMouseDown(WindowsNewLine LoginValidator, bool Sensors, int MessageLog, int MoveLayerDown);
        public abstract double WordFromBlank();
        public abstract double ToColorBgra();
        public abstract double ResolveSetter();
        public abstract double StealBuffer();
        public abstract double ReadObjectId();
        public abstract double ChildQuery();
        public abstract double ResolveUrl();
        public abstract void AddPlugin(ResolveFlags IsLastPage, SetChannel AuthType);

        /// <summary>
        /// PDF object id, assigned on the first FormatObject call; 0 or less means it is not
        /// assigned yet.
        /// </summary>
        protected int ClassNameRegex;
        protected TPdfType FakeDnsJson;

        /// <summary>
        /// First fallback font, cached by VisualMode2 for level 0 or below.
        /// </summary>
        [PanoramaTile]
        [Borrower]
        protected QueryOptions SqlInsertLock;

        /// <summary>
        /// Source of fallback fonts; when null, no fallback is returned.
        /// </summary>
        [Borrower]
        protected LeafIndex EpochManager;

        /// <summary>
        /// Set once EnsureValue has selected this font in page content.
        /// </summary>
        internal bool FnDo10;

        /// <summary>
        /// The spaces are removed, then the name is compared without case under the current culture
        /// against the eight standard-name tokens; the result decides replacement under
        /// ReplaceStandardFonts.
        /// </summary>
        private static bool WriteImage(string PathExample)
        {
            PathExample = PathExample.Replace(" ", string.Empty);
            return
                string.Equals(PathExample, ObjectPool.TryRemoveRule(TPdfToken.StHelvetica), StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(PathExample, ObjectPool.TryRemoveRule(TPdfToken.StTimes), StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(PathExample, ObjectPool.TryRemoveRule(TPdfToken.StArial), StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(PathExample, ObjectPool.TryRemoveRule(TPdfToken.StCourier), StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(PathExample, ObjectPool.TryRemoveRule(TPdfToken.StCourierNew), StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(PathExample, ObjectPool.TryRemoveRule(TPdfToken.StMicrosoftSansSerif), StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(PathExample, ObjectPool.TryRemoveRule(TPdfToken.StMicrosoftSerif), StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(PathExample, ObjectPool.TryRemoveRule(TPdfToken.StTimesNewRoman), StringComparison.CurrentCultureIgnoreCase);
        }

         /// <summary>
         /// In PdfStandard output without MinLength, ReplaceAllFonts, or ReplaceStandardFonts with
         /// a standard name, returns a built-in font before any font data is read. Otherwise the
         /// font data is fetched. MinLength or the data's QueryInputFor leads to FakePolicy2, and
         /// every other case leads to GridFileStream with the embed decision. When the license
         /// check asks for replacement, the method calls itself with the alias font and with
         /// VenueResponse.GetItemInfo() in place of ReferenceCount.
         /// </summary>
         internal static QueryOptions TrickyCast6(TFontMapping ProjectionId, TUIFont Goodbye, bool MinLength, int Manifest, TFontEmbed DateTimeN, TFontSubset Subtype, bool EqualValidator, bool Required, TPdfType VarCallsites, ScriptState PublicKeyToken, BindingConfig Successors, LeafIndex DefaultLocator, VenueResponse ReferenceCount)
       {
            if (VarCallsites == TPdfType.PdfStandard && !MinLength)
            {
                if (ProjectionId == TFontMapping.ReplaceAllFonts || (ProjectionId == TFontMapping.ReplaceStandardFonts && WriteImage(Goodbye.Name)))
                {
                    return new CastEnumerable(Goodbye, Manifest, Required, DefaultLocator);
                }
            } 

            TUIFontStyle BeginEventId;
            OPWrapper3 AddTemporary = Successors.BeginChange(Goodbye, PublicKeyToken, Subtype == TFontSubset.Subset, VarCallsites, out BeginEventId);

            // BeginEventId is the part of the style that has to be simulated; any value other than
            // Regular traces a warning naming it through GetProperties.
            if (BeginEventId != TUIFontStyle.Regular) if (FlexCelTrace.CreatedOnUtc) FlexCelTrace.IsBaseOf(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, Goodbye.Name, GetProperties(BeginEventId)), Goodbye.Name, BeginEventId));
            
            bool CorFlags;
            // This path skips the embed decision, and the license is checked against the requested
            // PDF type.
            if (MinLength || AddTemporary.FuntionalTest.QueryInputFor())
            {
                TestWhere(AddTemporary.FuntionalTest, VarCallsites, Goodbye.Name, ReferenceCount.AliasRole, out CorFlags);
                if (CorFlags)
                {
                    return TrickyCast6(ProjectionId, TUIFont.Create(ReferenceCount.GetAlias(), Goodbye.SizeInPoints, Goodbye.Style), MinLength, Manifest, DateTimeN, Subtype, EqualValidator, Required, VarCallsites, PublicKeyToken, Successors, DefaultLocator, VenueResponse.GetItemInfo());
                }

                return new FakePolicy2(Goodbye, Manifest, Subtype, EqualValidator, Required, AddTemporary, BeginEventId, DefaultLocator);
            }

            // Embedding starts as the Embed option, or as what the font data reports for the
            // chosen mode.
            bool ColorMats = DateTimeN == TFontEmbed.Embed || AddTemporary.FuntionalTest.NewSet(DateTimeN);
            // When TestField is true, the tentative choice goes out in FontEmbedEventArgs, and its
            // Embed value after TestOneDouble is the one used.
            if (PublicKeyToken.TestField())
            {
                FontEmbedEventArgs Args = new FontEmbedEventArgs(Goodbye, ColorMats);
                PublicKeyToken.TestOneDouble(Args);
                ColorMats = Args.Embed;
            }

            // Any PDF type other than PdfStandard forces embedding, overriding the event.
            if (VarCallsites != TPdfType.PdfStandard)
            {
                ColorMats = true;
            }
            
            bool Value = false;
            if (ColorMats)
            {
                // Only embedded fonts are license-checked on this path, and the check uses the
                // data's own type (Thing) rather than VarCallsites.
                TestWhere(AddTemporary.FuntionalTest, AddTemporary.Thing, Goodbye.Name, ReferenceCount.AliasRole, out Value);
            }
            if (Value)
            {
                return TrickyCast6(ProjectionId, TUIFont.Create(ReferenceCount.GetAlias(), Goodbye.SizeInPoints, Goodbye.Style), MinLength, Manifest, DateTimeN, Subtype, EqualValidator, Required, VarCallsites, PublicKeyToken, Successors, DefaultLocator, VenueResponse.GetItemInfo());
            }

            return new GridFileStream(Goodbye, Manifest, ColorMats, Subtype, EqualValidator, Required, AddTemporary, BeginEventId, DefaultLocator);
        }

        /// <summary>
        /// Applies the unlicensed-font policy, and does nothing when the data's Standard flag is
        /// false. Replace sets Property2 so that the caller retries with the alias, and traces a
        /// warning. Ignore only traces in PdfStandard output and otherwise falls to the default
        /// case. Error and any other value throw ErrFontNotLicensed.
        /// </summary>
        private static void TestWhere(PowFunction RegexValidator, TPdfType Gender, string Images, TUnlicensedFontAction IsLaunchingNew, out bool Property2)
        {
            Property2 = false;
            if (!RegexValidator.Standard) return;

            switch (IsLaunchingNew)
            {
                case TUnlicensedFontAction.Replace:
                    Property2 = true;
                    if (FlexCelTrace.CreatedOnUtc) FlexCelTrace.IsBaseOf(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, Images), Images));
                    return;

                case TUnlicensedFontAction.Ignore:
                    if (Gender != TPdfType.PdfStandard) goto default;
                    if (FlexCelTrace.CreatedOnUtc) FlexCelTrace.IsBaseOf(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, Images), Images));
                    return;

                default:
                case TUnlicensedFontAction.Error:
                    FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, Images);
                    return;
            }
        }
         /// <summary>
         /// FnDo10 starts false and ClassNameRegex keeps its default of 0, so the font counts as
         /// unused and has no object id until FormatObject runs.
         /// </summary>
         protected QueryOptions(TUIFont JumpOrigins, int VisualLine, bool Shared, LeafIndex FavoriteTeams)
         {
             ResourceUrlBox = JumpOrigins.Name;
             IsArgb = Shared;
             NumLineNumbers = JumpOrigins.Style;
             EpochManager = FavoriteTeams;
             DataCapture = VisualLine;
             FnDo10 = false;
         }

         /// <summary>
         /// Writes the resource name and then a reference to the object id. The id is taken from
         /// MainModule only on the first call and reused afterwards.
         /// </summary>
         public virtual void FormatObject(ResolveFlags VersionFile, SetChannel MainModule)
        {
            LocationRegion.BuildOptions(VersionFile, ObjectPool.TryRemoveRule(TPdfToken.FontPrefix) + DataCapture.ToString(CultureInfo.InvariantCulture) + " ");
            if (ClassNameRegex <= 0)
            {
                ClassNameRegex = MainModule.ToGdkPoint();
            }

            BytesFormatter.Test3655Case2(VersionFile, ClassNameRegex);
        }

         /// <summary>
         /// Returns the fallback for a level. Levels above 0 are fetched on every call without
         /// caching. Level 0 or below fills SqlInsertLock once and passes it to CheckBadFlags on
         /// every call. Returns null when there is no fallback source.
         /// </summary>
         protected QueryOptions VisualMode2(int CreatedForm)
         {
             if (CreatedForm > 0)
             {
                 return EpochManager != null ? EpochManager.Process32First(CreatedForm, NumLineNumbers, IsArgb) : null;
             }

             if (SqlInsertLock == null && EpochManager != null)
             {
                 SqlInsertLock = EpochManager.Process32First(CreatedForm, NumLineNumbers, IsArgb);
             }

             if (EpochManager != null && SqlInsertLock != null)
             {
                 EpochManager.CheckBadFlags(SqlInsertLock);
             }

             return SqlInsertLock;
         }

        /// <summary>
        /// Names a style for the simulated-style message: bold plus italic gives BoldItalic, and
        /// any other flags are ignored.
        /// </summary>
        private static string GetProperties(TUIFontStyle EmailHash)
        {
            if ((EmailHash & TUIFontStyle.Bold) != 0)
            {
                if ((EmailHash & TUIFontStyle.Italic) != 0) return "BoldItalic";
                return "Bold";
            }

            if ((EmailHash & TUIFontStyle.Italic) != 0) return "Italic";
            return "Regular";

        }
        /// <summary>
        /// Shear for simulated italic: it is the third matrix entry in GetFake, and SetTimeRange
        /// uses it to cancel the shear on relative moves.
        /// </summary>
        private const double ToggleButton = 0.3; 

        /// <summary>
        /// Pending italic change: Greater turns the shear on, BaseDir turns it off, and Paintcan
        /// means nothing is pending.
        /// </summary>
        private GenericArg CSharpLegacy;
        /// <summary>
        /// Whether the newest selected state is italic; SetTimeRange uses it for the move
        /// correction.
        /// </summary>
        private bool LBrace;
        /// <summary>
        /// Selects this font at the given size. MaxForwards holds the previously written state and
        /// is updated at the end so the next call can compare. AllDay stays -1 unless GetMembers
        /// changes the bold rendering, and Rating decides whether style changes are handled at all.
        /// </summary>
        public void EnsureValue(ResolveFlags Valuefff, double ArrayProperty, ref ConfigGraph MaxForwards, bool Rating, out double AllDay)
        {
            FnDo10 = true;
            AllDay = -1;
            string memberKey = ObjectPool.TryRemoveRule(TPdfToken.FontPrefix) + DataCapture.ToString(CultureInfo.InvariantCulture) + " " + OperationType.FromNewFormat(ArrayProperty) + " " + ObjectPool.TryRemoveRule(TPdfToken.CommandFont);
            ConfigGraph ErrorName = new ConfigGraph(memberKey, DataTokens, ArrayProperty);

            // When the state is unchanged nothing is written, and no italic change is queued
            // either.
            if (MaxForwards == ErrorName) return;
               
            LocationRegion.PushBack(Valuefff, ErrorName.InternalStore);
            if (Rating) GetMembers(Valuefff, MaxForwards, ErrorName, ref AllDay);
            MaxForwards = ErrorName;

        }
         /// <summary>
         /// Switching bold on, or changing size while bold, writes rendering mode 2 (fill then
         /// stroke) and returns size / 35, so size 35 gives 1. Switching bold off writes mode 0 and
         /// returns 0. Italic changes only set CSharpLegacy, for SetTimeRange to act on.
         /// </summary>
         private void GetMembers(ResolveFlags GlobalSettings, ConfigGraph NonceStore, ConfigGraph TheInt2, ref double HoistedReturn)
        {
            bool bold = (TheInt2.StreamContents & TUIFontStyle.Bold) != 0;
            bool oldBold = (NonceStore.StreamContents & TUIFontStyle.Bold) != 0;

            if (bold)
            {
                if (!oldBold || NonceStore.CorEval != TheInt2.CorEval)
                {
                    LocationRegion.BuildOptions(GlobalSettings, "2 ");
                    LocationRegion.BuildOptions(GlobalSettings, ObjectPool.TryRemoveRule(TPdfToken.CommandTextRendering));
                    LocationRegion.BuildOptions(GlobalSettings, " ");
                    HoistedReturn = TheInt2.CorEval / 35;
                }
            }
            else if (oldBold)
            {
                LocationRegion.BuildOptions(GlobalSettings, "0 ");
                LocationRegion.BuildOptions(GlobalSettings, ObjectPool.TryRemoveRule(TPdfToken.CommandTextRendering));
                LocationRegion.BuildOptions(GlobalSettings, " ");
                HoistedReturn = 0;
            }
            
            // LBrace follows the new state even when no italic change is pending.
            LBrace = (TheInt2.StreamContents & TUIFontStyle.Italic) != 0;
            if ((((int)TheInt2.StreamContents & (int)TUIFontStyle.Italic)) != ((int)NonceStore.StreamContents & (int)TUIFontStyle.Italic))
            {
                if (LBrace)
                {
                    CSharpLegacy = GenericArg.Greater;
                }
                else
                {
                    CSharpLegacy = GenericArg.BaseDir;
                }
            }
            else CSharpLegacy = GenericArg.Paintcan;
        }

        /// <summary>
        /// Positions the next text at (ExitKindToken, Repositories). With an italic change pending,
        /// it writes a full text matrix, sheared or not, and clears the pending change. Otherwise
        /// it writes a move relative to the previous point (Sender, EmailAddress).
        /// </summary>
        public void SetTimeRange(ResolveFlags ExecuteId, double ExitKindToken, double Repositories, double Sender, double EmailAddress)
        {
            switch (CSharpLegacy)
            {
                case GenericArg.BaseDir:
                case GenericArg.Greater:
                    LocationRegion.BuildOptions(ExecuteId, OperationType.UpdateRules(GetFake(ExitKindToken, Repositories, CSharpLegacy == GenericArg.Greater), false));
                    LocationRegion.PushBack(ExecuteId, " " + ObjectPool.TryRemoveRule(TPdfToken.CommandTextMatrix));
                    CSharpLegacy = GenericArg.Paintcan;
                    return;
                default:
                    // Under the shear, a move of (dx, dy) shifts x by an extra 0.3 * dy, so that
                    // amount is subtracted first: dx 10 and dy 20 give 10 - 6 = 4, which the shear
                    // brings back to 10.
                    double dy = LBrace ? -ToggleButton * (Repositories - EmailAddress) : 0;
                    LocationRegion.PushBack(ExecuteId, OperationType.FromNewFormat(ExitKindToken - Sender + dy) + " " + OperationType.FromNewFormat(Repositories - EmailAddress) + " " + ObjectPool.TryRemoveRule(TPdfToken.CommandTextMove));
                    return;
            }
        }

         /// <summary>
         /// Builds the matrix 1 0 c 1 x y, where c is the italic shear or 0.
         /// </summary>
         private double[] GetFake(double PaymentId, double HeaderText, bool DifferentProp)
        {
            double DifferentField = DifferentProp ? ToggleButton : 0;
            return new[] { 1, 0, DifferentField, 1, PaymentId, HeaderText };
        } 
        
        public bool IsBsonMinKey
        {
            get
            {
                return (NumLineNumbers & TUIFontStyle.Italic) != 0;
            }
        }

        public bool TiltFactor
        {
            get
            {
                return (NumLineNumbers & TUIFontStyle.Bold) != 0;
            }
        }

        /// <summary>
        /// True while an italic change from EnsureValue is waiting for the next SetTimeRange.
        /// </summary>
        public bool CheckCounts()
        {
            return CSharpLegacy != GenericArg.Paintcan;
        }
    }
    #endregion

    #region CastEnumerable
    /// <summary>
    /// Built-in standard font: it reads no font data, takes its metrics from fixed tables, and is
    /// written as a Type1 dictionary naming one of four families.
    /// </summary>
    internal class CastEnumerable : QueryOptions
    {
        /// <summary>
        /// Family chosen in the constructor; its int value indexes the metric tables and selects
        /// the widths and kerning.
        /// </summary>
        private readonly AddNoiseEffect LogBox;

        /// <summary>
        /// Per-family values, with one entry per family indexed by LogBox.
        /// </summary>
        private static readonly int[]  Plugin = { 683, 718, 693, 629 };
        private static readonly int[]  RPRealmUri = { 217, 207, 216, 157 };
        private static readonly int[]  FnDo4 = { -100, -100, -100, -100 };
        private static readonly int[]  MachineHash = { 50, 50, 50, 50 };
        private static readonly int[]  PutPointer = { 150, 150, 150, 150 };
        
        /// <summary>
        /// Character widths for the family and style, used to measure text.
        /// </summary>
        private readonly int[] SignedKey;

        /// <summary>
        /// Kerning pairs for the family and style; loaded only when IsArgb is set, and null
        /// otherwise.
        /// </summary>
        [Borrower]
        private readonly SortTypeFlag IsIdentity;

        public CastEnumerable(TUIFont Expires, int AuthorizeLabel, bool LoadedScripts, LeafIndex HandlerEnd)
            : base(Expires, AuthorizeLabel, LoadedScripts, HandlerEnd)
        {
            // The uppercased, space-free name is wrapped in semicolons so that it can only match
            // an entry delimited on both sides; e.g. "Times New Roman" is searched as
            // ;TIMESNEWROMAN;.
            string normalized = ";" + Expires.Name.Replace(" ", string.Empty).ToUpperInvariant() + ";";
            if (ObjectPool.TryRemoveRule(TPdfToken.StSymbolFonts).IndexOf(normalized, StringComparison.Ordinal) >= 0)
            {
                ResourceUrlBox = ObjectPool.TryRemoveRule(TPdfToken.PsSymbol);
                LogBox = AddNoiseEffect.Alignment4;
            }
            else if (ObjectPool.TryRemoveRule(TPdfToken.StSerifFonts).IndexOf(normalized, StringComparison.Ordinal) >= 0)
            {
                ResourceUrlBox = ObjectPool.TryRemoveRule(TPdfToken.PsTimes);
                LogBox = AddNoiseEffect.AcceptHeader;
            }
            else if (ObjectPool.TryRemoveRule(TPdfToken.StFixedFonts).IndexOf(normalized, StringComparison.Ordinal) >= 0)
            {
                ResourceUrlBox = ObjectPool.TryRemoveRule(TPdfToken.PsCourier);
                LogBox = AddNoiseEffect.Mappers;
            }
            else
            {
                // Names found in no list fall back to the Helvetica family.
                ResourceUrlBox = ObjectPool.TryRemoveRule(TPdfToken.PsHelvetica);
                LogBox = AddNoiseEffect.SampleCount;
            }

            SignedKey = CharSerializer.CtorDefault(LogBox, NumLineNumbers);
            if (IsArgb) IsIdentity = CharSerializer.GetLines(LogBox, NumLineNumbers);
        }

        /// <summary>
        /// Builds a slash, the family name and a style suffix. The Times family takes bold, italic,
        /// bold-italic or roman suffixes. Other families take bold, oblique or bold-oblique, and
        /// nothing for regular.
        /// </summary>
        private string HavingToWhere()
        {
            string Result = "/" + ResourceUrlBox;
            // Compares the name without its leading slash against the Times name.
            if (string.Compare(Result, 1, ObjectPool.TryRemoveRule(TPdfToken.PsTimes), 0, Result.Length, StringComparison.CurrentCulture) == 0)
            {
                if ((NumLineNumbers & TUIFontStyle.Italic) != 0)
                {
                    if ((NumLineNumbers & TUIFontStyle.Bold) != 0) Result += ObjectPool.TryRemoveRule(TPdfToken.PsBoldItalic);
                    else Result += ObjectPool.TryRemoveRule(TPdfToken.PsItalic);
                }
                else if ((NumLineNumbers & TUIFontStyle.Bold) != 0) Result += ObjectPool.TryRemoveRule(TPdfToken.PsBold);
                else Result += ObjectPool.TryRemoveRule(TPdfToken.PsRoman);
            }
            else 
            {
                if ((NumLineNumbers & TUIFontStyle.Italic) != 0)
                {
                    if ((NumLineNumbers & TUIFontStyle.Bold) != 0) Result += ObjectPool.TryRemoveRule(TPdfToken.PsBoldOblique);
                    else Result += ObjectPool.TryRemoveRule(TPdfToken.PsOblique);
                }
                else if ((NumLineNumbers & TUIFontStyle.Bold) != 0) Result += ObjectPool.TryRemoveRule(TPdfToken.PsBold);
            }
            return Result;
        }

        /// <summary>
        /// Standard fonts simulate no style, so GetMembers never switches bold rendering on for
        /// them.
        /// </summary>
        protected override TUIFontStyle DataTokens
        {
            get { return TUIFontStyle.Regular; }
        }

        /// <summary>
        /// Text in these fonts is always declared with the encoding named by WinAnsiEncodingName.
        /// </summary>
        private static string SignOutAsync()
        {
            return ObjectPool.TryRemoveRule(TPdfToken.WinAnsiEncodingName);
        }

        /// <summary>
        /// Converts HardwareId characters of OptionValues.Strong, starting at PushedToken, into
        /// pieces with widths. Without kerning, the whole run is one piece measured by DoMouseDown.
        /// With kerning, the run is cut before each character that forms a kerned pair with the one
        /// before it. Each piece carries its summed width and that pair's kerning value, and the
        /// last piece has kerning 0.
        /// </summary>
        internal override ProductType EndsWith(WindowsNewLine OptionValues, int PushedToken, int HardwareId, bool IssuedUtc)
         {
             if (IssuedUtc)
             {

                ProductType Result = new ProductType();
                int BitFactor = 0;
                double SequenceKeyValue= 0;
                // E.g. 4 characters with a kerned pair at 1 and 2: at i = 2, characters 0..1
                // become a piece and BitFactor becomes 2, so the final piece is characters 2..3.
                for (int i = 1; i < HardwareId; i++)
                {
                    SequenceKeyValue += Analytics.TypeChar(OptionValues.Strong[PushedToken + i - 1], SignedKey);

                    uint PlayTimeList = Analytics.InitRequest(OptionValues.Strong[PushedToken + i - 1], OptionValues.Strong[PushedToken + i]);

                    int kerning;
                    if (IsIdentity.TryGetValue(PlayTimeList, out kerning)) 
                    {
                        Result.Install.Add(new TAnchor(ModelSubDto.TestPushEach(AnnotationList.EndpointFor(OptionValues.Strong, PushedToken + BitFactor, i - BitFactor)), 0, 0, SequenceKeyValue, kerning, 0, 0));
                        BitFactor = i;
                        SequenceKeyValue = 0;
                    }
                }

                SequenceKeyValue += Analytics.TypeChar(OptionValues.Strong[PushedToken + HardwareId - 1], SignedKey);
                Result.Install.Add(new TAnchor(ModelSubDto.TestPushEach(AnnotationList.EndpointFor(OptionValues.Strong, PushedToken + BitFactor, HardwareId - BitFactor)), 0, 0, SequenceKeyValue, 0, 0, 0));

                return Result;
             }

             return new ProductType(ModelSubDto.TestPushEach(AnnotationList.EndpointFor(OptionValues.Strong, PushedToken, HardwareId)), DoMouseDown(OptionValues, IssuedUtc, PushedToken, HardwareId));
        }
        
         /// <summary>
         /// Returns this font if it can show the character. Otherwise it asks fallback level
         /// CommitStampEnd and lets that font try with the next level, and returns null once no
         /// fallback is left.
         /// </summary>
         public override QueryOptions AddWarningOnly(int AllTasks, int CommitStampEnd)
        {
             if (AnnotationList.CredEnumerate(AllTasks)) return this;
             QueryOptions NextTableView = VisualMode2(CommitStampEnd);
             return NextTableView == null ? null : NextTableView.AddWarningOnly(AllTasks, CommitStampEnd + 1);
        }

        /// <summary>
        /// Widens the encoded bytes to ints and totals their widths with kerning through
        /// LookupPrefix; the bool array starts all false.
        /// </summary>
        public override double DoMouseDown(WindowsNewLine FriendlyName, bool SpaRoom1, int EventCategory, int Public)
        {
            byte[] Helper = AnnotationList.EndpointFor(FriendlyName.Strong, EventCategory, Public);
            int[] SyncTimeout = new int[Helper.Length];
            bool[] UpdateSqlCommand = new bool[Helper.Length];
            for (int i = 0; i < Helper.Length; i++)
            {
                SyncTimeout[i] = Helper[i];
            }

            return Analytics.LookupPrefix(SyncTimeout, SpaRoom1, SignedKey, IsIdentity, 1000, UpdateSqlCommand);
        } 

#region Font Metrics

        /// <summary>
        /// Each metric is the table entry for the chosen family; the last two are 0 for every
        /// standard family.
        /// </summary>
        public override double WordFromBlank()
        {
            return PutPointer[(int)LogBox];
        }

        public override double ToColorBgra()
        {
            return Plugin[(int)LogBox];
        }

        public override double ResolveSetter()
        {
            return RPRealmUri[(int)LogBox];
        }

        public override double StealBuffer()
        {
            return FnDo4[(int)LogBox];
        }

        public override double ReadObjectId()
        {
            return MachineHash[(int)LogBox];
        }

        public override double ChildQuery()
        {
            return 0;
        }

        public override double ResolveUrl()
        {
            return 0;
        }
#endregion


         /// <summary>
         /// Writes the font object under the id that FormatObject assigned, so FormatObject must
         /// run first; the entries are Type Font, Subtype Type1, the BaseFont from HavingToWhere
         /// and the fixed encoding.
         /// </summary>
         public override void AddPlugin(ResolveFlags CommandScript, SetChannel ItemsAdded)
        {
             BytesFormatter.AddNullType(ItemsAdded, CommandScript, ClassNameRegex);

             BadJob2.IsNextToMargin(CommandScript);
            BadJob2.MatchArguments(CommandScript, TPdfToken.TypeName, TPdfToken.FontName);
            BadJob2.MatchArguments(CommandScript, TPdfToken.SubtypeName, TPdfToken.Type1Name);
            BadJob2.GetReadLock(CommandScript, TPdfToken.BaseFontName, HavingToWhere());
            BadJob2.GetReadLock(CommandScript, TPdfToken.EncodingName, SignOutAsync());
            BadJob2.OnReconnecting(CommandScript);
            BytesFormatter.MatchString(CommandScript);
        }
    }
    #endregion

}
