/*
 * Holds a list of MyEnumerator-derived objects and passes shared-formula updates and sheet renames
 * to each non-null entry. Clone keeps null slots so that positions match.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class PersonForXml<K, T> 
		where T : MyEnumerator<K>
		where K : ObjectMaths
	{
		private List<T> drawings;

		internal PersonForXml()
		{
			drawings = new List<T>();
		}

		/// <summary>
		/// Returns the live list, not a copy, so callers and Clone add to this container directly.
		/// </summary>
		internal List<T> Drawings { get { return drawings; } }

		internal void UpdateSharedFormulas(TXlsCellRange range, int rows, int cols, BlendConstant sheetInfo)
		{
			for (int i = 0; i < Drawings.Count; i++)
			{
				T d = Drawings[i];
				if (d != null)
				{
					d.UpdateSharedFormulas(range, rows, cols, sheetInfo);
				}
			}
		}

		internal void UpdateSharedFormulas2(TXlsCellRange range, int rows, int cols, BlendConstant sheetInfo)
		{
			for (int i = 0; i < Drawings.Count; i++)
			{
				T d = Drawings[i];
				if (d != null)
				{
					d.UpdateSharedFormulas2(range, rows, cols, sheetInfo);
				}
			}
		}

		/// <summary>
		/// Appends clones to aCloned without clearing it. A null entry is copied as null, so the
		/// positions stay as they are.
		/// </summary>
		internal virtual void Clone(PersonForXml<K, T> aCloned, BlendConstant sheetInfo)
		{
			for (int i = 0; i < drawings.Count; i++)
			{
				// MyEnumerator.Clone returns the base type, so the result is cast back to T. The
				// cast throws if CreateResult builds a different subtype.
				aCloned.Drawings.Add(drawings[i] == null ? default(T) : (T)(MyEnumerator<K>)drawings[i].Clone(sheetInfo));
			}
		}

		internal void SheetRenamed(int oldPIndex, int flxSheetIndex, IntersectNode deletedRanges)
		{
			for (int i = 0; i < Drawings.Count; i++)
			{
				T d = Drawings[i];
				if (d != null)
				{
                    d.SheetRenamed(oldPIndex, flxSheetIndex, deletedRanges);
				}
			}
		}
	}
}
