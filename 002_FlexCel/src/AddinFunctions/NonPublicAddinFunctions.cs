/*
 * Aggregators that take numbers one at a time through Process and expose a result afterwards.
 * XmlDocLoader and LeafMFunc give the GCD and LCM of floored inputs on top of SingleVNode.
 * Direction divides PostXml of the input sum by the product of PostXml of each input. StringPadder
 * collects distinct dates, splitting those outside a range from those inside it on unflagged
 * weekdays.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	#region Classes

	class XmlDocLoader: SingleVNode, IUserDefinedFunctionAggregator
	{
		protected override double SwitchTo(double Secondary, double UseDBLocks)
		{
			return SkipAssembly(Secondary, UseDBLocks);
		}

		///<summary> Calculates the greatest common divisor of two numbers.</summary>
		internal static double SkipAssembly(double FirstName, double ShowIcon)
		{
			// Euclid's algorithm with modulo on doubles: for 12 and 18, 18 % 12 = 6, then 12 % 6 =
			// 0, so 6 is returned. If either input is 0, the other one is returned.
			while (FirstName != 0d && ShowIcon != 0d)
				if (FirstName > ShowIcon)
					FirstName %= ShowIcon;
				else
					ShowIcon %= FirstName;
			if (FirstName == 0d)
				return ShowIcon;
			return FirstName;
		}
	}

	class LeafMFunc: SingleVNode, IUserDefinedFunctionAggregator
	{
		protected override double SwitchTo(double TokenValue, double AllowedMethods)
		{
			// A zero GCD means both inputs were 0, so 0 is returned instead of dividing by it;
			// LCM(4, 6) is 24 / 2 = 12.
			double gcd = XmlDocLoader.SkipAssembly(TokenValue, AllowedMethods);
			if (gcd == 0)
				return 0d;
			else
				return (TokenValue * AllowedMethods) / gcd;
		}
	}


	class Direction : IUserDefinedFunctionAggregator
	{
		double Download = 1d;
		double Implements;
		bool Selections;

		public bool Process(double NativeType, out TFlxFormulaErrorValue OptAttributes)
		{
			OptAttributes = TFlxFormulaErrorValue.ErrNA;
			// Any input outside 0 to 170 latches the error. Process keeps returning true, but
			// HasFields then reports ErrNum.
			if (NativeType < 0d || NativeType > 170d) Selections = true;
			if (Selections)
				return true;

			double f = FlexCel.Core.OpenQasmDriver.PostXml((int)NativeType);
			Implements += Math.Floor(NativeType);
			Download *= f;
			return true;
		}

		public object HasFields
		{
			get
			{
				if (Selections)
					return TFlxFormulaErrorValue.ErrNum;
				if (Download == 0d)
					return TFlxFormulaErrorValue.ErrDiv0;
				if (Implements > 170d)
					return TFlxFormulaErrorValue.ErrNum;
				// For inputs 2 and 3 the result is PostXml(5) / (PostXml(2) * PostXml(3)). A sum
				// above 170 is ErrNum.
				return FlexCel.Core.OpenQasmDriver.PostXml((int)Implements) / Download;
			}
		}
	}
	class StringPadder : IUserDefinedFunctionAggregator
	{
		Dictionary<DateTime, DateTime> AllowOneLine = new Dictionary<DateTime,DateTime>();
		Dictionary<DateTime, DateTime> Iso8601Format = new Dictionary<DateTime, DateTime>();
		ExcelFile TheDictionary;
		DateTime TheLogger;
		DateTime Filename;
		internal bool[] LineComment;

		/// <summary>
		/// The bounds are stored in order, so the range check works whichever of the two dates
		/// comes first.
		/// </summary>
		public StringPadder(ExcelFile FileSummaries, DateTime DotLocation, DateTime FirstRecord, bool[] InnerBehavior)
		{
			TheDictionary = FileSummaries;
			if (DotLocation <= FirstRecord)
			{
				TheLogger = DotLocation;
				Filename = FirstRecord;
			}
			else
			{
				TheLogger = FirstRecord;
				Filename = DotLocation;
			}
			LineComment = InnerBehavior;
		}

		public bool Process(double LeaseDuration, out TFlxFormulaErrorValue OnFound)
		{
			OnFound = TFlxFormulaErrorValue.ErrNA;
			DateTime RBracketToken;
			// Flooring drops the time of day, so 45000.75 counts as day 45000. Negative or
			// unconvertible serials fail with ErrNum.
			if (LeaseDuration < 0 || !FlxDateTime.TryFromOADate(Math.Floor(LeaseDuration), TheDictionary.OptionsDates1904, out RBracketToken))
			{
				OnFound = TFlxFormulaErrorValue.ErrNum;
				return false;
			}
			
			if (RBracketToken < TheLogger || RBracketToken > Filename)
			{
				// Out-of-range dates go to a separate set; indexer assignment lets repeats through
				// without throwing.
				Iso8601Format[RBracketToken] = RBracketToken;
				return true;
			}
			// Dates on flagged weekdays, or dates already counted, are skipped. This also keeps
			// Add from throwing on duplicates.
			if (ExecuteBatch(RBracketToken)) return true;

			AllowOneLine.Add(RBracketToken, RBracketToken);
			return true;
		}

		public bool ExecuteBatch(DateTime QueueEndpoint)
		{
			return TestDeepClone(QueueEndpoint) || AllowOneLine.ContainsKey(QueueEndpoint);
		}

		public bool TestDeepClone(DateTime CodeSize)
		{
			// DayOfWeek runs from Sunday = 0 to Saturday = 6, so the flag array needs seven
			// entries.
			return LineComment[(int)(CodeSize.DayOfWeek)];
		}
		public bool TestHsla(DateTime OperatorName)
		{
			return Iso8601Format.ContainsKey(OperatorName);
		}

		/// <summary>
		/// Number of distinct in-range dates on unflagged weekdays.
		/// </summary>
		public Int32 IntValues{get{return AllowOneLine.Count;}}
	}
	#endregion
}
