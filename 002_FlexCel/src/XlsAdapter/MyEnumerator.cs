/*
 * Base for objects that keep raw XML attributes and a list of T references. LoadAttributes
 * captures the attributes from a reader, SaveToXml writes them back around the references, and the
 * update and rename methods pass sheet edits to each non-null reference. Subclasses supply RefId,
 * which is written as the cacheId value, and CreateResult, the empty instance that Clone fills.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class MyEnumerator<T> where T: ObjectMaths
	{
		private FixedTextChunk[] xmlTexts;
		protected List<T> references;

		protected MyEnumerator()
		{
			references = new List<T>();
		}

        internal abstract long RefId { get; }

        internal abstract MyEnumerator<T> CreateResult();

		/// <summary>
		/// The reader's id, invalid, refreshOnLoad and upgradeOnRefresh attributes are dropped.
		/// invalid returns only through the flag, as the first attribute, and the refresh pair
		/// returns only through SaveToXml.
		/// </summary>
		protected void LoadAttributes(ChildPrivate reader, bool isInvalid)
		{
			List<FixedTextChunk> attributes = new List<FixedTextChunk>();
			if (isInvalid)
			{
				attributes.Add(new FixedTextChunk("", "invalid", "true", ""));
			}

			FixedTextChunk[] allAttributes = reader.TestSort();
			foreach (FixedTextChunk attr in allAttributes)
			{
				if (attr.CheckedState != "id" && attr.CheckedState != "invalid" && attr.CheckedState != "refreshOnLoad" && attr.CheckedState != "upgradeOnRefresh")
				{
					attributes.Add(attr);
				}
			}
			xmlTexts = attributes.ToArray();
		}

		internal void SaveToXml(ScriptCsArgs writer, string tagName, bool refreshOnLoad)
		{
			// If LoadAttributes was never called, nothing is written, not even the references.
			if (xmlTexts == null) return;

			writer.SetLogFactory(tagName, true);
			foreach (FixedTextChunk attr in xmlTexts)
			{
				// Namespace-declaration attributes are skipped, and a stored cacheId is replaced
				// by the current RefId.
				if (attr.ProfilePhoto != "http://www.w3.org/2000/xmlns/")
				{
					if (attr.CheckedState == "cacheId")
					{
						writer.TestCreation("cacheId", RefId);
					}
					else
					{
						writer.LogProc(attr.CachedText, attr.ProfilePhoto, attr.CheckedState, attr.ContentControl);
					}
				}
			}

			if (refreshOnLoad)
			{
				writer.Prepend("refreshOnLoad", true);
				writer.Prepend("upgradeOnRefresh", true);
			}

			foreach (T r in references)
			{
				r.GivenAssetPath(writer);
			}
			writer.WithCookie();
		}

		internal void UpdateSharedFormulas(TXlsCellRange range, int rows, int cols, BlendConstant sheetInfo)
		{
			for (int i = 0; i < references.Count; i++)
			{
				T r = references[i];
				if (r != null)
				{
					r.FindDetail(range, rows, cols, sheetInfo);
				}
			}
		}

		internal void UpdateSharedFormulas2(TXlsCellRange range, int rows, int cols, BlendConstant sheetInfo)
		{
			for (int i = 0; i < references.Count; i++)
			{
				T r = references[i];
				if (r != null)
				{
					r.VisitSpan(range, rows, cols, sheetInfo);
				}
			}
		}

		internal void SheetRenamed(int oldPIndex, int flxSheetIndex, IntersectNode deletedRanges)
		{
			for (int i = 0; i < references.Count; i++)
			{
				T r = references[i];
				if (r != null)
				{
					r.AcceptHostKey(oldPIndex, flxSheetIndex, deletedRanges);
				}
			}
		}

		internal virtual MyEnumerator<T> Clone(BlendConstant sheetInfo)
		{
			MyEnumerator<T> c = CreateResult();
		
			for (int i = 0; i < references.Count; i++)
			{
				T r = references[i];
				if (r != null)
				{	
					// Each reference must be a HomeAddress at run time, or the cast throws. Null
					// entries are dropped, so the clone's list can be shorter than this one.
					c.references.Add((T)(object)HomeAddress.GetCaretLine((HomeAddress)(object)r, sheetInfo));
				}
			}

            if (xmlTexts != null)
            {
                c.xmlTexts = new FixedTextChunk[xmlTexts.Length];
                for (int i = 0; i < xmlTexts.Length; i++)
                {
                    c.xmlTexts[i] = xmlTexts[i];
                }
            }

			return c;
		}

	}
}
