/*
 * Holds a pivot table location: a cell range plus five integer counters read from attributes.
 * RenderClouds is the only way to build one, and WriteMetadata writes the same attributes back
 * under "location". Both notification overrides act only when the context's NamespaceStack equals
 * Applies, and then pass the stored Range to FakeEngine.
 */
using System;
using System.Xml.Serialization;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    #region AutoFormat
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class ReadAllEvents : Streamable
    {
        private TXlsCellRange Range;
        private int FirstHeaderRow;
        private int FirstDataRow;
        private int FirstDataCol;
        private int RowPageCount;
        private int ColPageCount;

        #region Read
        /// <summary>
        /// The constructor is private, so every instance comes from RenderClouds.
        /// </summary>
        private ReadAllEvents() :base(null)
        {}

        internal static ReadAllEvents RenderClouds(NodeData xtr)
        {
	        ReadAllEvents l = new ReadAllEvents();
            l.Range = xtr.ApplyFilter("ref", false);
            // Each counter becomes 0 when its attribute is absent.
            l.FirstHeaderRow = xtr.AddEvents("firstHeaderRow", 0);
            l.FirstDataRow = xtr.AddEvents("firstDataRow", 0);
            l.FirstDataCol = xtr.AddEvents("firstDataCol", 0);
            l.RowPageCount = xtr.AddEvents("rowPageCount", 0);
            l.ColPageCount = xtr.AddEvents("colPageCount", 0);

            // As in FlushFn.DivideTest, EvenModTwoPow is called once all attributes have been
            // read.
            xtr.EvenModTwoPow();

            return l;
        }
        #endregion

        #region Write
        internal override void WriteMetadata(MethodInput xtw)
        {
            xtw.OpenScope("location");
            xtw.OnValueChanged("ref", Range, false);
            // The three first-row and first-column values go through ClassStart. The two page
            // counts go through GetMembers with 0, the same default used when reading.
            xtw.ClassStart("firstHeaderRow", FirstHeaderRow);
            xtw.ClassStart("firstDataRow", FirstDataRow);
            xtw.ClassStart("firstDataCol", FirstDataCol); 
            xtw.GetMembers("rowPageCount", RowPageCount, 0); 
            xtw.GetMembers("colPageCount", ColPageCount, 0); 
            xtw.Diagnostics();
        }

        internal override void WriteTables(TXlsCellRange range, int row, int col, MvxImageCache Ctx)
        {
            // Range is passed on only when NamespaceStack equals Applies, and otherwise nothing
            // happens.
            if (Ctx.NamespaceStack != Ctx.Applies) return;
            // The last argument is 1 here, where FlushFn passes 0.
            FakeEngine.CloseBrace(Range, range, row, col, 1);
        }

        internal override void NotifyClosed(TXlsCellRange oldRange, int oldRow, int OldCol, MvxImageCache visitor)
        {
            if (visitor.NamespaceStack != visitor.Applies) return;
            FakeEngine.GetModifiers(Range, oldRange, oldRow, OldCol);
        }
        #endregion
    }
    #endregion
}
