/*
 * Holds an ordered list of MyArray items and broadcasts operations to each of them. Nearly every
 * call that changes the list or passes a range change down to the items sets LowerBounds to 1, and
 * nothing in this class resets it. Methods that take an optional TXlsCellRange treat null as the
 * whole list and otherwise pass the range down.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class LayerPosition<T> where T: MyArray
    {
        #region Variables
        protected List<T> NodeProvider;
        internal int LowerBounds;
        #endregion


        #region Public Methods
        internal LayerPosition()
        {
            NodeProvider = new List<T>();
        }

        /// <summary>
        /// Appends at the end, while GetTwoArgs inserts at a position and shifts the later items up
        /// by one.
        /// </summary>
        internal void CompareBinary(T AsBsonArray)
        {
            LowerBounds = 1;
            NodeProvider.Add(AsBsonArray);
        }

        internal void GetTwoArgs(int LetKeyword, T MacKey)
        {
            LowerBounds = 1;
            NodeProvider.Insert(LetKeyword, MacKey);
        }

        protected void SetFields(T SomeField2, int NoWildcardUri)
        {
            NodeProvider[NoWildcardUri] = SomeField2;
            LowerBounds = 1;
        }

        /// <summary>
        /// Setting through the indexer goes via SetFields, so it also sets LowerBounds.
        /// </summary>
        internal T this[int LineContent]
        {
            get
            {
                return NodeProvider[LineContent];
            }
            set
            {
                SetFields(value, LineContent);
            }
        }

        internal int ExceptionCode
        {
            get
            {
                return NodeProvider.Count;
            }
        }

        internal void EnsureValue()
        {
            LowerBounds = 1;
            NodeProvider.Clear();
        }

        internal void WriteLiteral(int FilterString)
        {
            LowerBounds = 1;
            NodeProvider.RemoveAt(FilterString);
        }

        internal void ThrowProtocol(LayerPosition<T> ForeignKeysSql, Employee AuthorName)
        {
            // Compares list references, not contents. Two LayerPosition objects sharing one list
            // would make the loop below add to the list it reads, so that case reports ErrInternal
            // through LeafLong.SeatGrid.
            if ((object)ForeignKeysSql.NodeProvider == (object)NodeProvider) LeafLong.SeatGrid(XlsErr.ErrInternal);
            LowerBounds = 1;

            for (int i = 0; i < ForeignKeysSql.ExceptionCode; i++)
            {
                // Each source item is deep copied by MyArray.AddSemantic and appended through
                // CompareBinary, so the copies go after any items already present.
                CompareBinary((T)MyArray.AddSemantic(ForeignKeysSql[i], AuthorName));
            }

        }
        #endregion


        #region Internal Methods


        /// <summary>
        /// A null range dispatches WithIndex to every item; a non-null range dispatches AsJson with
        /// that range.
        /// </summary>
        internal void DoDecode(EntityDTO IsVector, OwinConstants HasBeenFlushed, TXlsCellRange IsGenericType)
        {
            if (IsGenericType == null)
            {
                AddRouteAlias(IsVector, HasBeenFlushed);
            }
            else
            {
                EvaluateNode(IsVector, HasBeenFlushed, IsGenericType);
            }

        }

        private void AddRouteAlias(EntityDTO SlidingTimeout, OwinConstants RealInput)
        {
            int Count = ExceptionCode;
            for (int i = 0; i < Count; i++)
            {
                // Entries are not null-checked here, unlike in DefaultModel, so a null slot throws
                // when the loop reaches it.
                T Entry = this[i];
                Entry.WithIndex(SlidingTimeout, RealInput);
            }
        }

        private void EvaluateNode(EntityDTO LineEnding, OwinConstants PhysicalPaths, TXlsCellRange TypeHandle)
        {
            int Count = ExceptionCode;
            for (int i = 0; i < Count; i++)
            {
                T Entry = this[i];
                Entry.AsJson(LineEnding, PhysicalPaths, TypeHandle);
            }

        }

        /// <summary>
        /// Totals a long over all items: GetStream for the whole list when the range is null, and
        /// ToNativeColor with the range otherwise. An empty list gives 0.
        /// </summary>
        internal long EventPublished(TXlsCellRange AllPlans)
        {
            if (AllPlans == null) return CompileFormat();
            return InvokeMember(AllPlans);
        }

        private long CompileFormat()
        {
            long Result = 0;
            int Count = ExceptionCode;
            for (int i = 0; i < Count; i++)
            {
                T Entry = this[i];
                Result += Entry.GetStream();
            }

            return Result;
        }

        private long InvokeMember(TXlsCellRange DrawChart)
        {
            long Result = 0;
            int Count = ExceptionCode;
            for (int i = 0; i < Count; i++)
            {
                T Entry = this[i];
                Result += Entry.ToNativeColor(DrawChart);
            }
            return Result;
        }

        /// <summary>
        /// Sets LowerBounds before looping, so the flag is set even when the list is empty.
        /// </summary>
        internal void IsTopHorz(TXlsCellRange MappedType, int Street, int DateTime1, int ResultUrl, int GenericType, TRangeCopyMode ConfigManager, TFlxInsertMode Coefficient, Employee CompileUnits)
        {
            LowerBounds = 1;
            int count = ExceptionCode;
            for (int i = 0; i < count; i++)
            {
                T Entry = this[i];
                Entry.LookupAlias(MappedType, Street, DateTime1, ResultUrl, GenericType, ConfigManager, Coefficient, CompileUnits);
            }
        }

        internal void EndOfWord5(TXlsCellRange LastLineNumber, int ItemsInflight, int IsEmail, Employee ExamplePrefix)
        {
            LowerBounds = 1;
            int count = ExceptionCode;
            for (int i = 0; i < count; i++)
            {
                T Entry = this[i];
                Entry.AsyncTerminate(LastLineNumber, ItemsInflight, IsEmail, ExamplePrefix);
            }
        }

        internal void ShowWidget(TXlsCellRange IsGetter, int PeopleCustom, int ButtonWidget, Employee UpdatedTime)
        {
            LowerBounds = 1;
            int count = ExceptionCode;
            for (int i = 0; i < count; i++)
            {
                T Entry = this[i];
                Entry.CompareNew(IsGetter, PeopleCustom, ButtonWidget, UpdatedTime);
            }
        }

        /// <summary>
        /// Unlike the other broadcast methods, this one leaves LowerBounds untouched.
        /// </summary>
        internal void CreateHandle(ExitProcessor Resident)
        {
            int count = ExceptionCode;
            for (int i = 0; i < count; i++)
            {
                T Entry = this[i];
                Entry.OnPostHalt(Resident);
            }
        }
        #endregion
    }
}
