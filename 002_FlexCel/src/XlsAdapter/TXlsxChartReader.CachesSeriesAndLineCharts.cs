/*
 * Reads chart XML from one shared reader into chart objects: number caches with their points,
 * series labels, data-label settings and their extensions, and the line, stock and related chart
 * groups with their series. Nearly every method follows one pattern. If IsAtStartMark is true, it
 * calls CreateFrom and returns with no children read. Otherwise it pops the end token, returns if
 * CreateFrom fails, then loops until UpdateTab matches that token, sending each child by name to a
 * more specific reader. Children with no case are skipped with XmlAndJson or kept whole as
 * TKeptXmlElement.
 */
using System;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class TXlsxChartReader
	{
		/// <summary>
		/// Every method here reads from and advances this one reader, so each expects to be called
		/// with the reader on the element it parses.
		/// </summary>
		[Borrower]
		readonly TOpenXmlReader ud;

		/// <summary>
		/// w stays null for an empty element or when CreateFrom fails. Otherwise w is created, and
		/// its Items stay unset unless at least one pt child was read.
		/// </summary>
		private void HashSmall(out CancelStrings w)

		{
			w = null;
			if (ud.IsAtStartMark)
			{
				ud.CreateFrom();
				return;
			}
			// The end token is taken before CreateFrom moves on, so the loop below can tell when
			// this element's children run out.
			string tabEnd = ud.PopToken();
			if (!ud.CreateFrom()) return;
			w = new CancelStrings();
			var pts = new System.Collections.Generic.List<GivenCodeThen>();
			while (!ud.UpdateTab(tabEnd))
			{
				switch (ud.OpenIdSelector())
				{
					case "formatCode":
						w.Name = ud.ListFiles();
						break;

					case "ptCount":
						// ptCount is skipped, because the count comes from the pt elements
						// actually read.
						ud.XmlAndJson();
						break;

					case "pt":
						LastSearch1(pts);
						break;

					case "extLst":
						w.AddDefine(new TKeptXmlElement(ud));
						break;

					default:
						ud.XmlAndJson();
						break;
				}
			}

			// The points are sorted only after all are read, so pt elements out of order in the
			// file still come out in DynamicProxy order.
			pts.Sort(new DynamicProxy());
			if (pts.Count > 0) w.Items = pts.ToArray();

		}

		/// <summary>
		/// The point is added to the list before anything else is read, so a pt with no children
		/// still yields an entry with its Id and Name.
		/// </summary>
		private void LastSearch1(System.Collections.Generic.List<GivenCodeThen> pts)
		{
			GivenCodeThen p = new GivenCodeThen();
			pts.Add(p);

			// Attributes are read while the reader is still on the pt element, before CreateFrom
			// moves past it. A missing idx gives Id 0.
			p.Id = ud.FindFiles("idx", 0);
			p.Name = ud.GetAttribute("formatCode");

			if (ud.IsAtStartMark)
			{
				ud.CreateFrom();
				return;
			}

			string endTag = ud.PopToken(); // <pt> any <pt/>
			if (!ud.CreateFrom()) return;


			while (!ud.UpdateTab(endTag))
			{
				// If several v children appear, the last one sets Value.
				if (ud.OpenIdSelector() /* the spreadsheetml v element.*/ == "v") p.Value = ud.ClearValues();
				else ud.XmlAndJson();
			}
		}

		/// <summary>
		/// Handles one child of a series element per call, so the caller loops over the children.
		/// </summary>
		private void ParsePageRange(OpenIdButton byId)
		{
			switch (ud.OpenIdSelector())
			{
				case "idx":
					byId.Idx = LongStringTest();
					break;

				case "order":
					byId.Order = LongStringTest();
					break;

				case "tx":
					FormatLabel(out byId.Tx);
					break;

				case "spPr":
					TestSparse(out byId.SpPr);
					break;

				case "extLst":
					ProcessOrder(byId);
					break;

				default:
					ud.XmlAndJson();
					break;
			}
		}



		/// <summary>
		/// Each ext child goes to TestFileDoes. Other children of extLst are skipped.
		/// </summary>
		private void ProcessOrder(OpenIdButton b)
		{
			if (ud.IsAtStartMark)
			{
				ud.CreateFrom();
				return;
			}
			string tabEnd = ud.PopToken(); // <extLst> <ext> any </ext> </extLst>
			if (!ud.CreateFrom()) return;

			while (!ud.UpdateTab(tabEnd))
			{
				if (ud.OpenIdSelector() /* Spreadsheetml ext.*/ == "ext") TestFileDoes(b);
				else ud.XmlAndJson();
			}
		}

		/// <summary>
		/// The switch reads the uri attribute while the reader is still on the ext element.
		/// </summary>
		private void TestFileDoes(OpenIdButton b)
		{
			// Two extension uris are parsed into fields. Any other ext is kept whole through
			// TKeptXmlElement so it survives unchanged.
			switch (ud.GetAttribute("uri"))
			{
				case "{6F2FDCE9-48DA-4B69-8628-5D25D57E5C99}":
					NullableType(b);
					break;

				case "{02D57815-91ED-43cb-92C2-25804820EDAC}":
					ResolveCurrent(b);
					break;

				default:
					b.HasPrimDecls(new TKeptXmlElement(ud));
					break;
			}
		}



		private void ResolveCurrent(OpenIdButton p)
		{
			if (ud.IsAtStartMark)
			{
				ud.CreateFrom();
				return;
			}
			string tabEnd = ud.PopToken();
			if (!ud.CreateFrom()) return;

			while (!ud.UpdateTab(tabEnd))
			{
				// Extension children are matched with DeleteMin rather than OpenIdSelector. Only
				// datalabelsRange is read, and other children are skipped.
				if (ud.DeleteMin() == "datalabelsRange") ProduceEvents(p);
				else ud.XmlAndJson();
			}
		}

		private void ProduceEvents(OpenIdButton p)
		{
			if (ud.IsAtStartMark)
			{
				ud.CreateFrom();
				return;
			}
			string tabEnd = ud.PopToken();
			if (!ud.CreateFrom()) return;

			// The reference is created before the loop, so a datalabelsRange with no known
			// children still leaves a non-null, empty reference.
			p.ye379f7d438bb4fe1a604255bae35b7b3 = new TXlsxStringRef();
			while (!ud.UpdateTab(tabEnd))
			{
				switch(ud.DeleteMin() /* element c15:datalabelsRange */)
				{
					case "f":
						TransformToCss(out p.ye379f7d438bb4fe1a604255bae35b7b3.CommandF);
						break;

					case "dlblRangeCache":
						Pluralize(out p.ye379f7d438bb4fe1a604255bae35b7b3.q1739ba4c6da441dc90069093ead0eab7);
						break;

					default:
						ud.XmlAndJson();
						break;
				}
			}
		}

		private void NullableType(TXlsxChartSeries byId)
		{
			if (ud.IsAtStartMark)
			{
				ud.CreateFrom();
				return;
			}
			string tabEnd = ud.PopToken(); // <a14: invertSolidFillFmt> <a14: fill> <a14: spPr> any <a14: spPr/> <a14: fill/> <a14: invertSolidFillFmt/>
			if (!ud.CreateFrom()) return;

			while (!ud.UpdateTab(tabEnd))
			{
				// Only invertSolidFillFmt is read. Other children are skipped.
				if (ud.DeleteMin() == "invertSolidFillFmt") FindTreeNode(byId);
				else ud.XmlAndJson();
			}
		}

		private void FindTreeNode(TXlsxChartSeries b)
		{
			if (ud.IsAtStartMark)
			{
				ud.CreateFrom();
				return;
			}
			string tabEnd = ud.PopToken(); // <a14: fill><a14: spPr> any <a14: spPr/></a14: fill>
			if (!ud.CreateFrom()) return;

			while (!ud.UpdateTab(tabEnd))
			{
				if (ud.DeleteMin() == "spPr")
				{
					TObjectProperties o;
					TestSparse(out o);
					// Only the fill of the inner spPr is kept, as the inverted fill on the
					// existing SpPr. When b.SpPr has not been read yet, the inverted fill is
					// not kept.
					if (o != null && b.SpPr != null) b.SpPr.InvertedFill = o.ShapeFill;
				}
				else ud.XmlAndJson();
			}
		}

		/// <summary>
		/// t stays null for an empty tx or when CreateFrom fails.
		/// </summary>
		private void FormatLabel(out ResultPair t)
		{
			t = null;
			if (ud.IsAtStartMark)
			{
				ud.CreateFrom();
				return;
			}
			string tabEnd = ud.PopToken(); // <tx>any <tx> 
			if (!ud.CreateFrom()) return;
			t = new ResultPair();

			while (!ud.UpdateTab(tabEnd))
			{
				switch (ud.OpenIdSelector() /* any <tx/> */)
				{
					// strRef and v exclude each other, and the later child wins. For example, tx
					// with strRef then v ends with StrRef null and Rich set.
					case "strRef":
						GetBoolValue(out t.StrRef);
						t.Rich = null;
						break;

					case "v":
						t.StrRef = null;
						t.Rich = ud.ListFiles();
						break;

					default:
						ud.XmlAndJson();
						break;
				}
			}
		}

		/// <summary>
		/// Handles the children shared by all chart groups. Any other child is skipped.
		/// </summary>
		private void ReadLine(TChartGroupBase y)
		{
			switch (ud.OpenIdSelector())
			{
				case "dLbls":
					Clear2(out y.Helper);
					break;

				case "extLst":
					y.CheckIndex(new TKeptXmlElement(ud));
					break;

				default:
					ud.XmlAndJson();
					break;
			}
		}

		private void Clear2(out LinqTypeHelper d)
		{
			// Unlike FormatLabel, d is created before the empty check, so the caller always gets a
			// non-null object, even for an empty dLbls.
			d = new LinqTypeHelper();
			if (ud.IsAtStartMark)
			{
				ud.CreateFrom();
				return;
			}
			string tabEnd = ud.PopToken(); // <dLbls> any <dLbls/> 
			if (!ud.CreateFrom()) return;

			while (!ud.UpdateTab(tabEnd))
			{
				switch(ud.OpenIdSelector() /* c:dLbls Spreadsheet element.*/)
				{
					case "dLbl":
						MongoOp l;
						GetSchemaTable(out l);
						// Each dLbl is appended in file order, one entry per element.
						d.Ops.Add(l);
						break;

					case "delete":
						d.Flag = EntireBuffer();
						break;

					case "extLst":
						ToBase64String(d);
						break;

					default:
						// Any other child goes to ReadTypeID with er false. The matching extension
						// path in CreateJToken passes true.
						ReadTypeID(ref d.Modes, false);
						break;
				}
			}
		}

		private void SetChecksum(MongoOp dl)
		{
			if (ud.IsAtStartMark)
			{
				ud.CreateFrom();
				return;
			}
			// Reads the extLst of one data label, sending each ext child to ReadText.
			string tabEnd = ud.PopToken();  // <dLbl><extLst> extension <c15:DLposition> <c15:DLposition/> </extLst></dLbl>
			if (!ud.CreateFrom()) return;

			while (!ud.UpdateTab(tabEnd))
			{
				if (ud.OpenIdSelector() /* Element CT_Extension extLst.*/ == "ext") ReadText(dl);
				else ud.XmlAndJson();
			}
		}

		private void ReadText(MongoOp dl)
		{
			// The same uri is also matched in GetInt64. Here its content fills the single label's
			// Scope. Any other ext is kept whole on dl.
			if (ud.GetAttribute("uri") == "{CE6537A1-D6FC-4f65-9D91-7224C49458BB}") CreateQuery(dl);
			else dl.SetVisible(new TKeptXmlElement(ud));
		}



		private void CreateQuery(MongoOp l)
		{
			if (ud.IsAtStartMark)
			{
				ud.CreateFrom();
				return;
			}
			string tabEnd = ud.PopToken();
			if (!ud.CreateFrom()) return;

			while (!ud.UpdateTab(tabEnd))
			{
				// Every child is passed to TransformName whatever its name, and TransformName
				// hands unknown names to CreateBlendOp.
				TransformName(ref l.Scope, true);
			}
		}

		private void TransformName(ref SearchScope t, bool erase)
		{
			// Children are matched with DeleteMin. xForSave and layout are handled here, and
			// everything else goes to CreateBlendOp with the given erase flag.
			switch (ud.DeleteMin())
			{
				case "xForSave":
					t.e96c241a548be4c61a50fdc30e67b3698 = EntireBuffer();
					break;

				case "layout":
					Redirectable l;
					ValidateChange(out l);
					// A layout with no manual layout leaves any existing Redirect unchanged.
					if (l == null || l.ManualLayout == null) break;
					// Redirect and its ManualLayout are created only when missing, so values
					// already there are kept.
					if (t.Redirect == null) t.Redirect = new Redirectable();
					if (t.Redirect.ManualLayout == null) t.Redirect.ManualLayout = new TXlsxManualLayout();
					// Only the label size (w and h, with their modes) is copied onto the existing
					// manual layout, as the writer puts no more in this layout. Its other members
					// keep the values they had before.
					t.Redirect.ManualLayout.i5dc73a06789c48899eff18aa72c58d54 = l.ManualLayout.i5dc73a06789c48899eff18aa72c58d54;
					t.Redirect.ManualLayout.l8c8295c7ac0c4d0786a787ebbd7a306c = l.ManualLayout.l8c8295c7ac0c4d0786a787ebbd7a306c;
					t.Redirect.ManualLayout.db2a0d20165174039ab8b4f129252b7c2 = l.ManualLayout.db2a0d20165174039ab8b4f129252b7c2;
					t.Redirect.ManualLayout.g79118f30a76b46709732f12ef01f694b = l.ManualLayout.g79118f30a76b46709732f12ef01f694b;
					break;

				default:
					CreateBlendOp(ref t.m1c806a577fe44424955005e960154d25, erase);
					break;
			}
		}

		/// <summary>
		/// Does the same work for the extLst of the whole dLbls group that SetChecksum does for a
		/// single dLbl.
		/// </summary>
		private void ToBase64String(LinqTypeHelper f)
		{
			if (ud.IsAtStartMark)
			{
				ud.CreateFrom();
				return;
			}
			string tabEnd = ud.PopToken();
			if (!ud.CreateFrom()) return;

			while (!ud.UpdateTab(tabEnd))
			{
				if (ud.OpenIdSelector() == "ext") GetInt64(f);
				else ud.XmlAndJson();
			}

		}

		private void GetInt64(LinqTypeHelper f)
		{
			// A matching uri fills the group's Modes through CreateJToken. Any other ext is kept
			// whole on f.
			if (ud.GetAttribute("uri") == "{CE6537A1-D6FC-4f65-9D91-7224C49458BB}") CreateJToken(f);
			else f.GetBytes(new TKeptXmlElement(ud));
		}


		private void CreateJToken(LinqTypeHelper f)
		{
			if (ud.IsAtStartMark)
			{
				ud.CreateFrom();
				return;
			}
			string tabEnd = ud.PopToken();
			if (!ud.CreateFrom()) return;
			while (!ud.UpdateTab(tabEnd))
			{
				// Every child goes to ReadTypeID with er true, the flag used for extension
				// content.
				ReadTypeID(ref f.Modes, true);
			}

		}

		private void ReadTypeID(ref UIModes d, bool er)
		{
			// showLeaderLines and leaderLines are read here, and any other name goes to
			// CreateBlendOp with the er flag.
			switch (ud.DeleteMin())
			{
				case "showLeaderLines":
					d.j84c2a14748cf429c9012208cf961c0d1 = EntireBuffer();
					break;

				case "leaderLines":
					SaveMessage(out d.d53f631c767c745ac919d2156cbeb6be8);
					break;

				default:
					CreateBlendOp(ref d.m6b6410fd7b714aa7940619fab30ebdb9, er);
					break;
			}
		}

		private void WhenAnyDynamic(System.Collections.Generic.List<TChartGroupBase> para)
		{
			// The group is added before the empty check, so even an empty element adds a group to
			// the list.
			EntryAuto e = new EntryAuto();
			para.Add(e);
			if (ud.IsAtStartMark)
			{
				ud.CreateFrom();
				return;
			}
			string tabEnd = ud.PopToken();
			if (!ud.CreateFrom()) return;

			while (!ud.UpdateTab(tabEnd))
			{
				// Only gapDepth is handled here. Any other child goes to JTokenToString with the
				// same group.
				if (ud.OpenIdSelector() /* the spreadsheetml gapDepth element.*/ == "gapDepth") e.GapDepth = VeryMagic1();
				else JTokenToString(e);
			}
		}

		private void IsReferenced(System.Collections.Generic.List<TChartGroupBase> donorParts)
		{
			// The part is added to the list first, so an empty element still adds a part with
			// default values.
			ToolBoxPad newPart = new ToolBoxPad();
			donorParts.Add(newPart);

			if (ud.IsAtStartMark)
			{
				ud.CreateFrom();
				return;
			}
			string tabEnd = ud.PopToken();
			if (!ud.CreateFrom()) return;

			while (!ud.UpdateTab(tabEnd))
			{
				switch (ud.OpenIdSelector() /* Spreadsheetml element */)
				{
					case "hiLowLines":
						SaveMessage(out newPart.HiLowLines);
						break;

					case "upDownBars":
						ReplaceService(out newPart.UpDownBars);
						break;

					case "marker":
						newPart.Marker = EntireBuffer();
						break;

					case "smooth":
						newPart.Smooth = EntireBuffer();
						break;

					default:
						// Any other child goes to NormalizeY for the members shared with other
						// groups.
						NormalizeY(newPart);
						break;
				}
			}
		}

		/// <summary>
		/// The parameter ud hides the reader field, so this.ud is the reader and ud is the result.
		/// The result stays null for an empty element or when CreateFrom fails.
		/// </summary>
		private void ReplaceService(out WebPair ud)
		{
			ud = null;
			if (this.ud.IsAtStartMark)
			{
				this.ud.CreateFrom();
				return;
			}
			string tabEnd = this.ud.PopToken();//<upDownBars>any <upDownBars/>
			if (!this.ud.CreateFrom()) return;
			ud = new WebPair();

			while (!this.ud.UpdateTab(tabEnd))
			{
				switch (this.ud.OpenIdSelector())
				{
					case "gapWidth":
						ud.GapWidth = VeryMagic1();
						break;

					case "upBars":
						TryPrepare(out ud.UpBars);
						break;

					case "downBars":
						TryPrepare(out ud.DownBars);
						break;

					case "extLst":
						ud.TryCommitAsync(new TKeptXmlElement(this.ud));
						break;

					default:
						this.ud.XmlAndJson();
						break;
				}
			}
		}

		/// <summary>
		/// upBars and downBars are read the same way as other shape-property elements, through
		/// SaveMessage.
		/// </summary>
		private void TryPrepare(out TObjectProperties t)
		{
			SaveMessage(out t);
		}

		/// <summary>
		/// Handles the group children common to several chart types. Anything unknown falls through
		/// to ReadLine, and then to XmlAndJson.
		/// </summary>
		private void NormalizeY(TcpAuthRequest laneData)
		{
			switch (ud.OpenIdSelector())
			{
				case "axId":
					MakeRed(ref laneData.Index);
					break;
				case "grouping":
					laneData.Order = TryGetHistory();
					break;

				case "varyColors":
					laneData.VaryColors = EntireBuffer();
					break;

				case "ser":
					ToCapiKeyBlob(ref laneData.Sers);
					break;

				case "dropLines":
					SaveMessage(out laneData.DropLines);
					break;

				default:
					ReadLine(laneData);
					break;
			}
		}

		private void ToCapiKeyBlob(ref TXlsxChartSeriesList<PlainScript> e)
		{
			// The list is created lazily on the first ser element, so a group with no series keeps
			// a null list.
			if (e == null) e = new TXlsxChartSeriesList<PlainScript>();
			// WithModel returns the series that CastTest then fills in.
			var c = e.WithModel(new PlainScript());
			CastTest(c);

		}
		private void CastTest(PlainScript l)
		{
			if (ud.IsAtStartMark)
			{
				ud.CreateFrom();
				return;
			}
			string tabEnd = ud.PopToken();
			if (!ud.CreateFrom()) return;

			var pt = new System.Collections.Generic.List<Examples>();
			while (!ud.UpdateTab(tabEnd))
			{
				switch (ud.OpenIdSelector())
				{
					case "marker":
						FlattenImage(out l.Markers);
						break;

					case "dPt":
						// dPt elements are collected here and stored only after the loop, once all
						// have been read.
						ExceptionTest2(pt);
						break;

					case "smooth":
						l.SmoothedLines = EntireBuffer();
						break;

					default:
						// Any other child goes to FreezeInternal with the same series.
						FreezeInternal(l);
						break;
				}
			}

			// The data points stay unset when the series has no dPt elements, never an empty container.
			if (pt.Count > 0)
			{
				l.c593d5fcafb24454a979fe47426519b14 = new ULongLiteral();
				l.c593d5fcafb24454a979fe47426519b14.items = pt.ToArray();
			}
		}

		private void SetLabel(System.Collections.Generic.List<TChartGroupBase> parts)
		{
			// As in WhenAnyDynamic, the chart is added before any check, so an empty element still
			// adds one.
			FubuFile chart = new FubuFile();
			parts.Add(chart);
			if (ud.IsAtStartMark)
			{
				ud.CreateFrom();
				return;
			}
			string tabEnd = ud.PopToken();
			if (!ud.CreateFrom()) return;

			while (!ud.UpdateTab(tabEnd))
			{
				// gapDepth fills Value, and every other child goes to NormalizeY.
				if (ud.OpenIdSelector() /* spreadsheetml 'gapDepth' element.*/ == "gapDepth") chart.Value = VeryMagic1();
				else NormalizeY(chart);
			}
		}
	}
}
