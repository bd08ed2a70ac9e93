/*
 * Declares a LINQ-backed table and its state that only wire arguments through: every constructor
 * passes its parameters straight to TLinqDataTable<T> or TLinqDataTableState<T>.
 * CreateNewDataTable creates tables of this same class, and CreateState builds a VBTokenNode from
 * the inherited Data, Fields and Filters plus the caller's name, master links and split link.
 */
#pragma warning disable 1591

using System.Linq;
using System.Linq.Expressions;

namespace FlexCel.Report
{
    internal class NotReallyAView<T>: TLinqDataTable<T>
    {
        public NotReallyAView(string ILRanges, VirtualDataTable BookName, IQueryable<T> MoveLayerUp)
            : base(ILRanges, BookName, MoveLayerUp)

        {
        }

        public NotReallyAView(string NotFor, VirtualDataTable IsEndTag, IQueryable<T> OriginalName, TLinqDataTable<T> PublicAccess, string[] OnLabel)
            : base(NotFor, IsEndTag, OriginalName, PublicAccess, OnLabel )
        {

        }

        protected override VirtualDataTable CreateNewDataTable(string BuiltinTypes, VirtualDataTable Mapped1, IQueryable<T> StrokeText, TLinqDataTable<T> FolderSize, string[] AutoHideDelay)
        {
            // Derived tables keep this class, so their states are again built as VBTokenNode.
            return new NotReallyAView<T>(BuiltinTypes, Mapped1, StrokeText, FolderSize, AutoHideDelay);
        }

        public override VirtualDataTableState CreateState(string FastMod, TMasterDetailLink[] RequestCount, TSplitLink InputStream)
        {
            // Data, Fields and Filters are inherited members, passed in their current values
            // together with the caller's arguments.
            return new VBTokenNode<T>(this, Data, Fields, Filters, FastMod, RequestCount, InputStream);
        }
    }

    internal class VBTokenNode<T>: TLinqDataTableState<T>
    {
        public VBTokenNode(VirtualDataTable HandlerDef, IQueryable<T> Ancestors, TLinqFieldDefinitions<T> CaseToken, string[] Studio, string MethodDefSig, TMasterDetailLink[] DataSource, TSplitLink Buttons)
            : base(HandlerDef, Ancestors, CaseToken, Studio, MethodDefSig, DataSource, Buttons)
        {

        }


    }
 
}
