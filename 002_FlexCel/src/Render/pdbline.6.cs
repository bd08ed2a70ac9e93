/*
 * Lays out and draws the slices of a pie or doughnut series and positions their data labels, and
 * holds per-axis scaling state that can map values through a logarithm. SessionParam sums the
 * series values and walks the circle slice by slice, giving each slice an angle span in proportion
 * to its value. For each slice it places a label point, updates or creates the label entry in the
 * label collection, and fills and outlines the slice. ActionJackson keeps axis values either as
 * stored or in logarithm space, converting through a pair of inverse helpers.
 */
using System;
using FlexCel.Core;


#pragma warning disable 1591    //Missing XML comment for publicly visible type or member 'xxx'
namespace FlexCel.Render
{
	/// <summary>
	///  This class has the responsibility to print all pie charts.
	/// </summary>
	internal partial class PdbLine: OEM_ID
	{
		/// <summary>
		/// Puts the anchor point on the circle at Radius*ParamForceKey and picks the two alignments
		/// from the angle. csin45 is sin(π/4) ≈ 0.707: near the horizontal axis (|sin| &lt; 0.707)
		/// only the sign of cos decides, otherwise AdjustTime runs from 0 to 1 as cos goes from
		/// +0.707 to −0.707 (cos = 0 gives 0.5). SkipLockedRows is built the same way from sin.
		/// </summary>
		static void TranslatedAdd(double DstRight, double DstTop, double Radius, double Angle, out FlexCel.Core.TUIRectangle UnixEpoch, out BatchRequest DocumentLength, out CookieValue TopBlock, out double AdjustTime, out double SkipLockedRows)
		{
			AdjustTime = 0;
			SkipLockedRows = 0;
			double r = Radius * ParamForceKey;
			double sin = Math.Sin(Angle);
			double cos = Math.Cos(Angle);
			double csin45 = Math.Sin(0.5*Math.PI / 2);
			UnixEpoch = new FlexCel.Core.TUIRectangle(
				DstRight + r * cos,
				DstTop + r * sin,
				0, 0);

			if (Math.Abs(sin) < csin45)
			{
				if (cos > 0)
				{
					DocumentLength = BatchRequest.DayMap;
				}
				else
				{
					DocumentLength = BatchRequest.ImageSep;
				}
			}
			else
			{
				DocumentLength = BatchRequest.DayMap;
				AdjustTime = (1 - cos / csin45) / 2;
			}

			if (Math.Abs(cos) < csin45)
			{
				if (sin > 0)
				{
					TopBlock = CookieValue.InsertQuery;
				}
				else
				{
					TopBlock = CookieValue.TheInvoker;
				}
			}
			else
			{
				TopBlock = CookieValue.InsertQuery;
				SkipLockedRows = (1 - sin / csin45) / 2;
			}
		}

		/// <summary>
		/// Puts the label point halfway between the inner and outer radius along Angle, e.g. inner
		/// 20 and outer 80 give radius 50.
		/// </summary>
		static void FindMaster(FilterInput IsCollapsed, double DstRight, double DstTop, double InnerRadius, double Radius, double Angle)
		{
			double r = (InnerRadius + Radius) / 2;
			IsCollapsed.TypeMembers = new IntRect(new FlexCel.Core.TUIRectangle(
				DstRight + r * Math.Cos(Angle),
				DstTop + r * Math.Sin(Angle),
				0, 0));
			IsCollapsed.Newest = BatchRequest.FnDo19;
			IsCollapsed.NoAuth = CookieValue.ServiceType;
		}

		/// <summary>
		/// Puts the label point at four fifths of Radius along Angle.
		/// </summary>
		static void ReplaceWith(FilterInput OrderVersion, double DstRight, double DstTop, double Radius, double Angle)
		{
			double r = Radius * 4 / 5;
			OrderVersion.TypeMembers = new IntRect(new FlexCel.Core.TUIRectangle(
				DstRight + r * Math.Cos(Angle),
				DstTop + r * Math.Sin(Angle),
				0, 0));
			OrderVersion.Newest = BatchRequest.FnDo19;
			OrderVersion.NoAuth = CookieValue.ServiceType;
		}

		/// <summary>
		/// Returns without drawing when there is no data or the values sum to zero, since each
		/// slice's share is Value / Sum.
		/// </summary>
		private void SessionParam(FlexCel.Core.ChartSeries Statuses, FlexCel.Core.ExcelChart LowerDashes, PatternHelper LifetimeEvent,
			FlexCel.Core.TUIRectangle Quoting, FlexCel.Core.TPieChartOptions Counter7, double CancelText, double IdentifierType, bool AskForAttendee, QueryOperator FrameworkName)
		{
			if (Statuses == null || Statuses.DataValues == null || Statuses.DataValues.Length == 0) return;

			//Sum of values
			double Sum = 0;
			for (int i = 0; i < Statuses.DataValues.Length; i++)
			{
				double Value = SetFlags(Statuses, i);
				Sum += Value;
			}
			if (Sum == 0) return;

			// FirstSliceAngle is in degrees and is shifted back a quarter turn, so 0 gives −π/2
			// radians.
			double Angle = (double)(Counter7.FirstSliceAngle - 90) * Math.PI / 180;
			double DstRight = Quoting.Left + Quoting.Width / 2;
			double DstTop = Quoting.Top + Quoting.Height / 2;
			// The pie is centred in Quoting and uses the largest radius that fits in both width
			// and height.
			double r = Math.Min(Quoting.Width / 2, Quoting.Height / 2);
			double SliceDistance = 0;
			if (Counter7.SeriesOptions != null && Counter7.SeriesOptions.PieOptions != null) SliceDistance = Counter7.SeriesOptions.PieOptions.SliceDistance;
			if (Statuses.Options != null)
			{
				// The series default options override the chart-level slice distance for xlsx
				// charts and for any chart that is not a doughnut.
				if (LowerDashes.IsXlsxChart || !Counter7.IsDoughnut)
				{
					FlexCel.Core.ChartSeriesOptions def = Statuses.Options[-1];
					if (def != null && def.PieOptions != null) SliceDistance = def.PieOptions.SliceDistance;
				}
			}
			// Shrinks the radius so that slices pushed out by SliceDistance percent still fit: r =
			// 100 with SliceDistance 25 gives MidR = 80.
			double MidR = r / (1 + SliceDistance / 100);
			double MaxR = MidR;
			// CancelText is the hole size as a percentage of MidR, so 0 gives a full pie.
			double InnerRadius = CancelText * MidR / 100;

			for (int i = 0; i < Statuses.DataValues.Length; i++)
			{
				using (FlexCel.Core.TUIPen LinePen = Discover(Counter7, Counter7.SeriesOptions, Statuses.Options[-1], Statuses.Options[i], i, true, Statuses.DataValues.Length))
				{
					double Value = SetFlags(Statuses, i);
					// Each slice spans its share of a full turn, e.g. a value of 25 out of 100
					// spans π/2.
					double NextAngle = Angle + (Value / Sum) * 2 * Math.PI;

					FlexCel.Core.ChartSeriesOptions singleSeriesOptions = AskForAttendee ? AddEnumMembers(Counter7.SeriesOptions, Statuses.Options, i) : null;


					double midAngle = (Angle + NextAngle) / 2;
					double LabelX, LabelY;
					UnsafeError(DstRight, DstTop, singleSeriesOptions, midAngle,
						MidR * IdentifierType / 100, out LabelX, out LabelY);

					if (FrameworkName != null)
					{
						FilterInput dl = FrameworkName[i];
						bool Exists = dl != null;

						// When a slice has no label of its own, the series default label at index
						// -1 is used as a template.
						if (!Exists) dl = FrameworkName[-1];
						if (dl != null && !dl.StateData.LabelOptions.Deleted)
						{
							bool TmpColorInHigh;
							FlexCel.Core.ChartLineOptions TmpOpacity;
							GetFloatValue(FrameworkName, dl, out TmpColorInHigh, out TmpOpacity);

							if (Exists)
							{
								LoadFrom(dl, LabelX, LabelY, MidR * IdentifierType / 100, InnerRadius,
									Angle,
									NextAngle,
									LifetimeEvent.Outgoing, LifetimeEvent.RequestScheme, Changing, Quoting);
								dl.CatchingUp = Value / Sum;
								dl.ColorInHigh = TmpColorInHigh;
								dl.Opacity = TmpOpacity;
							}
							else
							{
								// A copy of the default label is made for this slice and stored at
								// index i, so the default entry itself is not changed.
								FilterInput dll = new FilterInput(TUIRectangle.Empty,
									dl.StateData, 0, TmpColorInHigh, TmpOpacity);
								LoadFrom(dll, LabelX, LabelY, MidR * IdentifierType / 100, InnerRadius,
									Angle,
									NextAngle,
									LifetimeEvent.Outgoing, LifetimeEvent.RequestScheme, Changing, Quoting);
								FrameworkName.ModifyRoute(i, dll);
								dll.CatchingUp = Value / Sum;
							}
						}
					}


					using (FlexCel.Core.TUIBrush FillBrush = GetCurrentChar(LifetimeEvent.Eventbox, IsVirtual, Quoting, Counter7,
						Counter7.SeriesOptions,
						Statuses.Options[-1],
						Statuses.Options[i], i, CurveG, Statuses.DataValues.Length))
					{

						LifetimeEvent.ObjectEquals(null, null, LinePen, FillBrush,
							UnicodeTest(LabelX, LabelY, MidR * IdentifierType / 100, MaxR * IdentifierType / 100,
							InnerRadius, InnerRadius, Angle, NextAngle), true);
						// Advancing here makes the next slice start where this one ends.
						Angle = NextAngle;

					}
				}
			}
		}

		/// <summary>
		/// True for positions that are not set explicitly: Any, AutoPie and Automatic.
		/// </summary>
		private static bool IsPartialOnly(FlexCel.Core.TDataLabelPosition DataLabelPosition)
		{
			return DataLabelPosition == FlexCel.Core.TDataLabelPosition.Any
				|| DataLabelPosition == FlexCel.Core.TDataLabelPosition.AutoPie
				|| DataLabelPosition == FlexCel.Core.TDataLabelPosition.Automatic;
		}

		private static readonly double MethodSymbols = 10.0 / 20000;
	}

	/// <summary>
	/// Holds per-axis settings such as fonts, line, tick and range options, date units and label
	/// data, plus values that can be kept on a logarithmic scale.
	/// </summary>
	internal class ActionJackson
	{
		internal double FpSave;
		internal double NonScheduled;
		internal double AllLayouts;
		internal double EqualsArray;

		internal bool Authentication;
		internal bool TryAgain;
		internal bool Combobox;

		internal double BigInt;
		internal double TaskCount;

		internal bool InsertedText;

		internal FlexCel.Core.TFlxChartFont CurrentAwaiter;
		internal string AllOperations;
		internal string RemoveFirst;
		[FlexCel.Core.Borrower]
		internal FlexCel.Core.TAxisLineOptions Applied;
		[FlexCel.Core.Borrower]
		internal FlexCel.Core.TAxisTickOptions Original;
		[FlexCel.Core.Borrower]
		internal FlexCel.Core.TAxisRangeOptions BadXri;
		internal bool NewBsonString;
		internal bool Implicit;
		internal bool ReDisplay;
		internal double StateInEquals;
		internal bool IsAccessor;

		internal FlexCel.Core.TDateUnits Interfaces;
		internal FlexCel.Core.TDateUnits FlushLocker;
		internal FlexCel.Core.TDateUnits Floatprec;

		internal bool EpochTime;
		internal bool StopOnEof;
		internal FlexCel.Core.TUIRectangle OrdersRepo;
		internal object[] RenamedField;
		internal FlexCel.Core.TDataLabel Duration;
		internal double? ConferenceCode;
		internal double? Pack2;
		internal double? CurveR;
		internal double? RedirectUrl;

		public bool CurrentNode;
		public bool EventType;
		public bool TxtPort;
		public bool BaseRuleSet;
		public bool Program;
		public bool AttachButton;

		/// <summary>
		/// The constructor sets only the four range values and four flags; IsMethodOwned goes to
		/// TryAgain and Keyword to Combobox.
		/// </summary>
		internal ActionJackson(
			double TopLeftPoint,
			double ThreadName,
			double CurrentChar,
			double XmlEncode,
			bool SaveAll,
			bool Keyword,
			bool IsMethodOwned,
			bool CurrentHeader
		)
		{
			FpSave = TopLeftPoint;
			NonScheduled = ThreadName;
			AllLayouts = CurrentChar;
			EqualsArray = XmlEncode;

			Authentication = SaveAll;
			Combobox = Keyword;
			TryAgain = IsMethodOwned;

			StopOnEof = CurrentHeader;
		}

		/// <summary>
		/// With ReDisplay set, returns the logarithm in base StateInEquals; base 10 goes through
		/// Math.Log10. Otherwise the value is returned unchanged.
		/// </summary>
		internal double StopEditing(double UniqueColumns)
		{
			if (!ReDisplay) return UniqueColumns;
			if (StateInEquals == 10)
				return Math.Log10(UniqueColumns);
			return Math.Log(UniqueColumns, StateInEquals);
		}

		/// <summary>
		/// Inverse of StopEditing: with ReDisplay set, raises StateInEquals to the given power, so
		/// base 10 and 2 give 100.
		/// </summary>
		internal double EnumModuleRefs(double TokenUri)
		{
			if (!ReDisplay) return TokenUri;
			return Math.Pow(StateInEquals, TokenUri);
		}

		/// <summary>
		/// Easting, IsEditable and IsObsolete keep their fields as plain values and show them in
		/// logarithm space: storing 2 with base 10 sets the field to 100, and reading gives 2
		/// again.
		/// </summary>
		internal double Easting
		{
			get { return StopEditing(BigInt); }
			set { BigInt = EnumModuleRefs(value); }
		}

		internal double IsEditable
		{
			get { return StopEditing(FpSave); }
			set { FpSave = EnumModuleRefs(value); }
		}

		internal double IsObsolete
		{
			get { return StopEditing(NonScheduled); }
			set { NonScheduled = EnumModuleRefs(value); }
		}

		/// <summary>
		/// CurrentToken and Recovering keep their fields in logarithm space and show plain values.
		/// On a log scale any value below the base is raised to the base, so the stored logarithm
		/// is at least 1: with base 10, setting 5 stores 1 and reading gives 10, while setting 1000
		/// stores 3.
		/// </summary>
		internal double CurrentToken
		{
			get { return EnumModuleRefs(EqualsArray); }
			set
			{
				if (ReDisplay && value < StateInEquals)
				{
					EqualsArray = StopEditing(StateInEquals);
				}
				else EqualsArray = StopEditing(value);
			}
		}
		internal double Recovering
		{
			get { return EnumModuleRefs(AllLayouts); }
			set
			{
				if (ReDisplay && value < StateInEquals)
				{
					AllLayouts = StopEditing(StateInEquals);
				}
				else AllLayouts = StopEditing(value);
			}
		}
	}
}
#pragma warning restore 1591 //Missing XML comment for publicly visible type or member 'xxx'
