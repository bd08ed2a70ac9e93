/*
 * Evaluates spreadsheet formula pieces and drawing expressions. ManualMapper reads argument groups
 * from a parsed token stack into TSortOrder and CommentType arrays, and its BaseCtorCall then
 * builds one Property per DummyParameter slot from those CommentType values. OperationType and
 * Harness keep keyed lookups of function tokens, DbMetadata instances and TObjectProperties
 * records. ArrayIndexCast wraps a named or unnamed JsonSchemaType node whose value is cached per
 * evaluation Guid. The node classes below combine one, two or three such operands with arithmetic
 * or trigonometry, and every node copies itself through PreCommit or StartOperation, resolving
 * names through a PortSetting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Core
{
    /// <summary>
    /// Function evaluator whose argument checks run in GDCTest and whose per-slot values are built
    /// in BaseCtorCall; the constructor hands its three arguments to LoadStopped unchanged.
    /// </summary>
    internal sealed class ManualMapper : LoadStopped
    {
        internal ManualMapper(int ConstantValue, TParsedTokenKind ErrorOutput, TFunctionAndCache PrivateBinPath)
            : base(ConstantValue, ErrorOutput, PrivateBinPath)
        {
        }

        /// <summary>
        /// Returns null on success, or the formula error to propagate. The loop counts the
        /// arguments down by two and fills slots from the highest index to 0: with five arguments
        /// it fills slot 1, then slot 0, and stops when one argument remains uncounted.
        /// </summary>
        protected override object GDCTest(TParsedTokenList FixedValue, TFormulaCellContext TypeArguments, TEvalState PrimitiveValue, TEvaluationId PreviousPath, out bool CharacterClass, out TSortOrder[] LoginRequired, out int[] AvatarUrl, out CommentType[] IsSilhouette)
        {
            // Outputs are set first so every early error return leaves them defined; the arrays
            // stay null if the count check fails.
            AvatarUrl = null;
            LoginRequired = null;
            CharacterClass = false;
            IsSilhouette = null;

            int n = ArgCount;
            // Only 1, 2, 3 or an odd count above 3 gets past this check; 4, 6 and other even
            // counts above 3 give ErrNA.
            if (n > 3 && (n - 1) % 2 != 0) return TFlxFormulaErrorValue.ErrNA;

            // Slot count: counts 1 to 3 give 1 slot, 5 gives 2, and 7 gives 3.
            int n2 = n < 3 ? 1 : (n - 1)/2;
            LoginRequired = new TSortOrder[n2];
            IsSilhouette = new CommentType[n2];

            int fromRow1 = -1;
            int fromRow2 = -1;

            // Each pass reads an order value (only when more than two arguments remain) and then a
            // range. With exactly two arguments only the range is read, and LoginRequired[0] keeps
            // its default.
            for (; n > 1; n -= 2)
            {
                // Slot mapping: n=7 gives slot 2, then n=5 gives slot 1 and n=3 gives slot 0; n=2
                // also maps to slot 0.
                int i = (n > 2 ? (n - 3)/2 : 0);
                if (n > 2)
                {
                    object objOffset = FixedValue.EvaluateNext(TypeArguments, PrimitiveValue, PreviousPath);
                    if (objOffset is TFlxFormulaErrorValue) return objOffset;

                    int nOffset = 1;
                    TFlxFormulaErrorValue errOffset;
                    // A SecurityBuffer argument (the ARGLIST marker below) skips conversion and
                    // keeps the default of 1. Any other value must convert through SpecTestSub, or
                    // its error is returned.
                    if (!(objOffset is SecurityBuffer) && !TParsedToken.SpecTestSub(objOffset, out nOffset, out errOffset)) return errOffset;
                    // Only -1 or 1 is accepted; 0, 2 or any other integer gives ErrValue.
                    if (nOffset != -1 && nOffset != 1) return TFlxFormulaErrorValue.ErrValue;
                    LoginRequired[i] = NotEmptyGuid(nOffset);
                }
                TCellRef value1;
                TCellRef value2;
                object[,] Array;
                // Reads the range either as a cell reference pair or as an array. Any result other
                // than the 0xFF value counts as an error and is returned as is.
                TFlxFormulaErrorValue errVal = TParsedToken.GetStackValue(FixedValue, TypeArguments, PrimitiveValue, PreviousPath, out value1, out value2, out Array, TFlxFormulaErrorValue.ErrRef, true, true, false);
                if (errVal != (TFlxFormulaErrorValue)0xFF) return errVal;

                int toRow;
                int fromRow;
                object objRange;
                // RegisterAction reports fromRow and toRow for the range; when it fails, objRange
                // carries the error to return.
                if (!TParsedToken.RegisterAction(value1, value2, Array, out fromRow, out toRow, out objRange)) return objRange;

                // Reassigned on every pass, so the out parameter ends with the value from the last
                // pass, which is slot 0.
                CharacterClass = fromRow == 1;
                if (fromRow1 == -1)
                {
                    // The range is rejected with ErrValue unless fromRow or toRow is 1.
                    if (toRow != 1 && fromRow != 1) return TFlxFormulaErrorValue.ErrValue;
                }
                else if (toRow != fromRow1 && fromRow != fromRow2) return TFlxFormulaErrorValue.ErrValue;

                // Wraps the range with the evaluation context and the CharacterClass flag, so
                // BaseCtorCall can read its items by index.
                IsSilhouette[i] = new CommentType(TypeArguments, PrimitiveValue, PreviousPath, Array, value1, value2, CharacterClass);
            }

            return null;
        }

        /// <summary>
        /// Fills each DummyParameter slot i with a Property holding item i of every CustomProperty,
        /// in CustomProperty order. Each Property also gets the shared ClientType orders and the
        /// workbook's 1904 date setting. Example: two CustomProperty entries of length 3 give three
        /// Property objects, each with a two-element value array. An empty DummyParameter returns
        /// null without any check.
        /// </summary>
        protected override object BaseCtorCall(TFormulaCellContext AtTime, TEvalState RawDocuments, TEvaluationId UndoStack, TCellRef DigitsValue, bool Discriminator, Property[] DummyParameter, TCellRef HourlyWage, int[] MenuIcon, TSortOrder[] ClientType, object[,] ItemChanging, CommentType[] CustomProperty)
        {
            for (int i = 0; i < DummyParameter.Length; i++)
            {
                object[] arrVal = new object[CustomProperty.Length];
                for (int j = 0; j < CustomProperty.Length; j++)
                {
                    // Every CustomProperty must report DummyParameter.Length from CanProcess(0). A
                    // mismatch is already found on the first pass, so ErrValue is returned before
                    // any slot is written.
                    if (CustomProperty[j].CanProcess(0) != DummyParameter.Length) return TFlxFormulaErrorValue.ErrValue;
                    arrVal[j] = CustomProperty[j].IsBetween(i, 0);
                }
                DummyParameter[i] = new Property(i, arrVal, ClientType, null, AtTime.Workbook.OptionsDates1904);
            }
            return null;
        }
    }

    /// <summary>
    /// Holds an item index (MaxEvents) and a flag. ReadFixedArg copies that item from a CommentType
    /// into one column or one row of a 2D array.
    /// </summary>
    internal sealed class EventCommited
    {
        public readonly int MaxEvents;
        public bool PostActions;

        public EventCommited(int DefaultRadius, bool ErrorReporting)
        {
            MaxEvents = DefaultRadius;
            PostActions = ErrorReporting;
        }

        public void ReadFixedArg(object[,] DateTimeNull, CommentType Passwd, int AppSettings)
        {
            // When TimeHours is set, value i goes into row i of column AppSettings; otherwise it
            // goes into column i of row AppSettings. The loop length comes from the array's
            // matching dimension.
            if (Passwd.TimeHours)
            {
                for (int i = 0; i < DateTimeNull.GetLength(0); i++)
                    DateTimeNull[i, AppSettings] = Passwd.IsBetween(MaxEvents, i);
            }
            else
            {
                for (int i = 0; i < DateTimeNull.GetLength(1); i++)
                    DateTimeNull[AppSettings, i] = Passwd.IsBetween(MaxEvents, i);
            }
        }
    }

    /// <summary>
    /// Value key of two ints and a token kind, used by OperationType's dictionary. Equals and
    /// GetHashCode cover all three fields, so equal triples hit the same entry.
    /// </summary>
    internal struct HomeViewModel
    {
        public int FlowBox;
        public TParsedTokenKind SawLeadingZero;
        public int RegexGreedy;

        public HomeViewModel(int UseConfigLocal, TParsedTokenKind Assemblies, int QueryUri)
        {
            FlowBox = UseConfigLocal;
            SawLeadingZero = Assemblies;
            RegexGreedy = QueryUri;
        }

        public override bool Equals(object ExceptionText)
        {
            // Objects of other types, and null, compare unequal.
            if (!(ExceptionText is HomeViewModel)) return false;
            HomeViewModel HttpHandler = (HomeViewModel)ExceptionText;

            return FlowBox == HttpHandler.FlowBox && SawLeadingZero == HttpHandler.SawLeadingZero && RegexGreedy == HttpHandler.RegexGreedy;
        }

        public override int GetHashCode()
        {
            return CastType.GetPropSig(FlowBox, (int)SawLeadingZero, RegexGreedy);
        }
    }

    /// <summary>
    /// Two lookups: function tokens keyed by an (int, TParsedTokenKind, int) triple, and DbMetadata
    /// tokens held in an ExecuteMethod keyed by options, a byte and a flag.
    /// </summary>
    internal class OperationType
    {
        private readonly Dictionary<HomeViewModel, TFunctionToken> RequiredIn20;
        private readonly ExecuteMethod MemberName;

        internal OperationType()
        {
            RequiredIn20 = new Dictionary<HomeViewModel, TFunctionToken>();
            MemberName = new ExecuteMethod();
        }

        /// <summary>
        /// Returns false and sets Extends to its default when the triple was never stored or the
        /// cache was cleared since.
        /// </summary>
        internal bool GetBits(int TypeUri, TParsedTokenKind LocalIndex, int DoFlowAnalysis, out TFunctionToken Extends)
        {
            return RequiredIn20.TryGetValue(new HomeViewModel(TypeUri, LocalIndex, DoFlowAnalysis), out Extends);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a triple that is already present, so a key
        /// must not be stored twice between clears.
        /// </summary>
        internal void SerializeEnum(int GrandChild, TParsedTokenKind HttpSource, int UserAgent, TFunctionToken DuplicateLayer)
        {
            // The check runs before the add, so the 1026th add clears 1025 entries and leaves a
            // single one.
            if (RequiredIn20.Count > 1024) //Used as a poor man check for the memory being too full.
                RequiredIn20.Clear();

            RequiredIn20.Add(new HomeViewModel(GrandChild, HttpSource, UserAgent), DuplicateLayer);
        }

        /// <summary>
        /// Returns the stored DbMetadata for the same three arguments when present; otherwise
        /// creates, stores and returns a new one. Repeated calls with equal arguments therefore
        /// share one instance.
        /// </summary>
        internal TParsedToken GetPixelSize(ItemToMap Options, byte IsExpando, bool FieldDirection)
        {
            DbMetadata ret;
            if (MemberName.SpreadSregToAX(Options, IsExpando, FieldDirection, out ret))
                return ret;

            ret = new DbMetadata(Options, IsExpando, FieldDirection);
            MemberName.SwapPoints(Options, IsExpando, FieldDirection, ret);

            return ret;
        }
    }
    /// <summary>
    /// Settings record exposed through properties; ToOwinApp returns a copy. Instances made with
    /// the parameterless constructor start with 8 in the first field.
    /// </summary>
    internal class EmbedLevel
    {
        private int PtClip = 8;
        private string HiddenForm;
        private int Password;
        /// <summary>
        /// Reachable both as this field and through IsFull; both give the same array.
        /// </summary>
        internal bool[] ShadowSize;
        private TListBoxSelectionType NoBaseMembers;

        public EmbedLevel() { }

        public EmbedLevel(int InternalName, string DatabaseReset, int WriterSettings, bool[] BodyString, TListBoxSelectionType MainMenu)
        {
            PtClip = InternalName;
            HiddenForm = DatabaseReset;
            Password = WriterSettings;
            ShadowSize = BodyString;
            NoBaseMembers = MainMenu;
        }

        public int HasGetHashCode
        {
            get { return PtClip; }
            set { PtClip = value; }
        }

        internal string Artists
        {
            get { return HiddenForm; }
            set { HiddenForm = value; }
        }

        internal int Breakpoints
        {
            get { return Password; }
            set { Password = value; }
        }

        internal bool[] IsFull
        {
            get { return ShadowSize; }
            set { ShadowSize = value; }
        }

        internal TListBoxSelectionType Matchers
        {
            get { return NoBaseMembers; }
            set { NoBaseMembers = value; }
        }

        /// <summary>
        /// The bool array is copied element by element, so changes to the copy's flags do not reach
        /// this instance, and a null array stays null. The other fields are passed to the new
        /// instance as they are.
        /// </summary>
        internal EmbedLevel ToOwinApp()
        {
            bool[] ret = ShadowSize == null ? null : new bool[ShadowSize.Length];
            if (ret != null)
                Array.Copy(ShadowSize, ret, ret.Length);

            return new EmbedLevel(PtClip, HiddenForm, Password, ret, NoBaseMembers);
        }
    }
    /// <summary>
    /// Pending values for a TObjectProperties, applied by OnReset. NumStloc is fixed at
    /// construction and decides whether the last five fields are written.
    /// </summary>
    internal class PersonWrapper
    {
        public readonly bool NumStloc;
        public int ExternalTcp;
        public CodeValueDto Hseparator2;
        public string Behaviors;
        public string AllUpper;
        public string FOrdinal;
        public string ImageDesc;
        public bool Integer;
        public bool InvalidRange;
        public ListAuto UserAction;
        public HtmlResponse DbTransaction;

        public PersonWrapper(bool PreField)
        {
            NumStloc = PreField;
        }

        internal void OnReset(TObjectProperties UnderlyingName)
        {
            // A null or empty value leaves the existing ShapeName in place.
            if (!string.IsNullOrEmpty(Behaviors))
                UnderlyingName.ShapeName = Behaviors;

            if (UserAction != null)
                UserAction.ShouldBeSameAs(UnderlyingName);

            // With no DbTransaction, an Undefined object type becomes Picture; a type that is
            // already set is left alone.
            if (DbTransaction != null)
                DbTransaction.IsPrimitive(UnderlyingName);
            else if (UnderlyingName.SetterMethod.ObjectType == TObjectType.Undefined)
                UnderlyingName.SetterMethod.ObjectType = TObjectType.Picture;

            // These five are written even when null or false, overwriting whatever the target
            // held.
            if (!NumStloc)
            {
                UnderlyingName.Member = AllUpper;
                UnderlyingName.TheArguments = FOrdinal;
                UnderlyingName.HashVal = ImageDesc;
                UnderlyingName.LayoutTurkishF = Integer;
                UnderlyingName.IgnoredObject = InvalidRange;
            }
        }
    }
    /// <summary>
    /// Keeps TObjectProperties in insertion order and maps some of them by number. It also counts
    /// entries added minus responses received.
    /// </summary>
    internal class Harness
    {
        private readonly List<TObjectProperties> CharSetMask = new List<TObjectProperties>();
        private readonly Dictionary<int, TObjectProperties> TcpEndPoint = new Dictionary<int, TObjectProperties>();
        /// <summary>
        /// Incremented by ReverseString and decremented by OnResponse; GetCodePage reports whether
        /// it is above zero.
        /// </summary>
        private int AskForDetail;

        public int Warning { get { return CharSetMask.Count; } }

        internal void ReverseString(TObjectProperties InvokeMethod)
        {
            AskForDetail++;
            CharSetMask.Add(InvokeMethod);
            // Only TheLogs starting with a NUL character and 's' get mapped, keyed by the number
            // after those two characters. A later entry with the same number replaces the earlier
            // one in the map, while both stay in the list. A non-numeric tail leaves the entry in
            // the list only.
            if (InvokeMethod.TheLogs != null && InvokeMethod.TheLogs.StartsWith("\0s"))
            {
                int n;
                if (int.TryParse(InvokeMethod.TheLogs.Substring(2), out n))
                    TcpEndPoint[n] = InvokeMethod;
            }
        }

        internal bool GetCodePage()
        {
            return AskForDetail > 0;
        }

        /// <summary>
        /// Plain list indexing: an index outside 0 to Warning-1 throws ArgumentOutOfRangeException.
        /// </summary>
        internal TObjectProperties IsChangeIntent(int IsAlive)
        {
            return CharSetMask[IsAlive];
        }

        internal bool GetLines2(int Friends)
        {
            return CharSetMask[Friends].MiddleName;
        }

        /// <summary>
        /// The counter is decremented before the lookup. The number must have been mapped by
        /// ReverseString, because the dictionary indexer throws KeyNotFoundException otherwise.
        /// </summary>
        internal void OnResponse(int Conneg)
        {
            AskForDetail--;
            TcpEndPoint[Conneg].MiddleName = true;
        }

        /// <summary>
        /// Non-throwing lookup into the same map that OnResponse uses.
        /// </summary>
        internal bool RegisterCore(int NoCallback, out TObjectProperties SomeProperty)
        {
            return TcpEndPoint.TryGetValue(NoCallback, out SomeProperty);
        }
    }
    /// <summary>
    /// Orders TRTFRun values by FirstChar ascending, as a comparer for sorting or binary search.
    /// </summary>
    internal class ErrorViewModel : IComparer<TRTFRun>
    {
        public int Compare(TRTFRun DateProperty, TRTFRun DateTimeLocal)
        {
            return DateProperty.FirstChar.CompareTo(DateTimeLocal.FirstChar);
        }
    }
    /// <summary>
    /// Packs two ints into one long and unpacks them again.
    /// </summary>
    internal static class VarReader
    {
        /// <summary>
        /// The first value is shifted up 16 bits and the second is added below it: (3, 5) gives
        /// 3*65536+5 = 196613. The pair survives a round trip through GetSigningHost only when the
        /// second value lies in 0 to 65535.
        /// </summary>
        internal static long Equality2(int ShopContent, int Closes)
        {
            return ((long)ShopContent << 16) + Closes;
        }

        /// <summary>
        /// The low 16 bits become CommandTimeout and the rest, shifted down, becomes ErrorUri:
        /// 196613 gives 5 and 3.
        /// </summary>
        internal static void GetSigningHost(long LongCaption, out int ErrorUri, out int CommandTimeout)
        {
            CommandTimeout = (int)(LongCaption & 0xFFFF);
            ErrorUri = (int)(LongCaption >> 16);
        }
    }
    /// <summary>
    /// Record of five scalar settings and an ordered list of PdbSlot items. It is compared by value
    /// and copied deeply by ReadTextFrom.
    /// </summary>
    internal class ProdTypeA
    {
        internal bool NameElement;
        internal Country ShowToDo;
        internal bool LayoutHeight;
        internal int MsftEventData;
        internal int Namespace;
        internal List<PdbSlot> DetailedFlat;

        public ProdTypeA()
        {
            DetailedFlat = new List<PdbSlot>();
        }

        public override bool Equals(object NewIntent)
        {
            ProdTypeA toAdd = NewIntent as ProdTypeA;
            if (toAdd == null)
                return false;

            if (NameElement != toAdd.NameElement ||
                ShowToDo != toAdd.ShowToDo ||
                LayoutHeight != toAdd.LayoutHeight ||
                MsftEventData != toAdd.MsftEventData ||
                Namespace != toAdd.Namespace)
                return false;

            // List order matters: the same items in another order compare unequal.
            if (DetailedFlat.Count != toAdd.DetailedFlat.Count)
                return false;

            for (int i = 0; i < DetailedFlat.Count; i++)
            {
                // Uses the static object.Equals, so two null items match and otherwise the item's
                // own Equals decides.
                if (!Equals(DetailedFlat[i], toAdd.DetailedFlat[i]))
                    return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return CastType.VariadicArgs2(NameElement, ShowToDo, LayoutHeight, MsftEventData, Namespace, DetailedFlat);
        }

        /// <summary>
        /// Each PdbSlot is copied through its own StartOperation with the same PortSetting; a null
        /// list yields a copy with an empty list.
        /// </summary>
        public ProdTypeA ReadTextFrom(PortSetting HandlerFactory)
        {
            ProdTypeA ret = new ProdTypeA();
            ret.NameElement = NameElement;
            ret.ShowToDo = ShowToDo;
            ret.LayoutHeight = LayoutHeight;
            ret.MsftEventData = MsftEventData;
            ret.Namespace = Namespace;

            if (DetailedFlat != null)
                foreach (PdbSlot argument in DetailedFlat)
                    ret.DetailedFlat.Add(argument.StartOperation(HandlerFactory));

            return ret;
        }
    }
    /// <summary>
    /// PdbSlot carrying one ProfileLevel, with its kind tag set to _Instance.TextBlock.
    /// </summary>
    internal class Shortie : PdbSlot
    {
        internal ProfileLevel RoomTypeName;

        internal Shortie(ProfileLevel InputFile)
        {
            Unresolved = _Instance.TextBlock;
            RoomTypeName = InputFile;
        }

        public override bool Equals(object DefaultToken)
        {
            Shortie toAdd = DefaultToken as Shortie;
            if (toAdd == null)
                return false;

            // Compares with the == operator on ProfileLevel, not with Equals.
            return (toAdd.RoomTypeName == RoomTypeName);
        }

        public override int GetHashCode()
        {
            return CastType.VariadicArgs2(RoomTypeName);
        }

        /// <summary>
        /// The copy wraps the ProfileLevel that DefineProperty returns for the given PortSetting.
        /// </summary>
        public override PdbSlot StartOperation(PortSetting ReqStream)
        {
            return new Shortie(RoomTypeName.DefineProperty(ReqStream));
        }
    }
    /// <summary>
    /// PdbSlot with four optional ArrayIndexCast operands, any of which may be null.
    /// </summary>
    internal class TypeNameObject : PdbSlot
    {
        internal ArrayIndexCast PixelPerPoint;
        internal ArrayIndexCast RowComparer;
        internal ArrayIndexCast Utterances;
        internal ArrayIndexCast TypeMapCache;

        internal TypeNameObject()
        {
            Unresolved = _Instance.CommandInstall;
        }

        public override bool Equals(object SetType)
        {
            TypeNameObject toAdd = SetType as TypeNameObject;
            if (toAdd == null)
                return false;

            // Static Equals: two nulls match, and null against non-null does not.
            if (!Equals(PixelPerPoint, toAdd.PixelPerPoint))
                return false;

            if (!Equals(RowComparer, toAdd.RowComparer))
                return false;

            if (!Equals(Utterances, toAdd.Utterances))
                return false;

            if (!Equals(TypeMapCache, toAdd.TypeMapCache))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return CastType.VariadicArgs2(PixelPerPoint, RowComparer, Utterances, TypeMapCache);
        }

        /// <summary>
        /// Null operands stay null in the copy. The others are copied through OnInlineInt32, which
        /// can return an existing named instance from the PortSetting.
        /// </summary>
        public override PdbSlot StartOperation(PortSetting CalculatedSize)
        {
            TypeNameObject ret = new TypeNameObject();
            if (PixelPerPoint != null)
                ret.PixelPerPoint = PixelPerPoint.OnInlineInt32(CalculatedSize);
            if (RowComparer != null)
                ret.RowComparer = RowComparer.OnInlineInt32(CalculatedSize);
            if (Utterances != null)
                ret.Utterances = Utterances.OnInlineInt32(CalculatedSize);
            if (TypeMapCache != null)
                ret.TypeMapCache = TypeMapCache.OnInlineInt32(CalculatedSize);
            return ret;
        }
    }
    /// <summary>
    /// VenuesResponse subclass tagged with _Instance.Scavenger.
    /// </summary>
    internal class Model4 : VenuesResponse
    {
        internal Model4(ProfileLevel[] IsRoot) : base(IsRoot)
        {
            Unresolved = _Instance.Scavenger;
        }

        public override PdbSlot StartOperation(PortSetting DBHost)
        {
            // Hands a fresh instance with a null array and the PortSetting to the base TestFSync,
            // whose result is the copy.
            return TestFSync(new Model4(null), DBHost);
        }
    }
    /// <summary>
    /// Operand of the expression nodes. It holds an optional name (Lengths), a JsonSchemaType node,
    /// and a cached value tagged with the Guid of the evaluation that produced it.
    /// </summary>
    internal class ArrayIndexCast
    {
        internal string Lengths;
        internal JsonSchemaType UsersColumns;
        internal double ColorRange;
        /// <summary>
        /// SaveTextAs computes again only when it is given a Guid other than this one.
        /// </summary>
        internal Guid IsGenerated;

        internal ArrayIndexCast(string SpaManiPedi, JsonSchemaType AllHidden)
        {
            Lengths = SpaManiPedi;
            UsersColumns = AllHidden;
        }

        /// <summary>
        /// The cache key is the Guid alone: a call with the same Guid but a different index or
        /// rectangle returns the stored value. One Guid per evaluation pass therefore computes each
        /// operand at most once, while a new Guid forces a fresh computation.
        /// </summary>
        internal double SaveTextAs(int EmailContent, TDrawingRelativeRect IsElevated, Guid RequestDate)
        {
            if (IsGenerated == RequestDate) return ColorRange;
            ColorRange = UsersColumns.CompileModule(EmailContent, IsElevated, RequestDate);
            IsGenerated = RequestDate;
            return ColorRange;
        }

        /// <summary>
        /// Scales the cached value by CreatedDate/MaxHistory, then divides by 12700. Example: value
        /// 50, MaxHistory 100 and CreatedDate 254000 give 127000, then 10. With MaxHistory 0 the
        /// raw value is divided directly.
        /// </summary>
        internal double TypeForward2(TDrawingRelativeRect ParentFolder, Guid AsBsonSymbol, double MaxHistory, double CreatedDate)
        {
            double ret = SaveTextAs(0, ParentFolder, AsBsonSymbol);
            if (MaxHistory != 0) ret = CreatedDate * ret / MaxHistory;
            return (ret) / 12700;
        }

        /// <summary>
        /// Horizontal position: the value is scaled to the rectangle's width by LastPoint, added to
        /// Left, then divided by 12700. Example: Left 0, Width 127000, LastPoint 100 and value 50
        /// give 63500, then 5. With LastPoint 0 the unscaled value is added to Left.
        /// </summary>
        internal double AssertNotNull(TDrawingRelativeRect IsInNativeCode, Guid GroupName, double LastPoint)
        {
            double ret = SaveTextAs(0, IsInNativeCode, GroupName);
            if (LastPoint != 0) ret = IsInNativeCode.Width * ret / LastPoint;
            return (IsInNativeCode.Left + ret) / 12700;
        }

        /// <summary>
        /// Same as AssertNotNull on the vertical axis, using Top and Height.
        /// </summary>
        internal double LOWORD(TDrawingRelativeRect Resource, Guid IsDocumentType, double VisualElement)
        {
            double ret = SaveTextAs(0, Resource, IsDocumentType);
            if (VisualElement != 0) ret = Resource.Height * ret / VisualElement;
            return (Resource.Top + ret) / 12700;
        }

        /// <summary>
        /// A named operand prints its name. An unnamed one prints its computed value in invariant
        /// culture, evaluated directly with an empty rectangle, so the cached value and Guid stay
        /// untouched.
        /// </summary>
        internal string CreateToken()
        {
            if (Lengths != null) return Lengths;
            return Convert.ToString(UsersColumns.CompileModule(0, new TDrawingRelativeRect(0, 0, 0, 0), Guid.NewGuid()), CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return "[" + Lengths + ": (" + UsersColumns.ToString() + ")] ";
        }

        public override bool Equals(object Effects)
        {
            ArrayIndexCast toAdd = Effects as ArrayIndexCast;
            if (toAdd == null)
                return false;

            // Equality is by name and node, never by cached value.
            if (!Equals(Lengths, toAdd.Lengths))
                return false;

            if (!Equals(UsersColumns, toAdd.UsersColumns))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// If FindContainer finds a named operand in the PortSetting, that existing instance is
        /// returned. Otherwise a new operand is made with the same name, a PreCommit copy of the
        /// node and an empty cache.
        /// </summary>
        public ArrayIndexCast OnInlineInt32(PortSetting EndpointFilter)
        {
            ArrayIndexCast ret;
            if (Lengths != null && EndpointFilter.FindContainer(Lengths, false, out ret))
                return ret;

            return new ArrayIndexCast(Lengths, UsersColumns == null ? null : UsersColumns.PreCommit(EndpointFilter));
        }

        /// <summary>
        /// Seeds the cache, so a later SaveTextAs with the same Guid returns HasFiles without
        /// computing.
        /// </summary>
        public void OnDomainUnload(Guid TypeProperty, double HasFiles)
        {
            IsGenerated = TypeProperty;
            ColorRange = HasFiles;
        }
    }
    /// <summary>
    /// Two-operand node: Coordinates from LocalMinima plus Lifted as the second operand.
    /// </summary>
    internal abstract class BaseEffect : LocalMinima
    {
        internal ArrayIndexCast Lifted;

        public override string ToString()
        {
            return this.GetType().Name + "{" + Coordinates.ToString() + ", " + Lifted.ToString() + "}";
        }

        internal override string ToBson()
        {
            // The serialized form is the base text, a space, and the second operand's name or
            // value.
            return base.ToBson() + " " + Lifted.CreateToken();
        }

        public override bool Equals(object TabsToSpaces)
        {
            BaseEffect toAdd = TabsToSpaces as BaseEffect;
            if (toAdd == null)
                return false;

            if (!Equals(Coordinates, toAdd.Coordinates))
                return false;

            if (!Equals(Lifted, toAdd.Lifted))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return CastType.VariadicArgs2(Coordinates, Lifted);
        }

        /// <summary>
        /// A subclass's PreCommit passes in a fresh instance, which gets copies of both operands
        /// and is returned. Each subclass therefore only has to supply its own type.
        /// </summary>
        public BaseEffect ImportScope(BaseEffect Counter6, PortSetting QueryOperators)
        {
            Counter6.Coordinates = Coordinates.OnInlineInt32(QueryOperators);
            Counter6.Lifted = Lifted.OnInlineInt32(QueryOperators);
            return Counter6;
        }
    }
    internal class SomeSettings : EdgeSide
    {
        protected override double GetSignarture(int Blocks, TDrawingRelativeRect PropertyValue, Guid AsDouble)
        {
            // Computes (first + second) / third, and a third operand of 0 gives Infinity or NaN
            // under double arithmetic rather than an exception. Example: 2, 4 and 3 give 2.
            return (Coordinates.SaveTextAs(Blocks, PropertyValue, AsDouble) + Lifted.SaveTextAs(Blocks, PropertyValue, AsDouble)) / OtherCount.SaveTextAs(Blocks, PropertyValue, AsDouble);
        }

        internal override string BoolValueConst()
        {
            return "+/";
        }

        public override JsonSchemaType PreCommit(PortSetting Beaker)
        {
            return MoveViewRight(new SomeSettings(), Beaker);
        }
    }
    internal class ConverterBase : LocalMinima
    {
        protected override double GetSignarture(int BodyEnd, TDrawingRelativeRect IsWarnEnabled, Guid Explain)
        {
            // Absolute value of the single operand: -2.5 gives 2.5.
            return Math.Abs(Coordinates.SaveTextAs(BodyEnd, IsWarnEnabled, Explain));
        }

        internal override string BoolValueConst()
        {
            return "abs";
        }

        public override JsonSchemaType PreCommit(PortSetting NestedTypes)
        {
            return LastError(new ConverterBase(), NestedTypes);
        }
    }
    internal class CurvesEffect : BaseEffect
    {
        protected override double GetSignarture(int NextRowKey, TDrawingRelativeRect GroupByAlias, Guid LessSource)
        {
            // Larger of the two operand values for the same index, rectangle and Guid.
            return Math.Max(Coordinates.SaveTextAs(NextRowKey, GroupByAlias, LessSource), Lifted.SaveTextAs(NextRowKey, GroupByAlias, LessSource));
        }

        internal override string BoolValueConst()
        {
            return "max";
        }

        public override JsonSchemaType PreCommit(PortSetting FormName)
        {
            return ImportScope(new CurvesEffect(), FormName);
        }
    }
    internal class SegmentMatch : BaseEffect
    {
        protected override double GetSignarture(int MaxServerCount, TDrawingRelativeRect NumMessages, Guid RankCode)
        {
            // Smaller of the two operand values for the same index, rectangle and Guid.
            return Math.Min(Coordinates.SaveTextAs(MaxServerCount, NumMessages, RankCode), Lifted.SaveTextAs(MaxServerCount, NumMessages, RankCode));
        }

        internal override string BoolValueConst()
        {
            return "min";
        }

        public override JsonSchemaType PreCommit(PortSetting PreviousUrl)
        {
            return ImportScope(new SegmentMatch(), PreviousUrl);
        }
    }
    internal class Source2 : EdgeSide
    {
        protected override double GetSignarture(int Height, TDrawingRelativeRect NotFound, Guid FoundRoutes)
        {
            // Computes first * sin(atan2(third, second)), so the third operand is the y argument.
            // Example: 10, 4 and 3 give atan2(3, 4), whose sine is 0.6, so the result is 6.
            return Coordinates.SaveTextAs(Height, NotFound, FoundRoutes) * Math.Sin(Math.Atan2(OtherCount.SaveTextAs(Height, NotFound, FoundRoutes), Lifted.SaveTextAs(Height, NotFound, FoundRoutes)));
        }

        internal override string BoolValueConst()
        {
            return "sat2";
        }

        public override JsonSchemaType PreCommit(PortSetting EqualsSign)
        {
            return MoveViewRight(new Source2(), EqualsSign);
        }
    }
    internal class CV_Column : BaseEffect
    {
        protected override double GetSignarture(int NumberToSkip, TDrawingRelativeRect Fullscreen, Guid Combinator)
        {
            // First operand times the sine of the second operand after it passes through AsMapped.
            return Coordinates.SaveTextAs(NumberToSkip, Fullscreen, Combinator)*Math.Sin(AsMapped(Lifted.SaveTextAs(NumberToSkip, Fullscreen, Combinator)));
        }

        internal override string BoolValueConst()
        {
            return "sin";
        }

        public override JsonSchemaType PreCommit(PortSetting PaidDate)
        {
            return ImportScope(new CV_Column(), PaidDate);
        }
    }
    internal class NoiseData : BaseEffect
    {
        protected override double GetSignarture(int StatusBarText, TDrawingRelativeRect DeviceType, Guid CurrentResult)
        {
            // First operand times the tangent of the second operand after it passes through
            // AsMapped.
            return Coordinates.SaveTextAs(StatusBarText, DeviceType, CurrentResult) * Math.Tan(AsMapped(Lifted.SaveTextAs(StatusBarText, DeviceType, CurrentResult)));
        }

        internal override string BoolValueConst()
        {
            return "tan";
        }

        public override JsonSchemaType PreCommit(PortSetting IsGranted)
        {
            return ImportScope(new NoiseData(), IsGranted);
        }
    }
    /// <summary>
    /// Constant leaf node: it evaluates to the stored double whatever index, rectangle or Guid it
    /// is given.
    /// </summary>
    internal class ImageMetadata : JsonSchemaType
    {
        private readonly double CausedByTag;

        internal ImageMetadata(double DropDatabase)
        {
            CausedByTag = DropDatabase;
        }

        protected override double GetSignarture(int SpecialsBag, TDrawingRelativeRect JobFactory, Guid KeysAsRegexs)
        {
            return CausedByTag;
        }

        public double Primitive
        {
            get { return CausedByTag; }
        }

        internal override string BoolValueConst()
        {
            return "val";
        }

        internal override string ToBson()
        {
            // Invariant culture fixes the decimal point, so 0.5 prints as 0.5 on every locale.
            return Convert.ToString(CausedByTag, CultureInfo.InvariantCulture);
        }

        public override bool Equals(object CurLength)
        {
            ImageMetadata toAdd = CurLength as ImageMetadata;
            if (toAdd == null)
                return false;

            // Compares boxed doubles with Double.Equals, so NaN equals NaN here.
            if (!Equals(CausedByTag, toAdd.CausedByTag))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return CastType.VariadicArgs2(CausedByTag);
        }

        /// <summary>
        /// A constant has nothing to resolve, so the PortSetting is ignored.
        /// </summary>
        public override JsonSchemaType PreCommit(PortSetting Sessions)
        {
            return new ImageMetadata(CausedByTag);
        }
    }
    /// <summary>
    /// Base for items holding one ProfileLevel; subclasses copy themselves through IsAssetFile with
    /// a PortSetting.
    /// </summary>
    internal abstract class ToDoSkill
    {
        internal ProfileLevel RareFields;
        internal abstract ToDoSkill IsAssetFile(PortSetting JobTitle);
    }
    /// <summary>
    /// Singleton marker: the private constructor keeps ARGLIST the only instance, and it prints as
    /// an empty string. ManualMapper.GDCTest takes an argument of this type as order value 1
    /// without conversion.
    /// </summary>
    internal class SecurityBuffer
    {
        readonly static internal SecurityBuffer ARGLIST = new SecurityBuffer();
        private SecurityBuffer() { }
        public override string ToString()
        {
            return "";
        }
    }
}
