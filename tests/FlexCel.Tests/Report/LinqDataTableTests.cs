/*
 * Tests the LINQ report table over in-memory lists of plain classes. It covers filter and sort
 * expressions, nested properties, list properties as details, key-field relations, splits,
 * distinct and lookup. ListTable is the subclass these tests need. Any table the base creates
 * through CreateNewDataTable comes back as a ListTable, and CreateState builds a
 * TLinqDataTableState from the table's data, fields and filters. Master-detail tests move the
 * master state with MoveTo and call MoveMasterRecord on the detail before reading it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Report;
using Xunit;

namespace FlexCel.Tests.Report
{
	public class Item
	{
		public string Name { get; set; }
		/// <summary>
		/// Price is the sort key of the items detail.
		/// </summary>
		public double Price { get; set; }
	}

	public class Address
	{
		public string City { get; set; }
	}

	public class Order
	{
		public int Id { get; set; }
		public string Customer { get; set; }
		/// <summary>
		/// Ship is null for one order, to test a null step in "Ship.City".
		/// </summary>
		public Address Ship { get; set; }
		/// <summary>
		/// A list property, readable as a detail table; it is null for one order.
		/// </summary>
		public List<Item> Items { get; set; }
	}

	/// <summary>
	/// Line has no list tying it to Order, so it relates only through OrderId, named in a link.
	/// </summary>
	public class Line
	{
		public int OrderId { get; set; }
		public string What { get; set; }
	}

	/// <summary>
	/// The smallest table a user writes over a list: it says which class its copies and states are.
	/// </summary>
	internal class ListTable<T> : TLinqDataTable<T>
	{
		/// <summary>
		/// The list is wrapped with AsQueryable, and no creating table is given.
		/// </summary>
		public ListTable(string name, IEnumerable<T> data) : base(name, null, data.AsQueryable()) { }

		private ListTable(string name, VirtualDataTable createdBy, IQueryable<T> data, TLinqDataTable<T> parent, string[] filters)
			: base(name, createdBy, data, parent, filters) { }

		/// <summary>
		/// The base makes its new tables through this method, so handing back a ListTable keeps
		/// them of this class, with this class's states.
		/// </summary>
		protected override VirtualDataTable CreateNewDataTable(string name, VirtualDataTable createdBy, IQueryable<T> data, TLinqDataTable<T> parent, string[] filters)
		{
			return new ListTable<T>(name, createdBy, data, parent, filters);
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			// Each state gets this table's Data, Fields and Filters, together with the sort, links
			// and split asked for.
			return new TLinqDataTableState<T>(this, Data, Fields, Filters, sort, masterDetailLinks, splitLink);
		}
	}

	public class LinqDataTableTests
	{
		private static readonly TMasterDetailLink[] NoMasters = new TMasterDetailLink[0];

		private static List<Order> Orders()
		{
			// Order 1 has items a (3) and b (9), order 2 has null Ship and Items, and order 3 has
			// item c (7).
			return new List<Order>
			{
				new Order { Id = 1, Customer = "Bob", Ship = new Address { City = "Rome" }, Items = new List<Item> { new Item { Name = "a", Price = 3 }, new Item { Name = "b", Price = 9 } } },
				new Order { Id = 2, Customer = "Ann", Ship = null, Items = null },
				new Order { Id = 3, Customer = "Cid", Ship = new Address { City = "Oslo" }, Items = new List<Item> { new Item { Name = "c", Price = 7 } } },
			};
		}

		private static string Column(VirtualDataTableState state, int column)
		{
			var values = new List<string>();
			for (int row = 0; row < state.RowCount; row++) values.Add(Convert.ToString(state.GetValue(row, column)));
			return string.Join(",", values);
		}

		[Fact]
		public void FilterKeepsTheRecordsThatMeetIt()
		{
			var orders = new ListTable<Order>("Orders", Orders());
			// Id > 1 leaves orders 2 and 3, and Customer <> 'Ann' drops order 2, leaving Cid.
			var filtered = orders.FilterData("Big", "Id > 1 AND Customer <> 'Ann'");

			Assert.Equal("Cid", Column(filtered.CreateState("", NoMasters, null), orders.GetColumn("Customer")));
			// A field the class lacks makes FilterData itself throw.
			Assert.ThrowsAny<Exception>(() => orders.FilterData("Bad", "Nothing = 1"));
		}

		[Fact]
		public void SortReadsTheDirectionAfterTheColumn()
		{
			var orders = new ListTable<Order>("Orders", Orders());

			// The column is asked for as "customer", so the name lookup ignores case; descending
			// order gives Cid, Bob, Ann.
			Assert.Equal("Cid,Bob,Ann", Column(orders.CreateState("Customer DESC", NoMasters, null), orders.GetColumn("customer")));
		}

		[Fact]
		public void NestedFieldWithANullStepIsNull()
		{
			var orders = new ListTable<Order>("Orders", Orders());

			// Order 2's null Ship makes its City read as empty rather than throw.
			Assert.Equal("Rome,,Oslo", Column(orders.CreateState("", NoMasters, null), orders.GetColumn("Ship.City")));
		}

		[Fact]
		public void ListPropertyIsADetailFilledFromEachMasterRecord()
		{
			var orders = new ListTable<Order>("Orders", Orders());
			VirtualDataTable items = orders.GetDetail("Items", null);
			Assert.NotNull(orders.GetRelationWith(items));
			// A string property is not a detail, so GetDetail returns null.
			Assert.Null(orders.GetDetail("Customer", null));

			VirtualDataTableState master = orders.CreateState("", NoMasters, null);
			// No child column name is given; the detail rows come from each master record's Items,
			// as the asserts show.
			var links = new[] { new TMasterDetailLink(master, 0, null) };
			VirtualDataTableState detail = items.CreateState("Price DESC", links, null);

			var perMaster = new List<string>();
			for (int i = 0; i < master.RowCount; i++)
			{
				MoveTo(master, i);
				detail.MoveMasterRecord(links, null);
				perMaster.Add(Column(detail, items.GetColumn("Name")));
			}
			// Order 1's items by Price descending are b (9) then a (3), order 2's null list gives
			// none, and order 3 gives c.
			Assert.Equal("b,a||c", string.Join("|", perMaster));
		}

		[Fact]
		public void KeyFieldsRelateADetailTable()
		{
			var orders = new ListTable<Order>("Orders", Orders());
			var lines = new ListTable<Line>("Lines", new[] { new Line { OrderId = 3, What = "x" }, new Line { OrderId = 1, What = "y" }, new Line { OrderId = 3, What = "z" } });

			VirtualDataTableState master = orders.CreateState("", NoMasters, null);
			// The master's Id column is linked to the Lines field OrderId by name.
			var links = new[] { new TMasterDetailLink(master, orders.GetColumn("Id"), "OrderId") };
			VirtualDataTableState detail = lines.CreateState("", links, null);

			var perMaster = new List<string>();
			for (int i = 0; i < master.RowCount; i++)
			{
				MoveTo(master, i);
				detail.MoveMasterRecord(links, null);
				perMaster.Add(Column(detail, lines.GetColumn("What")) + "/" + detail.FilteredRowCount(links));
			}
			// With no sort, order 3 keeps list order x then z.
			Assert.Equal("y/1|/0|x,z/2", string.Join("|", perMaster));
		}

		[Fact]
		public void SplitShowsTheBlockOfTheSplitRecord()
		{
			var orders = new ListTable<Order>("Orders", Orders());
			VirtualDataTableState splitMaster = orders.CreateState("", NoMasters, null);
			// The split link cuts the orders into blocks of 2 records.
			var split = new TSplitLink(splitMaster, 2);
			VirtualDataTableState detail = orders.CreateState("", NoMasters, split);

			// Record 1 of the split master falls in the second block, which holds only the third
			// order, Cid.
			MoveTo(splitMaster, 1);
			detail.MoveMasterRecord(NoMasters, split);

			Assert.Equal("Cid", Column(detail, orders.GetColumn("Customer")));
		}

		[Fact]
		public void DistinctKeepsTheFirstRecordOfEachKey()
		{
			var lines = new ListTable<Line>("Lines", new[] { new Line { OrderId = 3, What = "x" }, new Line { OrderId = 3, What = "q" }, new Line { OrderId = 1, What = "z" } });
			VirtualDataTable distinct = lines.GetDistinct("D", new[] { lines.GetColumn("OrderId") });

			// Order 3's first record x is kept and q dropped; order 1 gives z, and first-seen
			// order is kept.
			Assert.Equal("x,z", Column(distinct.CreateState("", NoMasters, null), lines.GetColumn("What")));
		}

		[Fact]
		public void LookupFindsTheRecordOfTheKeys()
		{
			var orders = new ListTable<Order>("Orders", Orders());
			int customer = orders.GetColumn("Customer");

			// Id 3 gives that order's Customer, Cid; Id 9 matches nothing and gives null.
			Assert.Equal("Cid", orders.Lookup(customer, "Id", new object[] { 3 }));
			Assert.Null(orders.Lookup(customer, "Id", new object[] { 9 }));
		}

		/// <summary>
		/// The report moves a state with its own methods; a test reaches a record through GetValue(row, ...)
		/// and moves the master with the record walk the report uses.
		/// </summary>
		private static void MoveTo(VirtualDataTableState state, int row)
		{
			// GetMethod returns null for a missing name, and Invoke on it then throws.
			var first = typeof(VirtualDataTableState).GetMethod("GetChangesTo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			var next = typeof(VirtualDataTableState).GetMethod("AddGotoOrigin", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			first.Invoke(state, null);
			for (int i = 0; i < row; i++) next.Invoke(state, null);
		}
	}
}
