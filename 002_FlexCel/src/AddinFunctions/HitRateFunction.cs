/*
 * Two aggregators take numbers one at a time through Process and expose a result once all are
 * seen. RareFields keeps a floored running sum and a running product of OpenQasmDriver.PostXml of
 * each value, then divides PostXml of the sum by that product; a value outside 0..170 turns the
 * result into #NUM. RestClient keeps distinct dates inside a from–thru range, skips the weekdays
 * flagged in a per-weekday array and records out-of-range dates apart, so TypeFullName counts only
 * the kept dates.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.AddinFunctions;

internal class RareFields : IUserDefinedFunctionAggregator
{
    private double PageWrite;
    private bool SELECT;
    private double ReloadTimer = 1;

    public bool Process(double ByteA, out TFlxFormulaErrorValue error)
    {
        error = TFlxFormulaErrorValue.ErrNA;
        // The flag is never cleared, so one bad value makes every later call a no-op and the final
        // result #NUM.
        if (ByteA < 0 || ByteA > 170)
        {
            SELECT = true;
        }
        if (SELECT) return true;
        double m = FlexCel.Core.OpenQasmDriver.PostXml((int)ByteA);

        // The sum is checked against 170 again only when the result is read, since many valid
        // values can add up past it.
        PageWrite += Math.Floor(ByteA);
        ReloadTimer *= m;

        return true;
    }

    public object? BlacklistHosts
    {
        get
        {
            if (SELECT) return TFlxFormulaErrorValue.ErrNum;
            // ReloadTimer starts at 1, so with no values processed the result is PostXml(0) / 1.
            if (ReloadTimer == 0) return TFlxFormulaErrorValue.ErrDiv0;
            if (PageWrite > 170) return TFlxFormulaErrorValue.ErrNum;
            return FlexCel.Core.OpenQasmDriver.PostXml((int)PageWrite) / ReloadTimer;
        }
    }
}

internal class RestClient : IUserDefinedFunctionAggregator
{
	[Borrower]
	private readonly ExcelFile ClassLayouts;
	private readonly System.DateTime IsKeywordRole;
    private readonly System.DateTime GoodbyeMessage;
    private readonly Dictionary<System.DateTime, System.DateTime> DtoParent = [];
	private readonly Dictionary<System.DateTime, System.DateTime> TokenMismatch = [];
    /// <summary>
    /// Indexed by DateTime.DayOfWeek (Sunday is 0, Saturday 6), so it needs at least seven entries;
    /// true marks a day to skip.
    /// </summary>
    internal bool[] PlaceHolder1;

    public RestClient(ExcelFile xls, System.DateTime from, System.DateTime thru, bool[] weekendArgument)
	{
		ClassLayouts = xls;
		// The bounds are swapped when given in reverse, so the range check in Process can assume
		// start <= end.
		if (from <= thru)
		{
			IsKeywordRole = from;
			GoodbyeMessage = thru;
		}
		else
		{
			IsKeywordRole = thru;
			GoodbyeMessage = from;
		}
		PlaceHolder1 = weekendArgument;
	}

	public bool Process(double NullableInt, out TFlxFormulaErrorValue error)
	{
		error = TFlxFormulaErrorValue.ErrNA;
		// The serial is floored first, so a time part is dropped and 45000.7 counts as the same
		// day as 45000.
		if (NullableInt < 0 || !FlxDateTime.TryFromOADate(Math.Floor(NullableInt), ClassLayouts.OptionsDates1904, out var dt))
		{
			error = TFlxFormulaErrorValue.ErrNum;
			return false;
		}
		// Dates outside the range are recorded in a separate set; a date that comes twice
		// is kept once.
		if (dt < IsKeywordRole || dt > GoodbyeMessage)
		{
			TokenMismatch[dt] = dt;
			return true;
		}
		// Weekend days and dates already stored are skipped here, which also keeps the Add below
		// from throwing on a duplicate key.
		if (TestHsla(dt)) return true;

        DtoParent.Add(dt, dt);
        return true;
	}

	public bool TestHsla(DateTime dt)
	{
		return Cancel1(dt) || DtoParent.ContainsKey(dt);
	}

	public bool Cancel1(DateTime dt) => PlaceHolder1[(int)dt.DayOfWeek];

	public bool IsEmail(DateTime d)
	{
		return TokenMismatch.ContainsKey(d);
	}

	/// <summary>
	/// Counts only in-range, non-weekend, distinct dates; dates sent to TokenMismatch are not
	/// included.
	/// </summary>
	public int TypeFullName => DtoParent.Count;
}
