/*
 * Aggregators that fold worksheet numbers, one Process call per value, into a result read
 * afterwards: a greatest common divisor, a ratio of PostXml of a running sum to a running product,
 * a count of distinct in-range dates on unflagged weekdays, a weighted power series and a plain
 * list of values. ETagTuple holds a year, month and day and measures date differences on a 30/360
 * scale.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.Render;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 1591

namespace FlexCel.AddinFunctions
{
	#region DateConvert
	[StructLayout(LayoutKind.Sequential)]
	internal struct ETagTuple
	{
		internal int NewType;
		internal int DisposeMethod;
		internal int MinBackoff;

		internal ETagTuple(int ReadSymbols, int Substitution, int VisualLines)
		{
			NewType = ReadSymbols;
			DisposeMethod = Substitution;
			MinBackoff = VisualLines;
		}

		internal ETagTuple(DateTime KnownKeys)
		{
			NewType = KnownKeys.Year;
			DisposeMethod = KnownKeys.Month;
			MinBackoff = KnownKeys.Day;
		}

		public static implicit operator DateTime(ETagTuple EmptyGuid)
		{
			return new DateTime(EmptyGuid.NewType, EmptyGuid.DisposeMethod, EmptyGuid.MinBackoff);
		}

		public static implicit operator ETagTuple(DateTime KnownKeys)
		{
			return new ETagTuple(KnownKeys.Year, KnownKeys.Month, KnownKeys.Day);
		}

		/// <summary>
		/// Counts every month as 30 days and every year as 360, with no day adjustment: 2021-03-15
		/// minus 2020-01-10 gives 360 + 60 + 5 = 425.
		/// </summary>
		public double TestEnumFlags(ETagTuple OnFailure)
		{
			return (NewType - OnFailure.NewType) * 360 
				+ (DisposeMethod - OnFailure.DisposeMethod)*30
				+ (MinBackoff - OnFailure.MinBackoff);
		}
	}
	#endregion

	#region RevisionClass
	/// <summary>
	/// NoBuffering marks that a first value has been stored. HandleCount is a sticky flag set once
	/// any value is negative or above 2^53; after that, later values are ignored and the result is
	/// ErrNum.
	/// </summary>
	internal abstract class RevisionClass: IUserDefinedFunctionAggregator
	{
		private double Subsystems;
		private bool NoBuffering;
		private bool HandleCount;

		#region Abstract Signatures
		protected abstract double SetVisible(double MaxRedirects, double Stacktrace);

		#endregion

		#region IUserDefinedFunctionAggregator Members

        public bool Process(double IsLast, out TFlxFormulaErrorValue LineHeight)
        {
			LineHeight = TFlxFormulaErrorValue.ErrNA;

			if (IsLast < 0)
				HandleCount = true;

			if (IsLast < 0 || IsLast > Math.Pow(2, 53))
			{
				HandleCount = true;
			}
			if (HandleCount)
				return true;

			if (NoBuffering)
			{
				Subsystems = SetVisible(Subsystems, Math.Floor(IsLast));
			}
			else
			{
				Subsystems = Math.Floor(IsLast);
				NoBuffering = true;
			}

			return true;
		}

		public object TitleCaps
        {
            get
            {
				if (HandleCount || !NoBuffering) return TFlxFormulaErrorValue.ErrNum;

				return Subsystems;
             }
		}
		#endregion

	}
	#endregion

    internal class SourceObject: RevisionClass, IUserDefinedFunctionAggregator
	{
		protected override double SetVisible(double ConferenceCode, double PaintBrushes)
		{
			return DeleteMin(ConferenceCode, PaintBrushes);
		}

		[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "0#")]
		internal static double DeleteMin(double Minimize, double InMemorySize)
		{
			while(Minimize != 0 && InMemorySize != 0)
			{
				if (Minimize > InMemorySize)
					Minimize %= InMemorySize;
				else
					InMemorySize %= Minimize;
			}
			if (Minimize == 0)
				return InMemorySize;

			return Minimize;
		}
	}

	/// <summary>
	/// Adds each floored value to ItemsControl and multiplies PostXml of each value into
	/// DivideRole, which starts at 1; the result is PostXml of the sum divided by that product. A
	/// value outside 0 to 170 sets a sticky flag that turns the result into ErrNum.
	/// </summary>
	internal class NullTarget: IUserDefinedFunctionAggregator
    {
		private double ItemsControl;
		private bool InstanceFields;
		private double DivideRole = 1;

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double LogsDir, out TFlxFormulaErrorValue NewReference)
        {
			NewReference = TFlxFormulaErrorValue.ErrNA;

			if (LogsDir < 0 || LogsDir > 170) InstanceFields = true;

			if (InstanceFields) return true;

			double t = FlexCel.Core.OpenQasmDriver.PostXml((int)LogsDir);
			ItemsControl += Math.Floor(LogsDir);
			DivideRole *= t;

			return true;
        }

        public object Permanant
        {
            get
            {
				if (InstanceFields) return TFlxFormulaErrorValue.ErrNum;
				if (DivideRole == 0)
					return TFlxFormulaErrorValue.ErrDiv0;
				if (ItemsControl > 170)
					return TFlxFormulaErrorValue.ErrNum;

				return FlexCel.Core.OpenQasmDriver.PostXml((int)ItemsControl)/DivideRole;
            }
        }

        #endregion
    }

    internal class JsonTokenType: IUserDefinedFunctionAggregator
    {
		#region Private Variables
		private ExcelFile BoundRemotely;
		private Dictionary<DateTime, DateTime> Parse32 = new Dictionary<DateTime, DateTime>();
		private Dictionary<DateTime, DateTime> OutputModel = new Dictionary<DateTime, DateTime>();
		private DateTime EventId1;
        private DateTime InIterator;
		internal bool[] PageBlob;
		#endregion

		/// <summary>
		/// The two bounds are stored in order, so swapped arguments give the same inclusive range.
		/// FoundAsset is indexed by DayOfWeek, with Sunday as 0, so it needs seven entries.
		/// </summary>
		public JsonTokenType(ExcelFile CanceledText, DateTime StoreColor, DateTime IsUnpausing, bool[] FoundAsset)
        {
			BoundRemotely = CanceledText;
            if (StoreColor <= IsUnpausing)
            {
                EventId1 = StoreColor;
                InIterator = IsUnpausing;
            }
            else
            {
                EventId1 = IsUnpausing;
                InIterator = StoreColor;
            }
			PageBlob = FoundAsset;
		}

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double TextViewState, out TFlxFormulaErrorValue ParsedName)
        {
			ParsedName =TFlxFormulaErrorValue.ErrNA;

			DateTime cdt;
			// Negative serial numbers, and those FlxDateTime cannot convert under the workbook's
			// date system, stop the aggregation with ErrNum; the fraction of a day is dropped
			// first.
			if (TextViewState < 0 || !FlxDateTime.TryFromOADate(Math.Floor(TextViewState), BoundRemotely.OptionsDates1904, out cdt))
            {
				ParsedName = TFlxFormulaErrorValue.ErrNum;
                return false;
            }

			if (cdt < EventId1 || cdt > InIterator)
            {
                // Dates outside the range are only recorded for TestUpdateMany; the indexer
                // accepts a repeated date without throwing.
                OutputModel[cdt] = cdt;
                return true;
            }

			// Skipping flagged weekdays and dates already counted keeps Parse32 free of
			// duplicates, so Add cannot throw and Lastname counts distinct dates.
			if (OddPow(cdt))
                return true;

			Parse32.Add(cdt, cdt);
            
            return true;
        }

		public bool OddPow(DateTime DefaultCreator)
        {
			return TestMultiply(DefaultCreator) || Parse32.ContainsKey(DefaultCreator);
        }

		public bool TestMultiply(DateTime OAuthVersion)
        {			
			return PageBlob[(int)OAuthVersion.DayOfWeek];
        }

		public bool TestUpdateMany(DateTime SelectedIndex)
        {
            return OutputModel.ContainsKey(SelectedIndex);
        }

		public int Lastname
        {
			get { return Parse32.Count; }
        }

        #endregion
    }
    
    internal class StringAuto: IUserDefinedFunctionAggregator
    {
        #region Private Variables
        private double KeysPerIndex;
        private double Field2;
        private double AndAlso;
        private double FromDate;
        private double CurrentBlock;
        #endregion

        public StringAuto(double AutoShowDelay, double IsUnix, double RogueProperty)
        {
            KeysPerIndex = AutoShowDelay;
            Field2 = IsUnix;
            AndAlso = RogueProperty;
        }

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double IntProperty3, out TFlxFormulaErrorValue StreamsToSend)
        {
			StreamsToSend = TFlxFormulaErrorValue.ErrNA;

            // The n-th value, counting from 0, is multiplied by KeysPerIndex to the power Field2 +
            // n * AndAlso. With base 2, start 1, step 1 and values 3 and 4, the sum is 3*2 + 4*4 =
            // 22. A NaN term adds 0 but still advances n.
            double wl = IntProperty3 * Math.Pow(KeysPerIndex, Field2 + (CurrentBlock * AndAlso));

            if (double.IsNaN(wl))
                wl = 0;

            FromDate += wl;
            CurrentBlock++;

            return true;
        }

        public object MaxBatchSize
        {
            get
            {
                if (CurrentBlock == 0) return TFlxFormulaErrorValue.ErrNA;
                return FromDate;
            }
        }

        #endregion
    }

	/// <summary>
	/// Keeps every processed value in arrival order, duplicates included; NewCombGuid returns them
	/// as a new array, so changing that array leaves the list intact.
	/// </summary>
	internal class CV_modifier: IUserDefinedFunctionAggregator
	{
		private List<double> OpenIdBox;

		public CV_modifier()
		{
			OpenIdBox = new List<double>();
		}

		#region IUserDefinedFunctionAggregator Members

		public bool Process(double DefaultAccents, out TFlxFormulaErrorValue MainRuleSet)
		{
			MainRuleSet = TFlxFormulaErrorValue.ErrNoError;

			OpenIdBox.Add(DefaultAccents);
			return true;
		}

		internal double[] NewCombGuid()
		{
			return OpenIdBox.ToArray();
		}
		#endregion
	}
}

#pragma warning restore 1591
