/*
 * Wraps a list of InMemoryBus items with two flags that subclasses can read: one set after
 * ConvertMethod sorts the list, one set by every method that changes it. Items are reached through
 * the indexer and the ShowHelp count. GetDeepAlias and MediaBubbling3 hand the same range and
 * offsets to every item in index order, so each item can adjust itself.
 */
using System.Collections.Generic;
namespace FlexCel.XlsAdapter

{
	internal class BsonBinaryData<T> where T: InMemoryBus

	{
		protected List<T> RenderContext;
		protected IComparer<T> IteratorClass;
		/// <summary>
		/// True right after ConvertMethod; ReadElem clears it because an appended item may be out
		/// of order.
		/// </summary>
		protected bool LanguageRow;
		/// <summary>
		/// Change marker: every mutator here sets it, and none of them clears it.
		/// </summary>
		protected bool SqlInsertLock;

		internal BsonBinaryData()
		{
			LanguageRow = false;
			RenderContext = new List<T>();
		}

		internal void ReadElem(T Values6)
		{
			RenderContext.Add(Values6);
			LanguageRow = false;
			SqlInsertLock = true;
		}

		internal void RunStep2(int RegisterValue, T FinalValue)
		{
			RenderContext.Insert(RegisterValue, FinalValue);
			SqlInsertLock = true;
		}

		protected void AppendTo(T ItemsAdded, int AutoFlush)
		{
			RenderContext[AutoFlush] = ItemsAdded;
			SqlInsertLock = true;
		}

		internal T this[int ProviderHelper]
		{
			get { return RenderContext[ProviderHelper]; }
			set { AppendTo(value, ProviderHelper); }
		}

		internal int ShowHelp
		{
			get { return RenderContext.Count; }
		}

		internal void GetDeepAlias(TXlsCellRange CurrentView, int HasOverloads, int LastStatus, GacInterop EqualValidator, bool VisibleFlag)
		{
			for (int a = 0; a < ShowHelp; a++)
			{
				T Value = this[a];
				Value.TestOperator(CurrentView, HasOverloads, LastStatus, EqualValidator, VisibleFlag);
			}
		}

		internal void MediaBubbling3(TXlsCellRange Navigate, int LockToken, int InStandbyMode, GacInterop Virtual)
		{
			for (int a = 0; a < ShowHelp; a++)
			{
				T Value = this[a];
				Value.RedirectToCall(Navigate, LockToken, InStandbyMode, Virtual);
			}
		}

		internal void ConvertMethod()
		{
			// A null IteratorClass makes List.Sort fall back to the default comparer of T.
			RenderContext.Sort(IteratorClass);
			LanguageRow = true;
			SqlInsertLock = true;
		}

		internal void CallFunction(int Weather)
		{
			RenderContext.RemoveAt(Weather);
			SqlInsertLock = true;
		}

		/// <summary>
		/// Removal sets the changed flag when an item is removed, like the other mutators.
		/// </summary>
		internal void UnpackTask(T Mimetypes)
		{
			if (RenderContext.Remove(Mimetypes)) SqlInsertLock = true;
		}
	}
}
