using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A tree where we can look for other objects.
	/// </summary>
	internal abstract class FooLayout: RedVal<XshdColor>
	{
		/// <summary>
		/// Creates an empty tree of the same kind for the given events holder.
		/// </summary>
		internal abstract FooLayout GetRVA(TypeManager allocator);

		/// <summary>
		/// Return the last instance of type T found in the list that this recordata belongs to, or default(T) if not found.
		/// </summary>
		/// <typeparam name="T">Type of the node we are trying to look for</typeparam>
		/// <param name="br">The Object found.</param>
		/// <returns>True if found, false otherwise</returns>
		internal bool ReadMethodBody<T>(out T br) where T:RouteParameter
		{
			// The search runs from the end, so when several records match, the last one wins.
			for (int i = h3afd4e0c73584368a0ef42f3ce351f21 - 1; i >= 0; i--)
			{
				br = this[i] as T;
				if (br != null)
					return true;
			}

			br = default(T);
			return false;
		}

		/// <summary>
		/// Looks in the list for an object and returns its index, or -1 if not found.
		/// </summary>
		/// <typeparam name="T">Type of the object we are trying to look for</typeparam>
		/// <returns>The index of the object in the list where this RecordData belongs to or -1 if not found.</returns>
		internal int ShortAndInt<T>() where T:RouteParameter
		{
			// The search runs backwards, like ReadMethodBody, so this returns the index of the
			// last match.
			for (int i = h3afd4e0c73584368a0ef42f3ce351f21 - 1; i >= 0; i--)
			{
				if (this[i] as T != null)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Returns all nodes of the specified type in this FooLayout.
		/// </summary>
		/// <returns>A list with all the nodes of the specified type.</returns>
		internal List<T> ToStreamHead<T>() where T:RouteParameter
		{
			List<T> ret = new List<T>();
			// Unlike the searches above, this loop runs forward, so the result keeps the order of
			// the list.
			for (int i = 0; i < h3afd4e0c73584368a0ef42f3ce351f21; i++)
			{
				T item = this[i] as T;
				if (item != null)
					ret.Add(item);
			}

			return ret;
		}


		/// @exclude
		protected FooLayout(): base()
		{}


	}

	/// <summary>
	/// A tree that keeps its row and string records so they can be processed in a second pass.
	/// </summary>
	internal class NewFolding: FooLayout
	{
		private readonly EventReaderEof SomeField;

		internal NewFolding()
		{
			SomeField = new EventReaderEof(new FoodTypeInfo(), new LoggerCacheKey());
		}

		internal NewFolding(TypeManager events)
		{
			// The events holder has to be an EventReaderEof; any other TypeManager throws
			// InvalidCastException here.
			SomeField = (EventReaderEof)events;
		}

		internal override FooLayout GetRVA(TypeManager allocator)
		{
			return new NewFolding((EventReaderEof)allocator);
		}

		internal EventReaderEof ModeEncoding()
		{
			return SomeField;
		}

		/// <summary>
		/// After the base insert, row records and text records are also added to the matching
		/// buffer. Other items only go into the tree.
		/// </summary>
		internal override void HasActions(XshdColor item, int index)
		{
			base.HasActions(item, index);
			BecomeSlave row = item as BecomeSlave;
			if (row != null)
			{
				SomeField.NoLocation.SetTables(row);
				return;
			}

			CurvesEffect str = item as CurvesEffect;
			if (str != null)
			{
				SomeField.Openidnp.FileDelete(str);
				return;
			}
		}

		/// <summary>
		/// This mirrors HasActions. A removed row or text record also leaves its buffer, so the
		/// second pass never sees it.
		/// </summary>
		internal override void TestRoundTrip(XshdColor item, int index)
		{
			base.TestRoundTrip(item, index);
			BecomeSlave row = item as BecomeSlave;
			if (row != null)
			{
				SomeField.NoLocation.TestToArray(row);
				return;
			}

			CurvesEffect str = item as CurvesEffect;
			if (str != null)
			{
				SomeField.Openidnp.ExpandMacro(str);
			}

			// The child tree of a removed node is walked too, so its rows and text records also
			// leave the buffers. Each child is passed to TestRoundTrip with its own index.
			RouteParameter node = item as RouteParameter;
			if (node != null && node.i0d08c72f9b794e85bc3ca20a2436f66a != null)
			{
				for (int i = 0; i < node.i0d08c72f9b794e85bc3ca20a2436f66a.h3afd4e0c73584368a0ef42f3ce351f21; i++)
				{
					node.i0d08c72f9b794e85bc3ca20a2436f66a.TestRoundTrip(node.i0d08c72f9b794e85bc3ca20a2436f66a[i], i);
				}
			}
		}

		internal void ProcessConnect()
		{
			SomeField.RunAsync();
		}

		internal void GetChildByRole(int count, int estimatedRecordsPerRow, OAuthWorkflow oAuthWorkflow)
		{
			SomeField.TestOkMissing(count, estimatedRecordsPerRow, oAuthWorkflow);
		}

		internal void TestDouble(FlexCel.Core.TXlsCellRange r, int firstColumn, int lastColumn, OAuthWorkflow oAuthWorkflow)
		{
			SomeField.BindTo(r, firstColumn, lastColumn, oAuthWorkflow);
		}

		internal void TestRoundtrip(FlexCel.Core.TXlsCellRange r, int firstColumn, int lastColumn, OAuthWorkflow oAuthWorkflow)
		{
			SomeField.FindNullByte(r, firstColumn, lastColumn, oAuthWorkflow);
		}

		internal void ChangeDatabase(string sheetName, string atomName)
		{
			SomeField.OnCommit(sheetName, atomName);
		}

		internal void OnPreviewKeyUp(OAuthWorkflow oAuthWorkflow)
		{
			SomeField.AddPrefix(oAuthWorkflow);
		}

		internal bool GetStackRange()
		{
			return SomeField.EventCallTest();
		}

		internal void ReadPointers(HistoryPad historyPad)
		{
			SomeField.UnmapProperty(historyPad);
		}

		protected override XshdColor DeleteAllAsync(XshdColor item, OAuthWorkflow oAuthWorkflow)
		{
			RouteParameter node = item as RouteParameter;
			// Nodes are copied against this tree's own events holder, so their rows and text
			// records go into the new buffers.
			if (node != null)
				return node.RenameProject(SomeField, oAuthWorkflow);
			return XshdColor.NotOutputJson1(item, oAuthWorkflow);
		}
	}
}
