/*
 * Serializes PDF dictionaries, resource lists and the cross-reference section into a TraceTarget
 * buffer. BaseObject turns strings into bytes, and TypeNameList builds dictionary entries from
 * TPdfToken keys on top of it. OpenIdTextBox keeps fonts in a keyed table and images, hatches,
 * shadings, patterns and states in sorted, de-duplicated lists. When a UIntConstant has been
 * attached through DefWindowProc, OpenIdTextBox also registers each resource there, so that
 * UIntConstant can write its own resource dictionary using OpenIdTextBox's static writers.
 * StringsFixture reserves object numbers, records a position for each one, and writes them either
 * as a text table or as a binary stream.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Globalization;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Render;
using System.Diagnostics.CodeAnalysis;

#endregion

namespace FlexCel.Pdf
{
    /// <summary>
    /// Base class for PdfObjects.
    /// </summary>
    internal abstract class BaseObject
    {
        /// <summary>
        /// Encoding used by VariadicArgs3d and by the ASCII-only branch of InternalWriteAsUnicode.
        /// </summary>
        internal static readonly Encoding Ascii = RedFoo.NotIncluded;


        /// <summary>
        /// Writes a string to a TPdfMyByteArray.
        /// </summary>
        /// <param name="MemBuf">byte array.</param>
        /// <param name="s">String to Write.</param>
        public static void VariadicArgs3d(TraceTarget MemBuf,  string s)
        {
            // No line terminator is added here. Callers append tokens themselves or use InfoFormat
            // when the text must end a line.
            byte[] Bytes = BaseObject.Ascii.GetBytes(s);
            MemBuf.EnumValue(Bytes);
        }


        #region WriteLine overloads
        /// <summary>
        /// Writes a string to a PdfMemoryStream and adds a end of line char.
        /// </summary>
        /// <param name="MemBuf">byte array.</param>
        /// <param name="s">String to Write.</param>
        public static void InfoFormat(TraceTarget MemBuf, string s)
        {
            // The terminator is appended before encoding, so text and line end reach the buffer in
            // one write with the same encoding.
            VariadicArgs3d(MemBuf, s + FnMode.CellSize);
        }

        /// <summary>
        /// Writes a string to a PdfMemoryStream.
        /// </summary>
        /// <param name="MemBuf">byte array.</param>
        /// <param name="s">String to Write.</param>
        public static void OnExposeEvent(TraceTarget MemBuf, string s)
        {
            //Small optimization to write asci values un non unicode encoding.
            bool NonAsciiValue=false;
            // The scan stops at the first character above 127, and that one character switches the
            // whole string to the Unicode branch. For example, "Abc" gives 3 bytes, while "Äb"
            // gives the two mark bytes plus 4, so 6 bytes go to CountRead.
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i]>127) 
                {
                    NonAsciiValue = true;
                    break;

                }
            }

            // The mark is passed in rather than prepended here, so it appears only when the
            // Unicode branch is taken.
            InternalWriteAsUnicode(MemBuf, s, NonAsciiValue, "\uFEFF");
        }


        private static void InternalWriteAsUnicode(TraceTarget MemBuf, string s, bool NonAsciiValue, string ByteOrderMark)
        {
            byte[] Bytes = null;
            if (NonAsciiValue)
            {
                // Big-endian UTF-16 of the mark plus the text, so the output starts with FE FF and
                // then has two bytes per UTF-16 unit.
                Bytes = Encoding.BigEndianUnicode.GetBytes(ByteOrderMark + s);
            }
            else
            {
                Bytes = BaseObject.Ascii.GetBytes(s);
            }

            // The result of ReaderStrategy.CountRead, not Bytes, is what reaches the buffer. Both
            // branches go through it.
            byte[] BytesNoNulls = ReaderStrategy.CountRead(Bytes);

            MemBuf.EnumValue(BytesNoNulls);
        }

        /// <summary>
        /// Same write path as InternalWriteAsUnicode, but the bytes come from Filter.AlterChain
        /// instead of a fixed encoding choice.
        /// </summary>
        public static void AddProfile(TraceTarget MemBuf, string Data,  MyBinding Filter)
        {
            byte[] Bytes = null;
            Bytes = Filter.AlterChain(Data);

            byte[] BytesNoNulls = ReaderStrategy.CountRead(Bytes);

            MemBuf.EnumValue(BytesNoNulls);
        }
        #endregion
    }


    #region TPdfNameList
    /// <summary>
    /// Helper to write dictionaries.
    /// </summary>
    internal class TypeNameList: BaseObject
    {

        #region Constructor
        public TypeNameList()
        {
        }
        #endregion

        #region Events

        #region ToString
        /// <summary>
        /// Writes the start of a dictionary.
        /// </summary>
        /// <param name="MemBuf">byte array.</param>

        public static void AnalyzeLambda(TraceTarget MemBuf)
        {
            // Writes the start token with no line end. Each call must be paired with AddType,
            // which writes the end token and a line end, or the output is left unbalanced.
            BaseObject.VariadicArgs3d(MemBuf, FnMode.IsModule(TPdfToken.StartDictionary));
        }

        public static void AddType(TraceTarget MemBuf)
        {
            BaseObject.InfoFormat(MemBuf, FnMode.IsModule(TPdfToken.EndDictionary));
        }



        public static void HandleInvite(TraceTarget MemBuf, TPdfToken Key, string Value)
        {               
            // Key, one space and the raw value, with no escaping and no line end. The value must
            // already be in its final token form.
            VariadicArgs3d(MemBuf, FnMode.IsModule(Key) + " " + Value);
        }


        public static void GetShared(TraceTarget MemBuf, TPdfToken Key, string Value)
        {
            // The key is followed directly by the open-string token. The value then goes through
            // OnExposeEvent, so non-ASCII text is written as big-endian UTF-16 with a mark between
            // the string delimiters.
            BaseObject.VariadicArgs3d(MemBuf, FnMode.IsModule(Key) + FnMode.IsModule(TPdfToken.OpenString));
            BaseObject.OnExposeEvent(MemBuf, Value);
            BaseObject.VariadicArgs3d(MemBuf, FnMode.IsModule(TPdfToken.CloseString));
        }


        public static void ToTypeSystem(TraceTarget MemBuf, TPdfToken Key, int Value)
        {
            // The integer is formatted by ValueParser.IsTopHorz before being written as a plain
            // key/value entry.
            HandleInvite(MemBuf, Key, ValueParser.IsTopHorz(Value));
        }

        internal static void RemoveMapFor(TraceTarget MemBuf, TPdfToken Key, TPdfToken Value)
        {
            string Left = FnMode.IsModule(Key);
            string Right = FnMode.IsModule(Value);

            // A value that begins with '/' already separates itself from the key. So "/K" and "/V"
            // give "/K/V", while "/K" and "true" give "/K true". Right must not be empty, because
            // its first character is read.
            if (Right[0] != '/') Left += " ";

            VariadicArgs3d(MemBuf, Left + Right);
        }

        #endregion

        #endregion
    }
    #endregion

    #region TPdfSimpleDictionary
    /// <summary>
    /// Another dictionary, designed for few items.
    /// This is best suited to resources.
    /// </summary>
    internal class UIntConstant
    {

        /// <summary>
        /// Holds the fonts used by this collector, keyed by the string built in
        /// OpenIdTextBox.Discover. The lists below are kept sorted by their element type's default
        /// ordering, each holding one kind of resource, and each is written by HasValidClaims.
        /// </summary>
        private ShellExecutor TranslateEx = new ShellExecutor();
        private List<UrlFixture> EnableColor = new List<UrlFixture>();
        private List<FubuRegistry> ClearSelection = new List<FubuRegistry>();
        private List<ConsoleTarget> UtcNow = new List<ConsoleTarget>();
        private List<FetchResponse> BokehFigure = new List<FetchResponse>();
        private List<ResourceLoader> ToArray = new List<ResourceLoader>();
        private List<DockGroup> PhysicalWidth = new List<DockGroup>();




        public UIntConstant()
        {
        }

        #region Private Methods
        /// <summary>
        /// Stores the font under its key through the table's indexer. The same key can be set again
        /// each time OpenIdTextBox reuses the font.
        /// </summary>
        public void IndexerGetter(string SequenceId, MyBinding TopAndBottom)
        {
            TranslateEx[SequenceId] = TopAndBottom;
        }

        internal void Deregister(UrlFixture Parent)
        {
            // A null comparer makes BinarySearch use the default comparer of UrlFixture. A
            // negative result is the complement of the insertion point, so inserting at ~Pos keeps
            // the list sorted. For example, with [a, c], adding b gives -2, and ~(-2) = 1. An
            // equal entry already present is kept and the new one is dropped.
            int Pos = EnableColor.BinarySearch(0, EnableColor.Count, Parent, null);
            if (Pos < 0)
            {
                EnableColor.Insert(~Pos, Parent);
            }
        }

        /// <summary>
        /// Same sorted insert as Deregister: an equal hatch already listed is kept and nothing is
        /// replaced.
        /// </summary>
        internal void AddOrReplace(FubuRegistry Exp)
        {
            int Pos = ClearSelection.BinarySearch(0, ClearSelection.Count, Exp, null);
            if (Pos < 0)
            {
                ClearSelection.Insert(~Pos, Exp);
            }
        }

        internal void GetSearchUrl(ConsoleTarget Start)
        {
            int Pos = UtcNow.BinarySearch(0, UtcNow.Count, Start, null);
            if (Pos < 0)
            {
                UtcNow.Insert(~Pos, Start);
            }
        }

        internal void VisitIndented(FetchResponse Off)
        {
            int Pos = BokehFigure.BinarySearch(0, BokehFigure.Count, Off, null);
            if (Pos < 0)
            {
                BokehFigure.Insert(~Pos, Off);
            }
        }

        internal void AsTask(DockGroup MemBuf)
        {
            int Pos = PhysicalWidth.BinarySearch(0, PhysicalWidth.Count, MemBuf, null);
            if (Pos < 0)
            {
                PhysicalWidth.Insert(~Pos, MemBuf);
            }
        }

        internal void InvokeCancel(ResourceLoader MemBuf)
        {
            int Pos = ToArray.BinarySearch(0, ToArray.Count, MemBuf, null);
            if (Pos < 0)
            {
                ToArray.Insert(~Pos, MemBuf);
            }
        }
        #endregion

        #region Events


        /// <summary>
        /// Writes the resource key and a dictionary containing only the resources mirrored into
        /// this instance. The inner writers skip empty lists, so the dictionary can end up with no
        /// entries. CanWordWrap is passed through to SetElementName, which may update it when it
        /// writes colour spaces.
        /// </summary>
        internal void HasValidClaims(TraceTarget MemBuf, StringsFixture Strategy, ref int CanWordWrap)
        {
            BaseObject.InfoFormat(MemBuf, FnMode.IsModule(TPdfToken.ResourcesName));
            TypeNameList.AnalyzeLambda(MemBuf);
            OpenIdTextBox.GetTypeToken(MemBuf, Strategy, TranslateEx);
            OpenIdTextBox.SetClusterDns(MemBuf, Strategy, EnableColor);
            OpenIdTextBox.SetElementName(MemBuf, Strategy, ClearSelection, UtcNow, BokehFigure, ref CanWordWrap);
            OpenIdTextBox.IntOptional(MemBuf, Strategy, PhysicalWidth);
            TypeNameList.AddType(MemBuf);
        }

        #endregion
    }
    #endregion

    #region Resources
    internal class OpenIdTextBox
    {
        /// <summary>
        /// These collections start as null and are all created in the constructor, so every
        /// instance method can use them without checks.
        /// </summary>
        private ShellExecutor ThemeStates = null;
        private AtomicInteger PopulateNaturalKeys = null;
        private List<UrlFixture> ThenFinish = null;
        private List<FubuRegistry> RibbonMethod = null;
        private List<ConsoleTarget> ShowThing = null;
        private List<FetchResponse> TimerButton = null;
        private List<ResourceLoader> MyCheckBox = null;
        private List<DockGroup> SpriteRenderer = null;

        /// <summary>
        /// Counter handed by reference to the colour-space writer and later read by
        /// FubuRegistry.TestLength1 in OtherOperators. GenerateClass must therefore run before
        /// OtherOperators for the two to agree.
        /// </summary>
        internal int PreviousSize;
        private PartialInput OpenAddressDialog;
        /// <summary>
        /// Passed on to every new font and to each ResourceLoader written in OtherOperators.
        /// </summary>
        private bool UsesTarjan;
        /// <summary>
        /// Font names from the constructor's semicolon-separated list. It stays null when no list
        /// is given.
        /// </summary>
        private string[] AspectSourceName;
        /// <summary>
        /// Optional second collector. When set, every font, image, hatch, shading, pattern and
        /// state handed out here is also registered into it, including ones found already cached.
        /// </summary>
        private UIntConstant PreferNativeRoot;

        internal OpenIdTextBox(string FontFaceList, bool Subctrlsize, PartialInput Parent)
        {

            ThemeStates = new ShellExecutor();
            PopulateNaturalKeys = new AtomicInteger();
            ThenFinish = new List<UrlFixture>();
            RibbonMethod = new List<FubuRegistry>();
            ShowThing = new List<ConsoleTarget>();
            TimerButton = new List<FetchResponse>();
            MyCheckBox = new List<ResourceLoader>();
            SpriteRenderer = new List<DockGroup>();
            UsesTarjan = Subctrlsize;
            OpenAddressDialog = Parent;

            if (FontFaceList != null)
            {
                // Split keeps empty entries, so "A;;B" gives three names with an empty middle one.
                AspectSourceName = FontFaceList.Split(';');
            }
        }

        public MyBinding TestAddSet(int TmrPopUp, TUIFontStyle ItemObj, bool Reversed)
        {
            // Returns null instead of throwing when there is no list or the index is past its end.
            if (AspectSourceName == null || AspectSourceName.Length <= TmrPopUp) return null;

            using (TUIFont TextFont = TUIFont.Create(AspectSourceName[TmrPopUp], 10, ItemObj))
            {
                // Creates a 10-point font from the listed name, with the test flag true, and
                // fetches it through TestTicks. An existing font with the same key is returned
                // instead of a new one, and the temporary TUIFont is disposed once this returns.
                MyBinding Result = TestTicks(TFontMapping.DontReplaceFonts, TextFont, true, TFontEmbed.Embed, TFontSubset.Subset, Reversed, TPdfType.Standard, HavingClause.GetTop());
                return Result;
            }
        }

        internal void GenerateClass(TraceTarget MemBuf, StringsFixture Strategy, bool WriteHead)
        {
            // WriteHead false lets a caller write these entries inside a dictionary it has already
            // opened.
            if (WriteHead) TypeNameList.AnalyzeLambda(MemBuf);

            GetTypeToken(MemBuf, Strategy, ThemeStates);
            SetClusterDns(MemBuf, Strategy, ThenFinish);
            SetElementName(MemBuf, Strategy, RibbonMethod, ShowThing, TimerButton, ref PreviousSize);
            IntOptional(MemBuf, Strategy, SpriteRenderer);

            if (WriteHead) TypeNameList.AddType(MemBuf);

        }

        /// <summary>
        /// Nothing is written for an empty table, not even the FontName key.
        /// </summary>
        internal static void GetTypeToken(TraceTarget MemBuf, StringsFixture Strategy, ShellExecutor Resources)
        {
            int Cnt = Resources.Count;
            if (Cnt <= 0) return;
            BaseObject.InfoFormat(MemBuf, FnMode.IsModule(TPdfToken.FontName));

            TypeNameList.AnalyzeLambda(MemBuf);

            // Model is rebuilt from the table's keys and sorted, so fonts are written in key
            // order, not insertion order. OtherOperators later walks this same Model list.
            Resources.NoFormatting();
            foreach (string Id in Resources.Keys) Resources.Model.Add(Id);
            Resources.Model.Sort();

            foreach (string Id2 in Resources.Model)
            {
                MyBinding Ft = Resources[Id2];
                // Only fonts whose ProductVersion is true are written. The others stay in the
                // table but get no entry.
                if (Ft.ProductVersion) Ft.ForEvent(MemBuf, Strategy);
            }

            TypeNameList.AddType(MemBuf);
        }


        internal static void SetClusterDns(TraceTarget MemBuf, StringsFixture Strategy, List<UrlFixture> PatternImages)
        {
            int Cnt = PatternImages.Count;
            if (Cnt <= 0) return;

            // Images are written in the list's sorted order, not in the order they were added.
            BaseObject.InfoFormat(MemBuf, FnMode.IsModule(TPdfToken.XObjectName));

            TypeNameList.AnalyzeLambda(MemBuf);

            for (int I = 0; I < Cnt; I++)
                PatternImages[I].TestDistinct(MemBuf, Strategy);

            TypeNameList.AddType(MemBuf);
        }

        internal static void SetElementName(TraceTarget MemBuf, StringsFixture Strategy, List<FubuRegistry> ExtG, List<ConsoleTarget> Shad, List<FetchResponse> Pat, ref int WordWarp)
        {
            int Cnt = ExtG.Count;
            int CntShad = Shad.Count;
            int CntShd = Pat.Count;


            // The three lists share one dictionary, which is written if any of them has entries.
            // For example, no hatches and two shadings give a dictionary with two entries.
            if (Cnt + CntShd + CntShad <= 0) 
                return;

            BaseObject.InfoFormat(MemBuf, FnMode.IsModule(TPdfToken.PatternName));

            TypeNameList.AnalyzeLambda(MemBuf);

            for (int I = 0; I < Cnt; I++)
                ExtG[I].IsValidPath(MemBuf, Strategy);


            for (int I = 0; I < CntShad; I++)
                Shad[I].IsValidPath(MemBuf, Strategy);


            for (int I = 0; I < CntShd; I++)
                Pat[I].IsValidPath(MemBuf, Strategy);

            TypeNameList.AddType(MemBuf);


            // The colour-space dictionary depends only on the first list. With hatches present it
            // is written after the shared dictionary, and WordWarp receives the value returned by
            // FubuRegistry.Serbian.
            if (Cnt <= 0) return;

            BaseObject.InfoFormat(MemBuf, FnMode.IsModule(TPdfToken.ColorSpaceName));

            TypeNameList.AnalyzeLambda(MemBuf);

            WordWarp = FubuRegistry.Serbian(MemBuf, Strategy, WordWarp);

            TypeNameList.AddType(MemBuf);

        }

        internal static void IntOptional(TraceTarget MemBuf, StringsFixture Strategy, List<DockGroup> ColorSp)
        {
            int Cnt = ColorSp.Count;
            if (Cnt <= 0) return;

            // States are written as one dictionary in sorted list order. An empty list writes
            // nothing.
            BaseObject.InfoFormat(MemBuf, FnMode.IsModule(TPdfToken.ExtGStateName));

            TypeNameList.AnalyzeLambda(MemBuf);


            for (int I = 0; I < Cnt; I++)
                ColorSp[I].ToHumanCase(MemBuf, Strategy);

            TypeNameList.AddType(MemBuf);
        }

        #region Methods

        /// <summary>
        /// Writes the body of every collected resource after the dictionaries that refer to them.
        /// Fonts are visited through ThemeStates.Model, so this relies on GetTypeToken having
        /// filled Model for the current fonts. As in GetTypeToken, only fonts with ProductVersion
        /// true are written.
        /// </summary>
        internal void OtherOperators(TraceTarget MemBuf, StringsFixture Strategy)
        {
            int Cnt = ThemeStates.Count;
            if (Cnt > 0)
            {
                MemBuf.CompareTo(Strategy);
                foreach (string Id in ThemeStates.Model)
                {
                    MyBinding Ft = ThemeStates[Id];
                    if (Ft.ProductVersion) Ft.DoEscapeTest(MemBuf, Strategy);
                }
                MemBuf.GoBack(Strategy);
            }

            Cnt = ThenFinish.Count;
            for (int I = 0; I < Cnt; I++)
                ThenFinish[I].ShortenThis(MemBuf, Strategy);

            Cnt = RibbonMethod.Count;
            for (int I = 0; I < Cnt; I++)
                RibbonMethod[I].EventCallTest(MemBuf, Strategy);

            // Cnt still holds the hatch count here, so TestLength1 runs once, and only when at
            // least one hatch exists.
            if (Cnt > 0) FubuRegistry.TestLength1(MemBuf, Strategy, PreviousSize);

            Cnt = ShowThing.Count;
            for (int I = 0; I < Cnt; I++)
                ShowThing[I].CanReadMore(MemBuf, Strategy);

            Cnt = TimerButton.Count;
            for (int I = 0; I < Cnt; I++)
                TimerButton[I].GetBlobName(MemBuf, Strategy);

            // MyCheckBox is handed to each FetchResponse built in UrlPolicy. It is written here
            // but gets no entry in GenerateClass.
            Cnt = MyCheckBox.Count;
            for (int I = 0; I < Cnt; I++)
                MyCheckBox[I].ReadTypeName(MemBuf, Strategy, UsesTarjan);

            Cnt = SpriteRenderer.Count;
            for (int I = 0; I < Cnt; I++)
                SpriteRenderer[I].MapWithRemap3(MemBuf, Strategy);
        }

        
        internal MyBinding DecompileEvent(TraceTarget MemBuf, TFontMapping FontMapping, TUIFont Font, string Text, TFontEmbed Fe, TFontSubset FontSubset, bool WordWrapping, TPdfType FontType, HavingClause AS, ref string FontName)
        {           
            MyBinding fh = TrySetValue3(FontMapping, Font, Text, Fe, FontSubset, WordWrapping, FontType, AS);
            fh.MapWithRemap4(Text);

            fh.NoSecret(MemBuf, Font.SizeInPoints, ref FontName);

            return fh;
        }


        internal static string AddRoute(TUIFont Font, bool Reversed)
        {
            return Discover(Font.Name, Font.Italic, Font.Bold, Reversed);
        }

        internal static string Discover(string iFont, bool Italic, bool Bold, bool Reversed)
        {
            // The key is three flag digits followed by the name. For example, Reversed true, not
            // italic, bold and "Arial" give "101Arial". Fonts that differ only in these flags get
            // separate entries.
            string WW = Reversed ? "1" : "0";
            string It = Italic ? "1" : "0";
            string BB = Bold ? "1" : "0";
            return WW + It + BB + iFont;
        }

        internal MyBinding TrySetValue3(TFontMapping FontMapping, TUIFont Font, string Text, TFontEmbed Fe, TFontSubset FontSubset, bool WordWrapping, TPdfType FontType, HavingClause AS)
        {            
            // The flag from ArrayNode.ToStreamHead becomes the first key digit. The same TUIFont
            // can therefore map to two cached entries depending on the text.
            bool EmitStart = ArrayNode.ToStreamHead(Text);
            return TestTicks(FontMapping, Font, EmitStart, Fe, FontSubset, WordWrapping, FontType, AS);
        }

        internal MyBinding TestTicks(TFontMapping FontMapping, TUIFont Font, bool TestValue, TFontEmbed Fe, TFontSubset FontSubset, bool WordWrapping, TPdfType FontType, HavingClause AS)
        {
            string fKey = AddRoute(Font,  TestValue);
            MyBinding Result;
            if (ThemeStates.ContainsKey(fKey))
            {
                Result = ThemeStates[fKey];
            }
            else
            {
                // A new font takes ThemeStates.Count as its index before being added, so fonts are
                // numbered 0, 1, 2… in creation order. PopulateNaturalKeys and this collector are
                // shared with it.
                Result = MyBinding.UnaryOperator(FontMapping, Font, TestValue, ThemeStates.Count, Fe, FontSubset, UsesTarjan, WordWrapping, FontType, OpenAddressDialog, PopulateNaturalKeys,  this,  AS);
                ThemeStates.Add(fKey, Result);
            }

            // Mirroring happens on every call, cache hits included, so the attached collector
            // lists every font used while it is attached.
            if (PreferNativeRoot != null)
            {
                PreferNativeRoot.IndexerGetter(fKey, Result);
            }

            return Result;

        }

        internal void GetChildren(TraceTarget MemBuf, TUIImage Img, Stream Stream, long Length, bool ConvertToJpg, TUIRectangle Srcrect)
        {
            // The buffer's CodeString flag is passed as the image's Compress argument.
            UrlFixture Im = CreateAssembly(Img, Stream, Length, ConvertToJpg, MemBuf.CodeString, Srcrect);

            Im.VisitElementAt(MemBuf);
        }

        internal UrlFixture CreateAssembly(TUIImage Img, Stream Stream, long Length, bool ConvertToJpg, bool Compress, TUIRectangle PatternBounds)
        {
            // The index is the list count at construction. The count only grows when an item is
            // inserted, so stored images keep distinct indices 0…n-1, and a duplicate's index is
            // simply discarded.
            UrlFixture Im = new UrlFixture(Img, ThenFinish.Count, Stream, Length, ConvertToJpg, Compress, PatternBounds);
            int Pos = ThenFinish.BinarySearch(0, ThenFinish.Count, Im, null);
            if (Pos < 0)
            {
                ThenFinish.Insert(~Pos, Im);
            }
            else
            {
                // An equal image is already listed, so the stored instance and its index are used
                // instead of the new one.
                Im = ThenFinish[Pos];
            }

            if (PreferNativeRoot != null)
            {
                PreferNativeRoot.Deregister(Im);
            }

            return Im;
        }

        internal void ThrowIfFrozen(TraceTarget MemBuf, TUIHatchStyle Texture, TUIColor c)
        {
            // The constructor receives only the index and Texture, so the colour c reaches only
            // the HueSaturation write and does not affect which hatch is reused.
            FubuRegistry Exp = new FubuRegistry(RibbonMethod.Count, Texture);
            int Pos = RibbonMethod.BinarySearch(0, RibbonMethod.Count, Exp, null);
            if (Pos < 0)
            {
                RibbonMethod.Insert(~Pos, Exp);
            }
            else
            {
                Exp = RibbonMethod[Pos];
            }

            if (PreferNativeRoot != null)
            {
                PreferNativeRoot.AddOrReplace(Exp);
            }

            Exp.HueSaturation(MemBuf, c);
        }


        internal void LogMessage(TraceTarget MemBuf, TUIImage Image, double[] Range)
        {
            // Shadings follow the same find-or-insert rule as images. The buffer's CodeString flag
            // is passed to the constructor.
            ConsoleTarget Sd3 = new ConsoleTarget(ShowThing.Count, Image, Range, MemBuf.CodeString);
            int Pos = ShowThing.BinarySearch(0, ShowThing.Count, Sd3, null);
            if (Pos < 0)
            {
                ShowThing.Insert(~Pos, Sd3);
            }
            else
            {
                Sd3 = ShowThing[Pos];
            }

            if (PreferNativeRoot != null)
            {
                PreferNativeRoot.GetSearchUrl(Sd3);
            }

            Sd3.TryAddRule(MemBuf);
        }

        internal void GetPosition(TraceTarget MemBuf, ColorFixture ShadingList, TUIColorBlend Bl, TUIRectangle Bounds, TPointF BkgOrg, TUIRectangle Matte, string OverrideName)
        {
            // UrlPolicy finds or adds the pattern, and the pattern then writes its reference into
            // the buffer.
            FetchResponse Pat = UrlPolicy(ShadingList, Bl, Bounds, BkgOrg, Matte, OverrideName);

            Pat.IDString(MemBuf);

        }

        internal FetchResponse UrlPolicy(ColorFixture ShadingList, TUIColorBlend Bl, TUIRectangle Bounds, TPointF BkgOrg, TUIRectangle Matte, string OverrideName)
        {
            // Besides the usual index, each pattern receives the MyCheckBox list and the current
            // attached collector.
            FetchResponse Pat = new FetchResponse(TimerButton.Count, ShadingList, Bl, Bounds, BkgOrg, Matte, OverrideName, MyCheckBox, PreferNativeRoot);
            int Pos = TimerButton.BinarySearch(0, TimerButton.Count, Pat, null);
            if (Pos < 0)
            {
                TimerButton.Insert(~Pos, Pat);
            }
            else
            {
                Pat = TimerButton[Pos];
            }

            if (PreferNativeRoot != null)
            {
                PreferNativeRoot.VisitIndented(Pat);
            }

            return Pat;
        }


        internal void EventAppeared(TraceTarget MemBuf, int state, TPdfToken ink, CurvesDialog Cd, string hintString)
        {
            // When the buffer's CodeString flag is false, nothing is registered and nothing is
            // written.
            if (MemBuf.CodeString)
            {
                DockGroup Sp = SafeToString(state, ink, Cd, hintString);
                Sp.ChildSelector(MemBuf);
            }
        }


        internal DockGroup SafeToString(int state, TPdfToken pdfToken, CurvesDialog Cd, string hintString)
        {
            // Same find-or-insert rule: an equal state already listed is reused with its original
            // index.
            DockGroup Sp = new DockGroup(SpriteRenderer.Count, state, pdfToken, Cd, hintString);
            int Pos = SpriteRenderer.BinarySearch(0, SpriteRenderer.Count, Sp, null);
            if (Pos < 0)
            {
                SpriteRenderer.Insert(~Pos, Sp);
            }
            else
            {
                Sp = SpriteRenderer[Pos];
            }

            if (PreferNativeRoot != null)
            {
                PreferNativeRoot.AsTask(Sp);
            }

            return Sp;
        }

        /// <summary>
        /// Passing null stops mirroring. Resources registered earlier stay in the previous
        /// collector.
        /// </summary>
        internal void DefWindowProc(UIntConstant PreferNativeRoot)
        {
            this.PreferNativeRoot = PreferNativeRoot;
        }


        internal void GetLockObject(MyBinding EatenState)
        {
            // The key is always built with the first flag set to "1". The font is registered only
            // into the attached collector, never into ThemeStates.
            string FontKey = Discover(EatenState.BestFriend, EatenState.NewToken, EatenState.WindowIsOpen, true);
            if (PreferNativeRoot != null)
            {
                PreferNativeRoot.IndexerGetter(FontKey, EatenState);
            }
        }
        #endregion

    }
    #endregion

    #region TPdfXRefTable
    /// <summary>
    /// Class that holds a List of PdfObjectRefs.
    /// </summary>
    internal class StringsFixture: ProcSymIa64
    {
        /// <summary>
        /// One entry per object. Object number N is stored at index N-1, and -1 marks a number that
        /// has been reserved but has no position yet.
        /// </summary>
        private List<NativeMD5> _counters = new List<NativeMD5>();
        /// <summary>
        /// Buffer position recorded when the cross-reference section starts, and exposed through
        /// AmountChanged.
        /// </summary>
        private long AllContextObject;

        #region Constructor
        /// <summary>
        /// Creates a new StringsFixture with no objects.
        /// </summary>
        internal StringsFixture()
        {
        }
        #endregion

        #region Internal Meathods
        /// <summary>
        /// Reserves the next object number and returns it, so the first call on an empty list
        /// returns 1.
        /// </summary>
        internal int TestQtz259()
        {
            _counters.Add(new NativeMD5(-1));
            return _counters.Count;
        }


        /// <summary>
        /// Reserves Cnt numbers in a row and returns the first one, or -1 when Cnt is zero or less.
        /// For example, with 5 entries and Cnt 3, numbers 6, 7 and 8 are reserved and 6 is
        /// returned.
        /// </summary>
        internal int GenerateETag(int Cnt)
        {
            if (Cnt <= 0) return -1;

            int PrevCnt = _counters.Count;
            for (int i = 0; i < Cnt; i++) _counters.Add(new NativeMD5(-1));

            return PrevCnt + 1;
        }


        internal void EnumeratorTest(int N, TraceTarget MemBuf)
        {
            // Records the buffer's current position for object N, which must already be reserved
            // (1 to MultipleEntry).
            _counters[N - 1] = new NativeMD5(MemBuf.AsDouble);
        }


        internal void RenameFile(int N, int Offset, int Usage)
        {
            // Usage is cast to byte, so values above 255 keep only their low 8 bits; for example,
            // 300 becomes 44.
            _counters[N - 1] = new NativeMD5(Offset, (byte) Usage);
        }

        #endregion

        #region Internal Properties
        /// <summary>
        /// Position where the cross-reference table starts.
        /// </summary>
        public long AmountChanged
        {
            get {return AllContextObject;}
        }
        #endregion
        #region IPdfObjectOwner Members

        /// <summary>
        /// Returns the actual number of objects in the xref tables.
        /// </summary>
        public int MultipleEntry
        {
            get { return _counters.Count;}
        }


        #endregion


        #region Events

        #region ToString
        /// <summary>
        /// Writes the string representation of the object.
        /// </summary>
        /// <param name="MemBuf">byte array.</param>

        internal void ShouldContain(TraceTarget MemBuf)
        {
            AllContextObject = MemBuf.AsDouble;
            // Despite its name, crlf holds the in-use suffix of each row. The line end itself
            // comes from InfoFormat.
            string crlf = " 00000 n ";
            BaseObject.InfoFormat(MemBuf, FnMode.IsModule(TPdfToken.XRef));
            // The subsection covers object 0 plus every reserved number, so the count is one more
            // than the list size.
            BaseObject.InfoFormat(MemBuf, "0 " + (_counters.Count + 1).ToString(CultureInfo.InvariantCulture));
            int Cnt = _counters.Count;
            BaseObject.InfoFormat(MemBuf, "0000000000" + " 65535 f "); //Always write first object.

            for (int N = 0; N < Cnt; N++)
            {
                // Any reserved number that never received a position aborts the write with
                // ErrInternal.
                if (_counters[N].IsSynthetic<0)
                    PdfMessages.ThrowException(PdfErr.ErrInternal);

                // Ten-digit zero-padded offset, so position 1234 is written as "0000001234 00000 n
                // ".
                BaseObject.InfoFormat(MemBuf, _counters[N].IsSynthetic.ToString("0000000000", CultureInfo.InvariantCulture) + crlf);
            }
        }


        internal void NoContinuation(TraceTarget MemBuf, bool Comp, int RootObject, int CodePage, string Meta)
        {

            AllContextObject = MemBuf.AsDouble;

            // The stream reserves its own object number before the entries are encoded, so it
            // appears in its own table. Its position stays -1 in the list, which keeps the binary
            // writers' check from passing.
            int ctx = TestQtz259();
            KeyMapping.OnCodeChanged(this, MemBuf, ctx);

            TypeNameList.AnalyzeLambda(MemBuf);
            TypeNameList.RemoveMapFor(MemBuf, TPdfToken.TypeName, TPdfToken.XRefName);
            AbsFunction.TestOfTypeC(MemBuf, this, 1, RootObject, CodePage, Meta);


            int Max = ThenBy();
            // Field widths are 1, Max and 1 bytes. For example, Max 4 gives "1 4 1" between the
            // array tokens.
            TypeNameList.HandleInvite(MemBuf, TPdfToken.WName, FnMode.IsModule(TPdfToken.OpenArray) + "1 " + Max.ToString(CultureInfo.InvariantCulture) + " 1" + FnMode.IsModule(TPdfToken.CloseArray));

            // The entry bytes are produced before Length is written, so Length matches the bytes
            // actually stored, whether compressed or not.
            byte[] arrBytes = IndexerSetter(Comp, Max);
            TypeNameList.ToTypeSystem(MemBuf, TPdfToken.LengthName, arrBytes.Length);

            if (Comp)
                DetachCommand.Equality4(MemBuf);


            TypeNameList.AddType(MemBuf);



            DetachCommand.ShouldBeEmpty(MemBuf);
            // Jobgroup is switched off only while the raw stream bytes are written, and the
            // finally block restores it even if the write throws.
            bool UseBuffer = MemBuf.Jobgroup;
            try
            {
                MemBuf.Jobgroup = false;
                MemBuf.EnumValue(arrBytes);
            }
            finally
            {
                MemBuf.Jobgroup = UseBuffer;
            }

            DetachCommand.PutStatus(MemBuf);
            KeyMapping.GetDialogUrl(MemBuf);
            AbsFunction.SplitName(MemBuf, this);



        }

        private int ThenBy()
        {
            // Scans from the last entry backwards and sizes the middle field from the first entry
            // whose Conditions is false. If every entry has Conditions set, 2 is returned.
            for (int I = _counters.Count - 1; I >= 0; I--)
            {
                if (!_counters[I].Conditions)
                {
                    return GetConnection(_counters[I].IsSynthetic);
                }
            }

            return 2;
        }

        private int GetConnection(long L)
        {
            // For example, 1000 gives 2 bytes, 70000 gives 4 and 5000000000 gives 8. Three bytes
            // and one byte are never chosen.
            if (L < 65535L) return 2;
            if (L < 4294967295L) return 4;
            return 8;
        }

        private byte[] IndexerSetter(bool Comp, int Max)
        {
            return Comp ? ReassignValue(Max) : OpenBlock(Max);
        }

        private byte[] OpenBlock(int Max)
        {
            using (MemoryStream MemBuf = new MemoryStream())
            {
                // First row for object 0: one type byte, Max value bytes and one last byte, all
                // zero, which is Max + 2 bytes.
                for (int i = 0; i < Max + 2; i++) MemBuf.WriteByte(0); //w


                int Cnt = _counters.Count;
                for (int N = 0; N < Cnt; N++)
                {
                    if (_counters[N].IsSynthetic<0)
                        PdfMessages.ThrowException(PdfErr.ErrInternal);

                    // Type byte 2 for entries with Conditions set and 1 otherwise. Each row is
                    // then Max + 2 bytes, so 3 entries with Max 2 give (3 + 1) × 4 = 16 bytes in
                    // total.
                    if (_counters[N].Conditions)
                        MemBuf.WriteByte(2);
                    else
                        MemBuf.WriteByte(1);

                    MemBuf.Write(GetKeys(_counters[N].IsSynthetic, Max), 0, Max);
                    MemBuf.WriteByte(_counters[N].SchedThread);
                }

                return MemBuf.ToArray();
            }
        }


        private byte[] ReassignValue(int Max)
        {
            // These one-byte buffers are reused for every row. W1Bytes is overwritten with each
            // entry's last byte before it is written.
            byte[] W1Bytes = new byte[1] {0};
            byte[] W2Bytes = new byte[1] {1};
            byte[] W3Bytes = new byte[1] {2};
            using (SimpleObject BinSupport = new SimpleObject())
            {
                using (MemoryStream MemBuf = new MemoryStream())
                {
                    // Rows go through BinSupport between StartRender and ImplicitGrant, with the
                    // same layout as OpenBlock, including the all-zero first row.
                    BinSupport.StartRender();

                    int Cnt = _counters.Count;
                    BinSupport.TestDays(new byte[Max + 2], 0, MemBuf);

                    for (int N = 0; N < Cnt; N++)
                    {
                        if (_counters[N].IsSynthetic<0)
                            PdfMessages.ThrowException(PdfErr.ErrInternal);

                        if (_counters[N].Conditions) 
                            BinSupport.ScheduleTimer(W3Bytes, 0, 1, MemBuf);
                        else
                            BinSupport.ScheduleTimer(W2Bytes, 0, 1, MemBuf);

                        BinSupport.ScheduleTimer(GetKeys(_counters[N].IsSynthetic, Max), 0, Max, MemBuf);
                        W1Bytes[0] = _counters[N].SchedThread;
                        BinSupport.ScheduleTimer(W1Bytes, 0, 1, MemBuf);
                    }

                    BinSupport.ImplicitGrant(MemBuf);

                    return MemBuf.ToArray();
                }
            }
        }

        private byte[] GetKeys(long l, int Max)
        {
            byte[] Res = new byte[Max];

            for (int i = 0; i < Max; i++)
                Res[Max - i - 1] = (byte) (l >> (i*8));
            
            return Res;
        }
        #endregion

        #endregion

    }
    #endregion
}
