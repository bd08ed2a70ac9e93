/*
 * ThreadScope holds the settings for one export: the file, sheet, cell ranges, mode, namespace and
 * a flag. KeyDown2 uses them to create a StackFrameNode that pairs a TextWriter with that
 * namespace.
 */
using System.Text;
using FlexCel.Core;
using System.IO;
using System.Xml.Serialization;
using System.Drawing.Imaging;

namespace FlexCel.Render
{
    internal class ThreadScope
    {
        /// <summary>
        /// The excel file we are trying to render.
        /// </summary>
        [Borrower]
        internal ExcelFile FindPromoCode;
        /// <summary>
        /// Sheet to export
        /// </summary>
        internal int ListView;
        /// <summary>
        /// Cells to export.
        /// </summary>
        internal TXlsCellRange[] IsCommitted;
        internal CV_type WhereClause;
        /// <summary>
        /// Output XML namespace.
        /// </summary>
        internal string InXmlTag;

        internal bool RawString;


        internal ThreadScope(ExcelFile xls, string ns, int sheet, TXlsCellRange[] cellRanges, CV_type mode, bool objectModelOnly)
        {
            FindPromoCode = xls;
            InXmlTag = ns;
            ListView = sheet;
            IsCommitted = cellRanges;
            WhereClause = mode;
            RawString = objectModelOnly;
        }

        #region Methods

        /// <summary>
        /// Every call returns a new StackFrameNode for the given writer, each using the same
        /// InXmlTag.
        /// </summary>
        internal StackFrameNode KeyDown2(TextWriter IsCaptured)
        {
            return new StackFrameNode(IsCaptured, InXmlTag);
        }

        #endregion
    }


    internal class StackFrameNode
    {
        public LinqExtensions Seconds;
        public TextWriter Objects;


        #region Constructors

        public StackFrameNode()
        {
            Seconds = null;
        }

        public StackFrameNode(TextWriter sw, string ns)
        {
            Seconds = null;
            EndOperation = ns;
            Objects = sw;
        }

        /// <summary>
        /// Reads the writer's Encoding. It fails when Objects is null, which happens after OnCancel
        /// or after the parameterless constructor.
        /// </summary>
        public System.Text.Encoding FidOrder
        {
            get {return Objects.Encoding;}
        }

        #endregion

        #region Private Methodss
        /// <summary>
        /// Disposes the writer once and clears it, so calling this again does nothing.
        /// </summary>
        internal void OnCancel()
        {
            if (Objects != null) Objects.Dispose();
            Objects = null;

        }
        #endregion

        public string EndOperation;

    }


}
