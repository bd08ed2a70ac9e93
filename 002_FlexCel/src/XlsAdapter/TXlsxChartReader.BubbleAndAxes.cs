/*
 * Reads the elements of a bubble chart group, its series, band formats, display units and several
 * axis kinds into in-memory objects, one element per call. Each reader follows the same shape. If
 * dataReader reports EndOfStream, it calls CreateFrom and stops. Otherwise it saves the element
 * name from PopToken, advances with CreateFrom, and loops until UpdateTab reports the close of
 * that name, dispatching each child on the name from OpenIdSelector. Unknown children go to
 * XmlAndJson, or to a shared handler such as CtorBadUri for axes. Value readers take the "val"
 * attribute, call AsJEnumerable, then map the string to an enum with a fixed fallback.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class TXlsxChartReader
	{
		/// <summary>
		/// Collects every bandFmt child into messageQueue, skipping any band format that comes back
		/// null. Unlike the other readers, the loop runs only when CreateFrom returns true, which
		/// has the same effect as returning early.
		/// </summary>
		private void StringifyHtml(List<TXlsxBandFormat> messageQueue)
		{
			if (dataReader.EndOfStream)
			{
				dataReader.CreateFrom();
				return;
			}

			string entitlement = dataReader.PopToken();
			if (dataReader.CreateFrom())
				while (!dataReader.UpdateTab(entitlement))
				{
					switch (dataReader.OpenIdSelector())
					{
						#region
						case "bandFmt":
						{
							// AddFolder leaves its out value null when EndOfStream was set or
							// CreateFrom failed, which is why the null check follows.
							AddFolder(out TXlsxBandFormat internalErrorMessage);
							if (internalErrorMessage != null)
								messageQueue.Add(internalErrorMessage);
							break;
						}
						#endregion

						default:
							dataReader.XmlAndJson();
							break;
					}
				}
		}

		/// <summary>
		/// Builds one band format: idx goes to UID and spPr to the writer field. m stays null on
		/// both early exits and is created only after the reader has advanced past the element
		/// start.
		/// </summary>
		private void AddFolder(out TXlsxBandFormat m)
		{
			m = null;
			if (dataReader.EndOfStream)
			{
				dataReader.CreateFrom();
				return;
			}

			string validEntitlement = dataReader.PopToken();
			if (!dataReader.CreateFrom()) return;
			m = new TXlsxBandFormat();

			while (!dataReader.UpdateTab(validEntitlement))
			{
				switch (dataReader.OpenIdSelector())
				{
					#region Pdf
					case "idx": m.UID = LongStringTest(); break;

					case "spPr": TestSparse(out m.writer); break;
					#endregion

					default: dataReader.XmlAndJson(); break;
				}
			}
		}
		/// <summary>
		/// The group object is added to toList before anything is read, so an element that ends
		/// early still leaves an empty group in the list.
		/// </summary>
		private void CloseBrace(List<TChartGroupBase> toList)
		{
			MemberExpr m = new MemberExpr();
			toList.Add(m);

			if (dataReader.EndOfStream)
			{
				dataReader.CreateFrom();
				return;
			}

			string validEntitlement = dataReader.PopToken();
			if (!dataReader.CreateFrom()) return;

			List<TXlsxBandFormat> iterators = new List<TXlsxBandFormat>();

			while (!dataReader.UpdateTab(validEntitlement))
			{
				// The child name from OpenIdSelector is not used here; CreateIterator decides what
				// each child means, filling m and adding band formats to iterators.
				dataReader.OpenIdSelector();
				CreateIterator(m, iterators);
			}

			// Formats is assigned only when at least one band format was read, so an element
			// without any keeps whatever Formats the constructor set.
			if (iterators.Count > 0) m.Formats = iterators.ToArray();
		}

		/// <summary>
		/// Reads a bubble chart group into a new PintaCanvas that is added to toList first. Series
		/// go to b.data, axis ids to b.AxisIds, and any child not listed falls to ReadLine(b).
		/// </summary>
		private void CreateGet(List<TChartGroupBase> toList)
		{
			PintaCanvas b = new PintaCanvas();
			toList.Add(b);

			if (dataReader.EndOfStream)
			{
				dataReader.CreateFrom();
				return;
			}

			string validEntitlement = dataReader.PopToken();
			if (!dataReader.CreateFrom()) return;

			while (!dataReader.UpdateTab(validEntitlement))
			{
				switch (dataReader.OpenIdSelector())
				{
					#region Pdf
					case "varyColors": b.varyColors = EntireBuffer(); break;

					// Each ser element appends one more series to b.data.
					case "ser": GetGridFS(ref b.data); break;

					case "bubble3D": b.bubble3D = EntireBuffer(); break;

					case "bubbleScale": b.bubbleScale = HttpUrl4(100); break;

					case "showNegBubbles": b.showNegBubbles = EntireBuffer(); break;

					case "sizeRepresents": b.sizeRepresents = ElemMatch(); break;

					case "axId": MakeRed(ref b.AxisIds); break;
					#endregion

					default: ReadLine(b); break;
				}
			}
		}

		/// <summary>
		/// Creates the series list on first use, appends a new series through WithModel, then fills
		/// the returned series, so the series is already in the list even if reading it stops
		/// early.
		/// </summary>
		private void GetGridFS(ref TXlsxChartSeriesList<SubDestination> imaginary)
		{
			if (imaginary == null) imaginary = new TXlsxChartSeriesList<SubDestination>();

			SubDestination ser = imaginary.WithModel(new SubDestination());
			EventsEmitted(ser);
		}

		/// <summary>
		/// Reads one bubble series. invertIfNegative, dPt, bubbleSize and bubble3D are handled
		/// here; every other child goes to FreezeInternal(ser).
		/// </summary>
		private void EventsEmitted(SubDestination ser)
		{
			if (dataReader.EndOfStream)
			{
				dataReader.CreateFrom();
				return;
			}

			string entitlement = dataReader.PopToken();
			if (!dataReader.CreateFrom()) return;
			List<Examples> dpts = new List<Examples>();
			while (!dataReader.UpdateTab(entitlement))
			{
				switch (dataReader.OpenIdSelector())
				{
					#region Pdf
					case "invertIfNegative": ser.k020c033c72924dce8e5f2a89482873e1 = EntireBuffer(); break;

					// Data points from all dPt children are gathered in dpts in document order.
					case "dPt": ExceptionTest2(dpts); break;

					case "bubbleSize": ParseStub(out ser.nf3075f268c2c41fb90133fd88964e907); break;
					
					case "bubble3D": ser.i0bdb626438894b98a4c10d524d504dae = EntireBuffer(); break;
					#endregion

					default: FreezeInternal(ser); break;
				}
			}
			// The data point holder is created only when at least one dPt was read; with none,
			// that field is left untouched.
			if (dpts.Count > 0)
			{
				ser.c593d5fcafb24454a979fe47426519b14 = new ULongLiteral();
				ser.c593d5fcafb24454a979fe47426519b14.items = dpts.ToArray();
			}
		}

		/// <summary>
		/// Maps sizeRepresents: "area" gives Area, "w" gives Width, and any other value, including
		/// a missing attribute, falls back to Area.
		/// </summary>
		private TXlsxBubbleSizeKind ElemMatch()
		{
			string val = dataReader.GetAttribute("val");
			dataReader.AsJEnumerable();
			switch (val)
			{
				#region Pdf
				case "area": return TXlsxBubbleSizeKind.Area;

				case "w": return TXlsxBubbleSizeKind.Width;
				#endregion

				default: return TXlsxBubbleSizeKind.Area;
			}
		}

		/// <summary>
		/// Reads a value axis. crossBetween, majorUnit, minorUnit and dispUnits are handled here;
		/// every other child goes to CtorBadUri for the fields all axis types share.
		/// </summary>
		private void GetByIndex(List<TXlsxChartAxis> toList)
		{
			TXlsxValueAxis v = new TXlsxValueAxis();
			toList.Add(v);

			if (dataReader.EndOfStream)
			{
				dataReader.CreateFrom();
				return;
			}

			string validEntitlement = dataReader.PopToken();
			if (!dataReader.CreateFrom()) return;

			while (!dataReader.UpdateTab(validEntitlement))
			{
				switch (dataReader.OpenIdSelector())
				{
					#region Pdf
					case "crossBetween": v.aId = FindFunction(); break;

					case "majorUnit": v.majorUnit = ToMemberGetter(); break;

					case "minorUnit": v.minorUnit = ToMemberGetter(); break;

					case "dispUnits": AsNormal(out v.dispUnits); break;
					#endregion

					default: CtorBadUri(v); break;
				}
			}
		}

		/// <summary>
		/// "midCat" gives midCat; "between" and any other value give between.
		/// </summary>
		private TXlsxCrossBetween FindFunction()
		{
			string val = dataReader.GetAttribute("val");
			dataReader.AsJEnumerable();
			switch (val)
			{
				#region Pdf
				case "between": return TXlsxCrossBetween.between;

				case "midCat": return TXlsxCrossBetween.midCat;
				#endregion

				default: return TXlsxCrossBetween.between;
			}
		}

		/// <summary>
		/// Reads display units. custUnit and builtInUnit overwrite each other: custUnit sets type
		/// to none and stores the number, while builtInUnit sets the type and resets custUnit to 0,
		/// so whichever comes last decides. For example, builtInUnit "thousands" followed by
		/// custUnit 500 ends with type none and custUnit 500.
		/// </summary>
		private void AsNormal(out TXlsxDisplayUnits disp)
		{
			disp = null;
			if (dataReader.EndOfStream)
			{
				dataReader.CreateFrom();
				return;
			}

			string validEntitlement = dataReader.PopToken();
			if (!dataReader.CreateFrom()) return;
			disp = new TXlsxDisplayUnits();

			while (!dataReader.UpdateTab(validEntitlement))
			{
				switch (dataReader.OpenIdSelector())
				{
					#region Pdf
					case "custUnit": disp.type = TXlsxDisplayUnit.none; disp.custUnit = AddOperator(); break;

					case "builtInUnit": disp.type = LoadModuleFile(); disp.custUnit = 0; break;

					case "dispUnitsLbl": PerformQuery(out disp.dispUnitsLbl); break;

					// extLst is kept on the object as a TKeptXmlElement rather than parsed.
					case "extLst": disp.ReadTableIndex(new TKeptXmlElement(dataReader)); break;
					#endregion

					default: dataReader.XmlAndJson(); break;
				}
			}
		}

		/// <summary>
		/// Maps builtInUnit names one to one. An unknown name gives none, the same type that
		/// custUnit stores.
		/// </summary>
		private TXlsxDisplayUnit LoadModuleFile()
		{
			string val = dataReader.GetAttribute("val");
			dataReader.AsJEnumerable();
			switch (val)
			{
				#region Pdf
				case "hundreds": return TXlsxDisplayUnit.hundreds;

				case "thousands": return TXlsxDisplayUnit.thousands;

				case "tenThousands": return TXlsxDisplayUnit.tenThousands;

				case "hundredThousands": return TXlsxDisplayUnit.hundredThousands;

				case "millions": return TXlsxDisplayUnit.millions;

				case "tenMillions": return TXlsxDisplayUnit.tenMillions;

				case "hundredMillions": return TXlsxDisplayUnit.hundredMillions;

				case "billions": return TXlsxDisplayUnit.billions;

				case "trillions": return TXlsxDisplayUnit.trillions;
				#endregion

				default: return TXlsxDisplayUnit.none;
			}
		}

		/// <summary>
		/// Reads the display-units label. dispUnitsLbl is created only after the reader advances,
		/// so it stays null on early exits; layout, tx, spPr and txPr are each read by their own
		/// reader.
		/// </summary>
		private void PerformQuery(out ComLogger dispUnitsLbl)
		{
			dispUnitsLbl = null;
			if (dataReader.EndOfStream)
			{
				dataReader.CreateFrom();
				return;
			}

			string validEntitlement = dataReader.PopToken();
			if (!dataReader.CreateFrom()) return;
			dispUnitsLbl = new ComLogger();

			while (!dataReader.UpdateTab(validEntitlement))
			{
				switch (dataReader.OpenIdSelector())
				{
					#region Pdf
					case "layout": ValidateChange(out dispUnitsLbl.Redirect); break;

					case "tx": GetSecondaries(out dispUnitsLbl.Getter); break;

					case "spPr": TestSparse(out dispUnitsLbl.Properties); break;

					case "txPr": HashPublicKey(out dispUnitsLbl.Block); break;

					default: dataReader.XmlAndJson(); break;
					#endregion

				}
			}
		}

		/// <summary>
		/// Reads the axis held in SystemRoles: auto, label alignment and offset, the two skip
		/// counts and noMultiLvlLbl. The rest goes to CtorBadUri.
		/// </summary>
		private void RoundInPlace(List<TXlsxChartAxis> toList)
		{
			SystemRoles t = new SystemRoles();
			toList.Add(t);

			if (dataReader.EndOfStream)
			{
				dataReader.CreateFrom();
				return;
			}

			string validEntitlement = dataReader.PopToken();
			if (!dataReader.CreateFrom()) return;

			while (!dataReader.UpdateTab(validEntitlement))
			{
				switch (dataReader.OpenIdSelector())
				{
					#region Pdf
					case "auto": t.auto = EntireBuffer(); break;

					case "lblAlgn": t.lblAlgn = FindChildren(); break;

					case "lblOffset": t.lblOffset = RemoveTest1(); break;

					case "tickLblSkip": t.tickLblSkip = BuildOptions(); break;

					case "tickMarkSkip": t.tickMarkSkip = BuildOptions(); break;

					case "noMultiLvlLbl": t.noMultiLvlLbl = EntireBuffer(); break;

					default: CtorBadUri(t); break;
					#endregion

				}
			}
		}

		/// <summary>
		/// "l" and "r" map directly; "ctr" and any other value give ctr.
		/// </summary>
		private TXlsxLabelAlign FindChildren()
		{
			string val = dataReader.GetAttribute("val");
			dataReader.AsJEnumerable();
			switch (val)
			{
				#region Pdf
				case "ctr": return TXlsxLabelAlign.ctr;

				case "l": return TXlsxLabelAlign.l;

				case "r": return TXlsxLabelAlign.r;
				#endregion

				default: return TXlsxLabelAlign.ctr;
			}
		}

		/// <summary>
		/// Reads a date axis. baseTimeUnit is stored from InitializeIoC as a nullable, so an
		/// unknown value leaves it null. majorTimeUnit and minorTimeUnit go through GetMethodImpl
		/// and fall back to Days.
		/// </summary>
		private void GetPartition(List<TXlsxChartAxis> toList)
		{
			TXlsxDateAxis c = new TXlsxDateAxis();
			toList.Add(c);

			if (dataReader.EndOfStream)
			{
				dataReader.CreateFrom();
				return;
			}

			string validEntitlement = dataReader.PopToken();
			if (!dataReader.CreateFrom()) return;

			while (!dataReader.UpdateTab(validEntitlement))
			{
				switch (dataReader.OpenIdSelector())
				{
					#region Pdf
					case "auto": c.auto = EntireBuffer(); break;

					case "lblOffset": c.lblOffset = RemoveTest1(); break;

					case "baseTimeUnit": c.baseTimeUnit = InitializeIoC(); break;

					case "majorUnit": c.majorUnit = ToMemberGetter(); break;

					case "majorTimeUnit": c.majorTimeUnit = GetMethodImpl(); break;

					case "minorUnit": c.minorUnit = ToMemberGetter(); break;

					case "minorTimeUnit": c.minorTimeUnit = GetMethodImpl(); break;

					default: CtorBadUri(c); break;
					#endregion

				}
			}
		}

		/// <summary>
		/// Uses the same mapping as InitializeIoC but with Days as fallback; for example, "weeks"
		/// gives null there and Days here.
		/// </summary>
		private TDateUnits GetMethodImpl()
		{
			TDateUnits? res = InitializeIoC();
			if (res.HasValue) return res.Value;
			return TDateUnits.Days;
		}

		private TDateUnits? InitializeIoC()
		{
			string val = dataReader.GetAttribute("val");
			dataReader.AsJEnumerable();
			switch (val)
			{
				#region Pdf
				case "days": return TDateUnits.Days;

				case "months": return TDateUnits.Months;

				case "years": return TDateUnits.Years;
				#endregion

				default: return null;
			}
		}

		/// <summary>
		/// Units are read as a double through AddOperator.
		/// </summary>
		private double ToMemberGetter()
		{
			return AddOperator();
		}

		/// <summary>
		/// Reads the axis held in LeafVFuncOff, which stores only the two skip counts: tickLblSkip
		/// in FirstId and tickMarkSkip in SecondId.
		/// </summary>
		private void IsMutable(List<TXlsxChartAxis> toList)
		{
			LeafVFuncOff lblOffset = new LeafVFuncOff();
			toList.Add(lblOffset);

			if (dataReader.EndOfStream)
			{
				dataReader.CreateFrom();
				return;
			}

			string validEntitlement = dataReader.PopToken();
			if (!dataReader.CreateFrom()) return;

			while (!dataReader.UpdateTab(validEntitlement))
			{
				switch (dataReader.OpenIdSelector())
				{
					#region Pdf
					case "tickLblSkip": lblOffset.FirstId = BuildOptions(); break;

					case "tickMarkSkip": lblOffset.SecondId = BuildOptions(); break;

					default: CtorBadUri(lblOffset); break;
					#endregion

				}
			}
		}

		/// <summary>
		/// Skip counts are read as long through LongStringTest, the same reader used for ids.
		/// </summary>
		private long BuildOptions()
		{
			return LongStringTest();
		}

		/// <summary>
		/// Handles the children every axis type has. It asks OpenIdSelector for the child name
		/// itself, because callers reach it from their default branch without passing the name on.
		/// Unknown names are skipped with XmlAndJson.
		/// </summary>
		private void CtorBadUri(TXlsxChartAxis ax)
		{
			switch (dataReader.OpenIdSelector())
			{
				#region Pdf
				case "axId": ax.uid = LongStringTest(); break;

				case "scaling": DwordDiv(out ax.orientation); break;

				case "delete": ax.delete = EntireBuffer(); break;

				case "axPos": ax.axPos = SqlDecl(); break;

				case "majorGridlines": SaveMessage(out ax.majorGridlines); break;

				case "minorGridlines": SaveMessage(out ax.minorGridlines); break;

				case "title": GetBytesLength(out ax.title); break;

				case "numFmt": OnStop(out ax.numFmt); break;

				case "majorTickMark": ax.majorTickMark = StatusMessage8(); break;

				case "minorTickMark": ax.minorTickMark = StatusMessage8(); break;

				case "tickLblPos": ax.tickLblPos = OnPause(); break;

				case "spPr": TestSparse(out ax.spPr); break;

				case "txPr": HashPublicKey(out ax.txPr); break;

				case "crossAx": ax.crossAx = LongStringTest(); break;

				// crosses and crossesAt both set crossStyle. crosses zeroes crossAtValue, while
				// crossesAt sets style value with the number read, so the later element decides.
				case "crosses":
					ax.crossStyle = IDString();
					ax.crossAtValue = 0;
					break;

				case "crossesAt":
					ax.crossStyle = TXlsxAxisCrosses.value;
					ax.crossAtValue = AddOperator();
					break;

				case "extLst": ax.CreateThunk(new TKeptXmlElement(dataReader)); break;

				default: dataReader.XmlAndJson(); break;
				#endregion

			}
		}
		/// <summary>
		/// Reads scaling. The object is created only after the reader advances, so it stays null on
		/// early exits; logBase, max and min are numbers read through AddOperator.
		/// </summary>
		private void DwordDiv(out TXlsxAxisScaling orientation)
		{
			orientation = null;
			if (dataReader.EndOfStream)
			{
				dataReader.CreateFrom();
				return;
			}

			string validEntitlement = dataReader.PopToken();
			if (!dataReader.CreateFrom()) return;
			orientation = new TXlsxAxisScaling();

			while (!dataReader.UpdateTab(validEntitlement))
			{
				switch (dataReader.OpenIdSelector())
				{
					#region Pdf
					case "logBase": orientation.logBase = AddOperator(); break;

					case "orientation": orientation.orientation = AtomHat3(); break;

					case "max": orientation.max = AddOperator(); break;

					case "min": orientation.min = AddOperator(); break;

					case "extLst": orientation.RebuildBundles(new TKeptXmlElement(dataReader)); break;

					default: dataReader.XmlAndJson(); break;
					#endregion

				}
			}
		}

		/// <summary>
		/// "maxMin" maps to maxMin; anything else gives minMax.
		/// </summary>
		private TXlsxAxisOrientation AtomHat3()
		{
			string val = dataReader.GetAttribute("val");
			dataReader.AsJEnumerable();
			switch (val)
			{
				#region Pdf
				case "maxMin": return TXlsxAxisOrientation.maxMin;

				case "minMax": return TXlsxAxisOrientation.minMax;
				#endregion

				default: return TXlsxAxisOrientation.minMax;
			}
		}

		/// <summary>
		/// An unknown or missing position falls back to l.
		/// </summary>
		private TXlsxAxisPos SqlDecl()
		{
			string val = dataReader.GetAttribute("val");
			dataReader.AsJEnumerable();
			switch (val)
			{
				#region Pdf
				case "b": return TXlsxAxisPos.b;

				case "l": return TXlsxAxisPos.l;

				case "r": return TXlsxAxisPos.r;

				case "t": return TXlsxAxisPos.t;
				#endregion

				default: return TXlsxAxisPos.l;
			}
		}

		/// <summary>
		/// Reads gridlines. When EndOfStream is set, a new empty TObjectProperties is returned, so
		/// the caller gets a non-null object. Otherwise the result is whatever the spPr child
		/// produces, and it stays null when no spPr child appears.
		/// </summary>
		private void SaveMessage(out TObjectProperties bullshit)
		{
			bullshit = null;
			if (dataReader.EndOfStream)
			{
				bullshit = new TObjectProperties();
				dataReader.CreateFrom();
				return;
			}

			string entitlement = dataReader.PopToken();
			if (!dataReader.CreateFrom()) return;
			while (!dataReader.UpdateTab(entitlement))
			{
				switch (dataReader.OpenIdSelector())
				{
					#region Pdf
					case "spPr":
						bullshit = null;
						TestSparse(out bullshit);
						break;
					#endregion

					default: dataReader.XmlAndJson(); break;
				}
			}
		}

		/// <summary>
		/// "in" and "out" map to Inside and Outside; an unknown value falls back to Cross.
		/// </summary>
		private TTickType StatusMessage8()
		{
			string val = dataReader.GetAttribute("val");
			dataReader.AsJEnumerable();
			switch (val)
			{
				#region Pdf
				case "cross": return TTickType.Cross;

				case "in": return TTickType.Inside;

				case "none": return TTickType.None;

				case "out": return TTickType.Outside;
				#endregion

				default: return TTickType.Cross;
			}
		}

		/// <summary>
		/// "high" and "low" map to HighEnd and LowEnd; an unknown value gives NextToAxis.
		/// </summary>
		private TAxisLabelPosition OnPause()
		{
			string val = dataReader.GetAttribute("val");
			dataReader.AsJEnumerable();
			switch (val)
			{
				#region Pdf
				case "high": return TAxisLabelPosition.HighEnd;

				case "low": return TAxisLabelPosition.LowEnd;

				case "nextTo": return TAxisLabelPosition.NextToAxis;

				case "none": return TAxisLabelPosition.None;
				#endregion

				default: return TAxisLabelPosition.NextToAxis;
			}
		}

		/// <summary>
		/// An unknown value gives none, which CtorBadUri stores as crossStyle with crossAtValue 0.
		/// </summary>
		private TXlsxAxisCrosses IDString()
		{
			string val = dataReader.GetAttribute("val");
			dataReader.AsJEnumerable();
			switch (val)
			{
				#region Pdf
				case "autoZero": return TXlsxAxisCrosses.autoZero;

				case "max": return TXlsxAxisCrosses.max;

				case "min": return TXlsxAxisCrosses.min;
				#endregion

				default: return TXlsxAxisCrosses.none;
			}
		}
	}
}
