/*
 * Indexes chart data labels by series and chart, and sorts and buckets numeric chart values.
 * OAuthTools files each label, wrapped in a DatabaseHelper, under a TabTextElement key built from
 * a series number and a chart number, with -1 in the unused slot. Lookups fall back from a series
 * key to a chart key, caching a per-series copy of what they find. EventCall sorts a value array,
 * tracks the lowest and highest value after rounding it to a day, month or year, and maps
 * positions between the original and sorted orders. The other types hold data or return a fixed
 * rectangle.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render

{
	#region Private classes
	internal class OAuthTools : Dictionary<TabTextElement, MyWrapper>
	{
		/// <summary>
		/// Registers every chart default label, with -1 as series and i as chart, before any series
		/// label with -1 as chart.
		/// </summary>
		internal OAuthTools(TDataLabel[] SomeOtherValue, TChartOptions[] WTimeout){
			for (int i = 0; i < WTimeout.Length; i++)
				if (WTimeout[i].DefaultLabel != null) 
		{
				// Both indices are overwritten on the caller's label object, so a default label is
				// filed under data point -1 and carries no series.
				WTimeout[i].DefaultLabel.DataPointIndex = -1;
				WTimeout[i].DefaultLabel.SeriesIndex = -1;
				GetBlobImpl(-1, new DatabaseHelper(TUIRectangle.Empty, WTimeout[i].DefaultLabel, 0), i);
			}
			foreach (TDataLabel l in SomeOtherValue)
		{
				// Only labels whose LinkedTo is TLinkOption.DataLabel are indexed; all others are
				// skipped.
				if (l.LinkedTo == TLinkOption.DataLabel)
				{
					GetBlobImpl(l.SeriesIndex, new DatabaseHelper(TUIRectangle.Empty, l, 0), -1);
				}
			}
		}
		/// <summary>
		/// Looks up the entry through ComputeIndex, so a series entry may be created from a chart
		/// entry first; a new empty entry is added under the exact key only when the lookup gives
		/// null. The label is then stored under its own DataPointIndex.
		/// </summary>
		private void GetBlobImpl(int BooleanValue, DatabaseHelper ErrorImagePath, int EventName)
		{
			MyWrapper d = ComputeIndex(BooleanValue, EventName);
			if (d == null)
			{
				d = new MyWrapper();
				Add(new TabTextElement(BooleanValue, EventName), d);
			}
			d.CoalesceTest(ErrorImagePath.NoResponse.DataPointIndex, ErrorImagePath);
		}

		/// <summary>
		/// Tries the series key (IsBound, -1) first, then the chart key (-1, FillSelection). For
		/// example, with a chart default filed under (-1, 0), ComputeIndex(2, 0) misses (2, -1),
		/// finds (-1, 0), copies each entry with SeriesIndex set to 2, and returns that copy.
		/// </summary>
		internal MyWrapper ComputeIndex(int IsBound, int FillSelection)
		{
			MyWrapper d;
			
			if (TryGetValue(new TabTextElement(IsBound, -1), out d)) return d;
			if (TryGetValue(new TabTextElement(-1, FillSelection), out d))
				if (d != null)
				{
					MyWrapper d1 = new MyWrapper();

					foreach (int i in d.Keys)
					{
						// The copy is deep enough that setting SeriesIndex here leaves the
						// chart-level label untouched.
						DatabaseHelper dh = (DatabaseHelper) d[i].Clone();
						if (dh.NoResponse != null) dh.NoResponse.SeriesIndex = IsBound;
						d1.CoalesceTest(i, dh);
					}
					d = d1;
					// Caches the copy under the series key, so later calls for series 2 take the
					// first lookup and get this same object, whatever FillSelection they pass.
					Add(new TabTextElement(IsBound, -1), d);
					return d;
				}

			return null;
		}

	}

	internal class DatabaseHelper: ICloneable
	{
		internal TUIRectangle DecimalCtor;
		internal TDataLabel NoResponse;
		internal double MethodProps;

		internal bool OneToMany;
		internal ChartLineOptions AllVisualLines;

		internal ExecuteMethod StoredContext;
		internal OpenIdLogin InlineVar;
				
		internal double GitVersion;
		internal double ClosesExprs;
		internal TPointF CacheOrder;

		internal BehaviorSpec InitObj;
		internal BehaviorSpec IsVirtualCall;

		/// <summary>
		/// Fills only the rectangle, label and number; StoredContext and InlineVar get fixed
		/// starting values, and every other field keeps its type default.
		/// </summary>
		internal DatabaseHelper(TUIRectangle ArrayProperty, TDataLabel ViewData, double PeopleCustom)
		{
			DecimalCtor = ArrayProperty;
			NoResponse = ViewData;
			MethodProps = PeopleCustom;

			StoredContext = ExecuteMethod.ReferencedType;
			InlineVar = OpenIdLogin.WrappedObject;
		}

		#region ICloneable Members

		public object Clone()
		{
			// MemberwiseClone shares reference fields, so the label and line options are cloned
			// separately to let a copy's label be changed without altering the source.
			DatabaseHelper c = (DatabaseHelper) MemberwiseClone();
			if (NoResponse != null) c.NoResponse = (TDataLabel) NoResponse.Clone();
			if (AllVisualLines != null) c.AllVisualLines = (ChartLineOptions)AllVisualLines.Clone();

			return c;
		}

		#endregion
	}

	internal class HelloJob
	{
		internal TPointF[] TypesGoHere;
		internal TPointF[] PopCount;
		internal TPointF[] ScopeDocument;
		internal TPointF[] Event4;
		internal bool[] MdFamANDAssem;
		internal bool[] HttpPortDescr;
		internal double TypeReference;
		internal TChartDropBars MutualAuth;
		public HelloJob()
		{
		}
	}
	

	internal struct RootNamespace
	{
		internal ChartSeries JobMgr;
		internal TPointF[] OrderBys;
		internal ChartSeriesOptions RetReg;
		internal BehaviorSpec ParameterType;
		internal BehaviorSpec LastPartition;

		internal RootNamespace(ChartSeries ImageId, TPointF[] BlockStack, ChartSeriesOptions NavigatePage, BehaviorSpec IsDefType, BehaviorSpec BundleInit)
		{
			JobMgr = ImageId;
			OrderBys = BlockStack;
			RetReg = NavigatePage;
			ParameterType = IsDefType;
			LastPartition = BundleInit;
		}

	}

	internal struct SocketProxy: IComparable
	{	
		internal int ReadImmediate;
		internal double Interface;
		internal SocketProxy(int AppGuid, double Widget)
		{
			ReadImmediate = AppGuid;
			Interface = Widget;
		}

		#region IComparable Members

		/// <summary>
		/// Orders by Interface alone and casts the argument, so comparing with anything that is not
		/// a SocketProxy throws.
		/// </summary>
		public int CompareTo(object OptionalInt)
		{
			return this.Interface.CompareTo(((SocketProxy)OptionalInt).Interface);
		}

		#endregion
	}

	internal class EventCall
	{
		private int[] Hidden;
		private int[] LogicalNot;
		private FlexCel.Core.ExcelFile NoBody;

		internal double FnDo18;
		internal double UniqueColors;
	
		internal EventCall(FlexCel.Core.ExcelFile Supported)
		{
			NoBody = Supported;
		}

		#region Methods

		/// <summary>
		/// Returns false for a null array or when any non-null entry is not a double. Nulls are
		/// skipped silently, and if no double is found the min and max keep their earlier values.
		/// </summary>
		internal bool AddChange(ChartSeries HasBody, ConsoleTable HasWidget, object[] ImageFormats)
		{
			if (ImageFormats == null) return false;
				
			bool b = true;
			List<SocketProxy> v = new List<SocketProxy>(ImageFormats.Length);

			bool first = true;

			for (int i = 0; i < ImageFormats.Length; i++)
			{
				if (ImageFormats[i] == null) continue;
				if (!(ImageFormats[i] is double))
				{
					b = false;
					continue;
				}
				double x = (double)ImageFormats[i];
				v.Add(new SocketProxy(i, x));
				
				if (first)
				{
					// Min and max are taken over the rounded values from VisitSpan, while the sort
					// below uses the raw values.
					FnDo18 = VisitSpan(x, HasWidget);
					UniqueColors = FnDo18;
					first = false;
				}
				else
				{
					double z = VisitSpan(x, HasWidget);
					if (z < FnDo18) FnDo18 = z;
					if (z > UniqueColors) UniqueColors = z;
				}
			}
			// List.Sort is not stable, so equal values may end up in either order.
			v.Sort();
			Hidden = new int[ImageFormats.Length];
			LogicalNot = new int[ImageFormats.Length];
			// Every slot of both maps starts at -1, which stays in the slots past the count of numeric
			// values and at the original positions of non-numeric values, so the lookups below leave
			// those positions unchanged.
			for (int i = 0; i < Hidden.Length; i++)
			{
				Hidden[i] = -1;
				LogicalNot[i] = -1;
			}

			// For [5, null, 2], the sorted pairs are (2, 2) and (0, 5), which gives LogicalNot =
			// [2, 0, -1] and Hidden = [1, -1, 0].
			for (int i = 0; i < v.Count; i++)			
			{
				LogicalNot[i] = v[i].ReadImmediate;
				Hidden[v[i].ReadImmediate] = i;
			}

			return b;
		}

		/// <summary>
		/// Maps a sorted position to its original index, returning the input unchanged when no map
		/// exists, the position is out of range or the slot holds -1.
		/// </summary>
		internal int ProcessLogin(int IsEnabled)
		{	
			if (LogicalNot == null) return IsEnabled;
			if (IsEnabled >= LogicalNot.Length) return IsEnabled;
			if (LogicalNot[IsEnabled] < 0) return IsEnabled;
			return LogicalNot[IsEnabled];
		}
		
		/// <summary>
		/// Maps an original index to its sorted position, with the same pass-through cases as
		/// ProcessLogin.
		/// </summary>
		internal int TriggerPaused(int MyAddress)
		{
			if (Hidden == null) return MyAddress;
			if (MyAddress >= Hidden.Length) return MyAddress;
			if (Hidden[MyAddress] < 0) return MyAddress;
			return Hidden[MyAddress];
		}

		/// <summary>
		/// Spread of the rounded values, highest minus lowest.
		/// </summary>
		internal double Finder{get{return UniqueColors - FnDo18;}}
		#endregion 
		/// <summary>
		/// NewBsonInt32 floors to a whole number (45000.7 gives 45000); AuthReq and AclMetaRead
		/// move the date to the first of its month or year, reading and writing serials with the
		/// workbook's 1904 setting. Any other unit returns the value unchanged.
		/// </summary>
		internal double VisitSpan(double HasGetHashCode, ConsoleTable ButtonToolTip)
		{
			switch (ButtonToolTip)
			{
				case ConsoleTable.NewBsonInt32: return Math.Floor(HasGetHashCode);
				case ConsoleTable.AuthReq: DateTime d = FlexCel.Core.FlxDateTime.FromOADate(HasGetHashCode, NoBody.OptionsDates1904); return FlexCel.Core.FlxDateTime.ToOADate(new DateTime(d.Year, d.Month, 1), NoBody.OptionsDates1904);
				case ConsoleTable.AclMetaRead: return FlexCel.Core.FlxDateTime.ToOADate(new DateTime(FlexCel.Core.FlxDateTime.FromOADate(HasGetHashCode, NoBody.OptionsDates1904).Year, 1, 1), NoBody.OptionsDates1904);
			}

			return HasGetHashCode;
		}

		/// <summary>
		/// Steps a date serial by IsDateTime days, months or years according to the unit, with
		/// ShowTabs passed as the 1904 flag.
		/// </summary>
		internal static double WriteLiteralTo(double DataSize, ConsoleTable IsPolymorphic, int IsDateTime, bool ShowTabs)
		{
			switch (IsPolymorphic)
			{
            case ConsoleTable.NewBsonInt32: return FlexCel.Core.FlxDateTime.ToOADate(FlexCel.Core.FlxDateTime.FromOADate(DataSize, ShowTabs).AddDays(IsDateTime), ShowTabs);
            case ConsoleTable.AuthReq: return FlexCel.Core.FlxDateTime.ToOADate(FlexCel.Core.FlxDateTime.FromOADate(DataSize, ShowTabs).AddMonths(IsDateTime), ShowTabs);
            case ConsoleTable.AclMetaRead: return FlexCel.Core.FlxDateTime.ToOADate(FlexCel.Core.FlxDateTime.FromOADate(DataSize, ShowTabs).AddYears(IsDateTime), ShowTabs);
			}

			return DataSize;
		}

		/// <summary>
		/// Gives the day count of one step in each unit: 30 for AuthReq, 365 for AclMetaRead, and 1
		/// for any other unit.
		/// </summary>
		internal static int PutDefault(ConsoleTable BodyString)
		{
			switch (BodyString)
			{
				case ConsoleTable.AuthReq: return 30;
				case ConsoleTable.AclMetaRead: return 365;
				default: return 1;
			}
		}

	}
			internal class RevisionClass: OPWrapper2
	{
		private TUIRectangle REMOVE;

		/// <summary>
		/// A factor of exactly 1 keeps the rectangle as given; any other factor scales width and
		/// height but keeps X and Y.
		/// </summary>
		public RevisionClass(TUIRectangle TokenNotFound, double IsUnknownBang) 
		{
			if (IsUnknownBang == 1) REMOVE = TokenNotFound;
			else REMOVE = new TUIRectangle(TokenNotFound.X, TokenNotFound.Y, TokenNotFound.Width * IsUnknownBang, TokenNotFound.Height * IsUnknownBang);
		}
	

		#region OPWrapper2 Members
		
		public TUIRectangle TestVersion123(TXlsCellRange FolderSize, TUIRectangle SomeList, TClientAnchor IsProbingOnly)
		{
			// Ignores all its arguments and returns the rectangle fixed at construction.
			return REMOVE;
		}

		public void BitwiseXor(int Cancelled, int CallLocation, ClassType ErrorStream, FileChunk IdProperty, ref TUIRectangle LessSource, ref TUIRectangle NumJobsFired)
		{}
		#endregion
	}

	internal struct SetupFixture
	{
		internal bool Accessor;
		internal bool Widgets;
		internal bool Subscriptions;
		internal TPointF[] SourceCount;

		internal SetupFixture(bool DataForSpan, bool HasLoadError, bool OutputProp) 
		{
			Accessor = DataForSpan;
			Widgets = HasLoadError;
			Subscriptions = OutputProp;
			// A struct constructor must assign every field, so the point array is set to null
			// here.
			SourceCount = null;
		}
	}


	internal class FileType
	{
		internal MemberBase HeadersIndex;
		internal int ChunkDirty;

		internal FileType(MemberBase FormsService, int Expires)
		{
			HeadersIndex = FormsService;
			ChunkDirty = Expires;
		}
	}

	#endregion

}
