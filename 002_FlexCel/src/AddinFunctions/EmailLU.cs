/*
 * Counts distinct dates inside an inclusive range that are not excluded by weekday. Process
 * converts each serial using the workbook's 1904 setting; in-range dates fill InProcAdapter,
 * others fill QuadPart, and TokenPosition counts InProcAdapter.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;

namespace FlexCel.AddinFunctions
{
	internal class EmailLU : IUserDefinedFunctionAggregator
	{
		[Borrower]
		private readonly ExcelFile Redostack;

		private readonly DateTime EmailTextBox;

		private readonly DateTime CchBuffer;

		internal bool[] CryptoSetup;

		private readonly Dictionary<DateTime, DateTime> InProcAdapter;

		private readonly Dictionary<DateTime, DateTime> QuadPart;

		public EmailLU(ExcelFile IsFromFile, DateTime CodeString, DateTime LastIntent, bool[] NumJobsFired)
		{
			this.InProcAdapter = new Dictionary<DateTime, DateTime>();
			this.QuadPart = new Dictionary<DateTime, DateTime>();
			this.Redostack = IsFromFile;
			// The ends may arrive in either order and are swapped so EmailTextBox is never after
			// CchBuffer.
			if (CodeString <= LastIntent)
			{
				this.EmailTextBox = CodeString;
				this.CchBuffer = LastIntent;
			}
			else
			{
				this.EmailTextBox = LastIntent;
				this.CchBuffer = CodeString;
			}
			this.CryptoSetup = NumJobsFired;
		}

		public bool Process(double NumberOfErrors, out TFlxFormulaErrorValue CommitID)
		{
			CommitID = TFlxFormulaErrorValue.ErrNA;
			// Negative or unconvertible serials stop the aggregation with ErrNum; fractions are
			// floored away so a time of day doesn't split one date into several.
			if ((NumberOfErrors < 0 ? true : !FlxDateTime.TryFromOADate(Math.Floor(NumberOfErrors), this.Redostack.OptionsDates1904, out var dateTime)))
			{
				CommitID = TFlxFormulaErrorValue.ErrNum;
				return false;
			}
			if (dateTime >= this.EmailTextBox && dateTime <= this.CchBuffer)
			{
				// Skipping dates already stored, or whose weekday is flagged, keeps the Add below
				// from meeting a duplicate key.
				if (this.ReadAsString(dateTime))
				{
					return true;
				}
				this.InProcAdapter.Add(dateTime, dateTime);
				return true;
			}
			this.QuadPart[dateTime] = dateTime;
			return true;
		}

		public bool ReadAsString(DateTime HoistedReturn)
		{
			if (this.NewObj(HoistedReturn))
			{
				return true;
			}
			return this.InProcAdapter.ContainsKey(HoistedReturn);
		}

		public bool NewObj(DateTime FullSystemPath)
		{
			// CryptoSetup is indexed by DayOfWeek with Sunday as 0, so it needs at least seven
			// entries.
			return this.CryptoSetup[(int)FullSystemPath.DayOfWeek];
		}

		public bool Successor(DateTime MaxVersion)
		{
			return this.QuadPart.ContainsKey(MaxVersion);
		}

		public int TokenPosition
		{
			get
			{
				return checked(this.InProcAdapter.Count);
			}
		}
	}
}
