/*
 * Keeps ChainsawTarget entries keyed by name, ignoring case. When FixedValue is set, it calls
 * ApplyBindings on entries as they are replaced, flushed or disposed. Each add method first passes
 * the key to FirstActions, which applies and removes an existing entry flagged MemberFinder or
 * FinallyBlock. It then stores the new entry, overwriting any entry still under that key.
 * SaveResult applies all entries and empties the table.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace FlexCel.Report
{
	internal class StringConstant:IDisposable
	{

		private bool FixedValue;
		FieldFill ColEnd;
		private Dictionary<string, ChainsawTarget> IntResult;
		internal StringConstant(bool CanEvaluate, FieldFill ToolLayer)
		{
			FixedValue = CanEvaluate;
			// OrdinalIgnoreCase makes Orders and ORDERS the same key, so adding either one
			// replaces the other.
			IntResult = new Dictionary<string, ChainsawTarget>(StringComparer.OrdinalIgnoreCase);
			ColEnd = ToolLayer;
		}

		internal void SaveResult()
		{
			if (FixedValue)
			{
				foreach (ChainsawTarget d in IntResult.Values)
				{
					d.ApplyBindings();
				}
			}
			IntResult.Clear();
		}

		internal void CtorNullUri()
		{
			if (!FixedValue) return;
			// The keys are copied because FirstActions removes entries, and removing while
			// enumerating the live key collection would fail.
			List<string> KeysCopy=new List<string>(IntResult.Keys);
			foreach (string key in KeysCopy)
			{
				// Passing true means only entries flagged MemberFinder are applied and removed,
				// while entries flagged only FinallyBlock stay.
				FirstActions(key, true);
			}
		}


		private void InState(string NodeView)
		{
			FirstActions(NodeView, false);

		}

		private void FirstActions(string Valuefff, bool MessageOrdinal)
		{
			if (!FixedValue) return;
			ChainsawTarget Info=this[Valuefff];
			if (Info != null)
			{
				if (Info.MemberFinder || (!MessageOrdinal && Info.FinallyBlock))
				{
					Info.ApplyBindings();
					IntResult.Remove(Valuefff);
				}
			}
		}


		internal void MinLength(string IsSorted, DataTable CurrentTool, bool DbType)
		{
			InState(IsSorted);
			IntResult[IsSorted] = new  ChainsawTarget(IsSorted, new BundlePipeline(IsSorted, null, CurrentTool, DbType), "", "", "", true, DbType, ColEnd);
		}

		internal void SetDependency(string CacheHits, DataView ControlName, bool IsObjectId)
		{
			InState(CacheHits);
			IntResult[CacheHits] = new ChainsawTarget(CacheHits, new BundlePipeline(CacheHits, null, ControlName.Table, IsObjectId), ControlName.RowFilter, ControlName.Sort, "", true, IsObjectId, ColEnd);
		}

		internal void GetInterfaces(string HasBeenFlushed, ChainsawTarget Section)
		{
			InState(HasBeenFlushed);
			IntResult[HasBeenFlushed] = Section;
		}


		internal void EndSession(string AllRules, VirtualDataTable BodyString, bool PrivateGetter)
		{
			InState(AllRules);
			IntResult[AllRules] = new ChainsawTarget(AllRules, BodyString, "", "", "", PrivateGetter, PrivateGetter, ColEnd);
		}

		internal ChainsawTarget this[string Stylizer]
		{
			get
			{
				ChainsawTarget Result=null;
				// A missing key gives null instead of an exception.
				if(IntResult.TryGetValue(Stylizer, out Result)) return Result;
				return null;

			}
		}


		internal int Database
		{
			get
			{
				return IntResult.Count;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool OuterSelector)
		{
			if (OuterSelector)
			{
				if (!FixedValue) return;
				// Unlike SaveResult, this applies the entries but does not clear the table.
				foreach (ChainsawTarget d in IntResult.Values)
				{
					d.ApplyBindings();
				}
			}
		}

		#endregion
		/// <summary>
		/// Live view of the stored entries that reflects later adds and removals.
		/// </summary>
		public Dictionary<string, ChainsawTarget>.ValueCollection Normal
		{
			get 
			{
				return IntResult.Values;
			}
		}
	}
}
