/*
 * Sorts the numeric values of an item array by value and keeps two index maps between original and
 * sorted positions, while tracking the smallest and largest value after snapping each one to a
 * day, month or year boundary. SerializeType must run first: until it does, ChangeValue and
 * UnselectAll return their argument unchanged, and TimeMinutes reports whatever range the min and
 * max fields hold. Static helpers step a date value by whole days, months or years and give an
 * approximate day count per unit. The file also holds small data types, including a dictionary
 * that returns null for missing keys and remembers its largest added key.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region ' HomeView '
	internal class HomeView
	{
		#region ' Attributes '

		internal string Incoming;
		internal int LockerObj;
		#endregion

		#region ' Constructors '

		internal HomeView(string CancelDelegate, int CurrentUser)
		{
			this.Incoming = CancelDelegate;
			this.LockerObj = CurrentUser;
		}
		#endregion
	}
	#endregion

	#region ' InflectorRule '

	/// <summary>
	/// Dictionary that keeps track of the maximum key added through GetAreaUrl.
	/// </summary>
	internal class InflectorRule:Dictionary<int, Magazine>
	{
		#region ' Attributes '

		/// <summary>
		/// Largest key passed to GetAreaUrl; it starts at 0, so negative keys never change it.
		/// </summary>
		internal int Event2 = 0;
		#endregion

		/// <summary>
		/// Hides the base indexer so that a missing key yields null instead of throwing
		/// KeyNotFoundException.
		/// </summary>
		new internal Magazine this[int CornerRadius]
		{
			get
			{
				Magazine result;
				if (!TryGetValue(CornerRadius, out result)) return null;
				return result;
			}
		}

		internal void GetAreaUrl(int IsMasterResult, Magazine RepeatCount)
		{
			// The maximum is updated before Add, which throws ArgumentException if the key is
			// already present.
			if (IsMasterResult > Event2) Event2 = IsMasterResult;
			Add(IsMasterResult, RepeatCount);
		}
	}
	#endregion

	internal class NewDelegate
	{
		internal TChartDropBars GreenLevels;
		internal TPointF[] CodeView;
		internal TPointF[] TheHttpContext;
		internal TPointF[] BeforeResponse;
		internal TPointF[] JScript;
		internal bool[] FStatement;
		internal bool[] SpokenName;
		internal double CexTryCount;
	}

	#region ' DarkenFunction '

	/// <summary>
	/// Pairs an original position (BooleanUpper) with a value (LineMiddle); ordering compares only
	/// the value, so sorting a list of these keeps each position attached to its value.
	/// </summary>
	internal struct DarkenFunction: IComparable
	{
		internal int BooleanUpper;
		internal double LineMiddle;

		internal DarkenFunction(int ParamTypes, double CacheDecorator)
		{
			this.BooleanUpper = ParamTypes;
			this.LineMiddle = CacheDecorator;
		}

		#region IComparable Members

		public int CompareTo(object OperationState)
		{
			// The argument must be a boxed DarkenFunction, or the cast fails.
			DarkenFunction compareto = (DarkenFunction)OperationState;
			return LineMiddle.CompareTo(compareto.LineMiddle);
		}

		#endregion
	}
	#endregion

	#region ' WriteOperation '

	internal class WriteOperation
	{
		#region ' Constructors '

		internal WriteOperation(ExcelFile LoggerOrdinal)
		{
			this.HandlePackage = LoggerOrdinal;
		}
		#endregion

		#region ' Attributes '

		/// <summary>
		/// ReadSide maps an original index to its sorted rank and BsonReader maps a rank back to
		/// the original index; -1 marks a slot with no numeric value.
		/// </summary>
		private int[] ReadSide;
		private int[] BsonReader;
		private ExcelFile HandlePackage;
		internal double RequestCodec;
		internal double InitObject;
		#endregion

		#region ' Methods '

		/// <summary>
		/// Returns true when every non-null entry is a double. Example: {5.0, null, 2.0, "x"} sorts
		/// to [(2,2.0),(0,5.0)], giving BsonReader = [2,0,-1,-1] and ReadSide = [1,-1,0,-1], and
		/// returns false because of "x".
		/// </summary>
		internal bool SerializeType(ChartSeries Truncated, DocProto GroupByAlias, object[] ShowIcon)
		{
			if (ShowIcon == null) return false;
			bool isConstant = true;
			List<DarkenFunction> values = new List<DarkenFunction>(ShowIcon.Length);
			bool first = true;
			for (int i = 0; i < ShowIcon.Length; i++)
			{
				// Nulls are skipped without clearing isConstant; only non-double values do that.
				if (ShowIcon[i] == null) continue;
				if (!(ShowIcon[i] is double))
				{
					isConstant = false;
					continue;
				}
				
				double d = (double)ShowIcon[i];
				values.Add(new DarkenFunction(i, d));
				// The first double seeds both the minimum and the maximum, so no sentinel value is
				// needed.
				if (first)
				{
					RequestCodec = TestLength1(d, GroupByAlias);
					InitObject = RequestCodec;
					first = false;
				}
				else
				{
					double s1 = TestLength1(d, GroupByAlias);
					if (s1 < RequestCodec) RequestCodec = s1;
					if (s1 > InitObject) InitObject = s1;
				}
			}

			// List.Sort is not stable, so entries with equal values may end up in either order.
			values.Sort();

			ReadSide = new int[ShowIcon.Length];
			BsonReader = new int[ShowIcon.Length];

			for (int i = 0; i < ReadSide.Length; i++)
			{
				ReadSide[i] = -1;
				BsonReader[i] = -1;
			}
			for (int i=0; i < values.Count; i++)
			{
				BsonReader[i] = values[i].BooleanUpper;
				ReadSide[values[i].BooleanUpper] = i;
			}

			return isConstant;
		}

		internal int ChangeValue(int CultureName)
		{
			// Falls back to the argument when no map exists, the index is past the end, or the
			// rank has no entry.
			if (BsonReader == null) return CultureName;
			if (CultureName >= BsonReader.Length) return CultureName;
			if (BsonReader[CultureName] < 0) return CultureName;
			return BsonReader[CultureName];
		}
		
		internal int UnselectAll(int Rights)
		{
			if (ReadSide == null) return Rights;
			if (Rights >= ReadSide.Length) return Rights;
			if (ReadSide[Rights] < 0) return Rights;
			return ReadSide[Rights];
		}

		internal double TimeMinutes
		{
			get
			{
				return InitObject - RequestCodec;
			}
		}


		/// <summary>
		/// Snaps a value to the start of its unit: floor for RetType (45000.7 becomes 45000), first
		/// of the month for NegativeTab, January 1 for LeftNullLifted, using the workbook's 1904
		/// date setting.
		/// </summary>
		internal double TestLength1(double PreviousLevel, DocProto ValueString)
		{
			switch (ValueString)
			{
				case DocProto.RetType:
					return Math.Floor(PreviousLevel);
				case DocProto.NegativeTab:
					DateTime dm = FlxDateTime.FromOADate(PreviousLevel, HandlePackage.OptionsDates1904);
					return FlxDateTime.ToOADate(new DateTime(dm.Year, dm.Month, 1), HandlePackage.OptionsDates1904);
				case DocProto.LeftNullLifted:
					DateTime dy = FlxDateTime.FromOADate(PreviousLevel, HandlePackage.OptionsDates1904);
					return FlxDateTime.ToOADate(new DateTime(dy.Year, 1, 1), HandlePackage.OptionsDates1904);
				default:
					return PreviousLevel;
			}
		}

		/// <summary>
		/// Adds SourceFooValue days, months or years to a date value, with the date system passed
		/// in rather than read from a workbook.
		/// </summary>
		internal static double GetFolderValue(double JobInstance, DocProto CompletionTime, int SourceFooValue, bool Hidden)
		{
			switch (CompletionTime) 
			{
				case DocProto.RetType:
					DateTime dd = FlxDateTime.FromOADate(JobInstance, Hidden);
					return FlxDateTime.ToOADate(dd.AddDays(SourceFooValue), Hidden);
				case DocProto.NegativeTab:
					DateTime dm = FlxDateTime.FromOADate(JobInstance, Hidden);
					return FlxDateTime.ToOADate(dm.AddMonths(SourceFooValue), Hidden);
				case DocProto.LeftNullLifted:
					DateTime dy = FlxDateTime.FromOADate(JobInstance, Hidden);
					return FlxDateTime.ToOADate(dy.AddYears(SourceFooValue), Hidden);
				default:
					return JobInstance;
			}
		}

		/// <summary>
		/// Approximate number of days per unit: 30 for a month, 365 for a year, otherwise 1.
		/// </summary>
		internal static int Generate(DocProto CurrentPath)
		{
			switch (CurrentPath)
			{
				case DocProto.NegativeTab: return 30;
				case DocProto.LeftNullLifted: return 365;
				default: return 1;
			}
		}
		#endregion
	}
	#endregion
}
