/*
 * Holds small value and holder types plus GuidList, which reads one chart series' raw point values
 * and stores two results. The first is the smallest and largest value after each is rounded down
 * to a date unit. The second is a pair of index maps between each point's original position and
 * its position after sorting. DefineEvent must run first; before it, CreateTagSpan and GetModule
 * return their argument unchanged and CurLength is 0. The static helpers step an OLE date by whole
 * units and give a rough day count per unit.
 */
using System;

using FlexCel.Core;
using System.Collections.Generic;


namespace FlexCel.Render
{
   internal struct EvalFlags
	{
		private readonly int EvalFlags_Binding;
		private readonly int ListCreated;

		public EvalFlags(int Binding, int IsListCreated)
		{
			EvalFlags_Binding = Binding;
			ListCreated = IsListCreated;
		}
		
		/// <summary>
		/// Null or a boxed value of any other type gives false; otherwise both fields are compared
		/// through the == operator.
		/// </summary>
		public override bool Equals(object obj)
		{if (!(obj is EvalFlags)) return false;
         return (EvalFlags)obj == this;
		}
		
		public override int GetHashCode()
		{
         return RgbFixture.Uncache(new int[]{EvalFlags_Binding, ListCreated});
		}

		public static bool operator ==(EvalFlags o1, EvalFlags o2)
		{
			return o1.EvalFlags_Binding == o2.EvalFlags_Binding && o1.ListCreated == o2.ListCreated;
		}

		public static bool operator !=(EvalFlags o1, EvalFlags o2)
		{
			return !(o1 == o2);
		}
	}


	internal class SubVector: Dictionary<int, TypeParameter>
	{
		internal int PlusAssign;

		/// <summary>
		/// Hides the dictionary indexer so that a missing key gives null instead of throwing.
		/// </summary>
		internal TypeParameter this[int Key]
		{
			get
			{
				TypeParameter Result;
				if (!TryGetValue(Key, out Result)) return null;
				return Result;
			}
		}

		internal void HandleSeeAlso(int Key, TypeParameter Value)
		{
			// PlusAssign only grows and starts at 0, so negative keys never lower it. It is raised
			// before Add, so a duplicate key still updates it even though Add then throws.
			if (Key > PlusAssign) PlusAssign = Key;
			Add(Key, Value);
		}
	}


	internal class TypeParameter
	{
		internal UnaryPixelOp IterationCode;
		internal TDataLabel AlphaUpper;
		internal double ScrollStart;
		internal bool BackGc;
		internal ChartLineOptions TreeView;
		internal MyService MultiView;
		internal NamedArgument Preparing;
		internal double Figure;
		internal double IsTraceEnabled;
		internal TPointF StateError;
		internal TextSegment OrderingRole;
		internal TextSegment MemStreams;

		internal ModuleTable LBrace;

		/// <summary>
		/// Starts from a shallow MemberwiseClone, then replaces AlphaUpper, TreeView and LBrace
		/// with their own copies when they are not null. Every other field keeps what the shallow
		/// copy gave it.
		/// </summary>
		public TypeParameter TimeInsert()
		{
			var result = (TypeParameter)MemberwiseClone();
			if (AlphaUpper != null) result.AlphaUpper = (TDataLabel)AlphaUpper.Clone();
			if (TreeView != null) result.TreeView = (ChartLineOptions)TreeView.Clone();
			if (LBrace != null) result.LBrace = LBrace.ForAccessToken();
			return result;
		}

		/// <summary>
		/// Fields not set here, such as Figure, StateError and LBrace, keep their default values.
		/// </summary>
		internal TypeParameter(TUIRectangle Squirrel, TDataLabel CorObjectValue, double ContinueKind, bool LabeledLatLngs, ChartLineOptions RangeStart)
		{
			IterationCode = new UnaryPixelOp(Squirrel);
			AlphaUpper = CorObjectValue;
			ScrollStart = ContinueKind;
			MultiView = MyService.FpSave;
			Preparing = NamedArgument.XapUri;
			BackGc = LabeledLatLngs;
			TreeView = RangeStart;
		}
	}

	internal class ModuleTable
	{
		internal double PIMapping;
		internal double TcpPortEnv;
		internal double StateIdle;
		internal double FooBar;
		internal double Pseudo;
		internal TUIRectangle TestMode;
		internal MyService AssemblyFlags;
		internal NamedArgument ResultNode;
		internal double RequestTracing;
		internal double ResolveLinkTos;

		/// <summary>
		/// The order of arguments does not follow the order of fields: the first argument goes to
		/// TcpPortEnv and the third to PIMapping. The remaining fields stay at their defaults.
		/// </summary>
		public ModuleTable(double ChildPopup, double NotEqual, double DefaultTitle, double SourceVersion, double Notifications)
		{
			TcpPortEnv = ChildPopup;
			StateIdle = NotEqual;
			PIMapping = DefaultTitle;
			FooBar = SourceVersion;
			Pseudo = Notifications;
		}

		public ModuleTable ForAccessToken()
		{
			return (ModuleTable) MemberwiseClone();
		}
	}

	internal class MvcApplication
	{
		/// <summary>
		/// An append-only list; the indexer passes through List bounds checking, and FieldOfView
		/// reports the count.
		/// </summary>
		readonly List<ContentFolder> PairwiseUnique = new List<ContentFolder>();

		internal MvcApplication()
		{
		}

		public void ShouldBe(ContentFolder PairwiseUnique)
		{
			this.PairwiseUnique.Add(PairwiseUnique);
		}

		public ContentFolder this[int Index]
		{
			get
			{
                return PairwiseUnique[Index];
			}
		}

		public int FieldOfView
		{
			get{return PairwiseUnique.Count;}
		}

	}
	

	internal class GuidList
	{
		private int[] SourceFam;
		private int[] BundlePostTest;
		private readonly ExcelFile Code;

		internal double GetByOid = 0;
        internal double NodeContent;

		internal GuidList(ExcelFile Text)
		{
			Code = Text;
		}

		internal bool DefineEvent(ChartSeries Series, TDateUnits BusyToolTip, object[] Bodytype)
		{
			// A null array returns false and leaves both maps and the min/max as they were.
			if (Bodytype == null) return false;
			bool Result = true;
			List<ChunkFooter> List = new List<ChunkFooter>(Bodytype.Length);

			bool First = true;
			for (int i = 0; i < Bodytype.Length; i++)
			{
				// Null points are skipped quietly; a non-double point is also skipped but makes
				// the method return false.
				if (Bodytype[i] == null) continue;
				if (!(Bodytype[i] is double))
				{
					Result = false;
					continue;
				}

				double val = (double)Bodytype[i];

				List.Add(new ChunkFooter(i , val));
				// The first valid point sets both the minimum and the maximum, so the field
				// defaults never take part. For example, the values 5.7, 2.2 and 9.1 in Days give
				// 5, 2 and 9. GetByOid becomes 2, NodeContent becomes 9, and CurLength is 7. If
				// there is no valid point, both keep their earlier values.
				if (First)
				{
                    GetByOid = InvokeCancel(val, BusyToolTip);
                    NodeContent = GetByOid;
                    First = false;
				}
				else
				{
					double d = InvokeCancel(val, BusyToolTip);
					if (d < GetByOid) GetByOid = d;
					if (d > NodeContent) NodeContent = d;
				}
			}

			// The sort uses ChunkFooter's own comparison; each entry keeps its original array
			// index in Contacts.
			List.Sort();

			SourceFam = new int[Bodytype.Length];
			BundlePostTest = new int[Bodytype.Length];
			// Every slot is preset to -1. SourceFam entries for null or non-double points are
			// never written below, so they stay -1.
			for (int i = 0; i < SourceFam.Length; i++)
			{
				SourceFam[i] = -1;
				BundlePostTest[i] = -1;
			}

			// BundlePostTest maps a sorted rank to an original index, and SourceFam maps the other
			// way. For the input [3.0, null, 1.0], suppose the sort puts index 2 first. Then
			// BundlePostTest is [2, 0, -1] and SourceFam is [1, -1, 0].
			for (int i = 0; i < List.Count; i++)
			{
				BundlePostTest[i] = List[i].Contacts;
				SourceFam[List[i].Contacts] = i;
			}
			return Result;
		}

        internal int CreateTagSpan(int IsLaunchingNew)
		{
			// Converts a sorted rank to the original index. The argument is returned unchanged
			// when the maps are missing, the argument is past their end, or the slot is -1. A
			// negative argument is outside the range.
			if (BundlePostTest == null) return IsLaunchingNew;
			if (IsLaunchingNew >= BundlePostTest.Length) return IsLaunchingNew;
			if (BundlePostTest[IsLaunchingNew] < 0) return IsLaunchingNew;
			return BundlePostTest[IsLaunchingNew];
		}

		internal int GetModule(int AuthorityUrl)
		{
			// The inverse of CreateTagSpan, mapping an original index to its rank, with the same
			// fallbacks.
			if (SourceFam == null) return AuthorityUrl;
			if (AuthorityUrl >= SourceFam.Length) return AuthorityUrl;
			if (SourceFam[AuthorityUrl] < 0) return AuthorityUrl;
			return SourceFam[AuthorityUrl];
		}


        internal double CurLength
		{
			get{return NodeContent - GetByOid;}
		}

		/// <summary>
		/// Rounds down to the start of the unit. Days floors the value, Months moves the date to
		/// the 1st of its month, and Years moves it to January 1. Conversions follow the workbook's
		/// 1904 date setting, and any other unit returns the value unchanged.
		/// </summary>
		internal double InvokeCancel(double SpeechRegion, TDateUnits TypeKeyword)
		{			
			
			switch (TypeKeyword)
			{
				case TDateUnits.Days:
					return Math.Floor(SpeechRegion);
				case TDateUnits.Months:
					DateTime d = FlxDateTime.FromOADate(SpeechRegion, Code.OptionsDates1904);
					return FlxDateTime.ToOADate(new DateTime(d.Year, d.Month, 1), Code.OptionsDates1904);
				case TDateUnits.Years:
					return FlxDateTime.ToOADate(new DateTime(FlxDateTime.FromOADate(SpeechRegion, Code.OptionsDates1904).Year, 1, 1), Code.OptionsDates1904);
			}
			return SpeechRegion;
		}


		/// <summary>
		/// Adds HasEndTag whole units through DateTime, with PaddingTop choosing the 1904 system.
		/// Adding months or years this way respects month lengths, unlike adding a fixed count of
		/// days.
		/// </summary>
		internal static double TestHue(double Uppercase, TDateUnits GoBackToStart, int HasEndTag, bool PaddingTop)
		{
			
			switch (GoBackToStart)
			{
				case TDateUnits.Days:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(Uppercase, PaddingTop).AddDays((double)HasEndTag), PaddingTop);
				case TDateUnits.Months:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(Uppercase, PaddingTop).AddMonths(HasEndTag), PaddingTop);
				case TDateUnits.Years:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(Uppercase, PaddingTop).AddYears(HasEndTag), PaddingTop);
			}
			return Uppercase;
		}


		/// <summary>
		/// A rough length in days for each unit: 30 for Months, 365 for Years, and 1 for anything
		/// else.
		/// </summary>
		internal static int MakeJsonPost(TDateUnits CurrentResults)
		{
			switch (CurrentResults)
			{
				case TDateUnits.Months:
					return 30;
				case TDateUnits.Years:
					return 365;
			}
			return 1;
		}

	}
 
	
	internal struct HelperResult
	{
		public double ReadonlyMask;
		public double CModReqD;
		public double VOLATILE;
		public double RoundingMode;
		public double SentAsyncs;

		public HelperResult(double Nullreal, double TwitterSearch, double Geography, double Conference, double Secondaries)
		{
			ReadonlyMask = Nullreal;
			CModReqD = TwitterSearch;
			VOLATILE = Geography;
            RoundingMode = Conference;
			SentAsyncs = Secondaries;
		}
	}


	internal struct ListingContext
	{
		public readonly int HASHMAP;
		public readonly int CatchHandler;
		public readonly ChartSeriesOptions OptionalMap;
		public readonly ChartSeriesOptions Alternate;

		public ListingContext(int SourceFile, int Altitude, ChartSeriesOptions Member2, ChartSeriesOptions LastEventId)
		{
			HASHMAP = SourceFile;
			CatchHandler = Altitude;
			OptionalMap = Member2;
			Alternate = LastEventId;
		}
	}
 

	internal struct DMDSLBase
	{
		internal readonly int TextEncoding;
		internal readonly int Account;

		public DMDSLBase(int YadisLocation, int AcceptCharset)
		{
			TextEncoding = YadisLocation;
			Account = AcceptCharset;
		}
	}
}
