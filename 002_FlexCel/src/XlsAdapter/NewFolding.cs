using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A tree that keeps its row and string records so they can be processed in a second pass.
	/// </summary>
	internal class NewFolding: FooLayout
	{
		private readonly EventReaderEof SomeField;

		internal NewFolding()
		{
			SomeField = new EventReaderEof(new FoodTypeInfo(), new TChartSeriesLinkList());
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
		/// The bytes the records of the tree take in the stream (snapshot), under the name the chart
		/// (TChartRecords.BehaviorToEnd) reads it by.
		/// </summary>
		internal long Weight
		{
			get { return snapshot; }
		}

		/// <summary>
		/// After the base insert, row records and text records are also added to the matching
		/// buffer. Other items only go into the tree.
		/// </summary>
		internal override void HasActions(TBaseRecord item, int index)
		{
			base.HasActions(item, index);
			TChartLinkRecord row = item as TChartLinkRecord;
			if (row != null)
			{
				SomeField.NoLocation.SetTables(row);
				return;
			}

			TChartSeriesRecord str = item as TChartSeriesRecord;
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
		internal override void TestRoundTrip(TBaseRecord item, int index)
		{
			base.TestRoundTrip(item, index);
			TChartLinkRecord row = item as TChartLinkRecord;
			if (row != null)
			{
				SomeField.NoLocation.TestToArray(row);
				return;
			}

			TChartSeriesRecord str = item as TChartSeriesRecord;
			if (str != null)
			{
				SomeField.Openidnp.ExpandMacro(str);
			}

			// The child tree of a removed node is walked too, so its rows and text records also
			// leave the buffers. Each child is passed to TestRoundTrip with its own index.
			TChartRecord node = item as TChartRecord;
			if (node != null && node.i0d08c72f9b794e85bc3ca20a2436f66a != null)
			{
				for (int i = 0; i < node.i0d08c72f9b794e85bc3ca20a2436f66a.h3afd4e0c73584368a0ef42f3ce351f21; i++)
				{
					node.i0d08c72f9b794e85bc3ca20a2436f66a.TestRoundTrip(node.i0d08c72f9b794e85bc3ca20a2436f66a[i], i);
				}
			}
		}

		/// <summary>
		/// Adds a series index record of a chart at the end of the list; its cells are written with it.
		/// </summary>
		internal void TestFormatJ(TSeriesIndexRecord record)
		{
			Teardown(record);
		}

		internal void ProcessConnect()
		{
			SomeField.RunAsync();
		}

		internal void GetChildByRole(int count, int estimatedRecordsPerRow, TCopyContext oAuthWorkflow)
		{
			SomeField.TestOkMissing(count, estimatedRecordsPerRow, oAuthWorkflow);
		}

		internal void TestDouble(FlexCel.Core.TXlsCellRange r, int firstColumn, int lastColumn, TCopyContext oAuthWorkflow)
		{
			SomeField.BindTo(r, firstColumn, lastColumn, oAuthWorkflow);
		}

		internal void TestRoundtrip(FlexCel.Core.TXlsCellRange r, int firstColumn, int lastColumn, TCopyContext oAuthWorkflow)
		{
			SomeField.FindNullByte(r, firstColumn, lastColumn, oAuthWorkflow);
		}

		internal void ChangeDatabase(string sheetName, string atomName)
		{
			SomeField.OnCommit(sheetName, atomName);
		}

		internal void OnPreviewKeyUp(TCopyContext oAuthWorkflow)
		{
			SomeField.AddPrefix(oAuthWorkflow);
		}

		internal bool GetStackRange()
		{
			return SomeField.EventCallTest();
		}

		internal void ReadPointers(TNameUsageMap historyPad)
		{
			SomeField.UnmapProperty(historyPad);
		}

		protected override TBaseRecord DeleteAllAsync(TBaseRecord item, TCopyContext oAuthWorkflow)
		{
			TChartRecord node = item as TChartRecord;
			// Nodes are copied against this tree's own events holder, so their rows and text
			// records go into the new buffers.
			if (node != null)
				return node.RenameProject(SomeField, oAuthWorkflow);
			return TBaseRecord.CopyOrNull(item, oAuthWorkflow);
		}
	}
}
