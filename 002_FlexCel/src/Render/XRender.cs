/*
 * Supports chart rendering by indexing data-label settings and tracking where labels have been
 * placed. AsyncHelpers groups label builders by a pair of numbers: a series number and a
 * chart-options index. A series with no entry of its own falls back to its chart's default list,
 * and that copy is then cached under the series. CompileAsset maps data-point indexes to builders.
 * States and Scanline only carry drawing values. Sprite keeps a bounded history of rectangles and
 * uses it for overlap tests, for offsets that move a new rectangle off the latest one, and for
 * segment-crossing tests against the one before.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class BadJob1
	{
		internal string ScopeList;
		internal int RefCount;

		internal BadJob1(string ContextInfo, int Uppercase)
		{
			ScopeList = ContextInfo;
			RefCount = Uppercase;
		}
	}

	/// <summary>
	/// Keys pair a series number with a chart-options index, using -1 for the unused half: (-1, i)
	/// holds chart i's default labels and (s, -1) holds series s.
	/// </summary>
	internal class AsyncHelpers: Dictionary<DataDirectory, CompileAsset>
	{
		internal AsyncHelpers(TDataLabel[] BindableWidth, TChartOptions[] Normal)
		{
			for (int i = 0; i < Normal.Length; i++)
			{
				if (Normal[i].DefaultLabel == null) continue;
				Normal[i].DefaultLabel.DataPointIndex = -1;
				Normal[i].DefaultLabel.SeriesIndex = -1;
				InitializeTokens(-1, new RuleBuilder(TUIRectangle.Empty, Normal[i].DefaultLabel, 0), i);
			}

			foreach (TDataLabel dl in BindableWidth)
			{
				if (dl.LinkedTo == TLinkOption.DataLabel)
				{
					InitializeTokens(dl.SeriesIndex, new RuleBuilder(TUIRectangle.Empty, dl, 0), -1);
				}
			}
		}

		/// <summary>
		/// Reuses a list found or derived by DisabledMode1, else creates one and registers it under
		/// (IsReuseSlot, ActivityType). A second builder with the same data-point index in one list
		/// makes Dictionary.Add throw.
		/// </summary>
		private void InitializeTokens(int IsReuseSlot, RuleBuilder ByteValue, int ActivityType)
		{
			CompileAsset labelList = DisabledMode1(IsReuseSlot, ActivityType);
			if (labelList == null) {labelList = new CompileAsset(); Add(new DataDirectory(IsReuseSlot, ActivityType), labelList);}
			labelList.ResetValues(ByteValue.InvalidMinute.DataPointIndex, ByteValue);
		}

		/// <summary>
		/// Looks first for a series entry (BaseUrl, -1). Failing that, it copies each builder of
		/// chart Component2's default list via AddEdgeToSEL and stamps SeriesIndex with BaseUrl.
		/// The copy is cached under (BaseUrl, -1), so later calls for that series return it
		/// whatever Component2 is. Returns null when neither entry exists.
		/// </summary>
		internal CompileAsset DisabledMode1(int BaseUrl, int Component2)
		{
			CompileAsset labelList;
			if (TryGetValue(new DataDirectory(BaseUrl, -1), out labelList))
				return labelList;

			if (TryGetValue(new DataDirectory(-1, Component2), out labelList) && labelList != null)
			{
				CompileAsset result = new CompileAsset();
				foreach (int i in labelList.Keys)
				{
					RuleBuilder dl = labelList[i].AddEdgeToSEL();
					if (dl.InvalidMinute != null)
						dl.InvalidMinute.SeriesIndex = BaseUrl;

					result.ResetValues(i, dl);
				}

				labelList = result;
				Add(new DataDirectory(BaseUrl, -1), labelList);
				return labelList;
			}
	
			return null;
		}
	}

	internal class CompileAsset : Dictionary<int, RuleBuilder> 
	{
		internal int TheContainer;

		/// <summary>
		/// Hides the base indexer so a missing key yields null instead of throwing.
		/// </summary>
		internal new RuleBuilder this[int CreateStream]
		{
			get
			{
				RuleBuilder result;
				if (!TryGetValue(CreateStream, out result)) return null;
				return result;
			}
		}

		/// <summary>
		/// TheContainer keeps the largest key seen but starts at 0, so keys -1 then 3 leave it at
		/// 3, and key -1 alone leaves it at 0.
		/// </summary>
		internal void ResetValues(int Dispatched, RuleBuilder Fulltrack)
		{
			if (Dispatched > TheContainer) TheContainer = Dispatched;
			Add(Dispatched, Fulltrack);
		}
	}

	internal class States
	{
		internal double TheRequest;
		internal double XmlnsProperty;
		internal double Forced;
		internal double MapFunc;
		internal double Protocol;
		internal TUIRectangle UserAboutMe;
		internal FakeNode ByAddress;

		internal QueueMessage Normals;
		internal double NewSlot;
		internal double LocalEnvVar;
		/// <summary>
		/// Parameters are not stored in order: the first goes to XmlnsProperty, the second to
		/// Forced and the third to TheRequest.
		/// </summary>
		public States(double MapBsonArrayTo, double BaseText, double ShowTitleBar, double AddNewLayer, double TiltFactor)
		{
			XmlnsProperty = MapBsonArrayTo;
			Forced = BaseText;
			TheRequest = ShowTitleBar;
			MapFunc = AddNewLayer;
			Protocol = TiltFactor;
		}


		/// <summary>
		/// MemberwiseClone makes a shallow copy, so reference-typed fields stay shared with the
		/// original.
		/// </summary>
		public States StatusOnColon1()
		{
			return (States)MemberwiseClone();
		}

	}

	internal class Scanline
	{
		internal TPointF[] PositiveLimit;
		internal TPointF[] FakeDnsIpsEnv;

		internal TPointF[] InsertColumns;
		internal TPointF[] Validators;
		internal bool[] MaxEvents;
		internal bool[] StateExecuting;
		internal double Padlock;
		internal TChartDropBars Establised;
	}

	internal class Sprite
	{
		private List<TUIRectangle> AwaitingReady;


		internal Sprite()
		{
			AwaitingReady = new List<TUIRectangle>();
		}

		/// <summary>
		/// Past 30 entries the second one is dropped, so the first rectangle and the newest 29 are
		/// kept.
		/// </summary>
		internal void VariadicArgs3a(TUIRectangle ValueToCompare)
		{
			AwaitingReady.Add(ValueToCompare);
			if (AwaitingReady.Count > 30) AwaitingReady.RemoveAt(1);
		}

		internal bool WriteUInt16()
		{
			return AwaitingReady.Count > 0;
		}

		internal bool Test2Async(TUIRectangle InternalTcpIp)
		{
			for (int i = 0; i < AwaitingReady.Count; i++)
			{
				if (OverlapsChart(AwaitingReady[i], InternalTcpIp))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Edges are inclusive: a rectangle ending at Right 10 and one starting at Left 10 count as
		/// overlapping.
		/// </summary>
		private bool OverlapsChart(TUIRectangle SecureTcpPort, TUIRectangle ServiceCtor)
		{
			if (SecureTcpPort.Left > ServiceCtor.Right) return false;
			if (ServiceCtor.Left > SecureTcpPort.Right) return false;
			if (SecureTcpPort.Top > ServiceCtor.Bottom) return false;
			if (ServiceCtor.Top > SecureTcpPort.Bottom) return false;

			return true;
		}


		/// <summary>
		/// Reads the center of the latest rectangle, so the list must not be empty. Exactly one
		/// output is set and the other stays 0: a shift in x or in y, chosen by comparing signed
		/// distances of the center from (CallZone, ValueProvider). Positive shifts happen only when
		/// NoInlining is set and the center is at or right of CallZone. They place PairwiseUnique 2
		/// units past r; for example, r.Right 50 and Left 45 give MaxValueCount 7.
		/// </summary>
		internal void GenResult(double CallZone, double ValueProvider, TUIRectangle PairwiseUnique, out double MaxValueCount, out double Handlers, bool NoInlining)
		{
			MaxValueCount = 0;
			Handlers = 0;
			TUIRectangle r = AwaitingReady[AwaitingReady.Count - 1];
			double x = r.X + r.Width / 2;
			double y = r.Y + r.Height / 2;
			if (NoInlining && x >= CallZone)
			{
				if (y < ValueProvider)
				{
					if (x - CallZone < ValueProvider - y)
					{
						MaxValueCount = r.Right - PairwiseUnique.Left + 2;
					}
					else
					{
						Handlers = r.Bottom - PairwiseUnique.Top + 2;
					}
				}
				else
				{ 
					if (x - CallZone < y - ValueProvider)
					{
						// This negative shift puts the new left edge at r.Left minus
						// PairwiseUnique.Width minus 2.
						MaxValueCount = r.Left - PairwiseUnique.Width - 2 - PairwiseUnique.Left;
					}
					else
					{
						Handlers = r.Bottom - PairwiseUnique.Top + 2; 
					}
				}
			}
			else
			{
				if (y < ValueProvider)
				{
					if (x - CallZone < ValueProvider - y)
					{
						MaxValueCount = r.Left - PairwiseUnique.Width - 2 - PairwiseUnique.Left;
					}
					else
					{
						Handlers = r.Top - PairwiseUnique.Height - 2 - PairwiseUnique.Top;
					}
				}
				else
				{
					if (x - CallZone < y - ValueProvider)
					{
						MaxValueCount = r.Left - PairwiseUnique.Width - 2 - PairwiseUnique.Left;
					}
					else
					{
						Handlers = r.Top - PairwiseUnique.Height - 2 - PairwiseUnique.Top;
					}
				}
			}
		}


		/// <summary>
		/// Returns 1 when the segment between the two points touches the second-newest rectangle.
		/// Returns 0 otherwise, or when fewer than two rectangles are stored.
		/// </summary>
		internal int ProcessRequest(TPointF LeftMargins, TPointF SourceTypeID)
		{
			if (AwaitingReady.Count < 2) return 0;

			if (FinilizeStatus(AwaitingReady[AwaitingReady.Count - 2], LeftMargins, SourceTypeID)) return 1;

			return 0;
		}

		/// <summary>
		/// After a bounding-box rejection, evaluates the segment's line at the rectangle's left and
		/// right edges. For example, (0,0) to (10,10) against Left 2, Right 4, Top 6 gives y values
		/// 2 and 4, both above Top, so the result is false.
		/// </summary>
		private bool FinilizeStatus(TUIRectangle Editor, TPointF Subscriptions, TPointF Converted)
		{
			double xmax = Math.Max(Subscriptions.X, Converted.X);
			double xmin = Math.Min(Subscriptions.X, Converted.X);
			double ymax = Math.Max(Subscriptions.Y, Converted.Y);
			double ymin = Math.Min(Subscriptions.Y, Converted.Y);

			if (Editor.Left > xmax) return false;
			if (Editor.Right < xmin) return false;
			if (Editor.Top > ymax) return false;
			if (Editor.Bottom < ymin) return false;

			if (Subscriptions.X == Converted.X) return true; //line is a vertical line
			double q = (Converted.Y - Subscriptions.Y) / (Converted.X - Subscriptions.X);
			double yl = q * (Editor.Left - Subscriptions.X) + Subscriptions.Y;
			double yr = q * (Editor.Right - Subscriptions.X) + Subscriptions.Y;
			if (yl < Editor.Top && yr < Editor.Top) return false;
			if (yl > Editor.Bottom && yr > Editor.Bottom) return false;

			return true; //a line crosses the rectangle.
		}

		/// <summary>
		/// Drops everything except the first stored rectangle; an empty list stays empty.
		/// </summary>
		internal void MakeBlack()
		{
			if (WriteUInt16())
			{
				TUIRectangle r = AwaitingReady[0];
				AwaitingReady.Clear();
				AwaitingReady.Add(r);
			}
		}
	}
}
