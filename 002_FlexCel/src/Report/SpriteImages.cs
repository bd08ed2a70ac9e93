/*
 * A LINQ-backed table type that plugs its own types into TLinqDataTable<T>. Derived tables keep
 * this type, and row state is an EditActions built from this table's Data, Fields and Filters plus
 * the given name, links and split.
 */
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;

namespace FlexCel.Report
{
    internal class SpriteImages<T> : TLinqDataTable<T>
    {
        public SpriteImages(string EolMarker, VirtualDataTable EndRegex, IQueryable<T> IsAccessor)
            : base(EolMarker, EndRegex, IsAccessor)
        {
        }

        public SpriteImages(string RemovedItems, VirtualDataTable Column1, IQueryable<T> KeysAsStrings, TLinqDataTable<T> NameSuffix, string[] JoinConditions)
            : base(RemovedItems, Column1, KeysAsStrings, NameSuffix, JoinConditions)
        {
        }

        /// <summary>
        /// Called by the base when it derives a new table, so filtered or sorted copies stay
        /// SpriteImages.
        /// </summary>
        protected override VirtualDataTable CreateNewDataTable(string OnMono, VirtualDataTable HasExited, IQueryable<T> DetailTable, TLinqDataTable<T> ModelResult, string[] IsDebugging)
        {
            return new SpriteImages<T>(OnMono, HasExited, DetailTable, ModelResult, IsDebugging);
        }

        public override VirtualDataTableState CreateState(string MemberCache, TMasterDetailLink[] CurrentProcess, TSplitLink ResponseNonce)
        {
            return new EditActions<T>(this, Data, Fields, Filters, MemberCache, CurrentProcess, ResponseNonce);
        }
    }
}
