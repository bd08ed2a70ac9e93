/*
 * Holds the settings of one chart axis and converts between raw values and plotting space. When
 * FManaged is set, GetViewFolder takes the logarithm in base Connecting and Ascending raises
 * Connecting to a power, so each undoes the other; otherwise both return their input unchanged.
 * The properties pair a stored field with these conversions.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Helps when rendering charts.
	/// </summary>
	internal class RpcTypes
	{
		internal double FHasLongJmp;
		internal double NotInScriipt;
		internal double BlendOp;
		internal double MultiLine;
		internal bool AgeLabel;
		internal bool Doubleclick;
		internal bool NonExactMatch;
		internal double AddAccessor;
		internal double UsingVariable;
		internal bool ColBegin;
		internal TFlxChartFont ExpanderLabel;
		internal string PromptText;
		internal string NativeInt;
		[Borrower()]
		internal TAxisLineOptions StateReadOnly;
		[Borrower()]
		internal TAxisTickOptions FileBasename;
		[Borrower()]
		internal TAxisRangeOptions PropertyTest;
		internal bool PointerHover;
		internal bool Occupancy;
		internal bool FManaged;
		internal double Connecting;
		internal bool NoSpec;
		internal TDateUnits WindowsDash;
		internal TDateUnits VerFEBuild;
		internal TDateUnits Unused;
		internal bool Unloaded;
		internal bool VECTOR;
		internal TUIRectangle MacroKey;
		internal object[,] MaxFileAge;
		internal string[,] PeekToken;
		internal bool TotalFileSize;
		internal TDataLabel ServerUserKey;
		internal MagicWandTool Socket;
		internal MagicWandTool TpSize;
		public bool StateSelected;
		public bool IsSending;
		public bool InputPolicy;
		public bool TheDescription;
		public bool Importer;
		public bool Thistype;
		public int CbLines;
		public bool Padlock;
		public int ReaderId;
		
		/// <summary>
		/// Returns Occupancy, except that it is false when both PointerHover and Padlock are set.
		/// </summary>
		public bool CountryType
		{
			get
			{
				if (PointerHover && Padlock) return false;
				return Occupancy;
			}
		}

		/// <summary>
		/// FManaged is not set here and starts false, so the conversions below return values
		/// unchanged until it is set.
		/// </summary>
		internal RpcTypes(double FMax, double FWorkingMax, double FMin, double FWorkingMin, bool FIsLogarithmic, bool FIsReversed, bool FMarginMax, bool FMarginMin)
		{
			FHasLongJmp = FMax;
			this.NotInScriipt = FWorkingMax;
			this.BlendOp = FMin;
			this.MultiLine = FWorkingMin;
			this.AgeLabel = FIsLogarithmic;
			this.NonExactMatch = FIsReversed;
			this.Doubleclick = FMarginMax;
			VECTOR = FMarginMin;
		}

		internal double GetViewFolder(double IsGenericTask)
		{
			if (!FManaged) return IsGenericTask;
			// Base 10 uses Math.Log10, and other bases use Math.Log with that base. With base 10,
			// 1000 maps to 3, and Ascending maps 3 back to 1000.
			if (Connecting == 10) return Math.Log10(IsGenericTask);
			else return Math.Log(IsGenericTask, Connecting);
		}

		internal double Ascending(double MainQueue)
		{
			if (!FManaged) return MainQueue;
			return Math.Pow(Connecting, MainQueue);
		}

		/// <summary>
		/// HandlerStart, ConditionType and AllRules keep raw values in their fields and return them
		/// in plotting space. Their setters take plotting-space values.
		/// </summary>
		internal double HandlerStart
		{
			get
			{
				return GetViewFolder(AddAccessor);
			}
			set
			{
				AddAccessor = Ascending(value);
			}
		}

		internal double ConditionType
		{
			get
			{
				return GetViewFolder(FHasLongJmp);
			}
			set
			{
				FHasLongJmp = Ascending(value);
			}
		}

		internal double AllRules
		{
			get
			{
				return GetViewFolder(NotInScriipt);
			}
			set
			{
				NotInScriipt = Ascending(value);
			}
		}

		/// <summary>
		/// SubValue and Morning work the other way round: the fields hold plotting-space values and
		/// the getters return raw ones. On a log axis, setting any value below the base stores the
		/// base, so with base 10 setting 5 reads back as 10.
		/// </summary>
		internal double SubValue
		{
			get
			{
				return Ascending(MultiLine);
			}
			set
			{
				if (FManaged && value < Connecting)
					MultiLine = GetViewFolder(Connecting);
				else
					MultiLine = GetViewFolder(value);
			}
		}

		internal double Morning
		{
			get
			{
				return Ascending(BlendOp);
			}
			set
			{
				if (FManaged && value < Connecting)
					BlendOp = GetViewFolder(Connecting);
				else
					BlendOp = GetViewFolder(value);
			}
		}
	}
}
