/*
 * Keeps an ordered list of items and calls two overridable hooks as items come and go. AddTypeDefs
 * receives each item placed in the list together with its index. ProcessRPC receives each item
 * that is removed or overwritten. The Constraints flag records whether the list is known to be
 * sorted: adding, merging and assigning clear it, and lookups sort the list lazily before a binary
 * search.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ActionSource<T>: Configurations
		where T: AdHocHandler 
	{
		/// <summary>
		/// If this is true, we don't need to sort the list at this time, because it is sorted.
		/// </summary>
		protected bool Constraints;
		private readonly List<T> Value;

		internal ActionSource()
		{
			Constraints = true;
			Value = new List<T>();
		}

		internal void GetNegotiator(T Item)
		{
			Value.Add(Item);
			// The hook gets the new item's index, which is Count - 1 once the item has been
			// appended.
			AddTypeDefs(Item, this.StateUrl - 1);

			if (Constraints)
			{
				Constraints = false;
			}
		}

		internal void SetPooled(int Req, T Item)
		{
			// Unlike the other additions, this leaves the sorted flag as it is, so Req must be a
			// position that keeps the order, such as the Index returned by TestNotEqual.
			Value.Insert(Req, Item);
			AddTypeDefs(Item, Req);
		}

		protected void FileUrl(T Item, int DeleteLock)
		{
			// The outgoing item gets its removal hook before it is overwritten. Null slots skip
			// that hook, and a null Item clears the slot without calling the add hook.
			if (Value[DeleteLock] != null)
			{
				ProcessRPC(Value[DeleteLock], DeleteLock);
			}
			Value[DeleteLock] = Item;
			Constraints = false;

			if (Item != null)
			{
				AddTypeDefs(Item, DeleteLock);
			}
		}

		internal T this[int Index]
		{
			get {return Value[Index];}
			set {FileUrl(value, Index);}
		}

		internal virtual void ExecuteReader(int Index)
		{
			// The hook runs while the item is still at Index, before RemoveAt shifts the later
			// items down.
			ProcessRPC(Value[Index], Index);
			Value.RemoveAt(Index);
		}

		internal virtual void AddTypeDefs(T Item, int Row)
		{

		}

		internal virtual void ProcessRPC(T Item, int Row)
		{

		}

		internal int StateUrl
		{
			get { return Value.Count;}
		}

		public virtual void ReadEntryPoint()
		{
			// Items are released from last to first, each with its current index, and then the
			// list is emptied.
			for (int i = StateUrl - 1; i >= 0; i--)
			{
				ProcessRPC(Value[i], i);
			}
			Value.Clear();
		}


		internal virtual void ColumnName16()
		{
			Value.Sort();
			Constraints = true;
		}

		internal void ClassNameTest()
		{
			if (Constraints == false) ColumnName16();
		}


		internal bool TestNotEqual(T Item, out int Index)
		{
			if (Constraints == false) ColumnName16();
			// A null comparer makes BinarySearch use the default comparer of T. A miss returns the
			// complement of the insertion point, which the next line turns back into that index:
			// for example, -3 gives Index 2.
			Index = Value.BinarySearch(0, Value.Count, Item, null);
			bool Result = Index >= 0;
			if (Index < 0) Index = ~Index;
			return Result;
		}

		protected virtual T GetColorPoints(T Item, TwistEffect SheetData)
		{
			return (T)AdHocHandler.KeyDown(Item, SheetData);
		}

		internal virtual void ConvertField(ActionSource<T> Actions, TwistEffect SheetData)
		{
			if (Actions != null)
			{
				// Merging a list into itself is reported as XlsErr.ErrInternal, because the loop
				// reads Actions while it adds to that same list.
				if (Actions.Value == this.Value)
					ArraySeq_sbyte.CompleteChunk(Core.XlsErr.ErrInternal);

				this.Value.Capacity += Actions.StateUrl;
				if (Actions.StateUrl > 0) Constraints = false;
				for (int i = 0; i < Actions.StateUrl; i++)
				{
					T Clone = GetColorPoints(Actions[i], SheetData);
					Value.Add(Clone);
					// The hook gets the item's new position in this list.
					AddTypeDefs(Clone, this.StateUrl - 1);
				}

			}
		}

		internal virtual long SubName
		{
			get
			{
				int Result = 0;
				for (int i = this.StateUrl - 1; i >= 0; i--) 
				{
					T Current = Value[i];
					if (Current != null) Result += Current.OnResumed();
				}

				return Result;
			}
		}
		internal virtual long AstNodes
		{
			get
			{
				int Result = 0;
				for (int i = this.StateUrl - 1; i >= 0; i--) 
				{
					T Current = Value[i];
					if (Current != null) Result += Current.RemoveTest1();
				}

				return Result;
			}
		}

		public virtual void DoSave(StreamHelpers Stream, SomeEndpoints Context, int TenantName)
		{
			int Count = Value.Count;
			for (int i = 0; i < Count; i++)
			{
				T Current = Value[i];
				if (Current != null) Current.ClearOptions(Stream, Context, TenantName);
			}
		}

		public virtual void StoreValue(DockItem Wr, int Attributes, TextResponse Tracking)
		{
			int Count = Value.Count;
			for (int i = 0; i < Count; i++)
			{
				T Current = Value[i];
				if (Current != null) Current.GetStackDepth(Wr, Attributes, Tracking);
			}
		}
	}
}
