using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Charts;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Holds a set of theme-color fields plus one ThreadScope value; TemplateFor copies them all
    /// with MemberwiseClone, which makes a shallow copy: each field value is copied as it stands,
    /// so a reference-type member ends up referenced by both objects.
    /// </summary>
    internal class CrazyEncoder
    {
        public TPrimaryThemeColor FieldNotMapped;
        public TPrimaryThemeColor RetryCount;
        public TPrimaryThemeColor BufferType;

        public TPrimaryThemeColor CachedFiles;
        public TPrimaryThemeColor BlobHeap;
        public TPrimaryThemeColor Log4jDateBase;
        public TPrimaryThemeColor Textview;
        public TPrimaryThemeColor FinallySym;
        public TPrimaryThemeColor NegPattern;
        public TPrimaryThemeColor TypesGoHere;
        public TPrimaryThemeColor EventId0;
        public TPrimaryThemeColor ActionQueue;
        /// <summary>
        /// AllowNull lets this field be assigned null without nullable-analysis warnings, even
        /// though its declared type is not marked nullable.
        /// </summary>
        [AllowNull]
        public ThreadScope GacEntries;

        internal CrazyEncoder TemplateFor()
        {
            return (CrazyEncoder)this.MemberwiseClone();
        }
    }

    internal class DockedPane
    {
        internal string IMPLICIT;
        internal int PossibleTypes;

        internal ThreadScope PushCount;

        /// <summary>
        /// A shallow MemberwiseClone copy, so the string and any reference held in PushCount are
        /// shared with the copy rather than duplicated.
        /// </summary>
        internal DockedPane MovePointLeft()
        {
            return (DockedPane)this.MemberwiseClone();
        }
    }

    internal class SymbolicValue
    {
        internal bool ReuseSlot;
        internal bool GetKeywordRole;
        internal bool Channels;
        internal bool WriteShort;
        internal bool Reclen;

        /// <summary>
        /// Every field here is a bool, so the MemberwiseClone copy shares nothing with the source.
        /// </summary>
        internal SymbolicValue OnNavigatedTo()
        {
            return (SymbolicValue)this.MemberwiseClone();
        }

    }

    class BsonSerializer
    {
        internal TcpAuthRequest DefinesJson;
        internal ActionCommand FactoryLock;
        internal bool? FromDate;
        internal TObjectProperties ByStream;
        internal FlexCel.Core.DynamicLoader StateVisible;
        public ThreadScope BooleanUpper;

        /// <summary>
        /// Copies each reference member that is set, and FromDate. StateVisible is copied without a
        /// null check.
        /// </summary>
        internal BsonSerializer TestFloor()
        {
            // The copy starts empty, so any reference member that is null on the source also stays
            // null on the copy.
            var res = new BsonSerializer();
            if (this.DefinesJson != null) res.DefinesJson = this.DefinesJson.CreateRouteUrl();
            if (this.FactoryLock != null) res.FactoryLock = this.FactoryLock.LoadSession();
            res.FromDate = this.FromDate;
            if (this.ByStream != null) res.ByStream = (TObjectProperties)this.ByStream.Clone();
            res.StateVisible = this.StateVisible.WriteNull();
            // Unlike the other members, BooleanUpper is always passed through ThreadScope.EditHsl
            // instead of being assigned, the same way every field-by-field copy method in this
            // file handles its ThreadScope field.
            res.BooleanUpper = ThreadScope.EditHsl(this.BooleanUpper);
            return res;
        }

        /// <summary>
        /// The field is passed by ref, so CtorNullType can replace BooleanUpper itself and not only
        /// change what it points to; every class here with a ThreadScope field has a one-line
        /// method of this shape.
        /// </summary>
        internal void DrawPolygonal(Customer Counter1)
        {
            ThreadScope.CtorNullType(ref BooleanUpper, Counter1);
        }

    }

    class ActionCommand
    {
        internal ControllerBase FnDo13;

        /// <summary>
        /// Builds a copy in which FnDo13 goes through its own BindThenBy copy when it is set, and
        /// EnabledDefault goes through ThreadScope.EditHsl.
        /// </summary>
        internal ActionCommand LoadSession()
        {
            ActionCommand res = new ActionCommand();
            if (this.FnDo13 != null) res.FnDo13 = this.FnDo13.BindThenBy();
            res.EnabledDefault = ThreadScope.EditHsl(this.EnabledDefault);
            return res;
        }

        public ThreadScope EnabledDefault;

        internal void IsVarArg(Customer Sensitive)
        {
            ThreadScope.CtorNullType(ref EnabledDefault, Sensitive);
        }

        /// <summary>
        /// True only when FnDo13 exists and at least one of its two nullable doubles OpenSocial and
        /// Colorizer has a value; a ControllerBase with both left null counts the same as no
        /// ControllerBase at all.
        /// </summary>
        public bool RunStep1()
        {
            return FnDo13 != null && (FnDo13.OpenSocial != null || FnDo13.Colorizer != null);
        }
    }

    class ControllerBase
    {
        internal OpenOutput? SignedStart;

        internal DiffieHellman? Modification;
        internal DiffieHellman? BlockList;
        internal DiffieHellman? DarkResource;
        internal DiffieHellman? NullTask;
        internal double? Distribution;
        internal double? VimImpl;
        internal double? OpenSocial;
        internal double? Colorizer;
        [AllowNull]
        public ThreadScope GenDelimeters;

        internal ControllerBase()
        {

        }

        internal ControllerBase BindThenBy()
        {
            // All the nullable fields are assigned as they stand; GenDelimeters is the one field
            // that goes through ThreadScope.EditHsl.
            return new ControllerBase
            {
                SignedStart = SignedStart,
                Modification = Modification,
                BlockList = BlockList,
                DarkResource = DarkResource,
                NullTask = NullTask,
                Distribution = Distribution,
                VimImpl = VimImpl,
                OpenSocial = OpenSocial,
                Colorizer = Colorizer,
                GenDelimeters = ThreadScope.EditHsl(this.GenDelimeters)
            };
        }

        internal void FromBase64(Customer IsUnpausing)
        {
            ThreadScope.CtorNullType(ref GenDelimeters, IsUnpausing);
        }
    }

    internal class NullableEnums
    {
        /// <summary>
        /// Copies the list element by element through GetContext, keeping the source order, and
        /// gives the new list the same capacity first so the adds do not make it grow again.
        /// </summary>
        internal NullableEnums GetLocation()
        {
            var res = new NullableEnums();
            res.PriorityClass.Capacity = PriorityClass.Capacity;
            for (int i = 0; i < PriorityClass.Count; i++)
            {
                res.PriorityClass.Add(PriorityClass[i].GetContext());
            }
            return res;
        }

        internal List<TFormulaKind> PriorityClass = new List<TFormulaKind>();

    }

    class LambdaMethod
    {
        /// <summary>
        /// Starts as true, so a freshly built LambdaMethod differs from one whose fields are all
        /// left at their defaults.
        /// </summary>
        internal bool TypeofObject = true;
        internal TChartMarkerType QsRsrcs;
        internal int Customization;
        internal TObjectProperties Survivors;
        public ThreadScope Ldtoken;

        /// <summary>
        /// TypeofObject, QsRsrcs and Customization are copied by assignment; Survivors is cloned
        /// only when set, so a null stays null.
        /// </summary>
        internal LambdaMethod GetNextReply()
        {
            LambdaMethod res = new LambdaMethod();
            res.TypeofObject = this.TypeofObject;
            res.QsRsrcs = this.QsRsrcs;
            res.Customization = this.Customization;
            if (this.Survivors != null) res.Survivors = (TObjectProperties)this.Survivors.Clone();
            res.Ldtoken = ThreadScope.EditHsl(this.Ldtoken);
            return res;
        }

        internal void ExecuteActions(Customer FauxPrefixPath)
        {
            ThreadScope.CtorNullType(ref Ldtoken, FauxPrefixPath);
        }
    }

    struct FormatFlags
    {
        internal NewsClient IsUnhandled;
        internal TObjectProperties SpacesRegex;
        internal FlexCel.Core.DynamicLoader ReaderPosition;

        internal HslFixture Readonly;

        internal bool? AstCompileUnit;
        internal bool? MemberFinder;
        internal bool? DueTime;
        internal bool? SelectVarCount;
        internal bool? AsyncTagger;
        internal bool? MaxCopyTime;
        internal bool? TaskCount;
        internal string TenGen;

        internal FormatFlags ConfigureProxy()
        {
            // Assigning this copies every field of the struct at once; the lines that follow then
            // replace SpacesRegex with a clone when it is set and ReaderPosition with the result
            // of WriteNull, and reassign the rest to the same values.
            FormatFlags res = this;
            res.IsUnhandled = this.IsUnhandled;
            if (this.SpacesRegex != null) res.SpacesRegex = (TObjectProperties)this.SpacesRegex.Clone();
            res.ReaderPosition = this.ReaderPosition.WriteNull();
            res.Readonly = this.Readonly;
            res.AstCompileUnit = this.AstCompileUnit;
            res.MemberFinder = this.MemberFinder;
            res.DueTime = this.DueTime;
            res.SelectVarCount = this.SelectVarCount;
            res.AsyncTagger = this.AsyncTagger;
            res.MaxCopyTime = this.MaxCopyTime;
            res.TaskCount = this.TaskCount;
            res.TenGen = this.TenGen;
            return res;
        }
    }

    struct AliasContext
    {
        internal FormatFlags KeyStore;
        internal bool? TrafficDelay;
        internal TObjectProperties RoleIndexBits;

        /// <summary>
        /// KeyStore is copied through FormatFlags.ConfigureProxy, so it gets the same treatment of
        /// SpacesRegex and ReaderPosition as a direct call to that method.
        /// </summary>
        internal AliasContext Start2()
        {
            // KeyStore and TrafficDelay are carried over; RoleIndexBits gets a copy of its own
            // when it is set.
            return new AliasContext
            {
                KeyStore = this.KeyStore.ConfigureProxy(),
                TrafficDelay = this.TrafficDelay,
                RoleIndexBits = this.RoleIndexBits == null ? null : (TObjectProperties)this.RoleIndexBits.Clone()
            };
        }
    }

    /// <summary>
    /// Keeps a DbiHeader in FiltersGoHere and forwards most of its calls to
    /// FiltersGoHere.InvalidMinute; every forwarding method does nothing when InvalidMinute is
    /// null.
    /// </summary>
    class SecurityBuffer
    {
        internal long DELETED;
        internal bool GetActiveRoute;
        internal DbiHeader FiltersGoHere;
        public ThreadScope EventsRateName;

        internal SecurityBuffer CreateSubList()
        {
            // The long and bool fields are copied as they are; FiltersGoHere is replaced with the
            // result of its GetShadedAreas call.
            return new SecurityBuffer
            {
                DELETED = DELETED,
                GetActiveRoute = GetActiveRoute,
                FiltersGoHere = FiltersGoHere.GetShadedAreas(),
                EventsRateName = ThreadScope.EditHsl(EventsRateName)
            };
        }

        /// <summary>
        /// All four arguments are handed on unchanged to InvalidMinute.TestRemoveAt.
        /// </summary>
        internal void DispatchRead(TXlsCellRange EmployeeId, int SubString, int DateTime2, MvxImageCache BaseText)
        {
            if (FiltersGoHere.InvalidMinute != null) FiltersGoHere.InvalidMinute.TestRemoveAt(EmployeeId, SubString, DateTime2, BaseText);

        }

        /// <summary>
        /// Takes the same four kinds of argument as DispatchRead but forwards them to
        /// InvalidMinute.GetAllServers.
        /// </summary>
        internal void TestEnum(TXlsCellRange NodeView, int JsonConvert, int CultureName, MvxImageCache DataPath)
        {
            if (FiltersGoHere.InvalidMinute != null) FiltersGoHere.InvalidMinute.GetAllServers(NodeView, JsonConvert, CultureName, DataPath);

        }

        internal void SafeCombine(string SpaceAsPlus, string DoubleProperty)
        {
            if (FiltersGoHere.InvalidMinute != null) FiltersGoHere.InvalidMinute.LowerCaseTest(SpaceAsPlus, DoubleProperty);

        }

        internal void GetLoginUrl(MvxImageCache ErrorImagePath)
        {
            if (FiltersGoHere.InvalidMinute != null) FiltersGoHere.InvalidMinute.TryGetService(ErrorImagePath);

        }

        internal void LoadOptions()
        {
            if (FiltersGoHere.InvalidMinute != null) FiltersGoHere.InvalidMinute.OrderAndJoint();

        }

        internal void CheckResult(int DeletedCount, int ExceptionCode, MvxImageCache Jobgroup)
        {
            if (FiltersGoHere.InvalidMinute != null) FiltersGoHere.InvalidMinute.AddBookmark(DeletedCount, ExceptionCode, Jobgroup);

        }

        /// <summary>
        /// Returns false both when InvalidMinute is null and when its DoSave returns false, so a
        /// caller cannot tell those two cases apart.
        /// </summary>
        internal bool GetQueryObject()
        {
            if (FiltersGoHere.InvalidMinute != null && FiltersGoHere.InvalidMinute.DoSave()) return true;
            return false;
        }

        internal void RouteDefault(Customer XrdsUrl)
        {
            ThreadScope.CtorNullType(ref EventsRateName, XrdsUrl);
        }
    }

    class CompileResult
    {
        internal double FnDo8;
        internal TObjectProperties Struct;
        internal MatcherHelpers DotNet35List;

        public ThreadScope ResponseBytes;

        /// <summary>
        /// FnDo8 is copied by value; Struct and DotNet35List are copied only when they are set, so
        /// nulls carry over as nulls.
        /// </summary>
        internal CompileResult BuildCache()
        {
            CompileResult res = new CompileResult();
            res.FnDo8 = this.FnDo8;
            if (this.Struct != null) res.Struct = (TObjectProperties)this.Struct.Clone();
            if (this.DotNet35List != null) res.DotNet35List = DotNet35List.PathForView();
            res.ResponseBytes = ThreadScope.EditHsl(this.ResponseBytes);
            return res;
        }

        internal void TypeMatches(Customer VisualElement)
        {
            ThreadScope.CtorNullType(ref ResponseBytes, VisualElement);
        }
    }

    /// <summary>
    /// Keeps a list of nodes in Amount and a list of axis-like entries in AssemblyScope; each
    /// AssemblyScope entry is known by its LineStartPos id and points at its partner entry through
    /// Assocs, and nodes refer to entries by those ids.
    /// </summary>
    class ModelValidator
    {
        internal List<AstNode> Amount = new List<AstNode>();
        internal List<FormatterBase> AssemblyScope = new List<FormatterBase>();
        /// <summary>
        /// Each instance gets its own Random, which ScanProperties uses to draw new LineStartPos
        /// ids.
        /// </summary>
        readonly Random XamlCodeBehind = ImportModule();
        internal ActionCommand OriginalSize;
        internal DestDto CompareWith;
        internal TObjectProperties ElementEnd;
        public ThreadScope AsyncOneWay;

        /// <summary>
        /// The copy gets a fresh Random from its own field initializer rather than sharing this
        /// one, so the two objects draw different ids afterwards.
        /// </summary>
        internal ModelValidator GetMethodGroup()
        {
            ModelValidator res = new ModelValidator();
            if (this.OriginalSize != null) res.OriginalSize = OriginalSize.LoadSession();
            res.Amount.Capacity = Amount.Capacity;
            for (int i = 0; i < Amount.Count; i++)
            {
                res.Amount.Add(Amount[i].TypeForward2());
            }
            res.AssemblyScope.Capacity = AssemblyScope.Capacity;
            for (int i = 0; i < AssemblyScope.Count; i++)
            {
                res.AssemblyScope.Add(AssemblyScope[i].NullCheck());
            }
            // Unlike the neighboring members, CompareWith is read without this., but it is still
            // this instance's field.
            if (CompareWith != null) res.CompareWith = CompareWith.HIWORD();
            if (this.ElementEnd != null) res.ElementEnd = (TObjectProperties)this.ElementEnd.Clone();
            res.AsyncOneWay = ThreadScope.EditHsl(AsyncOneWay);
            return res;
        }

        private static Random ImportModule() => new Random();

        internal void FactoryMethod(Customer SkipDbVerify)
        {
            ThreadScope.CtorNullType(ref AsyncOneWay, SkipDbVerify);
        }

        /// <summary>
        /// AdminDistrict is a flat index across the parts of all Amount nodes in list order; each
        /// node reports its part count through Containing. For example, with counts 3, 2 and 4,
        /// index 4 skips the first node (4 - 3 = 1), lands in the second, sets TextSnapshot to 1
        /// and returns that node's part 1.
        /// </summary>
        public AbsFixture ExtractDockBar(int AdminDistrict, out int TextSnapshot)
        {
            // Amount is set when the object is created, so this check only matters if something
            // later assigns null to it.
            if (this.Amount == null) FlxMessages.ThrowException(FlxErr.ErrInvalidIndex);

            int tmpIndex = AdminDistrict;
            for (int i = 0; i < this.Amount.Count; i++)
            {
                int partCount = Amount[i].Containing();
                if (tmpIndex >= partCount)
                {
                    tmpIndex -= partCount;
                    continue;
                }

                TextSnapshot = i;
                return Amount[i].ReadIA64Image(tmpIndex);
            }

            // An index at or past the total part count ends up here; the two lines after the call
            // run only if ThrowException returns, and they give the out parameter and the return
            // value a defined value.
            FlxMessages.ThrowException(FlxErr.ErrInvalidIndex);
            TextSnapshot = 0;
            return null;

        }

        /// <summary>
        /// Appends one new node type per chart type and, except for Pie, calls MakeShared to give
        /// it an axis pair; IgnoreFailures is passed through as the position of the axis pair to
        /// reuse.
        /// </summary>
        public void ShowUsing(TChartType IsLinkMetaData, int IgnoreFailures)
        {
            switch (IsLinkMetaData)
            {
                case TChartType.Area:
                    Amount.Add(new AttachedEvent());
                    // Area, Bar and Line pass false, which makes MakeShared build the first axis
                    // of a new pair as a VectorParent.
                    this.MakeShared(false, IgnoreFailures);

                    break;

                case TChartType.Bar:
                    Amount.Add(new LevelsData());
                    this.MakeShared(false, IgnoreFailures);
                    break;

                case TChartType.Line:
                    Amount.Add(new XshdRule());
                    this.MakeShared(false, IgnoreFailures);
                    break;

                case TChartType.Pie:
                    // Pie gets no axis pair, so its node's NewPosition is never set here.
                    Amount.Add(new EmbossEffect());
                    break;

                case TChartType.Radar:
                    Amount.Add(new SeqReadResult());
                    // Radar, Scatter, Stock and Bubble pass true, which makes MakeShared build the
                    // first axis of a new pair as a StreamPosition.
                    this.MakeShared(true, IgnoreFailures);
                    break;

                case TChartType.Scatter:
                    Amount.Add(new TagReader());
                    this.MakeShared(true, IgnoreFailures);
                    break;

                case TChartType.Surface:
                    throw new Exception("Surface charts are not currently supported.");

                case TChartType.Stock:
                    Amount.Add(new CallbackPair());
                    this.MakeShared(true, IgnoreFailures);
                    break;

                case TChartType.Bubble:
                    Amount.Add(new EvalCollection());
                    this.MakeShared(true, IgnoreFailures);
                    break;

                case TChartType.Unknown:
                default:
                    XlsMessages.ThrowException(XlsErr.ErrInvalidChart);
                    break;
            }
        }

        /// <summary>
        /// Finds the first AssemblyScope entry whose LineStartPos equals NickNames, by linear
        /// search, and returns its position, or -1 when none matches.
        /// </summary>
        public int FatalFormat(long NickNames)
        {
            for (int i = 0; i < this.AssemblyScope.Count; i++)
            {
                if (NickNames == AssemblyScope[i].LineStartPos) return i;
            }
            return -1;
        }

        /// <summary>
        /// Gives the last node in Amount an x/y axis pair, either by reusing the Localities-th pair
        /// already referenced by some node or by creating a new one when Localities is not below
        /// the number of distinct pairs in use.
        /// </summary>
        private void MakeShared(bool ExcludePaths, int Localities)
        {
            var usedSerie = this.ToTimeStamp();
            long xAxis, yAxis;
            // For example, if nodes reference two distinct axis pairs, Localities 0 or 1 reuses
            // one of them, while 2 or more creates a new pair; the new pair always goes to the
            // end, whatever the exact Localities value was.
            if (Localities >= usedSerie.Count)
            {
                FormatterBase firstAxis;
                if (ExcludePaths)
                {
                    StreamPosition cAxisY = new StreamPosition
                    {
                        LineStartPos = this.ScanProperties(),
                        LineTrackers = new ServiceSuspend { Lifted = Runner.LocalFilePath }
                    };
                    // The first axis is added before the id of the second axis is drawn, so the
                    // collision check in ScanProperties sees it and the two new ids cannot be
                    // equal.
                    AssemblyScope.Add(cAxisY);
                    xAxis = cAxisY.LineStartPos;
                    firstAxis = cAxisY;
                }
                else
                {
                    VectorParent vectorSource = new VectorParent
                    {
                        LineStartPos = this.ScanProperties(),
                        LineTrackers = new ServiceSuspend { Lifted = Runner.LocalFilePath }
                    };
                    AssemblyScope.Add(vectorSource);
                    xAxis = vectorSource.LineStartPos;
                    firstAxis = vectorSource;
                }
                StreamPosition StreamPosition = new StreamPosition
                {
                    LineStartPos = this.ScanProperties(),
                    LineTrackers = new ServiceSuspend { Lifted = Runner.LocalFilePath }
                };
                AssemblyScope.Add(StreamPosition);
                // The two new axes point at each other through Assocs, which is what lets the
                // reuse branch below find the y id from the x entry alone.
                firstAxis.Assocs = StreamPosition.LineStartPos; //Link the y axis
                StreamPosition.Assocs = xAxis;
                yAxis = StreamPosition.LineStartPos;
            }
            else
            {
                // The reused entry is the x axis, because the id set holds only the first element
                // of each node's NewPosition.
                int ind = this.OnInlineInt32(usedSerie, Localities);
                xAxis = AssemblyScope[ind].LineStartPos;
                yAxis = AssemblyScope[ind].Assocs;
            }

            // Only a node that is a Css3Fixture stores the pair; for any other node type the axes
            // are still created or looked up but nothing records them.
            Css3Fixture ser = Amount[Amount.Count - 1] as Css3Fixture;
            if (ser != null)
                ser.NewPosition = new[] { xAxis, yAxis };
        }

        /// <summary>
        /// Walks AssemblyScope in order, counting only entries whose id is in the set, and returns
        /// the list position of the one at zero-based count Coffeescript; with ids {7, 9} in the
        /// set and entries 7, 8, 9, a count of 1 returns position 2.
        /// </summary>
        private int OnInlineInt32(HashSet<long> IsEndElement, int Coffeescript)
        {
            int serCount = 0;
            for (int i = 0; i < this.AssemblyScope.Count; i++)
            {
                if (IsEndElement.Contains(this.AssemblyScope[i].LineStartPos))
                {
                    if (serCount == Coffeescript) return i;
                    serCount++;
                }
            }
            FlxMessages.ThrowException(FlxErr.ErrInternal);
            return -1;
        }


        /// <summary>
        /// Collects the first id from each Css3Fixture node's NewPosition; the HashSet counts an
        /// axis shared by several nodes only once, and nodes without a position add nothing.
        /// </summary>
        public HashSet<long> ToTimeStamp()
        {
            HashSet<long> res = new HashSet<long>();

            for (int i = 0; i < this.Amount.Count; i++)
            {
                Css3Fixture ser = Amount[i] as Css3Fixture;
                if (ser != null && ser.NewPosition != null && ser.NewPosition.Length > 0)
                    res.Add(ser.NewPosition[0]);
            }
            return res;
        }

        /// <summary>
        /// Draws a random id in [0, int.MaxValue); 0 is replaced by 41 so a new id is never zero.
        /// </summary>
        private long ScanProperties()
        {
            long newNum = XamlCodeBehind.Next(int.MaxValue);
            if (newNum == 0L) { newNum = 41; }

            long max = 0L;
            bool exists = false;
            for (int i = 0; i < this.AssemblyScope.Count; i++)
            {
                if (AssemblyScope[i].LineStartPos > max) max = this.AssemblyScope[i].LineStartPos;
                if (this.AssemblyScope[i].LineStartPos == newNum)
                    exists = true;
            }

            // On a collision the result becomes one past the largest id in use; for example, with
            // ids 5 and 900 present and 900 drawn, the new id is 901, which cannot clash because
            // nothing is larger than 900.
            if (exists) newNum = max + 1;

            return newNum;
        }

    }
}
