/*
 * Holds small value types used while rendering charts, plus a helper that picks the series number,
 * series count and option entries that a chart point should use. ManProcSymMips is built once from
 * the chart option groups and their series. Its constructor runs MinusEq, which works out a
 * highest series number and a flag for whether coloring varies by point within the first series.
 * CreateAndMap then reads both for each point and returns the choice as a BinaryPixelOp.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Struct to test if the Stream Range has modified
	/// </summary>
	internal struct Sensor
	{
		readonly int LastWriteDate;
		readonly int FakeDnsIpsJson;

        public Sensor(int VisualLength, int LocalInfo)
        {
			LastWriteDate = VisualLength;
			FakeDnsIpsJson = LocalInfo;
        }

        public override bool Equals(object AreSame)
        {
			if (!(AreSame is Sensor)) return false;
			// The cast is followed by the == operator below, so two Sensor values are equal only
			// when both fields match.
			return (Sensor)AreSame == this;
        }

        public override int GetHashCode()
        {
			return PaymentItem.ToInputAsync(LastWriteDate, FakeDnsIpsJson);
        }

		public static bool operator ==(Sensor TypeParameters, Sensor MessageOrdinal)
		{
			return 
				TypeParameters.LastWriteDate == MessageOrdinal.LastWriteDate &&
				TypeParameters.FakeDnsIpsJson == MessageOrdinal.FakeDnsIpsJson;
		}

		public static bool operator !=(Sensor TypeParameters, Sensor MessageOrdinal)
		{
			return !(TypeParameters == MessageOrdinal);
		}
	}

	internal class MongoFixture
	{
		internal double Connector;
		internal double SliceOffset;
		internal double PoolDisposed;
		internal double ZipCodePrompt;
		internal double UTF8NoBom;
		

		internal TUIRectangle UsingScopes;
		internal JsPack StatementStart;
		internal TCategoryLabelCell DeviceStart;
		internal double ExternalUrl;
		internal double Reject;

		/// <summary>
		/// Arguments are not stored in declaration order: the first goes to SliceOffset and the
		/// third to Connector. The remaining fields keep their default values.
		/// </summary>
		public MongoFixture(double PropertyFunc, double LetKeyword, double DataUri, double Counter3, double HasArglist)
        {
			SliceOffset = PropertyFunc;
			PoolDisposed = LetKeyword;
			Connector = DataUri;
			ZipCodePrompt = Counter3;
			UTF8NoBom = HasArglist;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares UsingScopes, StatementStart
        /// and DeviceStart with the original.
        /// </summary>
        public MongoFixture MDCTest2()
        {
			return (MongoFixture)this.MemberwiseClone();
        }
    }

	internal class SourceItem
	{
		internal TPointF[] MaxDepth;
		internal TPointF[] NewBsonInt32;
		internal TPointF[] JsonpItem;
		internal TPointF[] TileSize;
		internal bool[] QueryTimeout;
		internal bool[] RouteValues;
		internal double HmacLength;
		[Borrower]
		internal TChartDropBars DarkMagenta;
	}

	internal struct FieldProjector : IComparable
	{
		internal int TestEvent;
		internal double TimeoutTimer;
		internal FieldProjector(int SignReturnTo, double Immortal)
        {
			TestEvent = SignReturnTo;
			TimeoutTimer = Immortal;
		}

		/// <summary>
		/// Only TimeoutTimer decides the order, and TestEvent is ignored. Passing null or a boxed
		/// value of any other type throws during the cast.
		/// </summary>
		public int CompareTo(object NumberReturned)
		{
			return (TimeoutTimer).CompareTo(((FieldProjector)NumberReturned).TimeoutTimer);
		}
	}

	internal struct LRUCache
	{
		public double UnlockedValue;
		public double EventFilter;
		public double DataContext;
		public double IsAspxSource;
		public double WriteOps;

		public LRUCache(double LockOwners, double BindName, double DateTime2, double BaseAdress, double VisualElement)
		{
			UnlockedValue= LockOwners;
			EventFilter = BindName;
			DataContext = DateTime2;
			IsAspxSource = BaseAdress;
			WriteOps = VisualElement;
		}
	}

	internal class ManProcSymMips
	{
		private readonly ChartSeries[] ChunkEndNumber;
		private readonly int Forwarded;
		internal readonly bool ThreadBound;

		public ManProcSymMips(TChartOptions[] OnSerializing, ChartSeries[] GridFileInfo)
		{
			ChunkEndNumber = GridFileInfo;
			// MinusEq fills both readonly fields through out parameters, so it has to run here in
			// the constructor.
			MinusEq(OnSerializing, ChunkEndNumber, out Forwarded, out ThreadBound);
		}
		
		public BinaryPixelOp CreateAndMap(TChartOptions MainModule, int UserID, ChartSeries DataPath)
		{
			ChartSeriesOptions A, B;
			int SeriesNumber, SeriesCount;
			// When coloring varies by point, the first series supplies the options. A point's
			// index becomes its series number if there are no chart options or colors change per
			// series. For example, point 3 of 5 data values gets number 3 of 5.
			if (ThreadBound)
			{
				A = ChunkEndNumber[0].Options[UserID];
				SeriesNumber = MainModule == null || MainModule.ChangeColorsOnEachSeries ?
					UserID : ChunkEndNumber[0].SeriesNumber;
				SeriesCount = MainModule == null || MainModule.ChangeColorsOnEachSeries ?
					ChunkEndNumber[0].DataValues.Length : 1;
				B = ChunkEndNumber[0].Options[-1];
			}
			else
			{
				// Otherwise the series keeps its own number, and the count is the value from
				// MinusEq. For example, three series numbered 0, 1 and 7 give a count of 7.
				SeriesNumber = DataPath.SeriesNumber;
				SeriesCount = Forwarded;
				B = DataPath.Options[-1];
				A = DataPath.Options[UserID];
			}

			return new BinaryPixelOp(SeriesNumber, SeriesCount, B, A);
		}

		static void MinusEq(TChartOptions[] CloseOutput, ChartSeries[] SelectedIndex, out int ViewPath, out bool IsAssembly)
		{
			ViewPath = SelectedIndex.Length; //series or vary by point always have different series number, but they will get the inherited series anyways. 
			IsAssembly = true;
			// The number of series is passed along so OnShown can tell when there is exactly one
			// series.
			int ingredients = SelectedIndex.Length;
			for (int i = 0; i < SelectedIndex.Length; i++)
			{
				if (SelectedIndex[i].SeriesNumber > ViewPath) ViewPath = SelectedIndex[i].SeriesNumber;
				int a = SelectedIndex[i].ChartOptionsIndex;
				if (OnShown(CloseOutput, a, SelectedIndex[i].Options, ingredients)) IsAssembly = false;
				// Any series outside the first option group also stops per-point coloring.
				if (a > 0) IsAssembly = false;
			}
		}

		/// <summary>
		/// Returning true clears the per-point flag in MinusEq.
		/// </summary>
		static bool OnShown(TChartOptions[] PaddingRight, int HttpBadGateway, TSeriesOptionsList InsertionTime, int IsDictionary)
		{
			if (PaddingRight[HttpBadGateway].ChartType == TChartType.Pie) return false; //different pies always vary color
			// Per-point coloring can survive here only when there is a single option group holding
			// a single series, and pies are the exception.
			if (PaddingRight.Length == 1 && IsDictionary == 1)
			{
				if (PaddingRight[HttpBadGateway].ChangeColorsOnEachSeries) return false;
				if (InsertionTime != null && PaddingRight[HttpBadGateway].ChartType != TChartType.Area)
				{
					if (InsertionTime.Count > 1 || 
						(InsertionTime.Count == 1 && InsertionTime[-1] == null)) return false; //inherited should change over objects
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Carries the chosen series number and count, the inherited options from index -1, and the
	/// point's own options.
	/// </summary>
	internal struct BinaryPixelOp
	{
		public readonly int StepRanges;
		public readonly int TableCryptoKey;
		public readonly ChartSeriesOptions Underline;
		public readonly ChartSeriesOptions StateInEquals;

		public BinaryPixelOp(int Repeatcount, int ViewportHeight, ChartSeriesOptions Recipient, ChartSeriesOptions SelectionPath)
		{
			StepRanges = Repeatcount;
			TableCryptoKey = ViewportHeight;
			Underline = Recipient;
			StateInEquals = SelectionPath;
		}
	}

}
