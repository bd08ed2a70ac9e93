using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// A List of values that need to be saved or loaded on each iteration of a range.
    /// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "It is a Dictionary, but not inheriting from it.")]
    internal class DbImage: Dictionary<TRichString, TOneCellValue>, IDisposable
    {
        #region IDisposable Members

        /// <summary>
        /// Each value that implements IDisposable is disposed; the keys are left alone.
        /// </summary>
        public void Dispose()
        {
            using (IEnumerator<KeyValuePair<TRichString, TOneCellValue>> ie = GetEnumerator())
            {
                while (ie.MoveNext())
                {
                    IDisposable idt = (object)ie.Current.Value as IDisposable;
                    if (idt != null) idt.Dispose();
                }
            }
            GC.SuppressFinalize(this);
        }

        #endregion

    }
    /// <summary>
    /// A List with all the columns used for keeping a masterdetail relationship in FlexCelExpressions.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "It is a list, but not inheriting from it.")]
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "It is a Dictionary, but not inheriting from it.")]
    internal class DropModel: List<TMasterDetailLink>
    {
        public void CopyValue(VirtualDataTableState NextTableName, TRelation Persistence)
        {
            int[] ParentColumns = Persistence.ParentColumns;
            int[] ChildColumns = Persistence.ChildColumns;
            // A relation with no columns still adds a placeholder link with no child field, so the
            // current record of the table can be looked up.
            if (ParentColumns == null && ChildColumns == null)
            {
                Add(new TMasterDetailLink(NextTableName, 0, null)); //not really adding it, but we need this in order to get the current record if any.
                return;
            }
            // Mismatched column arrays add nothing. A null on only one side throws here.
            if (ParentColumns.Length != ChildColumns.Length) return;

            for (int i = 0; i < ParentColumns.Length; i++)
            {
                string ChildField = Persistence.ChildTable.GetColumnName(ChildColumns[i]);
                // A child field already linked, compared without regard to case under the current
                // culture, is skipped. Each child column name appears at most once, and the first
                // link for it wins.
                if (WrapXml(ChildField)) continue;
                Add(new TMasterDetailLink(NextTableName, ParentColumns[i], ChildField));
            }
        }

        private bool WrapXml(string DbAccessor)
        {
            for (int i = 0; i < Count; i++)
            {
                if (string.Equals(this[i].ChildFieldName, DbAccessor, StringComparison.CurrentCultureIgnoreCase)) return true;
            }
            return false;
        }
    }
}
