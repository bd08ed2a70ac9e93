/*
 * Small holder types used while a report runs: a sortable list of TimerData, and a list of
 * HttpFile results that updates only newly added items in batches. There is also a double that
 * refuses negatives, records of parts paired with values, evaluation of a cell value to a double,
 * an ordinal string splitter and plain int records. ArgbFixture.RelativeUrl reuses
 * CommandB.SwitchMode7 for its evaluation.
 */
using System;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Keeps TimerData in insertion order until CreateRevert sorts it with the LocalTemporary
	/// comparer. The indexer and InstanceId read the list as it stands, so sorted order is seen
	/// only after CreateRevert.
	/// </summary>
	internal class PngOptimizer
	{
	    private readonly List<TimerData> PositiveLimit;

	    public PngOptimizer()
		{
			PositiveLimit = new List<TimerData>();
		}

	    public void ApplyToAll(TimerData NextChar)
		{
			PositiveLimit.Add(NextChar);
		}

	    public int InstanceId {get {return PositiveLimit.Count;}}
		public TimerData this[int Count] {get {return PositiveLimit[Count];}}

	    public void CreateRevert()
		{
			LocalTemporary  ts = new LocalTemporary();
			PositiveLimit.Sort(ts);
		}

	}

    internal class LengthAdapter : IEnumerable<HttpFile>
    {
	    private readonly List<HttpFile> EnergyOffset;
	    private int Serialized;

		public LengthAdapter()
		{
            EnergyOffset = new List<HttpFile>();
			Serialized = 0;
		}

	    /// <summary>
	    /// Stores the value returned by HotelTypes.NextOne(), not HotelTypes itself.
	    /// </summary>
	    public void EmitMoveNext(HttpFile HotelTypes)
		{
			EnergyOffset.Add(HotelTypes.NextOne());
		}

		/// <summary>
		/// Calls PathAttribute only on items added since the previous call, then records the count
		/// in Serialized. For example, with 3 items the first call updates items 0..2; after two
		/// more adds, the next call updates only items 3 and 4.
		/// </summary>
		public void CollectMethods(int Rows, int Cols)
		{
			int C = EnergyOffset.Count;
			for (int I = Serialized; I < C; I = checked(I + 1))
				EnergyOffset[I].PathAttribute(Rows, Cols);

			Serialized = C;
		}

		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator()
		{
			return EnergyOffset.GetEnumerator();
		}

		#endregion

		#region IEnumerable<HttpFile> Members

		IEnumerator<HttpFile> IEnumerable<HttpFile>.GetEnumerator()
		{
			return EnergyOffset.GetEnumerator();
		}

		#endregion
	}

	#region InitialsBand
	internal class FileChunk
	{
		private double Inherits; //must be >= 0
		private double Annotations;
		private bool HeapList;

	    public FileChunk(double BsonArray, double Sender, bool TravelMode)
		{
		    CorProcess = BsonArray;
		    TextMarkers = Sender;
		    Dockerfile = TravelMode;
		}

	    public double CorProcess
		{
			get {return Inherits;}
			set
			{
				// Negative values are stored as 0 to keep the field's >= 0 rule. The constructor
				// assigns through this property, so its argument is clamped too.
				if (value < 0) 
				{
					Inherits = 0; 
					return;
				}

				Inherits = value; 
			}
		}

		public double TextMarkers
		{
			get {return Annotations;}
		    set {Annotations = value;}
		}
		
		public bool Dockerfile
		{
			get {return HeapList;}
		    set {HeapList = value;}
		}
	}
	#endregion

	#region RequestInfoSet
    internal class ArgbFixture
    {
	    internal InputBehavior FoldData;
	    internal Scanline OneWayToSource;
	    internal TOneCellValue MinOrbital;
	    internal TOneCellValue TheTracedNode;

	    public ArgbFixture(InputBehavior TopField, Scanline Filtering, TOneCellValue Epsilon, TOneCellValue Omega)
	    {
			FoldData = TopField;
			OneWayToSource = Filtering;
		    MinOrbital = Epsilon;
		    TheTracedNode = Omega;
	    }

	    /// <summary>
	    /// Delegates to CommandB.SwitchMode7, so a null Formula gives 0.
	    /// </summary>
	    public static double RelativeUrl(ExcelFile Workbook, TOneCellValue Formula)
	    {
		    return CommandB.SwitchMode7(Workbook, Formula);
	    }
    }
    #endregion

	#region FormatSlot
	internal class CommandB
	{
		internal SocketProxy LuisService;
		internal SocketProxy Tvals;
		internal TOneCellValue IndexRebuild;
		internal TOneCellValue SystemClass;

	    public CommandB(SocketProxy OutputText, SocketProxy ParamString, TOneCellValue Separator, TOneCellValue StringType)
		{
			LuisService = OutputText;
			Tvals = ParamString;
		    IndexRebuild = Separator;
		    SystemClass = StringType;
		}

	    /// <summary>
	    /// Evaluates the value in a fresh RootModule bound to the workbook, with all four position
	    /// arguments set to 0, and converts ObjectDef using the current culture. A null
	    /// ValueCategory returns 0 without evaluating.
	    /// </summary>
	    internal static double SwitchMode7(ExcelFile ObjectWb, TOneCellValue ValueCategory)
	    {
		    if (ValueCategory == null) return 0;
			RootModule Context = new RootModule();
			Context.WriteDouble = ObjectWb;
		    ValueCategory.LessOrEqual(0, 0, 0, 0, Context);
		    return Convert.ToDouble(Context.ObjectDef, CultureInfo.CurrentCulture);
	    }
	}
	#endregion

	#region LocationInForms

	internal class Declarator
	{

		internal string[] NonVariant;
		internal object Original;
		internal bool JsonURL;

	    public Declarator(string[] StateUrl, object CommentType)
		{
			NonVariant = StateUrl;
		    Original = CommentType;
			JsonURL = false;
	    }

        public Declarator(string[] AllDay, object Expired, bool FilterStart)
        {
            NonVariant = AllDay;
            Original = Expired;
            JsonURL = FilterStart;
        }

	    /// <summary>
	    /// Returns a new Declarator with JsonURL set that shares the same NonVariant array and
	    /// Original object; this instance is left unchanged.
	    /// </summary>
	    public Declarator UpdateToken()
		{
			return new Declarator(NonVariant, Original, true);
		}
	}

	#endregion

	#region CentroidMissionInformation

	internal static class FakeInputNode
	{
	    /// <summary>
	    /// Splits RatingsCount at each ordinal occurrence of Existing. For example, "a,,b" split on
	    /// "," gives "a", "" and "b". A trailing separator adds no final empty piece ("a," gives
	    /// only "a"), and an empty RatingsCount gives one empty string because the loop body runs
	    /// once. Null input or an empty separator returns
	    /// CustomLanguage.AppendLabel&lt;string&gt;() instead.
	    /// </summary>
	    internal static string[] LockToETag(string RatingsCount, string Existing)
	    {
		    if (RatingsCount == null || Existing == null || Existing.Length == 0) return CustomLanguage.AppendLabel<string>();
			List<string> Ret = new List<string>();
			int L = 0;
			do
			{
				int F = RatingsCount.IndexOf(Existing, L, StringComparison.Ordinal);
				if (F < 0) F = RatingsCount.Length;
				Ret.Add(RatingsCount.Substring(L, checked(F-L)));
				L = checked(F + Existing.Length);
			} while (L < RatingsCount.Length);
			
			return Ret.ToArray();
	    }
	    }	
  	#endregion

	//struct because you can pass it as ref.
	internal struct InputArg
	{
		internal int ChatManage; 
		internal TExcelObjectList CurrentPos;

		/// <summary>
		/// Rows is not used; ChatManage starts at 0 with a new list.
		/// </summary>
		public InputArg(int Rows)
		{
			ChatManage = 0; 
			CurrentPos = new TExcelObjectList(true);
		}

		/// <summary>
		/// The result depends on ChatManage at call time. Because this is a struct, changes made to
		/// ChatManage on a copy are not seen by the original.
		/// </summary>
		public long[] GetNextToken()
		{
			return CurrentPos.GetBoolValue(ChatManage);
		}
	}

	internal class ArrayContainer
	{
		internal int Markdown; 
		internal int DivideRole; 
		internal int MainName; 
		public ArrayContainer(int FormulaMaxR1C1, int R1C1ColCount, int ExpectedLength)
		{
			Markdown = FormulaMaxR1C1;
			DivideRole = R1C1ColCount; 
			MainName = ExpectedLength; 
		}
	}
}
