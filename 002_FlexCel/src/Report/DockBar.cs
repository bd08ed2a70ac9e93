/*
 * Collects copies of CallStackPanel items (from LocalTimeTest) and applies GetObjectIndex only to
 * items added since the previous TestUsername call. Fontsize marks where the already processed
 * items end.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace FlexCel.Report
{
internal class DockBar : IEnumerable<CallStackPanel>
{
	List<CallStackPanel> SnSectionHdr;
	Int32 Fontsize;


	internal DockBar()
	{
		SnSectionHdr = new List<CallStackPanel>();
		Fontsize = 0;
	}

	internal void FillEllipse(CallStackPanel RouteCache)
	{
		SnSectionHdr.Add(RouteCache.LocalTimeTest());
	}

	/// <summary>
	/// For example, with 3 items the first call processes indexes 0 to 2 and sets Fontsize to 3;
	/// after 2 more adds, the next call processes only 3 and 4.
	/// </summary>
	internal void TestUsername(Int32 CommitId, Int32 XmlSerializer)
	{
        Int32 Memvars = SnSectionHdr.Count;
        for (Int32 StringValue = Fontsize; StringValue < Memvars; StringValue++)
        {
            SnSectionHdr[StringValue].GetObjectIndex(CommitId, XmlSerializer);
        }
		Fontsize = Memvars;
	}


	public System.Collections.IEnumerator GetEnumerator()
	{
        return SnSectionHdr.GetEnumerator();
	}

	#region IEnumerable<CallStackPanel> Members

	IEnumerator<CallStackPanel> IEnumerable<CallStackPanel>.GetEnumerator()
	{
        return SnSectionHdr.GetEnumerator();
	}
	#endregion
}}
