/*
 * Creates the report's internal data tables by their type names through reflection. Each test
 * wraps a one-column DataTable of names as the source and reads the state from its first record up
 * to Eof, which checks how many records a table keeps or pads to. Each state is made with
 * CreateState over no master links and disposed after use. Several tests read the same state twice
 * to check that a second pass starts over from the first record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using FlexCel.Report;
using Xunit;

namespace FlexCel.Tests.Report
{
	/// <summary>
	/// The tables that the config sheet's Top and AtLeast make over another table (internal, so they are created by
	/// their names, as the report does).
	/// </summary>
	[Collection("GlobalSettings")]
	public class ConfigTableTests
	{
		/// <summary>
		/// An empty array of master links, so CreateState filters no table by a master record.
		/// </summary>
		private static readonly TMasterDetailLink[] NoMasters = new TMasterDetailLink[0];

		private static VirtualDataTable Create(string typeName, params object[] args)
		{
			Type t = typeof(VirtualDataTable).Assembly.GetType("FlexCel.Report." + typeName, true);
			// NonPublic is included because the constructors are internal; args must match one
			// constructor's parameters in count and type, or CreateInstance throws.
			return (VirtualDataTable)Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
		}

		private static VirtualDataTable Names(params string[] names)
		{
			var table = new DataTable("Names");
			table.Columns.Add("Name", typeof(string));
			foreach (string name in names) table.Rows.Add(name);
			return Create("ArraySeq", "Names", null, table, false);
		}

		/// <summary>
		/// Reads the first column of every record, moving through the state as a band does.
		/// </summary>
		private static string ReadAll(VirtualDataTableState state)
		{
			var first = typeof(VirtualDataTableState).GetMethod("GetChangesTo", BindingFlags.NonPublic | BindingFlags.Instance);
			var next = typeof(VirtualDataTableState).GetMethod("AddGotoOrigin", BindingFlags.NonPublic | BindingFlags.Instance);
			var values = new List<string>();
			// GetChangesTo is invoked once before the loop and AddGotoOrigin after each value is
			// read, until Eof; a second ReadAll on the same state starts again with GetChangesTo.
			first.Invoke(state, null);
			while (!state.Eof())
			{
				// Convert.ToString turns a null value into an empty string, so a record padded
				// with null reads as nothing between two commas.
				values.Add(Convert.ToString(state.GetValue(0)));
				next.Invoke(state, null);
			}
			return string.Join(",", values);
		}

		[Fact]
		public void TopReadsTheFirstRecordsInOrder()
		{
			VirtualDataTable source = Names("Ann", "Bob", "Cid", "Dan");
			VirtualDataTable top = Create("AppBarButton", "Top", source, source, 3);
			using (VirtualDataTableState state = top.CreateState(string.Empty, NoMasters, null))
			{
				Assert.Equal(3, state.RowCount);
				Assert.Equal("Ann,Bob,Cid", ReadAll(state));
				// GetValue with a row reads that record directly, counting from 0: row 1 of Ann,
				// Bob, Cid, Dan is Bob.
				Assert.Equal("Bob", state.GetValue(1, 0));
			}
		}

		[Fact]
		public void TopRowsStateRewindsItsSourceWhenReadAgain()
		{
			VirtualDataTable source = Names("Ann", "Bob", "Cid");
			VirtualDataTable top = Create("TTopRowsDataTable", "Top", source, source, 2);
			using (VirtualDataTableState state = top.CreateState(string.Empty, NoMasters, null))
			{
				Assert.Equal("Ann,Bob", ReadAll(state));
				Assert.Equal("Ann,Bob", ReadAll(state));
			}
		}

		[Fact]
		public void PaddedStateReadsEachSourceRecordOnEveryPass()
		{
			VirtualDataTable source = Names("Ann", "Bob", "Cid");
			Type t = typeof(VirtualDataTable).Assembly.GetType("FlexCel.Report.TPaddedDataTableState", true);
			// Three names with 4 and "-" read as the three names followed by one "-".
			object[] args = { source, 4, 1, "-", source.CreateState(string.Empty, NoMasters, null) };
			using (var state = (VirtualDataTableState)Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null))
			{
				Assert.Equal("Ann,Bob,Cid,-", ReadAll(state));
				Assert.Equal("Ann,Bob,Cid,-", ReadAll(state));
			}
			using (VirtualDataTableState state = Create("BaseModel", "Pad", source, source, 4, "-").CreateState(string.Empty, NoMasters, null))
			{
				Assert.Equal("Ann,Bob,Cid,-", ReadAll(state));
				Assert.Equal("Ann,Bob,Cid,-", ReadAll(state));
			}
		}

		[Fact]
		public void RecordsAreReadInOrderThenPaddedToTheMinimum()
		{
			VirtualDataTable source = Names("Ann", "Bob");
			VirtualDataTable atLeast = Create("Concrete", "AtLeast", source, source, 5, 1, "-");
			using (VirtualDataTableState state = atLeast.CreateState(string.Empty, NoMasters, null))
			{
				Assert.Equal(5, state.RowCount);
				Assert.Equal("Ann,Bob,-,-,-", ReadAll(state));
			}
		}

		[Fact]
		public void RecordCountIsRoundedUpToTheMultiple()
		{
			VirtualDataTable source = Names("Ann", "Bob", "Cid", "Dan", "Eve", "Fay", "Gus");
			// Seven records with 2 and 3 give 9 rows, the next multiple of 3 at or above 7; the
			// null padding reads as the two empty values at the end.
			VirtualDataTable atLeast = Create("Concrete", "AtLeast", source, source, 2, 3, null);
			using (VirtualDataTableState state = atLeast.CreateState(string.Empty, NoMasters, null))
			{
				Assert.Equal(9, state.RowCount);
				Assert.Equal("Ann,Bob,Cid,Dan,Eve,Fay,Gus,,", ReadAll(state));
			}
		}
	}
}
