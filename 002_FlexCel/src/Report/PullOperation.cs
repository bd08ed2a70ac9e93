/*
 * Node in a tree of report levels. Each node holds an EventModel data source (null for a level
 * without data), a parent in SourceLevel, a Converted link, its children in HourlyWage and two
 * cell ranges. The constructor registers the node in a RouterDialog and clones the given range
 * twice, possibly widening one copy. StartPlugins and IsIgnoredType move the data of the children
 * after this level changes, while TestLength8 and OneToMany release resources. CompareTo orders
 * nodes by range, which PInvoke.OutlineParams relies on when sorting.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{

    //This is a control structure used by TInternalFlexCelReport.
    internal class PullOperation : System.IComparable, TrackWrapper
    {
        /// <summary>
        /// Disposed in OnRowDeleted; may be null for levels with no data.
        /// </summary>
        private EventModel FromUser;
        /// <summary>
        /// Number of TestLength8 calls that only decrement this counter before the next call
        /// actually tears the node down.
        /// </summary>
        internal int DateRange;

        [WeakRef]
        private PullOperation HASHMAP;

        [WeakRef]
        private PullOperation ModuleRef;


        /// <summary>
        /// Created in every constructor, so it is never null.
        /// </summary>
        private readonly PInvoke ModuleId;

        /// <summary>
        /// Copy that may be widened to full rows or columns. LpRebootMsg keeps the range as it was
        /// passed in.
        /// </summary>
        private readonly TXlsCellRange IsShutdown;
        private readonly TXlsCellRange LpRebootMsg;

        private CorDebugClass IEnumeratorOfT;
        private string MasterColumn;
        private string CheckStates;
        private readonly bool CommitPosition;



        //Used on Text
        internal SparkleFolder[] JobFactory;

        //Used on images
        internal TypeConvertKey NtlmHeader;

        //Used on images
        internal Int64JsonToken RxArray;

        /// <summary>
        /// Set on this node and all its descendants by WriteReloc.
        /// </summary>
        internal bool Unescaped;

        //Used on sum
        internal int SyncLock;

        //Used on sum
        internal int ShowAllMembers;


        //Used on Show
        internal int Subscription;

        //Used on Show
        internal int Exclamation;

        //used on Show+Hide
        internal int IMUsed;


        /// <summary>
        /// Created lazily by Update3D and TestOneClause.
        /// </summary>
        internal TObjectIdList Pragma;
        internal TObjectIdList RefType;


        //Used on Text
        internal bool TargetBinding;

        //Used on show (Pos)
        internal int ActualPos;

        //used on Text to find blanks. Is true in a (record)) if it is at the right of a SHow command.
        internal bool RightParen;

        //Modules that show this at the end of record.
        [WeakRef]
        internal PullOperation TimeDefault;

        //True if this module has been hidden (=ShowModuleBlanks)
        internal bool StackBefore;

        //0 = its not a show module, 1 = its a show module, 2 = its a hide module.
        internal int ListType;


        internal PullOperation(RouterDialog IssueMarker, EventModel QueryUrl, PullOperation ZoomComboBox, PullOperation IsAsync, TXlsCellRange LabelToken, string ResultPath, CorDebugClass Bodytype, bool ParseUseMaster, string HmacLength, bool Mechanism)
        {
            if (IssueMarker != null)
                IssueMarker.Add(this);
            this.FromUser = QueryUrl;
            this.HASHMAP = ZoomComboBox;
            this.ModuleRef = IsAsync;
            this.ModuleId = new PInvoke();
            this.IEnumeratorOfT = Bodytype;
            this.MasterColumn = ResultPath;
            this.CheckStates = HmacLength;
            this.CommitPosition = ParseUseMaster;
            if (LabelToken != null)
            {
                // Two separate clones, so widening IsShutdown changes neither LpRebootMsg nor the
                // caller's range.
                this.IsShutdown = (TXlsCellRange)LabelToken.Clone();
                this.LpRebootMsg = (TXlsCellRange)LabelToken.Clone();

                // Example: for a range B3:D5 with ModelDto or ProjectionId, rows become 1 to
                // Max_Rows+1 while columns stay B to D. JsType and All widen the columns in the
                // same way.
                if (Mechanism)
                {
                    if (this.IEnumeratorOfT == CorDebugClass.ModelDto || this.IEnumeratorOfT == CorDebugClass.ProjectionId)
                    {
                        this.IsShutdown.Top = 1;
                        this.IsShutdown.Bottom = FlxConsts.Max_Rows + 1;
                    }

                    if (this.IEnumeratorOfT == CorDebugClass.JsType || this.IEnumeratorOfT == CorDebugClass.All)
                    {
                        this.IsShutdown.Left = 1;
                        this.IsShutdown.Right = FlxConsts.Max_Columns + 1;
                    }
                }
            }
            else
            {
                this.LpRebootMsg = null;
                this.IsShutdown = null;
            }
        }

        /// <summary>
        /// Uses MainRuleSet both as the parent and as the Converted link.
        /// </summary>
        internal PullOperation(RouterDialog CallZone, EventModel Visibility, PullOperation MainRuleSet, TXlsCellRange IsWindows, string IsLarge, CorDebugClass RandomGuid, bool RunCount, string EmptyMember, bool IsNegative)
            : this(CallZone, Visibility, MainRuleSet, MainRuleSet, IsWindows, IsLarge, RandomGuid, RunCount, EmptyMember, IsNegative)
        {
        }

        internal EventModel ModeKind
        {
            get { return FromUser; }
            set { FromUser = value; }
        }


        /// <summary>
        /// A level without data counts as one row.
        /// </summary>
        internal int TabCount
        {
            get
            {
                if (this.ModeKind == null) return 1;
                return this.ModeKind.CurrentPC;
            }
        }

        /// <summary>
        /// Rows left after ActualPos, never below 1. Example: with 10 rows, ActualPos 4 gives 6 and
        /// ActualPos 12 gives 1.
        /// </summary>
        internal int ParentProperty
        {
            get
            {
                int Gap = TabCount - ActualPos;
                if (Gap < 1) Gap = 1;
                return Gap;
            }
        }

        /// <summary>
        /// Applies only when this level's data is a Palette. For each non-null module whose
        /// FubuRequest equals the Palette's OutputPolicy, ModifierMask is set from that module's
        /// filtered row count, so a later match overwrites an earlier one.
        /// </summary>
        internal void HtmlTemplateId(PullOperation[] PassedModules)
        {
            if (ModeKind != null && ModeKind.ZoomCollection != null)
            {
                Palette Dtrg = ModeKind.ZoomCollection;
                for (int k = 0; k < PassedModules.Length; k++)
                {
                    if (PassedModules[k] != null && Dtrg.OutputPolicy == PassedModules[k].FubuRequest)
                    {
                        Dtrg.ModifierMask = AspNetRequest.ReadFromStream(PassedModules[k].ModeKind.QueueSASTest(), Dtrg.NextId);
                    }
                }
            }
        }

        internal void Update3D(int CustomerName, int DummyParameter, int MiddleName, int ClientMode)
        {
            if (Pragma == null) Pragma = new TObjectIdList(HasMethods.Left + ClientMode);

            Pragma.RemoveMappings(DummyParameter, MiddleName, CustomerName);
        }

        internal void NewAlpha(int IsInProgress, int Version2, int SnapshotTime, int CastTypeToken)
        {
            SyncLock = SyncLock + IsInProgress;
            if (SourceLevel != null) SourceLevel.Update3D(IsInProgress, Version2, SnapshotTime, CastTypeToken);
        }

        /// <summary>
        /// Same pattern as Update3D, using RefType and HasMethods.Top.
        /// </summary>
        internal void TestOneClause(int EndRegexType, int CalculatedSize, int JobGroup, int FAILED)
        {
            if (RefType == null) this.RefType = new TObjectIdList(HasMethods.Top + FAILED);

            RefType.RemoveMappings(CalculatedSize, JobGroup, EndRegexType);
        }

        /// <summary>
        /// Adds to this node's ShowAllMembers and updates only the parent's RefType.
        /// </summary>
        internal void MultipleTags(int LastResult, int RememberMe, int PropertyA, int NodeView)
        {
            this.ShowAllMembers = this.ShowAllMembers + LastResult;
            if (SourceLevel != null) SourceLevel.TestOneClause(LastResult, RememberMe, PropertyA, NodeView);
        }


        /// <summary>
        /// Resets this level's data, then for each child moves the child's data and recurses. All
        /// stops after this level. CollectionType is passed to the children as TypesGoHere.
        /// </summary>
        internal void StartPlugins(RefreshCommand IsLast)
        {
            if (this.ModeKind != null)
                this.ModeKind.FindError();

            if (IsLast == RefreshCommand.All) return;
            RefreshCommand CurrentVal = IsLast;
            if (IsLast == RefreshCommand.CollectionType) CurrentVal = RefreshCommand.TypesGoHere;

            for (int k = 0; k < HourlyWage.ArrayProperty; k++)
            {
                EventModel Tmp = HourlyWage[k].ModeKind;
                if (Tmp != null)
                    Tmp.MinimiseClick();

                HourlyWage[k].StartPlugins(CurrentVal);
            }
        }

        /// <summary>
        /// Like StartPlugins, but it does nothing when there is no data source and uses
        /// NestedGenerics instead of FindError; the children still go through StartPlugins.
        /// </summary>
        internal void IsIgnoredType(RefreshCommand MetadataType)
        {
            if (this.ModeKind == null) return;
            this.ModeKind.NestedGenerics();
            if (MetadataType == RefreshCommand.All) return;

            RefreshCommand CurrentVal = MetadataType;
            if (MetadataType == RefreshCommand.CollectionType) CurrentVal = RefreshCommand.TypesGoHere;

            for (int k = 0; k < this.HourlyWage.ArrayProperty; k++)
            {
                EventModel Tmp = HourlyWage[k].ModeKind;
                if (Tmp != null)
                    Tmp.MinimiseClick();

                HourlyWage[k].StartPlugins(CurrentVal);
            }
        }

        internal bool DoPurge()
        {
            if (ModeKind == null) return true; //Hidden
            return ModeKind.ContainsDate();
        }


        internal void WriteReloc(bool OutputType)
        {
            // Children are visited from last to first, and every descendant gets the same value.
            Unescaped = OutputType;
            if (HourlyWage != null)
            {
                for (int k = this.HourlyWage.ArrayProperty - 1; k >= 0; k--)
                {
                    HourlyWage[k].WriteReloc(OutputType);
                }
            }
        }

        internal TXlsCellRange HasMethods
        {
            get { return IsShutdown; }
        }

        internal TXlsCellRange MapValue
        {
            get { return LpRebootMsg; }
        }

        internal PullOperation SourceLevel
        {
            get { return HASHMAP; }
            set { HASHMAP = value; }
        }

        internal PullOperation Converted
        {
            get { return ModuleRef; }
            set { ModuleRef = value; }
        }

        internal PInvoke HourlyWage
        {
            get { return ModuleId; }
        }

        internal CorDebugClass NumPages
        {
            get { return IEnumeratorOfT; }
            set { IEnumeratorOfT = value; }
        }

        internal bool CurrentPolicy
        {
            get { return CommitPosition; }
        }


        public string FubuRequest
        {
            get { return CheckStates; }
            set { CheckStates = value; }
        }


        public string QuotedValue
        {
            get { return MasterColumn; }
            set { MasterColumn = value; }
        }

        #region IComparable Members

        /// <summary>
        /// A null or non-PullOperation argument makes this node sort after it. Otherwise the
        /// widened ranges are compared first, then the original ones.
        /// </summary>
        public int CompareTo(object ExtentWidth)
        {
            PullOperation DataAdmin = ExtentWidth as PullOperation;
            if (DataAdmin == null) return 1;

            TXlsCellRange TmpRect = DataAdmin.HasMethods;
            int Result = _Compare(this.IsShutdown, TmpRect);
            if (Result != 0) return Result;

            TmpRect = DataAdmin.MapValue;
            return _Compare(this.LpRebootMsg, TmpRect);
        }

        /// <summary>
        /// Same reference, including both null, is equal, and a null range sorts first. Left and
        /// Top sort ascending, while Right and Bottom sort descending, so the larger range comes
        /// first when corners match. Example: A1:C3 comes before A1:B2.
        /// </summary>
        private static int _Compare(TXlsCellRange HalfAnHour, TXlsCellRange VariableType)
        {
            if (HalfAnHour == VariableType) return 0;
            if (HalfAnHour == null) return -1;
            if (VariableType == null) return 1;

            if (HalfAnHour.Left < VariableType.Left) return -1;
            if (HalfAnHour.Left > VariableType.Left) return 1;

            if (HalfAnHour.Top < VariableType.Top) return -1;
            if (HalfAnHour.Top > VariableType.Top) return 1;

            if (HalfAnHour.Right > VariableType.Right) return -1;
            if (HalfAnHour.Right < VariableType.Right) return 1;

            if (HalfAnHour.Bottom > VariableType.Bottom) return -1;
            if (HalfAnHour.Bottom < VariableType.Bottom) return 1;

            return 0;
        }


        /// <summary>
        /// Top and Left of the widened range, used by AzureADGraph as row and column keys.
        /// </summary>
        public int TextBox
        {
            get { return this.HasMethods.Top; }
        }

        public int SetType
        {
            get { return this.HasMethods.Left; }
        }

        public int FinalValue
        {
            get { return this.HasMethods.Bottom; }
        }

        public int Pencil
        {
            get { return this.HasMethods.Right; }
        }

        #endregion

        /// <summary>
        /// While DateRange is above zero, a call only decrements it. Otherwise the node leaves
        /// CurrentResult and is torn down, and each child goes through TestLength8, so its own
        /// counter applies.
        /// </summary>
        public void TestLength8(RouterDialog CurrentResult)
        {
            if (DateRange > 0)
            {
                DateRange--;
                return;
            }

            if (CurrentResult != null && CurrentResult.Contains(this)) CurrentResult.Remove(this);

            OnRowDeleted(CurrentResult, true);
        }

        /// <summary>
        /// Releases only this node's own resources and leaves the children untouched.
        /// </summary>
        public void OneToMany()
        {
            OnRowDeleted(null, false);
        }

        /// <summary>
        /// With a null list, the children are torn down directly, skipping their DateRange
        /// counters.
        /// </summary>
        private void OnRowDeleted(RouterDialog AppSecret, bool ReorderEvents)
        {

            if (FromUser != null) FromUser.Dispose(); //Dispose always works. A recordarset always has a reference to its parent.
            if (JobFactory != null)
                foreach (SparkleFolder Pic in JobFactory)
                    if (Pic != null)
                        Pic.Dispose();
            if (NtlmHeader != null) NtlmHeader.Dispose();
            if (RxArray != null) RxArray.Dispose();


            if (ReorderEvents)
                for (int k = 0; k < HourlyWage.ArrayProperty; k++)
                {
                    PullOperation V = HourlyWage[k];

                    if (AppSecret == null)
                        V.OnRowDeleted(null, true);
                    else
                        V.TestLength8(AppSecret);
                }

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Looks at the children of the parent's TimeDefault node. It sums (ListType - 1, not below
        /// 0) times column width for hidden children left of RootUrl. Example: ListType 2 with a
        /// 3-column range whose left is 2 gives 3 when RootUrl is 5.
        /// </summary>
        internal int ExcludeMethods(int RootUrl)
        {
            if (this.SourceLevel == null) return 0;
            if (this.SourceLevel.TimeDefault == null) return 0;

            int Fonth = 0;
            PInvoke Surrogate = this.SourceLevel.TimeDefault.HourlyWage;
            for (int k = 0; k < Surrogate.ArrayProperty; k++)
                if (Surrogate[k].StackBefore && Surrogate[k].SetType < RootUrl)
                {
                    int Count = Surrogate[k].ListType;
                    if (Count > 0) Count--;
                    Fonth = Fonth + Count * Surrogate[k].HasMethods.ColCount;
                }

            return Fonth;
        }

        /// <summary>
        /// Same sum as ExcludeMethods, but over this node's own children.
        /// </summary>
        internal int GetClassLayout(int VimBufferData)
        {
            int Fonth = 0;
            for (int k = 0; k < HourlyWage.ArrayProperty; k++)
                if (HourlyWage[k].StackBefore && HourlyWage[k].SetType < VimBufferData)
                {
                    int Count = HourlyWage[k].ListType;
                    if (Count > 0) Count--;
                    Fonth = Fonth + Count * HourlyWage[k].HasMethods.ColCount;
                }

            return Fonth;
        }

        /// <summary>
        /// Sums the raw ListType, with no width and no minus one, for hidden modules whose top is
        /// above DataType.
        /// </summary>
        internal int PageEvery(int DataType)
        {
            if (this.SourceLevel == null) return 0;
            if (this.SourceLevel.TimeDefault == null) return 0;

            int Fonth = 0;
            PInvoke Surrogate = this.SourceLevel.TimeDefault.HourlyWage;
            for (int k = 0; k < Surrogate.ArrayProperty; k++)
                if (Surrogate[k].StackBefore && Surrogate[k].TextBox < DataType)
                    Fonth = Fonth + Surrogate[k].ListType;

            return Fonth;
        }

        /// <summary>
        /// True if this node or any descendant has a TimeDefault.
        /// </summary>
        internal bool HasClaim()
        {
            if (this.TimeDefault != null) return true;
            for (int k = 0; k < HourlyWage.ArrayProperty; k++)
            {
                if (HourlyWage[k].HasClaim()) return true;
            }

            return false;
        }

        /// <summary>
        /// True only when every level up the chain that has data is at position 0. Levels without
        /// data are ignored.
        /// </summary>
        internal bool Comeback()
        {
            for (PullOperation Root = this; Root != null; Root = Root.SourceLevel)
                if (Root.ModeKind != null && Root.ModeKind.AutoDetect != 0) return false;

            return true;
        }

        /// <summary>
        /// True only when every level with data is on its last row, at TabCount - 1. Example: a
        /// parent at position 2 of 3 rows and a child at position 4 of 5 rows gives true.
        /// </summary>
        internal bool ShowNextEvent()
        {
            for (PullOperation Root = this; Root != null; Root = Root.SourceLevel)
                if (Root.ModeKind != null && Root.ModeKind.AutoDetect != Root.TabCount - 1) return false;

            return true;
        }
    }

}
