/*
 * Finds font files on disk and builds the PDF objects and helpers used when writing a document.
 * PageType maps a font name and style to the file that holds it: it scans a folder tree for
 * TrueType files and collections on demand and falls back to other styles of the same family.
 * QueueMonitor sends font requests to per-instance handlers first and to shared static handlers
 * second. Other classes write PDF objects: APersistentSet and CommandBus assign object numbers
 * lazily, Purchase writes function dictionaries with Domain and Range, and IdMap1 writes a tiling
 * pattern that paints one image.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using FlexCel.Core;
using System.Drawing;

namespace FlexCel.Pdf
{
    #region PageType

    /// <summary>
    /// Per-instance font finder; FontPaths and ProcessedFiles only grow, so a file seen once is
    /// never parsed again by this instance.
    /// </summary>
    internal class PageType
    {
        DateTime LastUpdate = DateTime.MinValue;
        string LastPath = null;

        /// <summary>
        /// Fallback orders for a style that has no file: each list tries the nearest styles first,
        /// and Regular is tried last except when Regular itself was asked for.
        /// </summary>
        static readonly TUIFontStyle[] RegularFallback = new TUIFontStyle[] { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Bold | TUIFontStyle.Italic };
        static readonly TUIFontStyle[] BoldFallback = new TUIFontStyle[] { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Italic };
        static readonly TUIFontStyle[] ItalicFallback = new TUIFontStyle[] { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Bold };
        static readonly TUIFontStyle[] BoldItalicFallback = new TUIFontStyle[] { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Regular };

        private SetChannel FontPaths; //Font name and style, and the file that holds it.
        private SetChannel ProcessedFiles;      //Fonts already processed.

        internal PageType()
        {
            FontPaths = new SetChannel();
            ProcessedFiles = new SetChannel();
        }
        /// <summary>
        /// Builds the FontPaths key by appending a bold flag character and then an italic flag
        /// character to the name, so "Arial" in bold only becomes "Arial\x01\0". Every style of one
        /// family therefore gets its own key.
        /// </summary>
        private static string FontKey(string UnsavedValue, TUIFontStyle ViewModel)
        {
            string RetVal = UnsavedValue;
            if ((ViewModel & TUIFontStyle.Bold) != 0)
                RetVal += "\x01";
            else
                RetVal += "\0";

            if ((ViewModel & TUIFontStyle.Italic) != 0)
                RetVal += "\x01";
            else
                RetVal += "\0";

            return RetVal;
        }

        /// <summary>
        /// Returns the file for the given name and style, or null. An exact match is tried first;
        /// on a miss the folder is scanned and the lookup repeated. If it still misses, other
        /// styles are tried in fallback order without another scan: Italic tries Bold|Italic, then
        /// Regular, then Bold.
        /// </summary>
        internal string NoContinuation(string Abstract, string BadExtension, TUIFontStyle NotSerialized)
        {
            // A null result from FontPaths counts as not found.
            string RetVal = FontPaths[FontKey(BadExtension, NotSerialized)];
            if (RetVal == null)
            {
                ScanFolder(Abstract, BadExtension);
                RetVal = FontPaths[FontKey(BadExtension, NotSerialized)];
            }
                        
            if (RetVal == null)
            {
                TUIFontStyle[] FontsToFind;

                // Both bits must be set for the BoldItalic list; otherwise Italic wins over Bold.
                if ((NotSerialized & (TUIFontStyle.Bold | TUIFontStyle.Italic)) == (TUIFontStyle.Bold | TUIFontStyle.Italic))
                    FontsToFind = BoldItalicFallback;
                else if ((NotSerialized & TUIFontStyle.Italic) != 0)
                    FontsToFind = ItalicFallback;
                else if ((NotSerialized & TUIFontStyle.Bold) != 0)
                    FontsToFind = BoldFallback;
                else
                    FontsToFind = RegularFallback;

                foreach (TUIFontStyle FontStyle in FontsToFind)
                {
                    RetVal = FontPaths[FontKey(BadExtension, FontStyle)];
                    if (RetVal != null)
                        return RetVal;

                }
            }

            return RetVal;
        }

        private void ScanFolder(string UpdateObject, string NoCallback)
        {
            // The scan is skipped when the same folder, compared case-insensitively, was scanned
            // less than 1500 seconds (25 minutes) ago. LastUpdate and LastPath belong to each
            // instance, like FontPaths.
            if (DateTime.Now - LastUpdate < TimeSpan.FromSeconds(1500) && String.Equals(UpdateObject, LastPath, StringComparison.OrdinalIgnoreCase)) return;

            // The .ttf pass is required and errors on an empty tree. The collection pass runs
            // afterwards and may find nothing.
            ScanFiles(UpdateObject, SampleSignaler.MatchLastAndBr(TPdfToken.TTFExtension), true);
            ScanFiles(UpdateObject, SampleSignaler.MatchLastAndBr(TPdfToken.TTCExtension), false);

            // The timestamp is set only after both passes finish, so a scan that throws is tried
            // again on the next miss.
            LastUpdate = DateTime.Now;
            LastPath = UpdateObject;
        }

        /// <summary>
        /// Walks the whole tree, including subfolders. When the last argument is true and no file
        /// matches, it reports an error through FlxMessages.ThrowException. Otherwise it loads each
        /// file that has not been seen before.
        /// </summary>
        private void ScanFiles(string IsDirty, string DeclaredKeys, bool AssetFilenames)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(IsDirty);
            FileInfo[] files = dirInfo.GetFiles(DeclaredKeys, SearchOption.AllDirectories);

            if (AssetFilenames && files.Length == 0)
                FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, IsDirty, DeclaredKeys);

            foreach (var DConfig in files)
            {
                // ProcessedFiles is keyed by the bare file name, not the full path. Two files with
                // the same name in different subfolders are loaded only once, and the first one
                // found wins.
                if (ProcessedFiles.ContainsKey(DConfig.Name)) continue;

                // The file is marked as processed before it is loaded, so a file that fails to
                // parse is not tried again.
                ProcessedFiles.Add(DConfig.Name, null);

                try
                {
                    LoadFontFile(DConfig.FullName);
                }
                catch (Exception e)
                {
                    // A font that cannot be read is traced only when tracing is on, and the loop
                    // goes on with the next file.
                    if (FlexCelTrace.AsObjectId) FlexCelTrace.WriteNull(new TPdfCorruptFontInFontFolderError(e.Message, DConfig.FullName)); //Do not stop because we didn't find a font.
                }
            }
        }

        private void LoadFontFile(string Reason)
        {
            byte[] FontData = InnerDest.GetVirtualPath(Reason);

            AddFontNames(Reason, FontData);
        }

        /// <summary>
        /// One file may hold several fonts, and each font may have several names; every name is
        /// mapped to this file path under that font's style. A later file with the same name and
        /// style replaces the earlier entry.
        /// </summary>
        private void AddFontNames(string MyCollection, byte[] SelectedItem)
        {
            CV_SIGNATURE[] SummaryReport = FailFastLogger.IsCollection(SelectedItem);

            foreach (CV_SIGNATURE X in SummaryReport)
                foreach (string Pattern in X.CapturedName)
                {
                    FontPaths[FontKey(Pattern, CV_SIGNATURE.WithState(X.Archive))] = MyCollection;
                }
        }
    }

	#endregion //PageType

    #region APersistentSet
    /// <summary>
    /// Base for objects that get an object number the first time they are written and reuse it
    /// afterwards.
    /// </summary>
    internal abstract class APersistentSet : MongoGridFS
    {
        private int ObjectId = -1;
        #region Constructor
        internal APersistentSet()
            : base()
        {
        }

        #endregion //Constructor

        #region Public
        /// <summary>
        /// Returns -1 without assigning a number when the flag is true. Otherwise it takes a number
        /// from TabStrip once and returns that cached number on every later call.
        /// </summary>
        internal virtual int Successful(SetReader PreRequestHook, CookieInfo TabStrip, bool Translation)
        {
            if (Translation)
                return -1;

            if (ObjectId < 0) ObjectId = TabStrip.Polygon();
            return ObjectId;
        }
        #endregion //Public

        #region Protected
        /// <summary>
        /// Starts the object with the cached ObjectId and opens its body. ObjectId starts at -1, so
        /// the number must have been assigned beforehand.
        /// </summary>
        protected void AtomOctal(SetReader KeyVals, CookieInfo Symbol)
        {
            ObjChain3.ReadXmlIdent(Symbol, KeyVals, ObjectId);
            DestroyCore(KeyVals);
        }

        /// <summary>
        /// Closes the body opened by AtomOctal and then ends the object, in that order.
        /// </summary>
        protected static void UpdateSeats(SetReader Center, CookieInfo StringA)
        {
            IsProcedure(Center);
            ObjChain3.CreateRule(Center);
        }
        #endregion //Protected

        internal abstract void ForOutput(SetReader IsSingleLine, CookieInfo AlphaBlending, Restrictions IsProbingOnly);
        internal virtual void Services(SetReader ShowEndOfLine)
        {
        }

    }
    #endregion //APersistentSet

    #region QueueMonitor

    /// <summary>
    /// Routes three kinds of font callbacks. UriPriority is static and shared by every instance,
    /// while OpcodeBase belongs to one instance. The instance handler always runs first, and
    /// Sessionless is passed to every handler as the sender.
    /// </summary>
    internal class QueueMonitor
    {
        static internal XmlModeInfo UriPriority = new XmlModeInfo();

        public QueueMonitor(object ThreadStack)
        {
            Sessionless = ThreadStack;
            OpcodeBase = new XmlModeInfo();
        }

        /// <summary>
        /// True when either the instance or the static data handler is set; callers can check this
        /// before building event arguments.
        /// </summary>
        internal bool AsNumberValue()
        {
            return (UriPriority.Coverage != null) || (OpcodeBase.Coverage != null);
        }

        /// <summary>
        /// The static handler runs only if the instance handler is missing or did not set Applied.
        /// </summary>
        internal void IsNumeric(GetFontDataEventArgs WasProcessed)
        {
            //objects
            if (OpcodeBase.Coverage != null)
            {
                OpcodeBase.Coverage(Sessionless, WasProcessed);
                if (WasProcessed.Applied)
                    return; //Application has called SetFont - finish.
            }

            //static:
            if (UriPriority.Coverage != null)
            {
                UriPriority.Coverage(Sessionless, WasProcessed);
            }

            return;
        }

        internal bool SendPost()
        {
            return (UriPriority.ArithmeticMask != null) || (OpcodeBase.ArithmeticMask != null);
        }

        /// <summary>
        /// Same chaining rule as IsNumeric, applied to the folder handlers.
        /// </summary>
        internal void InterfaceNames(GetFontFolderEventArgs TimeDefault)
        {
            //objects
            if (OpcodeBase.ArithmeticMask != null)
            {
                OpcodeBase.ArithmeticMask(Sessionless, TimeDefault);
                if (TimeDefault.Applied)
                    return; //Application has called AddFolder - finish.
            }

            //static:
            if (UriPriority.ArithmeticMask != null)
            {
                UriPriority.ArithmeticMask(Sessionless, TimeDefault);
            }

            return;
        }

        internal bool BuildModules()
        {
            return (UriPriority.Visible != null) || (OpcodeBase.Visible != null);
        }

        /// <summary>
        /// Unlike the other two dispatchers, this one does not check Applied: when an instance
        /// handler exists, the static handler is never called.
        /// </summary>
        internal void ByteArrays(FontEmbedEventArgs ColonToken)
        {
            //objects
            if (OpcodeBase.Visible != null)
            {
                OpcodeBase.Visible(Sessionless, ColonToken);
                return;
            }

            //static:
            if (UriPriority.Visible != null)
            {
                UriPriority.Visible(Sessionless, ColonToken);
            }

        }
        internal object Sessionless;
        internal XmlModeInfo OpcodeBase;
    }
    #endregion

    #region XmlModeInfo

    /// <summary>
    /// Holds the three handler slots, and all of them start empty.
    /// </summary>
    internal class XmlModeInfo
    {
        internal GetFontDataEventHandler Coverage;
        internal GetFontFolderEventHandler ArithmeticMask;
        internal FontEmbedEventHandler Visible;

        internal XmlModeInfo()
        {
            Coverage = null;
            ArithmeticMask = null;
            Visible = null;
        }


    }
    #endregion

    #region CommandBus
    /// <summary>
    /// Writes a reference to a named resource and assigns the resource its object number on first
    /// use.
    /// </summary>
    internal abstract class CommandBus
    {
        protected CommandBus(int QueryString, TPdfToken ArrowVisible)
        {
            Journal = QueryString;
            Prefix = ArrowVisible;
        }

        /// <summary>
        /// Writes the prefix token, Journal and a space; for Journal 3 that is the prefix followed
        /// by "3 ". SchedSignaler is assigned only while it is zero or negative, so repeated calls
        /// keep one object number.
        /// </summary>
        public void GetQueryOrForm(SetReader RequestedUrl, CookieInfo Greeting)
        {
            DynamicUtils.VisitPredicate(RequestedUrl, SampleSignaler.MatchLastAndBr(Prefix) + Journal.ToString(CultureInfo.InvariantCulture) + " ");
            if (SchedSignaler <= 0) SchedSignaler = Greeting.Polygon();
            ObjChain3.VisitAccessor(RequestedUrl, SchedSignaler);
        }

        protected int Journal;
        protected int SchedSignaler;
        TPdfToken Prefix;
    }
    #endregion //CommandBus


    #region Purchase

    /// <summary>
    /// Base for PDF function objects; Minimize is written as the FunctionType value, and the two
    /// arrays are written as Domain and Range when they are not null.
    /// </summary>
    internal abstract class Purchase : IComparable
    {
        public int TypeRef;
        protected double[] TextBufferImpl;
        protected double[] FAsyncEH;
        protected readonly int Minimize;


        #region Constructors

        protected Purchase(int ContentType, double[] ElementNames, double[] Succeeded)
        {

            Minimize = ContentType;

            TextBufferImpl = ElementNames;
            FAsyncEH = Succeeded;
        }


        #endregion //Constructors

        #region Public


        /// <summary>
        /// Orders by Minimize, then by the first array, then by the second. Anything that is not a
        /// Purchase, null included, compares as smaller, so this object returns 1.
        /// </summary>
        public virtual int CompareTo(object InvalidUri)
        {
            Purchase Agg2 = InvalidUri as Purchase;

            if (Agg2 == null)
                return 1;

            int Ret = Minimize.CompareTo(Agg2.Minimize);
            if (Ret != 0) return Ret;

            Ret = TClassDef.ApplyCondition(TextBufferImpl, Agg2.TextBufferImpl);
            if (Ret != 0) return Ret;

            Ret = TClassDef.ApplyCondition(FAsyncEH, Agg2.FAsyncEH);

            if (Ret != 0) return Ret;

            return 0;
        }

        /// <summary>
        /// Equality is defined through CompareTo, so two functions with equal type and arrays are
        /// equal even if TypeRef differs.
        /// </summary>
        public override bool Equals(object PaddingFactor)
        {
            return CompareTo(PaddingFactor) == 0;
        }

        /// <summary>
        /// Null arrays hash to 0; otherwise each element's hash is combined through
        /// Comparison.SetStartMode.
        /// </summary>
        protected static int BlogCodeSample(double[] IsConstrained)
        {
            if (IsConstrained == null)
                return 0;

            int[] Hashes = new int[IsConstrained.Length];
            for (int i = 0; i < IsConstrained.Length; i++)
                Hashes[i] = IsConstrained[i].GetHashCode();
            return Comparison.SetStartMode(Hashes);
        }

        /// <summary>
        /// Hashes the same three fields that CompareTo uses, so the object number is left out here
        /// as well.
        /// </summary>
        public override int GetHashCode()
        {
            return Comparison.SetStartMode(new int[] { Minimize.GetHashCode(), BlogCodeSample(TextBufferImpl), BlogCodeSample(FAsyncEH)});
        }

        /// <summary>
        /// SimplePInvoke must run before ReadXmlIdent so the object is started with a real number.
        /// Subclass keys come from AddReader while the dictionary is still open. TestMinute runs
        /// after the dictionary is closed and before the object ends.
        /// </summary>
        public void GetJobKeys(SetReader Shortened, CookieInfo IsTopLevel, bool MaxHistory)
        {
            SimplePInvoke(IsTopLevel);
            ObjChain3.ReadXmlIdent(IsTopLevel, Shortened, TypeRef);

            //Type
            MongoGridFS.DestroyCore(Shortened);
            MongoGridFS.SetOnlyIndexer(Shortened, TPdfToken.FunctionTypeName, Minimize);

            //Domain
            if (TextBufferImpl != null) MongoGridFS.GetRegex(Shortened, TPdfToken.DomainName, BooleanPattern.ClearPageImpl(TextBufferImpl, true));

            //Range
            if (FAsyncEH != null) MongoGridFS.GetRegex(Shortened, TPdfToken.RangeName, BooleanPattern.ClearPageImpl(FAsyncEH, true));

            //Derivate classes
            AddReader(Shortened, IsTopLevel, MaxHistory);

            MongoGridFS.IsProcedure(Shortened);
            TestMinute(Shortened, IsTopLevel, MaxHistory);

            ObjChain3.CreateRule(Shortened);
        }
        protected abstract void AddReader(SetReader Recover, CookieInfo Mappings, bool ReadEncoding);

        protected virtual void TestMinute(SetReader PostComments, CookieInfo DefaultSchema, bool Regular)
        {
        }
        #endregion //Public

        /// <summary>
        /// Assigns the object number only while TypeRef is 0, so the number stays stable across
        /// calls.
        /// </summary>
        internal void SimplePInvoke(CookieInfo Property1)
        {
            if (TypeRef == 0) TypeRef = Property1.Polygon();
        }
    }
    #endregion //Purchase

    #region IdMap1

    /// <summary>
    /// Tiling pattern that repeats one image; the image size is used as both the tile box and the
    /// step.
    /// </summary>
    internal class IdMap1 : FieldRVATable, IComparable
    {
        CheckedExpr PatternImage;
        int PatternWidth;
        int PatternHeight;
        double[] PatternMatrix;

        #region Constructors

        /// <summary>
        /// Width and height are truncated to whole numbers, so a 10.7-wide image gives a tile 10
        /// units wide.
        /// </summary>
        public IdMap1(int QuotedValue, TUIImage PropertyList, double[] Inches, bool ListItemText)
            : base(QuotedValue, TPdfToken.PatternPrefix)
        {
            PatternWidth = (int)PropertyList.Width; PatternHeight = (int)PropertyList.Height;
            PatternMatrix = Inches;
            PatternImage = new CheckedExpr(PropertyList, 0, null, -1, false, ListItemText);
        }

        #endregion //Constructors

        #region Public

        /// <summary>
        /// Writes the fill-colour-space operator followed by the pattern reference, selecting this
        /// pattern for later fills.
        /// </summary>
        public void ToMessage(SetReader PassedModules)
        {
            DynamicUtils.GetPadding(PassedModules, SampleSignaler.MatchLastAndBr(TPdfToken.PatternName) + " " + SampleSignaler.MatchLastAndBr(TPdfToken.Commandcs) + " "
                + SampleSignaler.MatchLastAndBr(TPdfToken.PatternPrefix) + Journal.ToString(CultureInfo.InvariantCulture) + " " + SampleSignaler.MatchLastAndBr(TPdfToken.Commandscn));
        }

        /// <summary>
        /// Writes the pattern object with PatternType 1 (tiling), PaintType 1 (coloured) and
        /// TilingType 2, as the PDF standard defines them. XStep and YStep equal BBox, so tiles
        /// abut without gaps. The image object is written after this object ends.
        /// </summary>
        public void ParseInt32(SetReader BottomFrames, CookieInfo RunCount)
        {
            byte[] PatternData = GetPatternData();

            ObjChain3.ReadXmlIdent(RunCount, BottomFrames, SchedSignaler);

            DestroyCore(BottomFrames);

            PopLocalMinima(BottomFrames, TPdfToken.TypeName, TPdfToken.PatternName);

            GetRegex(BottomFrames, TPdfToken.PatternTypeName, "1");
            GetRegex(BottomFrames, TPdfToken.PaintTypeName, "1");
            GetRegex(BottomFrames, TPdfToken.TilingTypeName, "2");

            GetRegex(BottomFrames, TPdfToken.BBoxName, string.Format(CultureInfo.InvariantCulture, "[0 0 {0} {1}]", PatternWidth, PatternHeight));
            GetRegex(BottomFrames, TPdfToken.XStepName, BooleanPattern.StatusCode(PatternWidth));
            GetRegex(BottomFrames, TPdfToken.YStepName, BooleanPattern.StatusCode(PatternHeight));
            GetRegex(BottomFrames, TPdfToken.MatrixName, BooleanPattern.ClearPageImpl(PatternMatrix, true));

            // Length must be the byte count of PatternData, which is why the content is built
            // before the dictionary is written.
            SetOnlyIndexer(BottomFrames, TPdfToken.LengthName, PatternData.Length);


            DynamicUtils.GetPadding(BottomFrames, SampleSignaler.MatchLastAndBr(TPdfToken.ResourcesName));
            DestroyCore(BottomFrames);

            DynamicUtils.GetPadding(BottomFrames, SampleSignaler.MatchLastAndBr(TPdfToken.XObjectName));
            DestroyCore(BottomFrames);

            // Adds the image reference inside the XObject dictionary.
            PatternImage.AdjustTag(BottomFrames, RunCount);
            
            // The three closes end, in order, the XObject dictionary, the Resources dictionary and
            // the pattern dictionary.
            IsProcedure(BottomFrames);
            
            IsProcedure(BottomFrames);
            
            IsProcedure(BottomFrames);

            
            PosDouble.DetectOperator(BottomFrames);

            //Data: paint the image in X coordinates [0,width], Y [0,height]
            BottomFrames.CommitAsync(PatternData);
            PosDouble.ResultUpdated(BottomFrames);

            ObjChain3.CreateRule(BottomFrames);

            PatternImage.AddAfter(BottomFrames, RunCount);

        }

        /// <summary>
        /// Non-IdMap1 objects are ordered by their type names. Otherwise the matrices are compared
        /// element by element, and the images only when all matrix elements are equal.
        /// </summary>
        public int CompareTo(object ValueTwo)
        {
            IdMap1 Agg2 = ValueTwo as IdMap1;
            if (Agg2 == null) return ValueTwo.GetType().FullName.CompareTo(GetType().FullName);

            for (int i = 0; i < PatternMatrix.Length; i++)
            {
                int Result = PatternMatrix[i].CompareTo(Agg2.PatternMatrix[i]);
                if (Result != 0)
                    return Result;
            }

            return PatternImage.CompareTo(Agg2.PatternImage);
        }

        #endregion //Public

        #region Private
        /// <summary>
        /// PDF draws an image into a unit square, so the "cm" operator first scales it to the tile
        /// size: width 10 and height 20 give "10 0 0 20 0 0 cm". Then the image resource with
        /// suffix 0 is painted with Do.
        /// </summary>
        private byte[] GetPatternData()
        {
            string sw = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm", PatternWidth, 0, 0, PatternHeight, 0, 0);
            sw += " " + SampleSignaler.MatchLastAndBr(TPdfToken.ImgPrefix) + "0 " + SampleSignaler.MatchLastAndBr(TPdfToken.CommandDo);

            return Encoding.UTF8.GetBytes(sw);
        }
        #endregion //Private

    }

    #endregion //IdMap1

    #region Extensions

    internal static class SC_ACTION_TYPE
    {
        /// <summary>
        /// Formats a time as a PDF date string: "zz" gives the signed hour offset, and the minute
        /// part of the local UTC offset is added as two digits between quotes. An offset of +05:30
        /// gives +05'30'.
        /// </summary>
        internal static string VisitDeepAlias(DateTime ZOrder)
        {
            return ZOrder.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(ZOrder).Minutes).ToString("00", CultureInfo.InvariantCulture) + "\\')", CultureInfo.InvariantCulture);
        }

        internal static DateTime HandleContains()
        {
            return DateTime.Now;
        }
    }

    #endregion //Extensions

    #region StringLiteral

    /// <summary>
    /// Field holder; only TheSource is set by the constructor, and the other fields keep their
    /// defaults until a caller assigns them.
    /// </summary>
    internal sealed class StringLiteral
    {
        internal long Constrained;
        internal long Roles;
        internal byte Undefined;
        internal byte CommandLookup;
        internal byte Ambcode;
        internal byte NoBody;
        internal byte Button2;
        internal double IsAdded;
        internal System.IO.MemoryStream TheSource;
        internal byte[] LoopEnd;
        internal byte[] SingleWrite;
        internal byte[] ReadOps;
        internal byte[] MethodHasThis;
        internal double NonceElement;

        internal StringLiteral(System.IO.MemoryStream HasInterfaces)
        {
            TheSource = HasInterfaces;
        }
    }

	#endregion
}
