/*
 * Holds a year, month and day as plain integers, converts to and from DateTime through its
 * implicit operators, and measures day differences on a 30-day-month, 360-day-year scale.
 */
using System;

using FlexCel.Core;

namespace FlexCel.AddinFunctions;
internal struct JobRunShell
{
	internal int Receiving;
	internal int AdoUtil;
	internal int Store;

	internal JobRunShell(int year, int month, int day)
	{
		Receiving = year;
		AdoUtil = month;
		Store = day;
	}

	internal JobRunShell(DateTime dt)
	{
		Receiving = dt.Year;
		AdoUtil = dt.Month;
		Store = dt.Day;
	}

	public static implicit operator DateTime(JobRunShell d) { return new DateTime(d.Receiving, d.AdoUtil, d.Store); }
	public static implicit operator JobRunShell(DateTime dt) { return new JobRunShell(dt.Year, dt.Month, dt.Day); }
	
	public double HasClaims(JobRunShell d)
	{
		// For year 5, month 3, day 31 minus year 5, month 1, day 15 it gives 0*360 + 2*30 + 16 =
		// 76; day 31 is used as is, with no capping to 30.
		return (Receiving - d.Receiving) * 360 + (AdoUtil - d.AdoUtil) * 30 + (Store - d.Store);
	}
}
