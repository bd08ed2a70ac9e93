/*
 * TreeNode keeps an optional list of ArraySeq_byte entries inside an EventReaderEof, creates it on
 * first use, and exposes it through base overrides for counting, appending, removing and indexed
 * access. DeleteAsync copies this node's state into another node. The other node gets its own list
 * built by CreateIsTrue, which copies each entry through CompareAndSet.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal abstract class TreeNode : HostBase
    {
        #region Variables
        internal TStackedMode FamANDAssem;
        internal NullExpression CategoryMode = NullExpression.PftEvenOdd;
        internal bool LastRecordType;
        internal EventReaderEof<ArraySeq_byte> MaxAuthTimeBox;
        #endregion

        #region Constructor
        protected TreeNode()
            : base(TChartType.Bar)
        {
        }
        #endregion

        #region Protected
        /// <summary>
        /// ReducedFrom runs first so base state is copied before this class's fields. When this
        /// node has no list, the target's list is left as it was.
        /// </summary>
        public void DeleteAsync(TreeNode ILRanges)
        {
            ReducedFrom(ILRanges);
            ILRanges.CategoryMode = CategoryMode;
            ILRanges.FamANDAssem = FamANDAssem;
            ILRanges.LastRecordType = LastRecordType;
            if (MaxAuthTimeBox != null)
            {
                ILRanges.MaxAuthTimeBox = MaxAuthTimeBox.CreateIsTrue();
            }
        }
        #endregion

        #region Overrides
        public override int IsByRefImpl()
        {
            // A node whose list was never created reports a count of zero.
            if (MaxAuthTimeBox == null) return 0;
            return MaxAuthTimeBox.SubProperty2;
        }

        public override void OnHidden()
        {
            // The list is created on the first append, so callers need no setup step.
            if (MaxAuthTimeBox == null)
            {
                MaxAuthTimeBox = new EventReaderEof<ArraySeq_byte>();
            }
            MaxAuthTimeBox.Macroexpand(new ArraySeq_byte());
        }

        public override void Collect(int CurrentEntries)
        {
            // With more than CurrentEntries entries, the one at that index is removed. For
            // example, with 5 entries and CurrentEntries 3, entry 3 goes and 4 remain.
            if (MaxAuthTimeBox != null && MaxAuthTimeBox.SubProperty2 > CurrentEntries)
            {
                MaxAuthTimeBox.AnchorDeleted(CurrentEntries);
            }
        }
        public override ColdObservable NoColumnMapper(int DefaultModel)
        {
            // Needs the list to exist, so OnHidden must have run at least once before indexing.
            return MaxAuthTimeBox[DefaultModel];
        }

        #endregion
    }

    internal class EventReaderEof<T> where T: ColdObservable
    {
        public int SubProperty2 {get {return ValueFactory.Count;}}

        public EventReaderEof<T> CreateIsTrue()
        {
            EventReaderEof<T> result = new EventReaderEof<T>();
            if (ValueFactory != null)
            {
                for (int i = 0; i < ValueFactory.Count; i++)
                {
                    result.ValueFactory.Add((T)ValueFactory[i].CompareAndSet());
                }
            }

            return result;
        }

        internal readonly List<T> ValueFactory = new List<T>();

        public T this[int IsForwarder]
        {
            get { return ValueFactory[IsForwarder]; }
        }

        public T Macroexpand(T TypeOfParsing)
        {
            ValueFactory.Add(TypeOfParsing);
            return TypeOfParsing;
        }

        public void AnchorDeleted(int SessionHandle)
        {
            ValueFactory.RemoveAt(SessionHandle);
        }

    }

}
