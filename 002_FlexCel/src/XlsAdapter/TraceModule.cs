/*
 * GENERICINST indexes MockSocket cells in two ways. By AllAfter name, compared case-insensitively,
 * it keeps chains of TraceModule nodes. By a long key from FromJsonBytes it fills FirstOrder, plus
 * a sorted list of distinct key/1024 block numbers. Cells whose key is negative are parked in
 * Contexts and rekeyed by CreateOutput before removals and key lookups. Name lookups return a cell
 * only when exactly one cell carries the name.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Node in a per-name chain; BeginObject points to the next node.
	/// </summary>
	internal class TraceModule
	{
		public TraceModule BeginObject;
		public MockSocket PerfJob;
	}

	internal class GENERICINST
	{
		readonly Dictionary<string, TraceModule> ExchangeItem;
		readonly Dictionary<long, MockSocket> FirstOrder;
		readonly List<int> CaretAdorner;
		readonly List<MockSocket> Contexts;

		public GENERICINST()
		{
			ExchangeItem = new Dictionary<string, TraceModule>(StringComparer.OrdinalIgnoreCase);
			FirstOrder = new Dictionary<long, MockSocket>();
			CaretAdorner = new  List<int>();
			Contexts = new List<MockSocket>();
		}

		internal void UpdateName(MockSocket QueueEndpoint)
		{
			long Ptg = QueueEndpoint.FromJsonBytes();
			// A negative key means the cell cannot be placed yet, so it waits in Contexts.
			if (Ptg < 0) 
			{
				Contexts.Add(QueueEndpoint);
				return;
			}
			ActiveBuffer2(Ptg);

			FirstOrder[Ptg] = QueueEndpoint;

		}

		private void ActiveBuffer2(long ProvenancePath)
		{
			// Block number is key/1024, so key 5000 gives block 4. The checked cast throws
			// OverflowException when the block number does not fit in an int.
			int bt = checked((int)(ProvenancePath / 1024));


			int i = CaretAdorner.BinarySearch(bt);
			if (i < 0)
			{
				// The complement of a negative BinarySearch result is the insertion point, which
				// keeps the list sorted and free of duplicates.
				CaretAdorner.Insert(~i, bt);
			}
		}

		internal void ReturnJob(MockSocket MenuBar)
		{
			if (string.IsNullOrEmpty(MenuBar.AllAfter)) return;

			TraceModule d = new TraceModule();
			d.PerfJob = MenuBar;

			// A new node goes right after the head, so the head stays the first cell registered.
			// Adding A, then B, then C yields the chain A, C, B.
			if (ExchangeItem.TryGetValue(MenuBar.AllAfter, out TraceModule Old))
			{
				d.BeginObject = Old.BeginObject;
				Old.BeginObject = d;
			}
			else
			{
				d.BeginObject = null;
				ExchangeItem.Add(MenuBar.AllAfter, d);
			}
		}

		internal void GetStreamEvent(long Referrer)
		{
			CreateOutput();
			FirstOrder.Remove(Referrer);

			OnAttached(checked((int)(Referrer / 1024)));		
		}

		private void OnAttached(int PropertyChain)
		{
			// With no keyed cells left, no block can be in use.
			if (FirstOrder.Count == 0) { CaretAdorner.Clear(); return; }
			//verify that another cell has this block Address
			foreach (long addr in FirstOrder.Keys)
			{
				// Linear scan of all keys. For example, removing key 5000 while key 4500 remains
				// keeps block 4.
				if (checked((int)(addr / 1024)) == PropertyChain) return;
			}


			//Remove the reference in the C array. 
			int i = CaretAdorner.BinarySearch(PropertyChain);
			// BinarySearch returns a negative value when the block is absent, so nothing is
			// removed in that case.
			if (i >= 0 && i < CaretAdorner.Count)
			{
				CaretAdorner.RemoveAt(i);
			}

		}

		internal void InsertFirst(MockSocket Cookie)
		{
			CreateOutput();
			if (Cookie == null || string.IsNullOrEmpty(Cookie.AllAfter)) return;

			if (!ExchangeItem.TryGetValue(Cookie.AllAfter, out TraceModule dd))
			{
				return;
			}

			TraceModule Curr = dd;
			TraceModule Prev = null;

			// Nodes are matched by reference to the cell.
			while (Curr != null)
			{
				if (Curr.PerfJob == Cookie) break;
				Prev = Curr;
				Curr = Curr.BeginObject;
			}

			if (Curr == null) return;

			if (Prev != null)
			{
				Prev.BeginObject = Curr.BeginObject;
			}
			else
			{
				// Removing the head either promotes the next node under the same name or drops the
				// name entirely.
				TraceModule First = Curr.BeginObject;

				ExchangeItem.Remove(Cookie.AllAfter);

				if (First != null)
				{
					ExchangeItem.Add(Cookie.AllAfter, First);
				}
			}
		}
		private void CreateOutput()
		{
			foreach (MockSocket MyRange in Contexts) //we must change Ptg
			{
				long Ptg = MyRange.FromJsonBytes();

				// A parked cell that still reports -1 raises an internal error.
				if (Ptg == -1) FlxMessages.ThrowException(FlxErr.ErrInternal);
				FirstOrder[Ptg] = MyRange;
				ActiveBuffer2(Ptg);
			}

			Contexts.Clear();
		}

		internal string PreProcessLine(string HttpForbidden)
		{
			if (HttpForbidden == null) return null;

			if (!ExchangeItem.TryGetValue(HttpForbidden, out TraceModule Cell)) {return null;}

			if (Cell.BeginObject != null) return null;//this is an external name with more than one cell. 

			// Only a name carried by a single cell yields a result, prefixed with "@".
			return  "@" + HttpForbidden;
		}

		internal MockSocket DockTarget(string WideSpaceWidth)
		{
			if (!ExchangeItem.TryGetValue(WideSpaceWidth, out TraceModule First)) 
			{
				return null;
			}

			if (First.BeginObject != null) return null; //this is a special name with many cells.
			return First.PerfJob;
		}


		internal MockSocket MediaBubbling4(string NullByteArray)
		{
			CreateOutput();
		
			// DoubleClass.GetBoolean turns the string into a key; when it fails, the method
			// returns null.
			if (!DoubleClass.GetBoolean(NullByteArray, out long Ptg)) return null;

			if (!FirstOrder.TryGetValue(Ptg, out MockSocket Result)) return null;
			return Result;
		}

		internal MockSocket GetHostName(long IsPolymorphic)
		{
			CreateOutput();

			if (!FirstOrder.TryGetValue(IsPolymorphic, out MockSocket Result)) return null;
			return Result;
		}

		internal int[] HasOutput()
		{
			// Returns a copy of the sorted block numbers.
			return CaretAdorner.ToArray();
		}
	}
}
