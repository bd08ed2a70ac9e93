/*
 * Bundles a hyperlink, a cell range and three cell values for one entry. Callers get a separate
 * copy of the hyperlink and ranges placed relative to the stored one. Disposing releases the cell
 * values, and any later call does nothing.
 */
using System;using FlexCel.Core;namespace FlexCel.Report{
    /// <summary>
    /// Holds a hyperlink, its range and the cell values that belong to it.
    /// </summary>
    internal class FubuRuntime: IDisposable
    {
        private readonly THyperLink fieldHyperLink;
        private readonly TXlsCellRange fieldOrigin;
        internal readonly TOneCellValue RequestRefuse;
        internal readonly TOneCellValue RegexGreedy;
        internal readonly TOneCellValue Covariant;
        internal readonly int NodesPool;
        private bool fieldDisposed;

        internal FubuRuntime(THyperLink inClassName, TXlsCellRange inClassId, TOneCellValue inAnswerMember, TOneCellValue inAnswerAccessorName, TOneCellValue inAnswerValue, int inAnswerIndex)
        {
            fieldHyperLink = inClassName;
            fieldOrigin = inClassId;
            RequestRefuse = inAnswerMember;
            RegexGreedy = inAnswerAccessorName;
            Covariant = inAnswerValue;
            NodesPool = inAnswerIndex;
        }

        /// <summary>
        /// Returns a clone so a caller can change the hyperlink without touching the stored one;
        /// returns null when none was given.
        /// </summary>
        internal THyperLink IsMapped()
        {
            if (fieldHyperLink == null)
                return null;
            return (THyperLink)fieldHyperLink.Clone();
        }

        internal TXlsCellRange HasBodyData(int row, int col)
        {
            // Row and col are relative to the stored range's top-left corner; e.g. top 3, left 2,
            // row 1, col 0 passes 4 and 2 to Offset.
            return fieldOrigin.Offset(fieldOrigin.Top + row, fieldOrigin.Left + col);
        }

        /// <summary>
        /// The flag makes repeated calls do nothing; the cell values are released only when
        /// disposing is true, while false just sets the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!fieldDisposed)
            {
                if (disposing)
                {
                    if (RequestRefuse != null)
                    {
                        RequestRefuse.Dispose();
                    }
                    if (RegexGreedy != null)
                    {
                        RegexGreedy.Dispose();
                    }
                    if (Covariant != null)
                    {
                        Covariant.Dispose();
                    }
                }
                fieldDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
