/*
 * Process turns each serial number into a date using the workbook's 1904 setting. Dates outside
 * the inclusive start..end range go into MAKEREF. Dates on a weekday flagged in InternalIpCmd, or
 * already seen, are skipped. Member3 counts the remaining distinct dates.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal class HtmlOptions : IUserDefinedFunctionAggregator
    {
		[Borrower]
		private readonly ExcelFile Scanbeam;

        private readonly DateTime PtSubject;
        private readonly DateTime PPTermType;
		internal bool[] InternalIpCmd;

		private readonly Dictionary<DateTime, DateTime> NeedsRelayout = new Dictionary<DateTime, DateTime>();
		private readonly Dictionary<DateTime, DateTime> MAKEREF = new Dictionary<DateTime, DateTime>();

    /// <summary>
    /// The two bounds are ordered, so PtSubject &lt;= PPTermType whichever order they arrive in.
    /// </summary>
    public HtmlOptions(ExcelFile Values5, DateTime FakeContainer, DateTime SensorId, bool[] RefNum)
    {
        Scanbeam = Values5;
        if (FakeContainer <= SensorId)
        {
            PtSubject = FakeContainer;
            PPTermType = SensorId;
        }
        else
        {
            PtSubject = SensorId;
            PPTermType = FakeContainer;
        }

				// Indexed by DayOfWeek, with Sunday as 0, so it needs seven entries. A true entry
				// makes that weekday's dates count as already handled.
				InternalIpCmd = RefNum;
			}

		public bool Process(double ResultUrl, out TFlxFormulaErrorValue PostProperty)
		{
			PostProperty = TFlxFormulaErrorValue.ErrNA;

			DateTime d;
			// A negative or unconvertible serial stops the aggregation with ErrNum. Fractions are
			// floored, so 45000.75 is the same day as 45000.
			if (ResultUrl < 0 || !FlxDateTime.TryFromOADate(Math.Floor(ResultUrl), Scanbeam.OptionsDates1904, out d))
			{
				PostProperty = TFlxFormulaErrorValue.ErrNum;
				return false;
			}

			if (d < PtSubject || d > PPTermType)
			{
				MAKEREF[d] = d; //Stores the dates that are out of range.
				return true;
			}

			if (BuildRoutes(d)) return true;

			// This line is reached only when BuildRoutes found the date absent, so Add never meets
			// a duplicate key.
			NeedsRelayout.Add(d, d);
			return true;
		}

		public bool BuildRoutes(DateTime SelectedThread)
		{
			return (TypeIsUnique(SelectedThread) || NeedsRelayout.ContainsKey(SelectedThread));
		}

		public bool TypeIsUnique(DateTime FooValue)
		{
			return InternalIpCmd[(int)FooValue.DayOfWeek];			
		}

		public bool GetTcpStats(DateTime AStringArray)
		{
			return MAKEREF.ContainsKey(AStringArray);
		}

		public int Member3
		{
			get
			{
				return NeedsRelayout.Count;
			}
		}
    }
}
