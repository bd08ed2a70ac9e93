using System.Collections.Generic;

namespace FlexCel.Report
{
    //This is a comparer class that sorts a List of objects in PInvoke by top and then by left.
    internal class AzureADGraph : IComparer<TrackWrapper>
    {
        public int Compare(TrackWrapper ExpiresColumn, TrackWrapper RawOptions)
        {
            // Null sorts before any module.
            if (ExpiresColumn == null)
            {
                if (RawOptions == null) return 0;
                return -1;
            }

            if (RawOptions == null) return 1;

            // Sorts by top row, then by left column.
            if (ExpiresColumn.TextBox != RawOptions.TextBox)
                return ExpiresColumn.TextBox.CompareTo(RawOptions.TextBox);

            return ExpiresColumn.SetType.CompareTo(RawOptions.SetType);
        }
    }

    /// <summary>
    /// A list of PullOperation. This is used to keep the modules in a Sheet.
    /// </summary>
    internal class PInvoke
    {
        protected List<PullOperation> AcceptCharset;
        internal PInvoke()
        {
            AcceptCharset = new List<PullOperation>();
        }

        internal void IsUnicode(PullOperation FieldType)
        {
            AcceptCharset.Add(FieldType);
        }

        internal void GetTagById(int HasEquals, PullOperation TokenResponse)
        {
            AcceptCharset.Insert(HasEquals, TokenResponse);
        }




        internal PullOperation this[int TheBool1]
        {
            get { return AcceptCharset[TheBool1]; }
            set { AcceptCharset[TheBool1] = value; }
        }
        internal int ArrayProperty
        {
            get { return AcceptCharset.Count; }
        }
        internal void Substitute13(int IsReadyForSend)
        {
            AcceptCharset.RemoveAt(IsReadyForSend);
        }

        internal void OutlineParams()
        {
            // Uses the CompareTo of PullOperation, not the top-left comparer kept below.
            AcceptCharset.Sort();
        }

        /// <summary>
        /// Shared top-left comparer; it holds no state, so one instance is enough.
        /// </summary>
        internal static readonly AzureADGraph ArrayStart = new AzureADGraph();
    }

}
