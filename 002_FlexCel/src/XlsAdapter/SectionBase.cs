/*
 * Abstract base for a section of records that starts with a Header record. It declares the load,
 * save, clear, clone, size and sheet-edit operations each section must implement. Tag reads and
 * writes go through GetTag and SetTag, which by default return 0 and ignore the value. The
 * remaining virtual members default to doing nothing, or to returning false, null or
 * MemberRefProps.InRawPath.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal abstract class SectionBase
    {
        internal StartReader Header;

        internal abstract void Clear();

        protected abstract SectionBase DoClone(ClientMap copyData);

        internal abstract void Load(CalendarSkill reader, DockedPane globals, StartReader header);

        internal abstract void Save(FileActions writer, InstanceProxy saveData);

        internal abstract long TotalSize(ExcelFile xls);

        internal abstract void ArrangeInsertRange(TXlsCellRange range, int rowCount, int colCount, ClientMap sheetInfo);

        internal abstract void ArrangeMoveRange(TXlsCellRange range, int newRow, int newCol, ClientMap sheetInfo);

        internal abstract void RenameSheet(string oldName, string newName);

        internal abstract void ArrangeCopySheet(ClientMap sheetInfo);

        internal abstract void ClearCachedData();

        internal abstract void UpdateDeletedItems(GeoJsonFeature deletedItems);

        protected virtual int GetTag()
        {
            return 0;
        }

        protected virtual void SetTag(int value)
        {
        }

        /// <summary>
        /// A subclass that does not override GetTag and SetTag reads 0 no matter what was assigned.
        /// </summary>
        internal int Tag
        {
            get
            {
                return GetTag();
            }
            set
            {
                SetTag(value);
            }
        }

        /// <summary>
        /// The default leaves the index unchanged.
        /// </summary>
        internal virtual void AdjustIndex(ref int index)
        {
        }

        /// <summary>
        /// A null section clones to null; otherwise the subclass's DoClone decides how the copy is
        /// made.
        /// </summary>
        internal static SectionBase Clone(SectionBase section, ClientMap copyData)
        {
            if (section != null)
            {
                return section.DoClone(copyData);
            }
            return null;
        }

        internal virtual void ArrangeCopyRange(int row, int col, ClientMap copyData)
        {
        }

        internal virtual bool IsHidden()
        {
            return false;
        }

        internal virtual MemberRefProps GetKind()
        {
            return MemberRefProps.InRawPath;
        }

        internal virtual ArraySeq_uint GetIndexes()
        {
            return null;
        }

        internal virtual bool HasFormulas()
        {
            return false;
        }
    }
}
