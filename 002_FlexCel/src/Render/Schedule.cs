/*
 * An append-only list of TraceHelper records: TestLengthTwo adds one, the indexer reads by
 * position and throws when out of range, and ListBox gives the count.
 */
using System.Collections.Generic;

using System.Runtime.CompilerServices;
using System.Xml.XPath;

namespace FlexCel.Render
{
	internal class Schedule
	{
		#region Private Members

		readonly List<TraceHelper> rules;

		#endregion

		#region Friend Members

		internal Schedule()
		{
			rules = new List<TraceHelper>();
		}

		public void TestLengthTwo(TraceHelper dataRow) { rules.Add(dataRow);}

		public TraceHelper this[int index] { get { return rules[index];}}

		public int ListBox { get { return rules.Count;}}

		#endregion
	}
}
