/*
 * Groups option buttons under the group boxes whose anchors contain them, with a default group at
 * index 0 for buttons no box takes. Buttons wait in two pending lists until CreateHash assigns
 * them. NextInSEL then maps each placed button id to its group. A group's first button stands for
 * the whole group when a cell value is applied or AddCalendar is called. Buttons inside a group
 * are chained through ExtentWidth ids.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.XlsAdapter
{
	internal class RefsSample
	{
		private readonly Dictionary<int, OutputReport> NextInSEL;
		private readonly List<OutputReport> LoadStore;
		private readonly List<MyEndpoint> ConcatString;
		private readonly List<MyEndpoint> SumFlushSize;

		public RefsSample()
		{
			NextInSEL = new Dictionary<int, OutputReport>();
			LoadStore = new List<OutputReport>();
			// Index 0 is the default group with no box. Box loops start at 1, so this group is
			// never matched by containment and never removed.
			LoadStore.Add(new OutputReport(null));
            ConcatString = new List<MyEndpoint>();
            SumFlushSize = new List<MyEndpoint>();
		}

		internal void SetScrollData(MyEndpoint ADataValue)
		{
			var cba = ADataValue.FindAlongRoute as EventQuery;
			if (cba == null) return;

			switch (cba.IsTypeBuilder)
			{
				case TObjectType.OptionButton:
					// A pending button is only dropped from its list. A placed one is unmapped and
					// removed from its group.
					for (int i = ConcatString.Count - 1; i >= 0; i--)
					{
						if (ConcatString[i] == ADataValue)
						{
							ConcatString.RemoveAt(i);
							return;
						}
					}

					for (int i = SumFlushSize.Count - 1; i >= 0; i--)
					{
						if (SumFlushSize[i] == ADataValue)
						{
							SumFlushSize.RemoveAt(i);
							return;
						}
					}

                    OutputReport lv2;
                    if (!NextInSEL.TryGetValue(ADataValue.UrlPrefix, out lv2)) return;

					NextInSEL.Remove(ADataValue.UrlPrefix);
					for (int i = lv2.XmlCData.Count - 1; i >= 0; i--)
					{
						if (lv2.XmlCData[i] == ADataValue)
						{
							lv2.XmlCData.RemoveAt(i);
							return;
						}
					}
					break;

				case TObjectType.GroupBox:
					// The removed box's buttons go back to SumFlushSize, so the next CreateHash
					// places them again with mustMove set.
					for (int i = LoadStore.Count - 1; i >= 1; i--)
					{
						if (LoadStore[i].SkipWhile == ADataValue)
						{
							for (int j = 0; j < LoadStore[i].XmlCData.Count; j++)
							{
								var ccb = LoadStore[i].XmlCData[j];
								NextInSEL.Remove(ccb.UrlPrefix);
								SumFlushSize.Add(ccb);
							}

							LoadStore.RemoveAt(i);
							return;
						}
					}
					break;
			}
		}

		internal void GetBaseMembers(MyEndpoint AValue, bool useCache)
		{
			var aba = AValue.FindAlongRoute as EventQuery;
			OutputReport lv;
			switch (aba.IsTypeBuilder)
			{
				case TObjectType.OptionButton:
					if (useCache)
						SumFlushSize.Add(AValue);
					else
						ConcatString.Add(AValue);
					break;

				case TObjectType.GroupBox:
					 lv = new OutputReport(AValue);
					LoadStore.Add(lv);
					break;
			}
		}

		internal void CreateHash(IRowColSize AContext)
		{
			// FreeCachedData must run first, because it places group-starting buttons and rebuilds
			// chains. TestBit then forces every remaining pending button into some group and
			// empties both lists.
			FreeCachedData(AContext);
			TestBit(ConcatString, AContext);
			TestBit(SumFlushSize, AContext);
		}

		private void TestBit(List<MyEndpoint> ACache, IRowColSize AVal)
		{
			for (int i = 0; i < ACache.Count; i++)
			{
				var q = ACache[i];
				SimpleFieldSet(q, true, AVal);
			}

			ACache.Clear();
		}

		private void FreeCachedData(IRowColSize AVal)
		{
			var links = new Dictionary<int, MyEndpoint>();

			for (int i = ConcatString.Count - 1; i >= 0; i--)
			{
				var oras = ConcatString[i];
				// Buttons flagged NewMember are tried only against empty groups. The rest are
				// indexed by id for the chain walk, and Dictionary.Add throws if two share a
				// UrlPrefix.
				if (oras.NewMember)
				{
					if (SimpleFieldSet(oras, false, AVal))
					{
						ConcatString.RemoveAt(i);
					}
				}
				else
				{
					links.Add(oras.UrlPrefix, oras);
				}
			}

			for (int i = 0; i < LoadStore.Count; i++)
			{
				if (LoadStore[i].XmlCData.Count == 1)
				{
					var wba = LoadStore[i].XmlCData[0];
					// Walks ExtentWidth ids from a group's single button and pulls each linked
					// pending button into the group. Removing each id from links means it is taken
					// once. The walk stops at 0 or at an id not in links.
					while (true)
					{
						int parentId = wba.ExtentWidth;
						if (parentId == 0) break;
						if (!links.TryGetValue(parentId, out wba)) break;
						links.Remove(parentId);
                        ConcatString.Remove(wba);
						LoadStore[i].XmlCData.Add(wba);
						NextInSEL[parentId] = LoadStore[i];
					}
				}
			}
		}

		private bool SimpleFieldSet(MyEndpoint object1, bool mustMove, IRowColSize aVal)
		{
			TClientAnchor ClientAnchor1 = ColorJob.PostJson(object1.VirtualPaths.AddToUri<VenuePage>(), aVal);

			for (int i = 1; i < LoadStore.Count; i++)
			{
				var ca2 = ColorJob.PostJson(LoadStore[i].SkipWhile.VirtualPaths.AddToUri<VenuePage>(), aVal);
				// With mustMove false, a box accepts a button only while the box is empty. The
				// lowest-indexed box whose anchor contains the button wins.
				if (mustMove || LoadStore[i].XmlCData.Count == 0)
				{
					if (ca2.Contains(ClientAnchor1))
					{
						ToBsonDocument(object1, i);
						return true;
					}
				}
			}

			// When no box matched, the button falls back to the default group under the same rule.
			// A false result leaves the button pending.
			if (mustMove || LoadStore[0].XmlCData.Count == 0)
			{
				ToBsonDocument(object1, 0);
				return true;
			}

			return false;
		}
		private void ToBsonDocument(MyEndpoint AValue, int levelFrom0)
		{
			// The previous last button's ExtentWidth becomes the new id. The new button's
			// ExtentWidth holds the first button's id, which is its own id when it starts the
			// group.
			AValue.NewMember = (LoadStore[levelFrom0].XmlCData.Count == 0);
			if (LoadStore[levelFrom0].XmlCData.Count > 0)
			{
				LoadStore[levelFrom0].XmlCData[LoadStore[levelFrom0].XmlCData.Count - 1].ExtentWidth = AValue.UrlPrefix;
				((EventQuery)AValue.FindAlongRoute).GetHosting(XshdReference.NodesPool, LoadStore[levelFrom0].XmlCData[0].FindAlongRoute as EventQuery);
			}
			LoadStore[levelFrom0].XmlCData.Add(AValue);
			AValue.ExtentWidth = LoadStore[levelFrom0].XmlCData[0].UrlPrefix;
			NextInSEL[AValue.UrlPrefix] = LoadStore[levelFrom0];
		}

		internal bool CastToInt(ListItemData enhFormat, out List<MyEndpoint> aqt, IRowColSize aVal)
		{
			aqt = null;
			if (enhFormat == null) return false;
			var w = enhFormat.AddToUri<MyEndpoint>();
			if (w == null) return false;

			CreateHash(aVal);

			OutputReport lev;

			if (!NextInSEL.TryGetValue(w.UrlPrefix, out lev)) return false;
			aqt = lev.XmlCData;
			return true;
		}

		internal void MergeOrigins(ExcelFile xls, int imgLevelFrom0)
		{
			CreateHash(xls);
			for (int i = 0; i < LoadStore.Count; i++)
			{
				if (LoadStore[i].XmlCData.Count > 0)
				{
					var dba = LoadStore[i].XmlCData[0].FindAlongRoute as EventQuery;
					if (dba != null)
					{
						var ca2 = dba.PerformChange(xls);
						if (ca2 != null)
						{
							OnClosing(xls, imgLevelFrom0, i, ca2);
						}
					}
				}
			}
		}

		private void OnClosing(ExcelFile xls, int imgLevelFrom0, int secLevelFrom0, TCellAddress ca2)
		{
			// imgLevelFrom0 is 0-based and sheet indexes are 1-based. A sheet name in the address
			// overrides it, and a result not above 0 skips the read.
			int sheet = imgLevelFrom0 + 1;
			if (!string.IsNullOrEmpty(ca2.Sheet)) sheet = xls.GetSheetIndex(ca2.Sheet, false);
			if (sheet > 0)
			{
				int n = 1;
				object val = xls.GetCellValue(sheet, ca2.Row, ca2.Col, ref n);

				if (val == null)
				{
					ParseReference(secLevelFrom0, 0);
					return;
				}

				TFlxFormulaErrorValue err;
				if (FlxUtils.IsValType<TFlxFormulaErrorValue>(val, out err))
				{
					if (err == TFlxFormulaErrorValue.ErrNA)
					{
						ParseReference(secLevelFrom0, 0);
						return;
					}
				}
				else
				{
					double d;
					if (CountComparer.GetNextElement(val, out d, xls.OptionsDates1904))
					{
						// A blank cell, #N/A, or a number outside 1 to int.MaxValue-1 unchecks the
						// whole group. Other errors and unconvertible values leave the group
						// unchanged.
						if (d <= 0 || d >= int.MaxValue)
						{
							ParseReference(secLevelFrom0, 0);
							return;
						}
						// The value is truncated and picks a button by 1-based position. For
						// example, 2.7 checks the second button and unchecks the rest, and a
						// number past the count unchecks all.
						int sTag = (int)d;
						ParseReference(secLevelFrom0, sTag);
					}
				}
			}
		}

		private void ParseReference(int groupLevelFrom0, int sTag)
		{
			for (int j = 0; j < LoadStore[groupLevelFrom0].XmlCData.Count; j++)
			{
				var eba = LoadStore[groupLevelFrom0].XmlCData[j].FindAlongRoute as EventQuery;
				int optionIndex = j + 1;
				eba.TestSetByIndex(optionIndex == sTag ? TCheckboxState.Checked : TCheckboxState.Unchecked);
			}
		}

		internal void StatusOnLeave(ExcelFile xls, MyEndpoint qry, TCellAddress ca, SetChannel PopulatedT, bool WasSuccessful)
		{
			if (!WasSuccessful) CreateHash(xls);
			OutputReport lv;
			// A grouped button defers to its group's first button; an ungrouped one handles the
			// call itself.
			if (!NextInSEL.TryGetValue(qry.UrlPrefix, out lv))
			{
				 var q2 = qry.FindAlongRoute as EventQuery;
				q2.AddCalendar(xls, ca, PopulatedT);
			}
			else
			{
				var q2 = lv.XmlCData[0].FindAlongRoute as EventQuery;
				q2.AddCalendar(xls, ca, PopulatedT);
			}
		}
	}
}
