/*
 * Builds the tree of template regions used while binding data. Each MsfDirectory holds a template
 * range, a destination range, optional data, a parent and its children in a CustomDateTime list,
 * and it registers itself in a ConfigA when given one. Tree walks advance or reposition data,
 * re-linking each child to its master's current record before recursing. Other walks sum row and
 * column offsets from expanded siblings or release resources, with a per-node counter that can
 * defer the release. EvalFlags maps integer keys to directories and returns null for missing keys.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

#pragma warning disable 1591

namespace FlexCel.Report
{
    /// <summary>
    /// Internal class used to bind data to the template before rendering.
    /// It contains information about the range that will be repeated, the dataset that it uses, a list of child ranges and some other fields used to avoid processing
    /// the same data twice.
    /// </summary>
    internal class MsfDirectory: IComparable, StubQueryPager
    {
        internal MsfDirectory(ConfigA aAllDocs, JsonMode aData, MsfDirectory aParent, MsfDirectory aOldest, TXlsCellRange aRange, string aName, TFChunk aDirectives, bool aPreserveHiddenRows, string aExcamount, bool aPreserveHiddenColumns)
        {
            if (aAllDocs != null) aAllDocs.Add(this);

            SubMissing = aData;
            aSlashChar = aParent;
            RecodeFirst = aOldest;

            aForms = new CustomDateTime();

            CVCalc = aDirectives;
            aRotateCCW = aExcamount;
            acontainCount = aPreserveHiddenRows;
            aAttributeList = aName;

            if (aRange != null)
            {
                // Both ranges are cloned, so later edits to InitialSize or Delta never reach the
                // caller's range or each other.
                InitialSize = (TXlsCellRange)aRange.Clone();
                Delta = (TXlsCellRange)aRange.Clone();

                // With aPreserveHiddenColumns set, only the template range widens, up to one past
                // the sheet maximum. It covers every row for Foreground or PopReceipt and every
                // column for GrfMode or the zero value, while Delta keeps the given bounds.
                if (aPreserveHiddenColumns)
                {
                    if (aDirectives == TFChunk.Foreground || aDirectives == TFChunk.PopReceipt)
                    {
                        InitialSize.Top = 1;
                        InitialSize.Bottom = FlxConsts.Max_Rows + 1;
                    }

                    if (aDirectives == TFChunk.GrfMode || aDirectives == 0)
                    {
                        InitialSize.Left = 1;
                        InitialSize.Right = FlxConsts.Max_Columns + 1;
                    }

                }

            }
            else
            {
                Delta = null;
                InitialSize = null;
            }

        }

        /// <summary>
        /// Shorthand constructor that uses the parent as the oldest directory too.
        /// </summary>
        internal MsfDirectory(ConfigA ACellSize, JsonMode AData, MsfDirectory CreatingThread, TXlsCellRange ARange, string AName, TFChunk ADirectives, bool APreserveHiddenRows, string ATag, bool APreserveHiddenColumns):
            this(ACellSize, AData, CreatingThread, CreatingThread, ARange, AName, ADirectives,
            APreserveHiddenRows, ATag, APreserveHiddenColumns){}

        internal JsonMode Between
        {
            get {return SubMissing;}
            set {SubMissing = value;}
        }

        /// <summary>
        /// A range without data counts as one row.
        /// </summary>
        internal int YadisLocation 
        {
            get
            {
                if (Between == null) return 1;
                return Between.InvalidXri;
            }
        }

        /// <summary>
        /// Returns the row count less LineStrings, never below 1. For example, 10 rows with
        /// LineStrings 3 give 7, while 2 rows with LineStrings 5 give 1.
        /// </summary>
        internal int OldState 
        {
            get
            {
                int Result = YadisLocation - LineStrings;
                if (Result <1) Result = 1;
                return Result;
            }
        }

        /// <summary>
        /// Applies only to a WidgetId1 table. Each listed range whose UseRegexText equals the
        /// table's Implementing value sets HasThis from that range's filtered row count; when
        /// several match, the last one's value remains.
        /// </summary>
        internal void MakeLookupKey(MsfDirectory[] DataRanges)
        {
            if (Between == null || Between.TargetFolder == null) return;

            var FromTable = Between.TargetFolder;

            for (int i = 0; i < DataRanges.Length; i++)
            {
                if (DataRanges[i] != null && FromTable.Implementing == DataRanges[i].UseRegexText)
                {
                    FromTable.HasThis = GacEntry.AnimateShow(DataRanges[i].Between.IntSpecGroups(), FromTable.StateData);
                }
            }

        }

        /// <summary>
        /// Adds the inserted rows to StartOffset and reports them to the parent. The parent's
        /// SlashChar tracker is created on first use, seeded with the parent's template Left plus
        /// ADefault.
        /// </summary>
        internal void WriteDateTime(int ANumRows, int AMode, int AShiftMode, int ADefault)
        {
            StartOffset += ANumRows;
            if (aSlashChar != null)
            {
                if (aSlashChar.SlashChar == null) aSlashChar.SlashChar = new FetchRequest(aSlashChar.LinePosition.Left + ADefault);

                aSlashChar.SlashChar.GetPdbFileName(AMode, AShiftMode, ANumRows);
            }
        }

        /// <summary>
        /// Column counterpart of WriteDateTime: it accumulates in IssueDate and uses the parent's
        /// Coeff tracker, seeded with the parent's template Top plus ARightMode.
        /// </summary>
        internal void GetEndOffset(int ANumCols, int ALeftMode, int ATopMode, int ARightMode)
        {
            IssueDate += ANumCols;
            if (aSlashChar != null)
            {
                if (aSlashChar.Coeff == null) aSlashChar.Coeff = new FetchRequest(aSlashChar.LinePosition.Top + ARightMode);
                aSlashChar.Coeff.GetPdbFileName(ALeftMode, ATopMode,  ANumCols);
            }
        }

        /// <summary>
        /// Advances this node's data, then, for a non-zero AAdvance, re-links each child to the
        /// current master record before recursing. FlagSealed applies only at this level; children
        /// receive LineMiddle.
        /// </summary>
        internal void ToJson(FloatConstant AAdvance)
        {
            if (Between != null) Between.AddBoundsToLML();

            if (AAdvance == 0) return;

            FloatConstant AChildAdvance = AAdvance;
            if (AAdvance == FloatConstant.FlagSealed) AChildAdvance = FloatConstant.LineMiddle;

            for (int i = 0; i < BodyExpression.Formatters; i++)
            {
                JsonMode AData = BodyExpression[i].Between;
                if (AData != null) AData.Ruleset();
                BodyExpression[i].ToJson(AChildAdvance);
            }
        }

        /// <summary>
        /// Like ToJson, but calls WriteFatHeader on its own data and stops when there is no data.
        /// Children still go through ToJson.
        /// </summary>
        internal void GetGuidValue(FloatConstant AAdvance)
        {
            if (Between == null) return;
            Between.AsJson();
            if (AAdvance == 0) return;

            FloatConstant AChildAdvance = AAdvance;
            if (AAdvance == FloatConstant.FlagSealed) AChildAdvance = FloatConstant.LineMiddle;

            for (int i = 0; i < BodyExpression.Formatters; i++)
            {
                JsonMode AData = BodyExpression[i].Between;
                if (AData != null) AData.Ruleset();
                BodyExpression[i].ToJson(AChildAdvance);
            }
        }

        /// <summary>
        /// A range without data is reported as being at its end.
        /// </summary>
        internal bool EncryptDecrypt()
        {
            if (Between == null) return true;
            return Between.WarnException();
        }

        /// <summary>
        /// Sets UsingClauses on this node and, recursively, on every descendant.
        /// </summary>
        internal void AddOperator(bool ANodeView)
        {
            UsingClauses = ANodeView;

            if (BodyExpression != null)
            {
                for (int i = BodyExpression.Formatters - 1; i >= 0; i--)
                {
                    BodyExpression[i].AddOperator(ANodeView);
                }
            }
        }

        /// <summary>
        /// Range of the template that will be bound to the data.
        /// </summary>
        internal TXlsCellRange LinePosition
        {
            get
            {
                return InitialSize;
            }
        }

        /// <summary>
        /// The range of the report where the processed template will be applied.
        /// </summary>
        internal TXlsCellRange DelegateType
        {
            get
            {
                return Delta;
            }
        }

        internal MsfDirectory UnixEpoch
        {
            get
            {
                return aSlashChar;
            }
            set
            {
                aSlashChar = value;
            }
        }

        internal MsfDirectory FillText
        {
            get
            {
                return RecodeFirst;
            }
            set
            {
                RecodeFirst = value;
            }
        }

        internal CustomDateTime BodyExpression
        {
            get
            {
                return aForms;
            }
        }

        internal TFChunk IsChildContext 
        {
            get
            {
                return CVCalc;
            }
            set
            {
                CVCalc = value;
            }
        }

        internal bool IndexName
        {
            get
            {
                return acontainCount;
            }
        }

        public string UseRegexText
        {
            get
            {
                return aRotateCCW;
            }
            set
            {
                aRotateCCW = value;
            }
        }

        public string UnitPrice
        {
            get
            {
                return aAttributeList;
            }
            set
            {
                aAttributeList = value;
            }
        }

        #region IComparable Members

        /// <summary>
        /// Orders by template range first and then by destination range;
        /// CustomDateTime.AddAttribute uses this to sort children.
        /// </summary>
        public int CompareTo(object obj)
        {
            TXlsCellRange Range1 = ((MsfDirectory)obj).LinePosition;

            int Comp = GetTaskID(InitialSize, Range1);
            if (Comp != 0) return Comp;

            TXlsCellRange Dest1 = ((MsfDirectory)obj).DelegateType;
            return GetTaskID(Delta, Dest1);
        }

        /// <summary>
        /// Left and Top ascend but Right and Bottom descend, so of two ranges sharing a top-left
        /// corner the larger sorts first. For example, A1:C5 precedes A1:B2 because Right 3 exceeds
        /// 2.
        /// </summary>
        private static int GetTaskID(TXlsCellRange Range0, TXlsCellRange Range1)
        {
            if (Range0.Left < Range1.Left) return -1;
            if (Range0.Left > Range1.Left) return 1;
            if (Range0.Top < Range1.Top) return -1;
            if (Range0.Top > Range1.Top) return 1;
            if (Range0.Right > Range1.Right) return -1;
            if (Range0.Right < Range1.Right) return 1;
            if (Range0.Bottom > Range1.Bottom) return -1;
            if (Range0.Bottom < Range1.Bottom) return 1;

            return 0;
        }
        #endregion

        #region BP

        /// <summary>
        /// Rows added under this node, accumulated by WriteDateTime.
        /// </summary>
        internal int StartOffset;
        /// <summary>
        /// Columns added under this node, accumulated by GetEndOffset.
        /// </summary>
        internal int IssueDate;
        internal int TheAddress;

        internal int EmailTextBox;

        /// <summary>
        /// Trackers created by children on first use in WriteDateTime and GetEndOffset.
        /// </summary>
        internal FetchRequest SlashChar;
        internal FetchRequest Coeff;

        internal bool Endregion;
        #endregion


        /// <summary>
        /// Number of release requests to ignore: while it is positive, CustomEvent decrements it
        /// and returns without releasing anything.
        /// </summary>
        internal int LoadString;

        public int Ascending
        {
            get
            {
                return InitialSize.Top ;
            }
        }
        public int SizeOnDisk
        {
            get
            {
                return InitialSize.Left ;
            }
        }

        public int Checksum
        {
            get
            {
                return InitialSize.Bottom ;
            }
        }

        public int CalendarBase
        {
            get
            {
                return InitialSize.Right ;
            }
        }


        public void CustomEvent(ConfigA aCellSize)
        {
            if (LoadString > 0)
            {
                LoadString--;
                return;
            }

            // Otherwise the node leaves the ConfigA if it is listed there, then releases itself
            // and, through CustomEvent, its children, so each child applies its own counter.
            if (aCellSize != null && aCellSize.Contains(this)) aCellSize.Remove(this); 
            CloneValue(aCellSize, true);
        }

        /// <summary>
        /// Releases this node's data, FilePath entries and Poly1Idx without touching children or
        /// any ConfigA.
        /// </summary>
        public void QuoteWraps2()
        {
            CloneValue(null, false);

        }

        private void CloneValue(ConfigA FormatProvider, bool Studio)
        {
            if (SubMissing != null) SubMissing.Dispose();
            if (FilePath != null) 
            {
                foreach (var x in FilePath) if (x != null) x.Dispose(); 

            }
            if (Poly1Idx != null) Poly1Idx.Dispose();

            if (Studio)
            {

                for (int i = 0; i < BodyExpression.Formatters; i++)
                {
                    MsfDirectory AR = BodyExpression[i];
                    // With no ConfigA, children are released directly, bypassing their LoadString
                    // counters.
                    if (FormatProvider == null) AR.CloneValue(null, true);
                    else AR.CustomEvent(FormatProvider);
                }
            }
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Sums over the parent's TabPage2 children that have WordSpan set and a template Left
        /// below Row. Each adds InnerContext, reduced by one when positive, times its template
        /// column count; for example, InnerContext 4 over 3 columns adds 9.
        /// </summary>
        internal int SetOnlyIndexer(int Row)
        {
            if (aSlashChar == null || aSlashChar.TabPage2 == null) return 0;
            int RowOffset = 0;
            CustomDateTime Siblings = aSlashChar.TabPage2.BodyExpression;
            for (int i = 0; i < Siblings.Formatters; i++)
            {
                if (Siblings[i].WordSpan && Siblings[i].SizeOnDisk < Row)
                {
                    int Offset = Siblings[i].InnerContext;
                    if (Offset > 0) Offset--;
                    RowOffset += Offset * Siblings[i].LinePosition.ColCount;
                }
            }

            return RowOffset;
        }

        /// <summary>
        /// Same sum as SetOnlyIndexer, but over this node's own children, so no parent is needed.
        /// </summary>
        internal int ListEquals(int Row)
        {
            int RowOffset = 0;
            for (int i = 0; i < BodyExpression.Formatters; i++)
            {
                if (BodyExpression[i].WordSpan && BodyExpression[i].SizeOnDisk < Row)
                {
                    int Offset = BodyExpression[i].InnerContext;
                    if (Offset > 0) Offset--;
                    RowOffset += Offset * BodyExpression[i].LinePosition.ColCount;
                }
            }

            return RowOffset;
        }

        /// <summary>
        /// Sums InnerContext, unreduced, over the parent's TabPage2 children that have WordSpan set
        /// and a template Top below Row.
        /// </summary>
        internal int StreamCopyTo(int Row)
        {
            if (aSlashChar == null || aSlashChar.TabPage2 == null) return 0;
            int RowOffset = 0;
            CustomDateTime Siblings = aSlashChar.TabPage2.BodyExpression;
            for (int i = 0; i < Siblings.Formatters; i++)
            {
                if (Siblings[i].WordSpan && Siblings[i].Ascending < Row)
                {
                    RowOffset += Siblings[i].InnerContext;
                }
            }

            return RowOffset;
        }



        /// <summary>
        /// True when this node or any descendant has TabPage2 set.
        /// </summary>
        internal bool IListContains()
        {
            if (TabPage2 != null) return true;

            for (int i = 0; i < BodyExpression.Formatters; i++)
            {
                if (BodyExpression[i].IListContains()) return true;
            }

            return false;
        }

        /// <summary>
        /// True only when every node with data, from here up to the root, sits at position 0.
        /// </summary>
        internal bool CanDrag()
        {
            for (MsfDirectory ACurr = this; ACurr != null; ACurr = ACurr.UnixEpoch)
            {
                if (ACurr.Between != null)
                {
                    if (ACurr.Between.GotDefault != 0) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True only when every node with data up the chain sits on its last row, position RowCount
        /// - 1.
        /// </summary>
        internal bool VariableCurly()
        {
            for (MsfDirectory ACurr = this; ACurr != null; ACurr = ACurr.UnixEpoch)
            {
                if (ACurr.Between != null)
                {
                    if (ACurr.Between.GotDefault != ACurr.YadisLocation - 1) return false;
                }
            }
            return true;
        }

        #region Private Fields
        JsonMode SubMissing;
        [BsonTrie]
        MsfDirectory aSlashChar;
        [BsonTrie]
        MsfDirectory RecodeFirst;
        /// <summary>
        /// Destination range (DelegateType). InitialSize is the template range (LinePosition) and
        /// may be widened by the constructor.
        /// </summary>
        TXlsCellRange Delta;
        TXlsCellRange InitialSize;

        CustomDateTime aForms;

        TFChunk CVCalc;

        string aRotateCCW;
        bool acontainCount;
        string aAttributeList;
        #endregion Private Fields 
        internal LaunchpadBase[] FilePath;
        internal KeyMatcher Poly1Idx;
        internal bool UsingClauses;
        internal int LineStrings;
        internal bool BInheritHandle;
        internal MsfDirectory TabPage2;
        internal bool WordSpan;

        internal int InnerContext;
    }

    /// <summary>
    /// A collection of MsfDirectories.
    /// </summary>
    internal class CustomDateTime
    {
        #region Variables
        protected List<MsfDirectory> FnDo4;
        #endregion

        internal CustomDateTime()
        {
            FnDo4 = new List<MsfDirectory>();
        }

        internal void GetNodeByIndex(MsfDirectory aRange)
        {
            FnDo4.Add(aRange);
        }

        internal void TryDeleteTopic(int AIndex, MsfDirectory ARange)
        {
            FnDo4.Insert(AIndex, ARange);
        }


        internal MsfDirectory this[int index]
        {
            get
            {
                return FnDo4[index];
            }

            set
            {
                FnDo4[index] = value;
           }
        }

        /// <summary>
        /// The number of ranges in this collection
        /// </summary>
        internal int Formatters
        {
            get
            {
                return FnDo4.Count;
            }
        }


        internal void JobScheduled(int aIndex)
        {
            FnDo4.RemoveAt(aIndex);
        }

        /// <summary>
        /// Sorts with MsfDirectory.CompareTo; List.Sort is not stable, so ranges that compare equal
        /// may swap.
        /// </summary>
        internal void AddAttribute()
        {
            FnDo4.Sort();
        }


        static internal readonly AXmlContainer GetterBuilder = new AXmlContainer();
    }


    /// <summary>
    /// Evalflags is used on the ConditionalCellEvent and the MergeArea Event.
    /// </summary>
    internal class EvalFlags: Dictionary<int, MsfDirectory>, IDisposable
    {
        #region IFlxConditionalCells Members

        /// <summary>
        /// Returns null for a missing key instead of throwing; the setter adds or replaces.
        /// </summary>
        public MsfDirectory this[int index]
        {
            get
            {
                MsfDirectory a;
                if (!TryGetValue(index, out a)) return null;
                return a;
            }
            set
            {
                base[index] = value;
            }
        }

        #endregion


        #region IDisposable Members

        /// <summary>
        /// Disposes each value that implements IDisposable; the entries stay in the dictionary.
        /// </summary>
        public void Dispose()
        {
            foreach (object Value in this.Values)
            {
                var y = Value as IDisposable;
                if (y != null) y.Dispose();
            }

            GC.SuppressFinalize(this);
        }

        #endregion
    }
}

#pragma warning restore 1591
