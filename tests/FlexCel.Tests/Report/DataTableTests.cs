/*
 * Tests the report table built over System.Data tables. Each test builds a small DataSet, wraps
 * its tables by reflection, and checks relations, filtered copies, distinct tables, joins and
 * lookups. Master-detail tests create a state on the master table. They move it to each record
 * with the same non-public calls in MoveTo, then call MoveMasterRecord on the detail state before
 * reading its rows. The class is in the GlobalSettings collection, so its tests do not run in
 * parallel with other tests of that collection. This matters because one test changes the static
 * FlexCelReport.UseLegacyLookup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FlexCel.Report;
using Xunit;

namespace FlexCel.Tests.Report
{
	/// <summary>
	/// The report's table over a DataTable (internal, so it is created by its name, as the report's AddTable does).
	/// </summary>
	[Collection("GlobalSettings")]
	public class DataTableTests
	{
		/// <summary>
		/// Empty master links, passed by every state that has no master.
		/// </summary>
		private static readonly TMasterDetailLink[] NoMasters = new TMasterDetailLink[0];

		private static VirtualDataTable Wrap(DataTable table)
		{
			// Passing true makes GetType throw if the type is absent, rather than return null.
			Type t = typeof(VirtualDataTable).Assembly.GetType("FlexCel.Report.ArraySeq", true);
			// Activator matches a constructor to these four arguments: the table name, null, the
			// DataTable itself and false.
			return (VirtualDataTable)Activator.CreateInstance(t, table.TableName, null, table, false);
		}

		/// <summary>
		/// Orders holds Bob, " ann" and "ANN ", so two names differ only by case and spaces. Lines
		/// holds two rows for order 3, one for order 1 and none for order 2, out of Id order.
		/// </summary>
		private static DataSet Data()
		{
			var ds = new DataSet();
			DataTable orders = ds.Tables.Add("Orders");
			orders.Columns.Add("Id", typeof(int));
			orders.Columns.Add("Customer", typeof(string));
			orders.Rows.Add(1, "Bob");
			orders.Rows.Add(2, " ann");
			orders.Rows.Add(3, "ANN ");

			DataTable lines = ds.Tables.Add("Lines");
			lines.Columns.Add("OrderId", typeof(int));
			lines.Columns.Add("What", typeof(string));
			lines.Rows.Add(3, "x");
			lines.Rows.Add(1, "y");
			lines.Rows.Add(3, "z");
			// GetRelationWith finds this DataSet relation; without it the master-detail tests have
			// no relation to link.
			ds.Relations.Add(orders.Columns["Id"], lines.Columns["OrderId"]);
			return ds;
		}

		private static string Column(VirtualDataTableState state, int column)
		{
			var values = new List<string>();
			// Convert.ToString turns null and DBNull into empty text, so a missing value shows as
			// nothing between commas, and an empty state gives an empty string.
			for (int row = 0; row < state.RowCount; row++) values.Add(Convert.ToString(state.GetValue(row, column)));
			return string.Join(",", values);
		}

		private static void MoveTo(VirtualDataTableState state, int row)
		{
			// Both methods are reached by reflection; GetMethod returns null for a missing name,
			// and the Invoke calls below would then throw.
			var first = typeof(VirtualDataTableState).GetMethod("GetChangesTo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			var next = typeof(VirtualDataTableState).GetMethod("AddGotoOrigin", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			first.Invoke(state, null);
			// GetChangesTo once, then AddGotoOrigin once per record to pass over, so a row of 0
			// makes only the first call.
			for (int i = 0; i < row; i++) next.Invoke(state, null);
		}

		[Fact]
		public void RelationOfTheDataSetGivesEachMasterItsDetailRows()
		{
			DataSet ds = Data();
			VirtualDataTable orders = Wrap(ds.Tables["Orders"]);
			// The detail is a filtered copy, and "What <> 'q'" keeps all three lines, so only the
			// relation's survival through FilterData is under test.
			VirtualDataTable lines = Wrap(ds.Tables["Lines"]).FilterData("SomeLines", "What <> 'q'");

			TRelation relation = orders.GetRelationWith(lines);
			Assert.Equal(new[] { orders.GetColumn("Id") }, relation.ParentColumns);

			VirtualDataTableState master = orders.CreateState("", NoMasters, null);
			// The link takes the master state, the parent column index, and the child column as a
			// name, converted from its index by GetColumnName.
			var links = new[] { new TMasterDetailLink(master, relation.ParentColumns[0], lines.GetColumnName(relation.ChildColumns[0])) };
			// Sorting by What descending puts z before x for order 3.
			VirtualDataTableState detail = lines.CreateState("What DESC", links, null);

			var perMaster = new List<string>();
			for (int i = 0; i < master.RowCount; i++)
			{
				MoveTo(master, i);
				detail.MoveMasterRecord(links, null);
				perMaster.Add(Column(detail, lines.GetColumn("What")) + "/" + detail.FilteredRowCount(links));
			}
			// Order 1 has y (1 row), order 2 none (0), and order 3 has z and x (2);
			// FilteredRowCount agrees with the rows read.
			Assert.Equal("y/1|/0|z,x/2", string.Join("|", perMaster));
		}

		[Fact]
		public void FilteredRowCountOfATableWithoutMastersIsItsRowCount()
		{
			VirtualDataTableState state = Wrap(Data().Tables["Orders"]).CreateState("", NoMasters, null);
			Assert.Equal(3, state.FilteredRowCount(NoMasters));
		}

		[Fact]
		public void AFilteredCopyFilteredAgainWithNoFilterKeepsTheRelationsOfTheDataSet()
		{
			DataSet ds = Data();
			// Id > 1, then an empty filter over that copy; the relation to Lines must still be
			// found through the source DataSet.
			VirtualDataTable orders = Wrap(ds.Tables["Orders"]).FilterData("Big", "Id > 1").FilterData("AllBig", "");
			TRelation relation = orders.GetRelationWith(Wrap(ds.Tables["Lines"]));
			Assert.NotNull(relation);
			Assert.Equal(new[] { orders.GetColumn("Id") }, relation.ParentColumns);
		}

		[Fact]
		public void DistinctIgnoresCaseAndSpacesUnlessTheTableIsCaseSensitive()
		{
			DataTable orders = Data().Tables["Orders"];
			VirtualDataTable table = Wrap(orders);
			// Distinct over column 1, Customer, merges " ann" and "ANN ", leaving Bob and one Ann:
			// 2 rows.
			Assert.Equal(2, table.GetDistinct("D", new[] { 1 }).CreateState("", NoMasters, null).RowCount);

			orders.DataSet.CaseSensitive = true;
			// The table is wrapped again after CaseSensitive is set, and now all 3 names stay
			// apart.
			Assert.Equal(3, Wrap(orders).GetDistinct("D", new[] { 1 }).CreateState("", NoMasters, null).RowCount);
		}

		[Fact]
		public void DistinctOverAColumnHoldingNullsKeepsOneNullRow()
		{
			DataTable orders = Data().Tables["Orders"];
			orders.Rows.Add(4, DBNull.Value);
			orders.Rows.Add(5, DBNull.Value);
			// Bob, Ann, and the two null rows kept as one give 3.
			Assert.Equal(3, Wrap(orders).GetDistinct("D", new[] { 1 }).CreateState("", NoMasters, null).RowCount);
		}

		[Fact]
		public void AJoinOfDetailTablesIsAsLongAsItsLongestTableForEachMaster()
		{
			DataSet ds = Data();
			VirtualDataTable orders = Wrap(ds.Tables["Orders"]);
			VirtualDataTable lines = Wrap(ds.Tables["Lines"]);
			Type t = typeof(VirtualDataTable).Assembly.GetType("FlexCel.Report.MongoUtils", true);
			// The constructor is given the name "Join", null, and an array holding only the Lines
			// table.
			var join = (VirtualDataTable)Activator.CreateInstance(t, "Join", null, new[] { lines });

			TRelation relation = orders.GetRelationWith(lines);
			VirtualDataTableState master = orders.CreateState("", NoMasters, null);
			var links = new[] { new TMasterDetailLink(master, relation.ParentColumns[0], lines.GetColumnName(relation.ChildColumns[0])) };
			VirtualDataTableState detail = join.CreateState("", links, null);

			var counts = new List<int>();
			for (int i = 0; i < master.RowCount; i++)
			{
				MoveTo(master, i);
				detail.MoveMasterRecord(links, null);
				counts.Add(detail.RowCount);
			}
			// One line for order 1, none for order 2 and two for order 3, the lengths of its only
			// table.
			Assert.Equal(new[] { 1, 0, 2 }, counts);
		}

		[Fact]
		public void DistinctOnAComputedColumnKeepsItsValues()
		{
			var orders = new DataTable("Orders");
			orders.Columns.Add("Id", typeof(int));
			// Twice is a DataTable expression column, so ids 3, 1, 2, 1 give 6, 2, 4, 2.
			orders.Columns.Add("Twice", typeof(int), "Id * 2");
			foreach (int id in new[] { 3, 1, 2, 1 }) orders.Rows.Add(id);
			VirtualDataTable table = Wrap(orders);

			VirtualDataTable distinct = table.GetDistinct("D", new[] { table.GetColumn("Twice") });
			// The duplicate 2 is dropped, and the expected text lists the three values ascending.
			Assert.Equal("2,4,6", Column(distinct.CreateState("", NoMasters, null), distinct.GetColumn("Twice")));
		}

		[Fact]
		public void LegacyLookupFindsWhatTheCacheFinds()
		{
			VirtualDataTable orders = Wrap(Data().Tables["Orders"]);
			int customer = orders.GetColumn("Customer");
			try
			{
				// The same lookups run first with the cache and then with legacy lookup; Id 9
				// matches no row, so both give null.
				foreach (bool legacy in new[] { false, true })
				{
					FlexCelReport.UseLegacyLookup = legacy;
					Assert.Equal("Bob", orders.Lookup(customer, "Id", new object[] { 1 }));
					Assert.Null(orders.Lookup(customer, "Id", new object[] { 9 }));
				}
			}
			finally
			{
				// Reset in finally, so a failing assert cannot leave legacy lookup on for later
				// tests.
				FlexCelReport.UseLegacyLookup = false;
			}
		}
	}
}
