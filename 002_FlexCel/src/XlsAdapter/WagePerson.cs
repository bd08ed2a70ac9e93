/*
 * Holds a list of OrderValidator groups and passes four broadcasting calls to each non-null group,
 * and each group then passes the call to its own items. Test1747 copies every group into another
 * instance through VisitRepeat.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class WagePerson<K, T>
		where K : AMB_ModeConsts
		where T : OrderValidator<K>
	{
		private readonly List<T> InnerCache;
		#region Ctor
		internal WagePerson()
		{
			InnerCache = new List<T>();
		}
		#endregion

		/// <summary>
		/// Returns the live list and not a copy, so callers add groups to it directly and see later
		/// changes.
		/// </summary>
		internal List<T> CorModule2 { get { return InnerCache; } }

		internal void IA64Module(FlexCel.Core.TXlsCellRange InStream, int RootElement, int Desription, FileInfoHelper TheGuid1)
		{
			for (int i = 0; i < CorModule2.Count; i++)
			{
				T wordWrap = CorModule2[i];
				if (!ReferenceEquals(wordWrap, null))
					wordWrap.EnsureActivity(InStream, RootElement, Desription, TheGuid1);
			}	
		}

		internal void OnTextEntered(FlexCel.Core.TXlsCellRange ObjectId, int SubString, int FormName, FileInfoHelper CalendarBase)
		{
			for (int i = 0; i < CorModule2.Count; i++)
			{
				T wordWrap = CorModule2[i];
				if (!ReferenceEquals(wordWrap, null))
					wordWrap.RemoveFolding(ObjectId, SubString, FormName, CalendarBase);
			}	
		}

		internal void TestReplaceAll(string BaseString, string HeadRevision)
		{
			for (int i = 0; i < CorModule2.Count; i++)
			{
				T wordWrap = CorModule2[i];
				if (!ReferenceEquals(wordWrap, null))
					wordWrap.GetNodeAt(BaseString, HeadRevision);
			}	
		}

		/// <summary>
		/// Copies each group into CssClass through VisitRepeat; a null
		/// entry is copied as null.
		/// </summary>
		internal virtual void Test1747(WagePerson<K, T> CssClass, FileInfoHelper Bodychassis)
		{
			for (int i = 0; i < InnerCache.Count; i++)
			{
				// Copies are appended, so groups already in CssClass stay. The cast to T throws
				// InvalidCastException if VisitRepeat returns a different OrderValidator subclass.
				// Unlike VisitRepeat, which drops null items, this keeps null positions.
				CssClass.InnerCache.Add(ReferenceEquals(InnerCache[i], null) ? default(T) : (T)InnerCache[i].VisitRepeat(Bodychassis));
			}
		}

		internal void AppendToLog(int TotalIndexSize, int IsInvalid, TExtraShapeOptionsRecord TotalSize)
		{
			for (int i = 0; i < CorModule2.Count; i++)
			{
				T wordWrap = CorModule2[i];
				if (!ReferenceEquals(wordWrap, null))
					wordWrap.EvalNested(TotalIndexSize, IsInvalid, TotalSize);
			}	
		}
	}
}
