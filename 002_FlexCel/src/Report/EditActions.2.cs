/*
 * A generic LINQ table state that adds nothing to TLinqDataTableState<T>; the constructor passes
 * every argument unchanged to the base, where all behavior lives.
 */
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;

namespace FlexCel.Report
{
    internal class EditActions<T> : TLinqDataTableState<T>
    {
        public EditActions(VirtualDataTable IsEndTag, IQueryable<T> NodeType, TLinqFieldDefinitions<T> AssignToken, string[] LogOnMode, string ElementTrie, TMasterDetailLink[] RunCommandFunc, TSplitLink HeaderFontSize)
            : base(IsEndTag, NodeType, AssignToken, LogOnMode, ElementTrie, RunCommandFunc, HeaderFontSize)
        {
        }
    }
}
