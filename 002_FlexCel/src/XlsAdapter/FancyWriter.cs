/*
 * Keeps a list of entries of type T, sorts it lazily and writes up to a fixed number of them as
 * one record. Changes through the indexer clear the sorted flag; lookups and writes sort first
 * when that flag is clear, so binary search always runs on an ordered list. A range can pick a
 * slice through the overridable TestIntersect, and the size methods mirror the two write paths so
 * that the size computed matches what gets written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    abstract class FancyWriter<T> : LevelsEffect where T : SimpleCommand
    {
        /// <summary>
        /// Most entries one record may hold; a list longer than this is either refused or cut down
        /// to it when written.
        /// </summary>
        protected int IsUnhandled;
        protected int DefaultContent;
        /// <summary>
        /// True only while StartLocations is known to be sorted.
        /// </summary>
        protected bool WithoutSource;
        /// <summary>
        /// Reused search key, so each lookup in SimpleFieldSet avoids building a new T.
        /// </summary>
        protected T PostTitleBox;
        protected List<T> StartLocations;
 

        public abstract void WriteVersion(int IsNonVariant, int Relations, int SecurePassword, bool PeopleCustom);
        #region Constructors
        internal FancyWriter(int ErrorSubcode)
        {
            IsUnhandled = ErrorSubcode;
            WithoutSource = false;
            StartLocations = new List<T>();
        }
        #endregion

        #region Protected
        protected void CreateWikiPage(T StatusUrl, int ButtonToolTip)
        {
            StartLocations[ButtonToolTip] = StatusUrl;
            WithoutSource = false;
        }
        #endregion
        #region Internal

        internal T this[int KeyVals]
        {
            get
            {
                return StartLocations[KeyVals];
            }
            set
            {
                CreateWikiPage(value, KeyVals);
            }
        }

        public SimpleCommand SetLeasedState(int IsDefaultPort)
        {
            return StartLocations[IsDefaultPort];
        }

        public int ReadAcceptType()
        {
            return StartLocations.Count;
        }


        /// <summary>
        /// Count capped at the limit: with 1030 entries and a limit of 1023 this returns 1023.
        /// </summary>
        public int EmitArrayNew()
        {
            if (StartLocations.Count >= IsUnhandled) return IsUnhandled;
            return StartLocations.Count;
        }

        public bool ShowBubble()
        {
            return StartLocations.Count > IsUnhandled;
        }

        internal void VersionHeader()
        {
            StartLocations.Clear();
        }

        internal void IsComment()
        {
            StartLocations.Sort();
            WithoutSource = true;
        }

        /// <summary>
        /// Returns whether an entry with key RunTicks exists; ValueAsInt is its index, or else the
        /// index where it would be inserted to keep the order. The null comparer makes BinarySearch
        /// use T's default comparison, the same one Sort uses.
        /// </summary>
        internal bool SimpleFieldSet(int RunTicks, out int ValueAsInt)
        {
            if (!WithoutSource) IsComment();

            PostTitleBox.CursorPosition = RunTicks;
            ValueAsInt = StartLocations.BinarySearch(0, StartLocations.Count, PostTitleBox, null);
            bool Result = ValueAsInt >= 0;
            // A miss gives the complement of the insertion point, e.g. -3 becomes 2.
            if (ValueAsInt < 0) ValueAsInt = ~ValueAsInt;
            return Result;
        }


        /// <summary>
        /// Writes the record id, a length of 2 bytes for the count plus VarianceToken bytes per
        /// entry, then the count, then ForToken entries starting at IntoVariable. The checked casts
        /// throw if the id, the count or the length does not fit in a ushort.
        /// </summary>
        private void SaveAssembly(MessageOpcode ConceptId, AMapEntry BreakAfter, int IntoVariable, int ForToken)
        {
            if (ForToken <= 0) return;
            IsComment();

            ushort Count = checked((ushort)ForToken);
            ConceptId.CharTest1(checked((ushort)DefaultContent), checked((ushort)(2 + (ForToken * SimpleCommand.VarianceToken))));
            ConceptId.OnValueChanged(Count);

            for (int i = IntoVariable; i < checked(IntoVariable + ForToken); i++)
            {
                ConceptId.CleanUp(StartLocations[i].GetSemantics(), SimpleCommand.VarianceToken);
            }
        }
        #endregion

        protected virtual void TestIntersect(TXlsCellRange PointerRank, ref int NumberOfErrors, ref int ZipFileName)
        {
            IsComment();
            // Tells overrides that no first index has been found yet; they set it on the first
            // entry in range.
            NumberOfErrors = -1;
        }

        internal static long PrepareMessage(int NumParams)
        {
            // An empty list writes nothing, because SaveAssembly returns without output when the
            // count is zero.
            if (NumParams == 0) return 0;
            return checked(6 + NumParams*SimpleCommand.VarianceToken);
        }

        internal void ExecuteRedo(MessageOpcode AddressExample, AMapEntry EmptyContent, TXlsCellRange IsSorted)
        {
            if (IsSorted == null)
            {
                HandleProvider(AddressExample, EmptyContent);
                return;
            }

            ReadStartArray(AddressExample, EmptyContent, IsSorted);
        }

        internal void HandleProvider(MessageOpcode IsMacro, AMapEntry MyChild)
        {
            if (ReadAcceptType() > IsUnhandled)
            {
                // When PropertyKeys is set, an oversized list is an error; otherwise only the
                // first EmitArrayNew entries are written.
                if (MyChild.PropertyKeys) XlsMessages.ThrowException(XlsErr.ErrTooManyPageBreaks);
                if (FlexCelTrace.Enabled) FlexCelTrace.Write(new TXlsTooManyPageBreaksError(XlsMessages.GetString(XlsErr.ErrTooManyPageBreaks), IsMacro.ImageLinks));
            }
            SaveAssembly(IsMacro, MyChild, 0, EmitArrayNew());
        }

        internal void ReadStartArray(MessageOpcode AttributeCount, AMapEntry ExportedTypes, TXlsCellRange IndentLengths)
        {
			int ValueAsInt = 0;
			int WithConstant = 0;
			TestIntersect(IndentLengths, ref ValueAsInt, ref WithConstant);

            // An oversized slice either throws or is cut down to the limit, counted from its first
            // index, before it is written.
            if (WithConstant > IsUnhandled)
            {
                if (ExportedTypes.PropertyKeys) XlsMessages.ThrowException(XlsErr.ErrTooManyPageBreaks);
                else WithConstant = IsUnhandled;
                if (FlexCelTrace.Enabled) FlexCelTrace.Write(new TXlsTooManyPageBreaksError(XlsMessages.GetString(XlsErr.ErrTooManyPageBreaks), AttributeCount.ImageLinks));
            }
            SaveAssembly(AttributeCount, ExportedTypes, ValueAsInt, WithConstant);
        }

        internal long CloneIfShared(TXlsCellRange CopyMerged)
        {
            if (CopyMerged == null)
                return ParseEmpty();
            else
                return ToHtmlString(CopyMerged);
        }

        internal long ParseEmpty()
        {
            return PrepareMessage(EmitArrayNew());
        }

        internal long ToHtmlString(TXlsCellRange DataType)
        {
            int i = 0;
            int j = 0;
            TestIntersect(DataType, ref i, ref j);
            // Applies the same cap as ReadStartArray, so the size agrees with what that method
            // writes.
            if (j > IsUnhandled)
            {
                j = IsUnhandled;
            }
            return PrepareMessage(j);
        }

    }
}
