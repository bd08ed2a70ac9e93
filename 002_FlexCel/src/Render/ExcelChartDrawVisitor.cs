/*
 * Helpers for drawing chart series, labels and trendlines. Label templates are filed by series or
 * by chart-options group and then by point index, with group defaults copied into a series on
 * first lookup. Category values are ranked by value, and their range is rounded to days, months or
 * years using the workbook's 1904 setting. Recently placed label rectangles are tracked so new
 * labels or line segments can be tested for overlap and shifted aside. Linear trendlines are
 * fitted by least squares, and colour index and count for series styling are chosen from the chart
 * type and the series layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Render
{
#pragma warning disable 1591    // Missing XML comment for publicly visible type or member


	/// <summary>
	/// Two-level lookup: the outer key pairs a series index with a chart-options index, using -1
	/// for the unused half, and each inner map goes from point index to label command.
	/// </summary>
	internal class LeafPreComp: Dictionary<IbmQx4, PhoneNumber>
	{
		/// <summary>
		/// Group defaults are filed first under (-1, options index) with point key -1, then each
		/// label whose LinkedTo is DataLabel is filed under (its SeriesIndex, -1) by its
		/// DataPointIndex.
		/// </summary>
		internal LeafPreComp(TDataLabel[] Labels, TChartOptions[] ChartOptions)
		{
			for (int i = 0; i < ChartOptions.Length; i++)
			{
				if (ChartOptions[i].DefaultLabel != null)
				{
					// Resetting both indexes files the default under point key -1; ToStringAux
					// later gives each copy its real series.
					ChartOptions[i].DefaultLabel.DataPointIndex = -1;
					ChartOptions[i].DefaultLabel.SeriesIndex = -1;
					GetCecilObject(-1, new StepOutCommand(TUIRectangle.Empty, ChartOptions[i].DefaultLabel, 0, false, null), i);
			}
			}
		
			foreach (TDataLabel d in Labels)
			{
				if (d.LinkedTo == TLinkOption.DataLabel)
				{
					GetCecilObject(d.SeriesIndex, new StepOutCommand(TUIRectangle.Empty, d, 0 , false, null), -1);
				}
			}
        }

		/// <summary>
		/// Finds or creates the inner map for the key, then adds the command under its label's
		/// DataPointIndex. BuildFactory uses Dictionary.Add, so a second label with the same key
		/// and point index throws ArgumentException.
		/// </summary>
		private void GetCecilObject(int CompletionList, StepOutCommand Temperature, int IsShutdown)
		{
			var LabelList = ToStringAux(CompletionList, IsShutdown);
			
			if (LabelList == null)
			{
				LabelList = new PhoneNumber();
				Add(new IbmQx4(CompletionList, IsShutdown), LabelList);            
			}

			LabelList.BuildFactory(Temperature.ScriptContent.DataPointIndex, Temperature);
		}

		/// <summary>
		/// An existing series entry wins. Otherwise the group default (-1, TokenLength) is
		/// deep-copied, each copied label gets SeriesIndex = Reputation, and the copy is stored
		/// under (Reputation, -1). Later calls for that series then return the cached copy,
		/// whatever TokenLength they pass. Returns null when neither key exists.
		/// </summary>
		internal PhoneNumber ToStringAux(int Reputation, int TokenLength)
		{
			PhoneNumber ret;
			if (TryGetValue(new IbmQx4(Reputation, -1), out ret))
			{
				return ret;
			}
			if (TryGetValue(new IbmQx4(-1, TokenLength), out ret))
			{
                if (ret != null)
                {
                    PhoneNumber dlc = new PhoneNumber();
                    foreach (int i in ret.Keys)
                    {
						// Copying through EvaluateTest keeps the SeriesIndex change below off the
						// default that every series in the group shares.
						StepOutCommand lbs = ret[i].EvaluateTest();
                        if (lbs.ScriptContent != null)
                        {
                            lbs.ScriptContent.SeriesIndex = Reputation;
                        }
                        dlc.BuildFactory(i, lbs);
                    }
                    ret = dlc;
                    Add(new IbmQx4(Reputation, -1), ret);

                    return ret;
                }
			}
			return null;
		}
	}

    /// <summary>
    /// Map from point index to label command. AccessTokens holds the largest index added; it starts
    /// at 0, so negative keys such as -1 never lower it.
    /// </summary>
    internal class PhoneNumber : Dictionary<int, StepOutCommand>
	{
		internal int AccessTokens = 0;

        /// <summary>
        /// Hides the base indexer so a missing key gives null instead of KeyNotFoundException;
        /// writes must go through BuildFactory.
        /// </summary>
        internal new StepOutCommand this[int BrushWidth]
        {
            get
            {
                StepOutCommand ret;
                if (!TryGetValue(BrushWidth, out ret)) return null;
                return ret;
            }
        }

		internal void BuildFactory(int TenantName, StepOutCommand IsCacheValid)
		{
			// Adding keys -1, 3 and 1 in turn leaves AccessTokens at 3.
			if (TenantName > AccessTokens) AccessTokens = TenantName;
			Add(TenantName, IsCacheValid);
		}
	}


    /// <summary>
    /// A rectangle with two flags; the one-argument constructor sets both flags to false.
    /// </summary>
    internal struct HintAttribute
    {
        internal TUIRectangle Inclock;
        internal bool CanBeReused;
        internal bool RetryLimit;

        public HintAttribute(TUIRectangle NullableDate, bool Symmetry, bool HeaderView)
        {
            Inclock = NullableDate;
            CanBeReused = Symmetry;
            RetryLimit = HeaderView;
        }

        public HintAttribute(TUIRectangle FloatRect):
            this(FloatRect, false, false){}
    }


	/// <summary>
	/// Per-label drawing state. The constructor sets the rectangle, label, number, flag and line
	/// options, plus fixed starting values for CloudAnonSync and ClassToken; all other fields keep
	/// their defaults.
	/// </summary>
	internal class StepOutCommand
	{
        internal HintAttribute EmptyArguments;
        internal TDataLabel ScriptContent;
        internal double OnlyChild;
        internal bool TheTag;
        [Borrower]
        internal ChartLineOptions WordRight;
        internal _FILETIME CloudAnonSync;
        internal SomeEnum ClassToken;

        internal double Postfixes;
        internal double CopyIdMismatch;

        internal TPointF TheRoute;
        internal TUIRectangle WordBorder;

        internal bool StartObject;
        internal int IsProtocol;

		[Borrower]
		internal LinqAggregates TheRawUrl;
        [Borrower]
        internal LinqAggregates Group;
        internal ProgramBase ReplyMessage;

        internal StepOutCommand(TUIRectangle NameCache, TDataLabel LocalInfo, double SourceFilePath, bool TheInt2, ChartLineOptions ConfigPath)
        {
            EmptyArguments = new HintAttribute(NameCache);
            ScriptContent = LocalInfo;
            OnlyChild = SourceFilePath;
            CloudAnonSync = _FILETIME.MinSpin;
            ClassToken = SomeEnum.Coarseness;
			TheTag = TheInt2;
			WordRight = ConfigPath;
		}

		/// <summary>
		/// MemberwiseClone copies every field, then the label, line options and ReplyMessage are
		/// replaced by their own copies so edits to the result stay off this instance. TheRawUrl
		/// and Group remain shared references.
		/// </summary>
		public StepOutCommand EvaluateTest()
		{
			StepOutCommand ret = (StepOutCommand)MemberwiseClone();
			if (ScriptContent != null) ret.ScriptContent = (TDataLabel)ScriptContent.Clone();
			if (WordRight != null) ret.WordRight = (ChartLineOptions)(WordRight.Clone());
			if (ReplyMessage != null) ret.ReplyMessage = ReplyMessage.UnFrameData();			

			return ret;
		}	
	}


    internal class ProgramBase
    {
        internal double NodeStatus;
        internal double RxArray;
        internal double Conventions;
        internal double Cres1;
        internal double PreviewWidth;
        internal TUIRectangle MetaInfo;
        internal _FILETIME Gen2ItemsCount;
        internal SomeEnum SslStream;
        internal double NoCode;
        internal double EventsJson;
        
        /// <summary>
        /// Arguments are not in field order: ChildObject goes to RxArray, ControlWorkQ to
        /// Conventions and SkillIds to NodeStatus.
        /// </summary>
        public ProgramBase(double ChildObject, double ControlWorkQ, double SkillIds, double Members, double ParamType)
        {
            RxArray = ChildObject;
            Conventions = ControlWorkQ;
            NodeStatus = SkillIds;
            Cres1 = Members;
            PreviewWidth = ParamType;
        }

        /// <summary>
        /// Field-by-field copy; EvaluateTest uses it so each cloned command owns a separate
        /// ProgramBase.
        /// </summary>
        public ProgramBase UnFrameData()
        {
            return (ProgramBase) MemberwiseClone();
        }
	}

    /// <summary>
    /// Groups one series, with its bubble data, point positions, per-point flags, chart options and
    /// two axis objects, to be stored in NewLineFinder.
    /// </summary>
    internal struct ReaderChoice
    {
        internal ChartSeries GenericExecute;
        internal ChartBubbleSeries AliasScope;

		internal TPointF[] TicksPerMs;
		internal bool[] Repository;
		internal TChartOptions Visibility;
		internal LinqAggregates EscalatePrompt;
		internal LinqAggregates AcceptPoolSize;

		internal ReaderChoice(ChartSeries CorModule, ChartBubbleSeries ProfileValues,
            TPointF[] ILOffset, bool[] TextForeground, TChartOptions ConstructorMap,
			LinqAggregates FnMode, LinqAggregates ReflectionEx)
        {
            GenericExecute = CorModule;
            AliasScope = ProfileValues;
            TicksPerMs = ILOffset;
            Repository = TextForeground;
            Visibility = ConstructorMap;
            EscalatePrompt = FnMode;
            AcceptPoolSize = ReflectionEx;
        }
    }


    /// <summary>
    /// Append-only list of ReaderChoice. Items can't be removed or replaced, the indexer throws
    /// ArgumentOutOfRangeException past the end, and IsCLSCompliant gives the count.
    /// </summary>
    internal class NewLineFinder
    {
        readonly List<ReaderChoice> Corrupt;

        internal NewLineFinder()
        {
            Corrupt = new List<ReaderChoice>();
        }


        public void ContainsTime(ReaderChoice AdapterType)
        {
            Corrupt.Add(AdapterType);
        }


        public ReaderChoice this[int IsLast]
        {
            get { return Corrupt[IsLast]; }
        }


        public int IsCLSCompliant
        {
            get { return Corrupt.Count; }
        }
    }
	/// <summary>
	/// Pairs a value's original position with the value, for sorting.
	/// </summary>
	internal struct BecomeSlave
		: IComparable
	{
		internal int CommandFill;
		internal double BeforeResponse;
		internal BecomeSlave(int ParentItem, double Energy)
		{
			CommandFill = ParentItem;
			BeforeResponse = Energy;
		}

		/// <summary>
		/// Compares by value only, so List.Sort, which is unstable, may reorder entries with equal
		/// values. A non-BecomeSlave argument throws InvalidCastException.
		/// </summary>
		public int CompareTo(object RoutePattern)
		{
			return BeforeResponse.CompareTo(((BecomeSlave)RoutePattern).BeforeResponse);
		}
	}





    /// <summary>
    /// Ranks the numeric values of a series and keeps their range rounded to a date unit; the
    /// workbook is used only for its 1904 date setting.
    /// </summary>
    internal class SqlQuery
    {
		int[] FloatRect;
		int[] CallerMask;
		[Borrower] readonly ExcelFile GetDirectory;
		internal double ForceLogLevel = 0;
		internal double TypeLevel = 0;

		internal SqlQuery(ExcelFile SymbolStream)
		{
			GetDirectory = SymbolStream;
		}

		/// <summary>
		/// Returns false for a null array or when any non-null item is not a double. Nulls are
		/// skipped without affecting the result. Fills both rank arrays for MediaFeature and
		/// FindUnique.
		/// </summary>
		internal bool DetachDragDrop(ChartSeries MyselfConst, TDateUnits MoveLayerDown, object[] MidName)
		{
			if (MidName == null) return false;
			bool NumberOfRows = true;
			List<BecomeSlave> List = new List<BecomeSlave>(MidName.Length);
			bool InParam1 = true;
			for (int Index = 0; Index < MidName.Length; Index++)
			{
				if (MidName[Index] == null) continue;
										   
				if (!(MidName[Index] is double))
				{
					NumberOfRows = false;
					continue;
				}
				double d = (double)MidName[Index];
				List.Add(new BecomeSlave(Index, d));
				 
										
				// The first numeric value seeds both min and max. If no value is numeric,
				// ForceLogLevel and TypeLevel keep whatever they held before, which is 0 on a new
				// instance.
				if (InParam1)
				{
					ForceLogLevel = Passivate(d, MoveLayerDown); 
					TypeLevel = ForceLogLevel;
					InParam1 = false;
				}
				else
				{
					double a = Passivate(d, MoveLayerDown);
					if (a < ForceLogLevel) ForceLogLevel = a;
					if (a > TypeLevel) TypeLevel = a;
				}
			}
			List.Sort();
			
			FloatRect = new int[MidName.Length];
            CallerMask = new int[MidName.Length];
			// Ranks past the number of numeric values, and items that are not numeric, are marked -1.
			for (int i = 0; i < FloatRect.Length; i++)
			{
				FloatRect[i] = -1;
				CallerMask[i] = -1;
			}

			// For values [5, null, 2, "x", 9], the sorted pairs are (2,@2), (5,@0) and (9,@4).
			// This gives CallerMask = [2,0,4,-1,-1] and FloatRect = [1,-1,0,-1,2].
			for (int i = 0; i < List.Count; i++)
			{
				
				CallerMask[i] = List[i].CommandFill;
				FloatRect[List[i].CommandFill] = i;
			}
			return NumberOfRows;
		}

		/// <summary>
		/// Maps a rank back to its original position. The input is returned unchanged before any
		/// ranking, past the array end, or where the slot is -1.
		/// </summary>
		internal int FindUnique(int QueryString)
		{
			if (CallerMask == null) return QueryString;
			if (QueryString >= CallerMask.Length) return QueryString;
			if (CallerMask[QueryString] < 0) return QueryString;
			return CallerMask[QueryString];
		}

		/// <summary>
		/// Maps an original position to its rank, with the same unchanged-input fallbacks as
		/// FindUnique.
		/// </summary>
		internal int MediaFeature(int IsUnmanaged)
		{
			if (FloatRect == null) return IsUnmanaged;
			if (IsUnmanaged >= FloatRect.Length) return IsUnmanaged;
			if (FloatRect[IsUnmanaged] < 0) return IsUnmanaged;
			return FloatRect[IsUnmanaged];
		} 
		/// <summary>
		/// Spread of the rounded values; with min 45000 and max 45031 it is 31, and 0 before any
		/// call.
		/// </summary>
		internal double AreChanged
		{
			get 
			{
				return TypeLevel - ForceLogLevel;
			}
		}

		/// <summary>
		/// Rounds an OLE Automation date down to the start of its unit. Days drops the time
		/// fraction (45000.75 becomes 45000), Months moves to the 1st of the month and Years to 1
		/// January. Other units pass through unchanged.
		/// </summary>
		internal double Passivate(double StaticProperty, TDateUnits StringB)
		{
			switch (StringB)
			{
				case TDateUnits.Days:
					return Math.Floor(StaticProperty);
				case TDateUnits.Months:
					var dt = FlxDateTime.FromOADate(StaticProperty, GetDirectory.OptionsDates1904);
					return FlxDateTime.ToOADate(new DateTime(dt.Year, dt.Month, 1), GetDirectory.OptionsDates1904);
				case TDateUnits.Years:
					return FlxDateTime.ToOADate(new DateTime(FlxDateTime.FromOADate(StaticProperty, GetDirectory.OptionsDates1904).Year, 1, 1), GetDirectory.OptionsDates1904);
				default:
					return StaticProperty;
			}
		}

		/// <summary>
		/// Steps a date by AccessorAdd units through DateTime, so AddMonths clamps the day to the
		/// month's end (31 January plus 1 month gives the last day of February). It is static, so
		/// the 1904 flag comes in as a parameter.
		/// </summary>
		internal static double GetCriteria(double Projects, TDateUnits IsMatch, int AccessorAdd, bool ScrollViewer)
		{
			switch (IsMatch)
			{
				case TDateUnits.Days:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(Projects, ScrollViewer).AddDays(AccessorAdd), ScrollViewer);
				case TDateUnits.Months:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(Projects, ScrollViewer).AddMonths(AccessorAdd), ScrollViewer);
				case TDateUnits.Years:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(Projects, ScrollViewer).AddYears(AccessorAdd), ScrollViewer);
				default:
					return Projects;
			}
		}
	
		/// <summary>
		/// Rough length of a unit in days: 30 for Months, 365 for Years, 1 for anything else.
		/// </summary>
		internal static int WaitForPause(TDateUnits Ethnicity)
		{
			switch (Ethnicity)
			{
				case TDateUnits.Months:
					return 30;
				case TDateUnits.Years:
					return 365;
				default:
					return 1;
			}
		}
	}


    /// <summary>
    /// Recently placed label rectangles, used for overlap tests and to decide how far to move the
    /// next label.
    /// </summary>
    internal class PngSerializer
	{
        //This list will keep at most the last 30 element size calculations.
        //The first element will not be removed.
        readonly List<TUIRectangle> CommandCaches;

		internal PngSerializer()
		{
			CommandCaches = new List<TUIRectangle>();
		}

		internal void CalculateSizes(TUIRectangle Attendance)
		{
			CommandCaches.Add(Attendance);
			// When the 31st rectangle arrives, index 1 is removed, leaving the first rectangle
			// plus the latest 29.
			if (CommandCaches.Count > 30) CommandCaches.RemoveAt(1);
		}

		internal bool TestApply()
		{
			return CommandCaches.Count > 0;
		}

		/// <summary>
		/// True when the target touches or overlaps any stored rectangle; an empty list gives
		/// false.
		/// </summary>
		internal bool EmitArrayNew( TUIRectangle WrappedTarget)
		{
			for (int Index = 0; Index < CommandCaches.Count; Index++)
			{
				if (TestTableSas(CommandCaches[Index], WrappedTarget)) return true;
			}

			return false;
		}

		/// <summary>
		/// Interval test on both axes with closed bounds, so rectangles that only share an edge
		/// count as overlapping.
		/// </summary>
		private static bool TestTableSas(TUIRectangle ShowWarnings, TUIRectangle IsInitialized)
		{
			if (ShowWarnings.Left > IsInitialized.Right)  return false;
			if (IsInitialized.Left > ShowWarnings.Right) return false;
			if (ShowWarnings.Top > IsInitialized.Bottom) return false;
			if (IsInitialized.Top > ShowWarnings.Bottom) return false;
			return true;
		}


		/// <summary>
		/// Throws if no rectangle is stored. Sets exactly one output: either a horizontal shift
		/// that places VisibleObjects 2 units beside the last rectangle, or a vertical shift that
		/// places it 2 units above or below. The other output stays 0. Which side is chosen depends
		/// on where the last rectangle's centre lies relative to the point (NewStartTime,
		/// IsPrimaryBlob).
		/// </summary>
		internal void TestZero(double NewStartTime, double IsPrimaryBlob, TUIRectangle VisibleObjects, out double AvatarUrl, out double OffsetLayer, bool PhotoId)
		{
			AvatarUrl = 0;
			OffsetLayer = 0;

			TUIRectangle LastRect = CommandCaches[CommandCaches.Count - 1];

            //Calc based on label rect
			double CenterX = LastRect.X + LastRect.Width / 2;
			double CenterY = LastRect.Y + LastRect.Height / 2;

			// Reference point (100,100) and last rect X=110, Y=50, W=20, H=10 give centre
			// (120,55). With PhotoId set, 20 < 45, so AvatarUrl = 130 - Left + 2; a target at Left
			// 115 moves by 17, to 132.
			if (PhotoId)
			{				
				if (CenterX >= NewStartTime)
				{
					if (CenterY < IsPrimaryBlob)
					{
						if (CenterX - NewStartTime < IsPrimaryBlob - CenterY) AvatarUrl = LastRect.Right - VisibleObjects.Left + 2;
						else OffsetLayer = LastRect.Bottom - VisibleObjects.Top + 2;
					}
					else
					{
						if (CenterX - NewStartTime < CenterY - IsPrimaryBlob) AvatarUrl = LastRect.Left - VisibleObjects.Width - 2 - VisibleObjects.Left;
						else OffsetLayer = LastRect.Bottom - VisibleObjects.Top + 2;
					}
				}
				else
				{
					if (CenterY < IsPrimaryBlob)
					{
						if (CenterX - NewStartTime < IsPrimaryBlob - CenterY) AvatarUrl = LastRect.Left - VisibleObjects.Width - 2 - VisibleObjects.Left;
						else OffsetLayer = LastRect.Top - VisibleObjects.Height - 2 - VisibleObjects.Top;
					}
					else
					{
						if (CenterX - NewStartTime < CenterY - IsPrimaryBlob) AvatarUrl = LastRect.Left - VisibleObjects.Width - 2 - VisibleObjects.Left;
						else OffsetLayer = LastRect.Top - VisibleObjects.Height - 2 - VisibleObjects.Top;
					}
				}
			}
			else
			{
				if (CenterY < IsPrimaryBlob)
				{
					if (CenterX - NewStartTime < IsPrimaryBlob - CenterY) AvatarUrl = LastRect.Left - VisibleObjects.Width - 2 - VisibleObjects.Left;
					else OffsetLayer = LastRect.Top - VisibleObjects.Height - 2 - VisibleObjects.Top;
				}
				else
				{
					if (CenterX - NewStartTime < CenterY - IsPrimaryBlob) AvatarUrl = LastRect.Left - VisibleObjects.Width - 2 - VisibleObjects.Left;
					else OffsetLayer = LastRect.Top - VisibleObjects.Height - 2 - VisibleObjects.Top;
				}
			}
		}

		/// <summary>
		/// Returns 1 when the segment between the points crosses the second-to-last rectangle, and
		/// 0 otherwise or when fewer than two are stored.
		/// </summary>
		internal int NotReachable(TPointF Collation, TPointF ModFlags)
		{
			if (CommandCaches.Count < 2) return 0;

			if (AddOrdered(CommandCaches[CommandCaches.Count - 2], Collation, ModFlags)) return 1;
			return 0;
		}
	

		/// <summary>
		/// First rejects by bounding box, then checks whether the line lies entirely above or below
		/// the rectangle at its left and right edges. For (0,0) to (10,10) against Left 4, Right 6,
		/// Top 0, Bottom 3, m = 1 gives 4 and 6, both past Bottom, so the result is false.
		/// </summary>
		private static bool AddOrdered(TUIRectangle ToolLayer, TPointF SomeMethod, TPointF LocalIndex)
		{
			double MaxX = Math.Max(SomeMethod.X, LocalIndex.X);
			double MinX = Math.Min(SomeMethod.X, LocalIndex.X);
			double MaxY = Math.Max(SomeMethod.Y, LocalIndex.Y);
			double MinY = Math.Min(SomeMethod.Y, LocalIndex.Y);

			if (ToolLayer.Left > MaxX) return false;
			if (ToolLayer.Right < MinX) return false;
			if (ToolLayer.Top > MaxY) return false;
			if (ToolLayer.Bottom < MinY) return false;
			// A vertical segment that passed the box test counts as crossing; returning here also
			// avoids dividing by zero below.
			if (SomeMethod.X == LocalIndex.X) return true;

			double m = (LocalIndex.Y - SomeMethod.Y) / (LocalIndex.X - SomeMethod.X);

			double LeftY = m * (ToolLayer.Left - SomeMethod.X) + SomeMethod.Y;
			double RightY = m * (ToolLayer.Right - SomeMethod.X) + SomeMethod.Y;
			if (LeftY < ToolLayer.Top && RightY < ToolLayer.Top) return false;
			if (LeftY > ToolLayer.Bottom && RightY > ToolLayer.Bottom) return false;
			return true;
		}

		/// <summary>
		/// Clears all rectangles except the first one, which stays in place.
		/// </summary>
		internal void ChangeUserId()
		{
			if (TestApply())
			{
				TUIRectangle FirstItem = CommandCaches[0];
				CommandCaches.Clear();
				CommandCaches.Add(FirstItem);
			}
		}
    }



    internal struct DocumentQuery
    {
        public double SendEmail;
        public double FlagSealed;
        public double GrowAsNeeded;
        public double Fwdref;
        public double OnCommitted;

		public DocumentQuery(double DefaultHeight, double IsPartial, double NoSkipPrompt, double IsReuseSlot, double IsZeroInteger)
        {
            SendEmail = DefaultHeight;
            FlagSealed = IsPartial;
            GrowAsNeeded = NoSkipPrompt;
            Fwdref = IsReuseSlot;
            OnCommitted = IsZeroInteger;
        }
    }




	/// <summary>
	/// Holds the renderer, chart, options, axes, series and plot rectangle needed to draw
	/// trendlines, plus the colour model used for trendline pens.
	/// </summary>
	internal class CommonSteps
	{
		AnyNode ReadyForStage;
		ReplayStorage RequestHeaders;

		ExcelChart MaxResults;
		TChartOptions[] PRIME5;
		LinqAggregates[] Authenticators;
		LinqAggregates[] BtnDown;
		ChartSeries[] Immediatev2;
		TUIRectangle AvailableBytes;

		SpecialModel HeaderBytes;

		public CommonSteps(AnyNode AffectedEntity, ReplayStorage Workspace, ExcelChart Numerator, TChartOptions[]IsResolved, LinqAggregates[] LoginRequired,
			LinqAggregates[] SubProperName, ChartSeries[] IconFile, TUIRectangle Typeface, SpecialModel JustADecimal)
		{
			ReadyForStage = AffectedEntity;
			RequestHeaders = Workspace;
			MaxResults = Numerator;
			PRIME5 = IsResolved;
			Authenticators = LoginRequired;
			BtnDown = SubProperName;
			Immediatev2 = IconFile;
			AvailableBytes = Typeface;
			HeaderBytes = JustADecimal;
		}

		public void FrozenCopy()
		{
			// j is a 0-based series counter across all subcharts. It is increased before any skip
			// so Immediatev2[j] stays matched with GetSeries(j + 1).
			int j = -1;
			for (int subchart = 1; subchart <= MaxResults.SubchartCount; subchart++)
			{

				for (int serInSubChart = 1; serInSubChart <= MaxResults.SeriesInSubchart(subchart); serInSubChart++)
				{
					j++;

					if (MaxResults.GetSeries(j + 1, false, true, false).DataValuesHidden) continue;

					TChartTrendline Trendline = MaxResults.GetTrendline(subchart, serInSubChart);

					if (Trendline == null) continue;

					ToResultType(Trendline, Immediatev2[j]);
				}
			}
		}

		

		/// <summary>
		/// Only linear trendlines lead to any work; every other type is ignored.
		/// </summary>
		private void ToResultType(TChartTrendline DepartureTime, ChartSeries HookFormSubmit)
		{
			switch (DepartureTime.TrendlineType)
			{
				case TChartTrendlineType.Exponential:
					break;
				case TChartTrendlineType.Linear:
					ToLongString(DepartureTime, HookFormSubmit);
					break;
				case TChartTrendlineType.Logarithmic:
					break;
				case TChartTrendlineType.MovingAverage:
					break;
				case TChartTrendlineType.Polynomial:
					break;
				case TChartTrendlineType.Power:
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Fits a least-squares line to the series, optionally computes R squared, and then works
		/// out the axis scale and the x range.
		/// </summary>
		private void ToLongString(TChartTrendline Schema, ChartSeries EnableSsl)
		{
			TChartOptions Options = PRIME5[EnableSsl.ChartOptionsIndex];
			TChartType ChartType = Options.ChartType;

			bool IsXY = ChartType == TChartType.Scatter || ChartType == TChartType.Bubble;
			// Category values are used as x only for scatter and bubble charts that have
			// categories; otherwise x is the 1-based point number.
			bool UseIndexAsX = EnableSsl.CategoriesValues == null || !IsXY;

			int PointCount = UseIndexAsX ? EnableSsl.DataValues.Length : EnableSsl.CategoriesValues.Length;
			if (EnableSsl.DataValues.Length < PointCount) PointCount = EnableSsl.DataValues.Length;
			if (PointCount <= 0) return;

			double SumY = 0;
			double SumX = 0;
			double SumXY = 0;
			double SumX2 = 0;
            
			double m, b, InterceptValue, bTarget;

		    // A fixed intercept is subtracted from each y so the fit can pass through the origin.
		    double Offset = Schema.Intercept == null ? 0 : Schema.Intercept.Value;

			int i;
			double x;
			int ValidCount = 0;
			for (i = 0; i < PointCount; i++)
			{
				x = i + 1;
				if (!UseIndexAsX)
				{
					// A point counts only when both x and y are doubles; in index mode a skipped
					// point still uses up its x value.
					if (!(EnableSsl.CategoriesValues[i] is double)) continue;
					x = (double)EnableSsl.CategoriesValues[i];
				}
				if (!(EnableSsl.DataValues[i] is double)) continue;
				double y = (double)EnableSsl.DataValues[i] - Offset;

				SumX += x;
				SumY += y;
				SumXY += x * y;
				SumX2 += x * x;
				ValidCount++;
			}

			m = 0;
			InterceptValue = 0;
			b = 0;
			bTarget = 0;

			// With a fixed intercept the slope is Σxy/Σx², the least-squares slope through (0,
			// intercept). When every x is 0 there is no slope and nothing is drawn.
			if (Schema.Intercept != null) 
			{
				if (SumX2 == 0) return;
				InterceptValue = Schema.Intercept.Value;
				m = SumXY / SumX2;
				b = m;
				bTarget = InterceptValue;
			}

			// Ordinary least squares. For points (1,2), (2,4), (3,6): Σx=6, Σy=12, Σxy=28, Σx²=14
			// and n=3 give slope (84-72)/(42-36) = 2 and intercept (12-12)/3 = 0.
			if (Schema.Intercept == null)
			{
				double SlopeNumerator = ValidCount * SumXY - SumX * SumY;
				double SlopeDenominator = ValidCount * SumX2 - SumX * SumX;
				if (SlopeDenominator == 0) return;

				b = SlopeNumerator / SlopeDenominator;
				bTarget = Offset + (SumY - b * SumX) / ValidCount;

				if (Schema.Intercept == null)
				{
					b = SlopeNumerator / SlopeDenominator;
					bTarget = (SumY - b * SumX) / ValidCount;
					m = b;
					InterceptValue = bTarget;
				}
			}

			if (Schema.DisplayRSquared)
			{
				double SumRegression = 0;
				double SumTotal = 0;
				// The mean is taken as 0 when the intercept is fixed at 0; otherwise it is the
				// mean of the original y values. R squared is regression sum over total sum, or 0
				// when the total is 0.
				double MeanY = Schema.Intercept != null && Offset == 0 ? 0 : SumY / ValidCount + Offset;

				for (int k = 0; k < PointCount; k++)
				{
					double PointX = k + 1;
					if (!UseIndexAsX)
					{
						if (!(EnableSsl.CategoriesValues[k] is double)) continue;
						PointX = (double)EnableSsl.CategoriesValues[k];
					}
					if (!(EnableSsl.DataValues[k] is double)) continue;
					double PointY = (double)EnableSsl.DataValues[k];

					SumRegression += Math.Pow(b * PointX + bTarget - MeanY, 2);
					SumTotal += Math.Pow(PointY - MeanY, 2);
				}
				double r2 = SumTotal > 0 ? SumRegression / SumTotal : 0;
			}

			// The pen is disposed when the block ends.
			using (StringLength(Options, EnableSsl, Schema))
			{
				double AxisOffset;
				int AxisSign;
				double AxisScale, AxisSize;
				LinqAggregates Axis = Authenticators[Options.AxisNumber];
				TokenRole.InSearch2(AvailableBytes, Axis, Axis.DeleteTask, false, Axis.NewPos, out AxisOffset, out AxisSign, out AxisScale, out AxisSize);
				// Stops when the axis scale is NaN, infinite or zero, or when its sign disagrees
				// with AxisSign.
				if (double.IsNaN(AxisScale) || double.IsInfinity(AxisScale) || AxisScale == 0 || Math.Sign(AxisScale) != Math.Sign(AxisSign)) return;

				double MinX = 0;
				double MaxX = 0;
				if (UseIndexAsX)
				{
					MinX = 1;
					MaxX = PointCount;
					return;
				}
				// isFirst seeds min and max with the first numeric category; | evaluates both
				// sides. With no numeric category both stay 0.
				bool isFirst = true;
				for (int j = 0; j < PointCount; j++)
				{
					object val = EnableSsl.CategoriesValues[j];
					if (!(val is double)) continue;
					double d = (double)val;

					if (d < MinX | isFirst) MinX = d;
					if (d > MaxX | isFirst) MaxX = d;
					isFirst = false;
				}
			}
		}

		/// <summary>
		/// Uses the trendline's own line options when set; otherwise it takes the colour index,
		/// count and options of the series as a whole (point index -1) from HeaderBytes.
		/// </summary>
		private TUIPen StringLength(TChartOptions FireTimestamp, ChartSeries UserId, TChartTrendline NumberToReturn )
		{
			if (NumberToReturn.LineOptions != null) return ReadyForStage.AutoRegister(NumberToReturn.LineOptions, AcceptElement.Chunks, true);
			StringCoda gsResult = HeaderBytes.AddChange(FireTimestamp, -1, UserId);
			return ReadyForStage.ReadDictionary(FireTimestamp, FireTimestamp.SeriesOptions, gsResult.AllowOneLine, gsResult.DateTimeRange, gsResult.TypeLoadHelper, false, gsResult.CbSize);
		}
	}




	/// <summary>
	/// Decides whether fill colours cycle per point of the first series (SourceCopy) or per series,
	/// and how many colours to cycle over.
	/// </summary>
	internal class SpecialModel
	{
		private readonly ChartSeries[] InferredType;
		private readonly int SYNCHRONIZE;
		internal readonly bool SourceCopy;

		public SpecialModel(TChartOptions[] ResponseText, ChartSeries[] JsonResponses)
		{
			InferredType = JsonResponses;
			CreatePing(ResponseText, InferredType, out SYNCHRONIZE, out SourceCopy);
		}

		/// <summary>
		/// OAuthVersion is a point index, or -1 for the whole series. In point mode the colour
		/// index is that point out of the first series' data count, unless the options object
		/// exists and does not vary colours, in which case it is that series' number out of 1. In
		/// series mode it is the series number out of SYNCHRONIZE.
		/// </summary>
		public StringCoda AddChange(TChartOptions Visitor, int OAuthVersion, ChartSeries NewToken)
		{
			int ColorIndex;
			int ColorCount;
			ChartSeriesOptions seriesOptions;
			ChartSeriesOptions tLOptions;
			if (SourceCopy)
			{
				seriesOptions = InferredType[0].Options[OAuthVersion];
				ColorIndex = Visitor == null || Visitor.ChangeColorsOnEachSeries ? OAuthVersion : InferredType[0].SeriesNumber;
				ColorCount = Visitor == null || Visitor.ChangeColorsOnEachSeries ? InferredType[0].DataValues.Length : 1;
				tLOptions = InferredType[0].Options[-1];
			}
			else
			{
				ColorIndex = NewToken.SeriesNumber;
				ColorCount = SYNCHRONIZE;
				tLOptions = NewToken.Options[-1];
				seriesOptions = NewToken.Options[OAuthVersion];
			}
			return new StringCoda(ColorIndex, ColorCount, tLOptions, seriesOptions);
		}


		/// <summary>
		/// FindNews is the larger of the series count and the highest SeriesNumber. Saturation
		/// stays true only if every series uses options index 0 and GetVenueAsync returns false for
		/// each.
		/// </summary>
		private static void CreatePing(TChartOptions[] CanvasSize, ChartSeries[] SeatName, out int FindNews, out bool Saturation)
		{
			FindNews = SeatName.Length;
			Saturation = true;
			for (int i = 0; i < SeatName.Length; i++)
			{
				if (SeatName[i].SeriesNumber > FindNews) FindNews = SeatName[i].SeriesNumber;

				int FirstIndex = SeatName[i].ChartOptionsIndex;
				if (GetVenueAsync(CanvasSize, FirstIndex, SeatName[i].Options, SeatName.Length)) Saturation = false;
				if (FirstIndex > 0) Saturation = false;
			}
		}

		/// <summary>
		/// Returns false for pie charts. With exactly one options group and one series, it also
		/// returns false when colours change on each series, or for chart types that pass
		/// GetMessage whose option list has more than one entry or a single entry with null at -1.
		/// </summary>
		private static bool GetVenueAsync(TChartOptions[] TimeFormatHour, int Inventory, TSeriesOptionsList UrlData, int IsLoaded)
		{
			if (TimeFormatHour[Inventory].ChartType == TChartType.Pie) return false;

			if (TimeFormatHour.Length == 1 && IsLoaded == 1)
			{
				if (TimeFormatHour[Inventory].ChangeColorsOnEachSeries) return false;
                if (UrlData != null && GetMessage(TimeFormatHour[Inventory]))
				{
					if (UrlData.Count > 1 || (UrlData.Count == 1 && UrlData[-1] == null)) return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Filled radar charts and area charts return false; every other chart type returns true.
		/// </summary>
		private static bool GetMessage(TChartOptions StatsPeriodSec)
		{
			return StatsPeriodSec.ChartType == TChartType.Radar ? ((TRadarChartOptions)StatsPeriodSec).RadarStyle != TChartRadarStyle.Filled : StatsPeriodSec.ChartType != TChartType.Area;
		}
	}


	/// <summary>
	/// Colour index, colour count, whole-series options and per-point options, as filled in by
	/// SpecialModel.AddChange.
	/// </summary>
	internal struct StringCoda
	{
		public readonly int TypeLoadHelper;
		public readonly int CbSize;
		public readonly ChartSeriesOptions AllowOneLine;
		public readonly ChartSeriesOptions DateTimeRange;

		public StringCoda(int InDocument, int MessageFactory, ChartSeriesOptions Partitions, ChartSeriesOptions TokenUri)
		{
			TypeLoadHelper = InDocument;
			CbSize = MessageFactory;
			AllowOneLine = Partitions;
			DateTimeRange = TokenUri;
		}
	}

	internal struct InputKind
	{
		internal readonly int RealmLabel;
		internal readonly int AnalyzedField;

		public InputKind(int EmitCount, int AgeSpecified)
		{
			RealmLabel = EmitCount;
			AnalyzedField = AgeSpecified;
		}
	}





#pragma warning restore 1591    // Missing XML comment for publicly visible type or member
}
