/*
 * Collects disposable MockBuilder entries built from hyperlink, range and cell-value data, and
 * builds master-detail links from a relation's column pairs. PngSerializer owns its entries, and
 * Dispose disposes every non-null entry at most once, guarded by a flag. ScriptPack appends one
 * link per parent/child column pair and skips child column names already in the list, ignoring
 * case.
 */
using System;
using System.Collections.Generic;
using SD = System.Data;
using FlexCel.Core;
namespace FlexCel.Report
{
	internal class PngSerializer : IDisposable
	{
		/// <summary>
		/// Set once disposal has run, so any later Dispose call does nothing.
		/// </summary>
		private bool OAuthTokens;
		private List<MockBuilder> NestedPrivate = new List<MockBuilder>();

        internal void PrimInterface(THyperLink MaxMessageSize, TXlsCellRange IsReadonly, TOneCellValue Counter3, TOneCellValue DeletedSize, TOneCellValue CurrentProcess, int ControlName)
        {
            NestedPrivate.Add(new MockBuilder(MaxMessageSize, IsReadonly, Counter3, DeletedSize, CurrentProcess, ControlName));
        }

        internal int Exterior
		{
			get{return NestedPrivate.Count;}
		}

		internal MockBuilder this[int EventParsing]
		{
			get{return NestedPrivate[EventParsing];}
		}


		/// <summary>
		/// CopyState is true when reached from the public Dispose, and only then are the entries
		/// disposed.
		/// </summary>
		protected virtual void Dispose(bool CopyState)
		{
			if (!OAuthTokens)
			{
				if (CopyState)
				{
					for (int Counter = 0; Counter < NestedPrivate.Count; Counter ++)
					{
						if (NestedPrivate[Counter] != null) NestedPrivate[Counter].Dispose();
						
					}
				}
				OAuthTokens = true;
			}
		}


		public void Dispose()
		{
			Dispose(true);
		}
	}

    internal class ScriptPack : List<TMasterDetailLink>
    {
        public void SizeRequest(VirtualDataTableState ClosingBracket, TRelation SomeValuefff)
        {
            int[] Contraints = SomeValuefff.ParentColumns;
            int[] ChildConstraints = SomeValuefff.ChildColumns;
            // A relation with no column arrays on either side yields a single link with column 0
            // and no child field name.
            if (Contraints == null && ChildConstraints == null)
            {
                Add(new TMasterDetailLink(ClosingBracket, 0, null));
                return;
            }

            // When the two sides have different column counts, no links are added.
            if (Contraints.Length != ChildConstraints.Length) return;
            for (int i = 0; i < Contraints.Length; i++)
            {
                string ChildColumnName = SomeValuefff.ChildTable.GetColumnName(ChildConstraints[i]);
                if (WpfDoEvents(ChildColumnName)) continue;
                Add(new TMasterDetailLink(ClosingBracket, Contraints[i], ChildColumnName));
            }
        }

        /// <summary>
        /// Compares names case-insensitively under the current culture, so "ID" and "id" count as
        /// the same name and the second is skipped.
        /// </summary>
        private bool WpfDoEvents(string ReaderType)
        {
            for (int i = 0; i < Count; i++)
            {
                if (string.Equals(this[i].ChildFieldName, ReaderType, StringComparison.CurrentCultureIgnoreCase)) return true;
            }

            return false;
        }
    }

}
