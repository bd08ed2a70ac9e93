/*
 * Supports rendering by resolving cell formats and finding drawing objects by area. Destructor
 * turns subscript or superscript flags into a scale and an offset divisor. BsonBinaryData sorts
 * printable, visible, non-comment shapes into a grid of row and column buckets by their anchors,
 * so an area query only scans the buckets it overlaps. It returns the matches ordered by Health
 * through Renderer. GroupByWrapper resolves each cell's format, caching formats by id and, after
 * QueryStructure, caching per-cell results and row and column visibility in a MockPipelines grid.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct Destructor
	{
		internal double GetKeywordRole;
		internal double ConsumerLabel;

		internal Destructor(TFlxFontStyles Signatures)
		{
			// Subscript is tested first, so a style with both flags gets the subscript values.
			if ((Signatures & TFlxFontStyles.Subscript) != 0)
			{
				GetKeywordRole = 2.0/3;
				ConsumerLabel = 8;
				return;
			}
			if ((Signatures & TFlxFontStyles.Superscript) != 0)
			{
				GetKeywordRole = 2.0/3;
				ConsumerLabel = -1.5;
				return;
			}

			// Plain text keeps full scale and a zero divisor, which makes EmitMain return 0.
			GetKeywordRole = 1;
			ConsumerLabel = 0;
		}

		internal double EmitMain(CommentBug RouteUrl, TUIFont Fulltrack)
		{
			// The offset is the measured height divided by ConsumerLabel: a height of 12 gives
			// 12/8 = 1.5 for subscript and 12/-1.5 = -8 for superscript.
			if (ConsumerLabel != 0)
			{
				return RouteUrl.CloseBrace(ProfilingLevel.Atypes, Fulltrack, null).Height / ConsumerLabel;
			}
			return 0;
		}
	}

	/// <summary>
	/// Orders shapes by Health ascending; GetBookmarks stores each object's index there, so results
	/// come back in object index order.
	/// </summary>
	internal class Renderer: IComparer<TShapeProperties>
	{
		public int Compare(TShapeProperties ServerInstance, TShapeProperties IsFreeOfCharge)
		{
			return ServerInstance.Health.CompareTo(IsFreeOfCharge.Health);
		}
	}

	internal class BsonBinaryData
	{
		/// <summary>
		/// Rows per bucket, clamped to at least 1 so the divisions below cannot divide by zero;
		/// Dbtype is the same for columns.
		/// </summary>
		int HttpPortDescr;
		int Dbtype;
		int InheritedMaps;
		int LogimelnoTrale;
		 EventMapTable[,] YDisplayOffset;

		internal BsonBinaryData (int LastIndexSize, int IsDouble, TXlsCellRange IndexCount)
		{
			HttpPortDescr = Math.Max(LastIndexSize, 1);
			Dbtype = Math.Max(IsDouble, 1);
			// Bucket count per axis is rounded up; with 10 rows and blocks of 4, (10-1)/4+1 = 3
			// buckets. The divisors here are the clamped fields, so zero block sizes act as
			// blocks of one.
			YDisplayOffset = new  EventMapTable[(IndexCount.RowCount - 1) / HttpPortDescr + 1, (IndexCount.ColCount - 1) / Dbtype + 1];
			// Origin of the range; anchor rows and columns are taken relative to it before
			// bucketing.
			InheritedMaps = IndexCount.Top;
			LogimelnoTrale = IndexCount.Left;
		}

		internal void GetBookmarks(ExcelFile Orderer)
		{
			// Objects whose NestedAnchor is null are not indexed and so are never returned by
			// ReadStringAt.
			for (int Target = Orderer.ObjectCount; Target >= 1; Target--)
			{
				TShapeProperties Shift_Chars = Orderer.GetObjectProperties(Target, true);
				if (Shift_Chars.Print && Shift_Chars.Visible && Shift_Chars.ObjectType != TObjectType.Comment)
				{
					TClientAnchor BoundStart = Shift_Chars.NestedAnchor;

					if (BoundStart != null)
					{
						// Example with Top 0 and 4 rows per bucket: Row1 5 and Row2 13 map to
						// buckets 1 through 3, and on a 3-bucket grid RowsHigh is clamped to 2.
						// Anchors past either edge land in the edge buckets.
						int RowsLow = (BoundStart.Row1 - InheritedMaps) / HttpPortDescr;
						if (RowsLow < 0) RowsLow = 0;
						int RowsHigh = (BoundStart.Row2 - InheritedMaps) / HttpPortDescr;
						if (RowsHigh >= YDisplayOffset.GetLength(0)) RowsHigh = YDisplayOffset.GetLength(0) - 1;

						int ColsLow = (BoundStart.Col1 - LogimelnoTrale) / Dbtype;
						if (ColsLow < 0) ColsLow = 0;
						int ColsHigh = (BoundStart.Col2 - LogimelnoTrale) / Dbtype;
						if (ColsHigh >= YDisplayOffset.GetLength(1)) ColsHigh = YDisplayOffset.GetLength(1) - 1;

						for (int i = RowsLow; i <= RowsHigh; i++)
						{
							for (int j = ColsLow; j <= ColsHigh; j++)
							{
								// Health is set to the object index so Renderer can order the
								// shape and ReadStringAt can recognise it when it sits in several
								// buckets.
								Shift_Chars.Health = Target;
								// Buckets are created on first use, so empty areas stay null.
								if ( YDisplayOffset[i, j] == null) YDisplayOffset[i, j] = new  EventMapTable();

								YDisplayOffset[i, j].TestMix(Shift_Chars);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the shapes whose anchors overlap rows IgnoreAreaUrl to LineHeight and columns
		/// AXFormats to ColorOutLow, both inclusive.
		/// </summary>
		internal  EventMapTable ReadStringAt(int IgnoreAreaUrl, int AXFormats, int LineHeight, int ColorOutLow)
		{
			int RowsLow = (IgnoreAreaUrl - InheritedMaps) / HttpPortDescr;
			if (RowsLow < 0) RowsLow = 0;
			int RowsHigh = (LineHeight - InheritedMaps) / HttpPortDescr;
			if (RowsHigh >= YDisplayOffset.GetLength(0)) RowsHigh = YDisplayOffset.GetLength(0) - 1;

			int ColsLow = (AXFormats - LogimelnoTrale) / Dbtype;
			if (ColsLow < 0) ColsLow = 0;
			int ColsHigh = (ColorOutLow - LogimelnoTrale) / Dbtype;
			if (ColsHigh >= YDisplayOffset.GetLength(1)) ColsHigh = YDisplayOffset.GetLength(1) - 1;

			 EventMapTable Events = new  EventMapTable();

			for (int i = RowsLow; i <= RowsHigh; i++)
			{
				for (int j = ColsLow; j <= ColsHigh; j++)
				{
					if (YDisplayOffset[i, j] != null)
					{
						for (int k = YDisplayOffset[i, j].UnixEpoch - 1; k >= 0; k--)
						{
							TClientAnchor MainWindow = YDisplayOffset[i, j][k].NestedAnchor;
							// Buckets are coarser than cells, so each candidate's anchor is tested
							// against the exact requested area.
							if (MainWindow.Row1 <= LineHeight && MainWindow.Row2 >= IgnoreAreaUrl &&
								MainWindow.Col1 <= ColorOutLow && MainWindow.Col2 >= AXFormats)
							{
								// A negative result is the complement of the insertion point, as
								// with List.BinarySearch, so a shape found in several buckets is
								// added once and Events stays sorted by Health.
								int m = Events.MaxDepth(YDisplayOffset[i, j][k], PtMaxTrackSize);
								if (m < 0)
								{
									m = ~m;
									Events.GetSegment(m, YDisplayOffset[i, j][k]);
								}
							}
						}
					}
				}
			}

			return Events;
		}

		private static readonly Renderer PtMaxTrackSize = new Renderer();
	}

	/// <summary>
	/// Holds a per-cell cache over a rectangle with origin (ReceivedTotal, HorizJoins), along with
	/// one byte per row and per column, where 0 means not yet known, 1 visible and 2 hidden.
	/// </summary>
	internal class MockPipelines
	{
		TFlxFormat[,] QueryString;
		TDrawingConditionalFormat[,] NeedsIndent;

		int ReceivedTotal;
		int HorizJoins;
		int ExplicitLayout;
		int Delegation;
		byte[] DocumentEnd;
		byte[] Emit3Data;

		internal MockPipelines(int ValueUser, int Shortened, int Layout, int Member6)
		{
			ReceivedTotal = ValueUser;
			HorizJoins = Shortened;
			// One extra row and column are allocated beyond the counts passed in.
			ExplicitLayout = Layout + 1;
			Delegation = Member6 + 1;

			QueryString = new TFlxFormat[ExplicitLayout, Delegation];
			// The conditional format grid is allocated only when GenerateKey first stores into it.
			NeedsIndent = null;
			DocumentEnd = new byte[ExplicitLayout];
			Emit3Data = new byte[Delegation];
		}

		/// <summary>
		/// The origin is inclusive and origin plus size exclusive.
		/// </summary>
		internal bool ReallyFindType(int RegisterValue, int IndentXml)
		{
			return 	RegisterValue >= ReceivedTotal && RegisterValue < ReceivedTotal + ExplicitLayout &&
				    IndentXml >= HorizJoins && IndentXml < HorizJoins + Delegation;
		}

		internal bool SplitAfter(int ExpiresUtc, int EndKey)
		{
			return ReallyFindType(ExpiresUtc, EndKey) && QueryString[ExpiresUtc - ReceivedTotal, EndKey - HorizJoins] != null;
		}

		internal void UnaryOperator(int IsAmbiguous, int StartsLine, TFlxFormat LogOnMode)
		{
			if (!ReallyFindType(IsAmbiguous, StartsLine)) return;
			QueryString[IsAmbiguous - ReceivedTotal, StartsLine - HorizJoins] = LogOnMode;
		}

		internal void GenerateKey(int NamingStyle, int CacheEnabled, TDrawingConditionalFormat OtherId)
		{
			if (!ReallyFindType(NamingStyle, CacheEnabled)) return;
			if (NeedsIndent == null) NeedsIndent = new TDrawingConditionalFormat[ExplicitLayout, Delegation];
			NeedsIndent[NamingStyle - ReceivedTotal, CacheEnabled - HorizJoins] = OtherId;
		}

		/// <summary>
		/// These getters do not check bounds; the callers in GroupByWrapper check with
		/// ReallyFindType or SplitAfter first.
		/// </summary>
		internal TFlxFormat EndingDailyAt(int DeliveryDate, int Orientation)
		{
			return QueryString[DeliveryDate - ReceivedTotal, Orientation - HorizJoins];
		}

		internal TDrawingConditionalFormat Invoke(int NameKey, int SourcePath)
		{
			if (NeedsIndent == null) return null;
			return NeedsIndent[NameKey - ReceivedTotal, SourcePath - HorizJoins];
		}

		internal byte TestZero(int AFloat)
		{
			return DocumentEnd[AFloat - ReceivedTotal];
		}

		internal byte PointInPolygon(int IsMain)
		{
			return Emit3Data[IsMain - HorizJoins];
		}

		internal void TrimFragment(int VimBufferData, byte OperationType)
		{
			DocumentEnd[VimBufferData - ReceivedTotal] = OperationType;
		}

		internal void GDCTest(int IsOneInteger, byte ShowEndOfLine)
		{
			Emit3Data[IsOneInteger - HorizJoins] = ShowEndOfLine;
		}
	}

	internal class GroupByWrapper
	{
		 MockPipelines Prefixes;
		/// <summary>
		/// Caches formats by format id until TestInnerEnum clears the cache.
		/// </summary>
		Dictionary<int, TFlxFormat>  SourcePaths;

		public GroupByWrapper()
		{
			 SourcePaths = new Dictionary<int, TFlxFormat>();
		}

		/// <summary>
		/// A cell counts as visible only when both its row height and column width are positive.
		/// Inside the grid, the 1 or 2 result is stored per row and column, so each row and column
		/// is measured once.
		/// </summary>
		private bool TestGenerate(ExcelFile OwnerType, int AppInfo, int DefaultRadius)
		{
			byte Consumer_Reports = 0;
			byte DataFrame = 0;
			bool TokenPaste = false;
			if (Prefixes != null && Prefixes.ReallyFindType(AppInfo, DefaultRadius))
			{
				Consumer_Reports = Prefixes.TestZero(AppInfo);
				DataFrame = Prefixes.PointInPolygon(DefaultRadius);
				TokenPaste = true;
			}


			if (Consumer_Reports == 0)
			{
				if (OwnerType.GetRowHeight(AppInfo, true) > 0)
				{
					Consumer_Reports = 1;
				}
				else
				{
					Consumer_Reports = 2;
				}
				if (TokenPaste) Prefixes.TrimFragment(AppInfo, Consumer_Reports);
			}

			if (DataFrame == 0)
			{
				if (OwnerType.GetColWidth(DefaultRadius, true) > 0)
				{
					DataFrame = 1;
				}
				else
				{
					DataFrame= 2;
				}
				if (TokenPaste) Prefixes.GDCTest(DefaultRadius, DataFrame);
			}

			return DataFrame == 1 && Consumer_Reports == 1;
		}

		/// <summary>
		/// Always applies conditional formatting and throws away the conditional format it
		/// produces.
		/// </summary>
		public TFlxFormat CompileBlock(ExcelFile LocalVarToken, int Increment, int IsImplicit, bool Manufacture)
		{
			TDrawingConditionalFormat TemplateEvaluator;
			return TestUnaryPlus(LocalVarToken, Increment, IsImplicit, Manufacture, true, out TemplateEvaluator);
		}

		/// <summary>
		/// Hidden cells use the default format id, and their result is not stored in the grid;
		/// LogEvent skips the visibility test. Visible cells already in the grid return at once.
		/// </summary>
		public TFlxFormat TestUnaryPlus(ExcelFile Canvas, int ListenPort, int DequeueCount, bool LogEvent, bool MinimumLength, out TDrawingConditionalFormat HasAwait)
		{
			HasAwait = null;
			int No = Canvas.DefaultFormatId;

			bool MessageProcessors = LogEvent || TestGenerate(Canvas, ListenPort, DequeueCount);

			if (MessageProcessors)
			{
				if (Prefixes != null && Prefixes.SplitAfter(ListenPort, DequeueCount))
				{
					HasAwait = Prefixes.Invoke(ListenPort, DequeueCount);
					return Prefixes.EndingDailyAt(ListenPort, DequeueCount);
				}

				No = Canvas.GetCellVisibleFormat(ListenPort, DequeueCount);
			}

			TFlxFormat OutputStream;
			if (!this.SourcePaths.TryGetValue(No, out OutputStream))
			{
				OutputStream = Canvas.GetFormat(No);
				this.SourcePaths[No] = OutputStream;
			}

			// Conditional formatting is applied when MinimumLength asks for it or a grid is
			// active, and only to cells treated as visible.
			if (MinimumLength || Prefixes != null)
			{
				if (MessageProcessors)
				{
					TFlxFormat ReadCurrentTiro = Canvas.ConditionallyModifyFormat(OutputStream, ListenPort, DequeueCount, true, out HasAwait);
					if (ReadCurrentTiro != null || HasAwait != null)
					{
						if (Prefixes != null & MessageProcessors)
						{
							if (ReadCurrentTiro != null) Prefixes.UnaryOperator(ListenPort, DequeueCount, ReadCurrentTiro);
							if (HasAwait != null)
								Prefixes.GenerateKey(ListenPort, DequeueCount, HasAwait);
						}
						if (ReadCurrentTiro != null)
							return ReadCurrentTiro;
					}
				}
			}
			// Reached when conditional formatting gave no format, so the base format is cached and
			// the next call returns early through SplitAfter.
			if (Prefixes != null & MessageProcessors)
				Prefixes.UnaryOperator(ListenPort, DequeueCount, OutputStream);

			return OutputStream;
		}

		public void TestInnerEnum()
		{
			SourcePaths.Clear();
		}

		/// <summary>
		/// Each call replaces the grid, discarding every cached cell, row and column state.
		/// </summary>
		public void QueryStructure(TXlsCellRange TheProperty)
		{
			Prefixes = new MockPipelines(TheProperty.Top, TheProperty.Left, TheProperty.RowCount, TheProperty.ColCount);
		}

		public void SetMaxDistance()
		{
			Prefixes = null;
		}
	}

	/// <summary>
	/// Owns a ServiceElement, a VNodeInfo and the CommentBug taken from it; ParseAsset runs once at
	/// construction.
	/// </summary>
	internal class CssResponse: IDisposable
	{
		public readonly ServiceElement AllKeys;
		 readonly VNodeInfo MyInputHandler;
		public readonly CommentBug FileStreams;

		internal CssResponse()
		{
			this.AllKeys = new ServiceElement();
			MyInputHandler = VNodeInfo.WordBoundary5(FlxConsts.Extensions, TUISmoothingMode.FlexCelDefault, true, TUIInterpolationMode.FlexCelDefault, TUIColor.Empty, 1, 1);
			FileStreams = MyInputHandler.SetLength();
			FileStreams.ParseAsset();
		}

		public void Dispose()
		{
			// BinaryFold runs before the owner is disposed, and resources are released in the
			// reverse of their creation order.
			FileStreams.BinaryFold();
			MyInputHandler.Dispose();
			AllKeys.Dispose();
			GC.SuppressFinalize(this);
		}
	}
}
