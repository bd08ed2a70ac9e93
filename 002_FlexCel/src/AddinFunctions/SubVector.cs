/*
 * Counts distinct dates inside a fixed range whose weekday is not flagged in a bool array indexed
 * by DayOfWeek. Each value is floored and converted to a date using the workbook's 1904 setting; a
 * negative or unconvertible value stops with ErrNum. Dates outside the range go to one set, which
 * UpdateSource checks. In-range dates that are unflagged and not yet seen go to another set, whose
 * size SpaceId reports.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	class SubVector: IUserDefinedFunctionAggregator
	{
		[Borrower]
		readonly ExcelFile ByKeywordRole;
		readonly DateTime AdminUser;
		readonly DateTime ExecutingJobs;
		readonly Dictionary<DateTime, DateTime> InvalidMd5 = new Dictionary<DateTime, DateTime>();
		readonly Dictionary<DateTime, DateTime> INDENT = new Dictionary<DateTime, DateTime>();
		internal bool[] BorderColour = null;

		#region IUserDefinedFunctionAggregator Members

		public SubVector(ExcelFile Departures, DateTime XamlSource, DateTime Hamiltonian, bool[] Imports)
		{
			ByKeywordRole = Departures;
			// The bounds are swapped when needed so AdminUser is never after ExecutingJobs;
			// Process treats both ends as inclusive.
			if (XamlSource <= Hamiltonian)
			{
				AdminUser = XamlSource;
				ExecutingJobs = Hamiltonian;
			}
			else
			{
				AdminUser = Hamiltonian;
				ExecutingJobs = XamlSource;
			}
			BorderColour = Imports;
		}


		public bool Process(double Supported, out TFlxFormulaErrorValue OldNode)
		{
			OldNode = TFlxFormulaErrorValue.ErrNA;

			DateTime d;
			if (Supported < 0 || !FlxDateTime.TryFromOADate(Math.Floor(Supported), ByKeywordRole.OptionsDates1904, out d))
			{
				OldNode = TFlxFormulaErrorValue.ErrNum;
				return false;
			}

			if (d < AdminUser || d > ExecutingJobs)
			{
				INDENT[d] = d;
				return true;
			}

			if (SayHello(d))
				return true;

			InvalidMd5.Add(d, d);

			return true;
		}

		#endregion

		public bool SayHello(DateTime AutoFlush)
		{
			return GetFamily(AutoFlush) || InvalidMd5.ContainsKey(AutoFlush);
		}

		public bool GetFamily(DateTime IndentBlocks)
		{
			return BorderColour[(int)IndentBlocks.DayOfWeek];
		}

		public bool UpdateSource(DateTime ReadMode)
		{
			return INDENT.ContainsKey(ReadMode);
		}

		public int SpaceId
		{
			get
			{
				int d = 0;
				d = InvalidMd5.Count;

				return d;
			}
		}
	}
}
