/*
 * Lays out and draws the slices of a pie or doughnut series. EnumSignatures adds up the series
 * values, sizes a circle to fit the plot rectangle, and walks the points in order. Each point's
 * share of the total becomes an angular sweep that starts where the previous slice ended. For each
 * slice it builds a pen and brush, places or updates the point's data label, and passes the wedge
 * from GenericMethod to TrimTo.CanBuildFrom. CreateForTest, SkipEOL and IsLiteralMatch compute
 * label anchor points on a circle around a center.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;

namespace FlexCel.Render
{
	internal partial class Wireup: SecureModule
	{
		/// <summary>
		/// Anchors a zero-size rectangle at angle AllowDocking on a circle of radius LeftExpression
		/// * LpRebootMsg around (CacheEnabled, FormsService), then picks alignments from the angle.
		/// Near the horizontal axis the horizontal alignment is fixed by the sign of cos. Elsewhere
		/// it is AddAccessor, with AuthorizeLabel as a 0 to 1 fraction. The vertical alignment
		/// mirrors this, using sin and RootElement.
		/// </summary>
		private static void CreateForTest(double CacheEnabled, double FormsService, double LeftExpression, double AllowDocking, out TUIRectangle PrivateGetter, out OuterDest OperatorName, out Win32Point ValueDouble,out double AuthorizeLabel, out double RootElement)
		{
			// Both fractions stay 0 unless their axis falls into the sliding case below.
			AuthorizeLabel = 0;
			RootElement = 0;
			double A = LeftExpression * LpRebootMsg;

			double sin = Math.Sin(AllowDocking);
			double cos = Math.Cos(AllowDocking);
			double CornerSz = Math.Sin(Math.PI/4);

			PrivateGetter = new TUIRectangle(CacheEnabled + A * cos, FormsService + A * sin, 0, 0);
			// sin(45°) ≈ 0.707 splits the circle into four 90-degree sectors centred on the axes.
			if (Math.Abs(sin) < CornerSz)
			{
				if (cos > 0)
				{
					OperatorName = OuterDest.AddAccessor;
				}
				else
				{
					OperatorName = OuterDest.DwReserved1;
				}
			}
			else
			{
				OperatorName = OuterDest.AddAccessor;
				// Across this sector cos runs from +0.707 to -0.707, so the fraction runs from 0
				// to 1, and cos = 0 gives 0.5.
				AuthorizeLabel = (1 - cos / CornerSz) / 2;
			}
			if (Math.Abs(cos) < CornerSz)
			{
				if (sin > 0)
				{
					ValueDouble = Win32Point.StateUnfocused;
				}
				else
				{
					ValueDouble = Win32Point.RPRealmUri;
				}
			}
			else
			{
				ValueDouble = Win32Point.StateUnfocused;
				RootElement = (1 - sin / CornerSz) / 2;
			}
		}

		private static void SkipEOL(ContainsADest IsNotPublic, double InputLength, double BTreeLocations, double TryBlock, double LastContact, double IsSelected)
		{
			// The anchor sits midway between the two radii: 40 and 100 give 70 along angle
			// IsSelected.
			double r = (LastContact + TryBlock) / 2;

			IsNotPublic.COMMITTING = new SimpleQuery(new TUIRectangle(InputLength + r * Math.Cos(IsSelected), BTreeLocations + r * Math.Sin(IsSelected), 0, 0));
			IsNotPublic.Thisadjust = OuterDest.TitleBar;
			IsNotPublic.InitObject = Win32Point.FileExists;
		}

		private static void IsLiteralMatch(ContainsADest OutputFiles, double SetMethod, double Geometries, double WholeWords, double ErrorStream)
		{
			// The anchor sits at four fifths of the radius, for example 80 for a radius of 100.
			double r = WholeWords * 4 / 5;
			OutputFiles.COMMITTING = new SimpleQuery(new TUIRectangle(SetMethod + r * Math.Cos(ErrorStream), Geometries + r * Math.Sin(ErrorStream), 0, 0));
			OutputFiles.Thisadjust = OuterDest.TitleBar;
			OutputFiles.InitObject = Win32Point.FileExists;
		}

		private void EnumSignatures(ChartSeries EndLine, ExcelChart ArrivalTime, MemberIcon TrimTo, TUIRectangle AddAnnotations, TPieChartOptions IsAtSafePoint, double Height, double HandleSize, Boolean StreamsToSend, ArraySeq_bool RootVisual)
		{
			if (EndLine == null || EndLine.DataValues == null || EndLine.DataValues.Length == 0) return;

			double total = 0;
			int i;
			double ssa, cx, cy, SliceDistance, emax, emin, eminn;
			for (i = 0; i < EndLine.DataValues.Length; i++)
			{
				double v = ExpandNodes(EndLine, i);
				total += v;
			}

			// A zero total leaves no shares to split and would divide by zero further down.
			if (total == 0)
			{
				return;
			}
			// FirstSliceAngle is in degrees. It is shifted back a quarter turn and then converted
			// to radians.
			ssa = (IsAtSafePoint.FirstSliceAngle - 90) * Math.PI/180;
			cx = AddAnnotations.Left + AddAnnotations.Width / 2;
			cy = AddAnnotations.Top + AddAnnotations.Height / 2;

			double minSize = Math.Min(AddAnnotations.Width / 2, AddAnnotations.Height / 2);

			SliceDistance = 0;
			if (IsAtSafePoint.SeriesOptions != null && IsAtSafePoint.SeriesOptions.PieOptions != null) SliceDistance = IsAtSafePoint.SeriesOptions.PieOptions.SliceDistance;
			if (EndLine.Options != null)
			{
				// The series-level slice distance replaces the chart-level one, except in doughnut
				// charts that are not xlsx.
				if (ArrivalTime.IsXlsxChart || !IsAtSafePoint.IsDoughnut)
				{
					ChartSeriesOptions sopt = EndLine.Options[-1];
					if (sopt != null && sopt.PieOptions != null) SliceDistance = sopt.PieOptions.SliceDistance;
				}
			}

			// Shrinks the radius so a slice pushed out by SliceDistance percent still fits:
			// minSize 100 with SliceDistance 25 gives 80.
			emax = minSize/(1 + SliceDistance/100);
			emin = emax;
			// Inner radius as a percentage of the outer one: Height 50 with emax 80 gives 40.
			eminn = emax * Height / 100;

			for (i = 0; i < EndLine.DataValues.Length; i++)
			{
				using (TUIPen APen = OnClear(IsAtSafePoint, IsAtSafePoint.SeriesOptions, EndLine.Options[-1], EndLine.Options[i], i, true, EndLine.DataValues.Length)) //stylePen
				{
					double v = ExpandNodes(EndLine, i);
					// The sweep is the value's share of a full turn, so a value of 1 out of a
					// total of 4 spans π/2.
					double esa = ssa + v / total * 2 * Math.PI;
					ChartSeriesOptions opt = null;
					// Per-point options are looked up only when StreamsToSend is set; otherwise
					// VeryMagic2 receives null.
					if (StreamsToSend)
					{
						opt = ToHexString(IsAtSafePoint.SeriesOptions, EndLine.Options, i);
					}
					double lx, ly;
					// From the mid-angle and the scaled radius this yields lx, ly, which serve as
					// the center for both this slice's label and its wedge.
					VeryMagic2(cx, cy, opt, (ssa + esa) / 2, emax * HandleSize / 100, out lx, out ly);

					#region DataLabels
					if (RootVisual != null)
					{
						ContainsADest t = RootVisual[i];
						bool hadPtLabels = t != null;
						// A point without its own label falls back to the series-wide entry at
						// index -1.
						if (!hadPtLabels) t = RootVisual[-1];

						if (t != null && !t.UpperBounds.LabelOptions.Deleted)
						{
							bool autoText;
							ChartLineOptions autoFmt;

							FromObjectRaw(RootVisual, t, out autoText, out autoFmt);

							if (hadPtLabels)
							{
								OnDragEnter(t, lx, ly, emax * HandleSize / 100, eminn, ssa, esa, TrimTo.Proxy, TrimTo.TypeRef, IdProperties, AddAnnotations);
								// MethodDef keeps the slice's fraction of the total, for example
								// 0.25.
								t.MethodDef = v / total;
								t.OneWayToSource = autoText;
								t.UserAction = autoFmt;
							}
							else
							{
								// A new label is built from the series default and stored at this
								// point's index, so later reads of RootVisual[i] find it directly.
								var LocalB = new ContainsADest(TUIRectangle.Empty, t.UpperBounds, 0, autoText, autoFmt);
								OnDragEnter(LocalB, lx, ly, emax * HandleSize / 100, eminn, ssa, esa, TrimTo.Proxy, TrimTo.TypeRef, IdProperties, AddAnnotations);
								RootVisual.StoreElements(i, LocalB);
								LocalB.MethodDef = v / total;
							}
						}
					}
					#endregion

					using (TUIBrush ABrush = TwoPartial(TrimTo.SourceMember, GetPointer, AddAnnotations, IsAtSafePoint, IsAtSafePoint.SeriesOptions, EndLine.Options[-1], EndLine.Options[i], i, NegativeOne, EndLine.DataValues.Length)) //style brush
					{
						TrimTo.CanBuildFrom(null, null, APen, ABrush, GenericMethod(lx, ly, emax * HandleSize / 100, emin * HandleSize / 100, eminn, eminn, ssa, esa), true);
						// The next slice starts where this one ended.
						ssa = esa;
					}
				}
			}
		}

		private static bool Test2Keys(TDataLabelPosition ReadWriteProp)
		{
			return ReadWriteProp == TDataLabelPosition.Any || ReadWriteProp == TDataLabelPosition.AutoPie || ReadWriteProp == TDataLabelPosition.Automatic;
		}

		private static readonly double PublicKeyRead = 0.0005d;
	}

	/// <summary>
	/// Pairs the given string with a FakeObject built from the two integers; the constructor does
	/// not set VnodeProcess.
	/// </summary>
	internal class HomogenizeEx
	{
		internal string GreaterEqual;
		internal FakeObject SchedSignaler;
		internal TUISize VnodeProcess;

		internal HomogenizeEx(string Param2, int InMemorySize, int ContentToShow)
		{
			GreaterEqual = Param2;
			SchedSignaler = new FakeObject(InMemorySize, ContentToShow);
		}
	}
}
