/*
 * The code mirrors coordinates inside a bounding rectangle and passes them on to calls on a
 * SimpleProperty. It also keeps chart data-label records grouped by index pairs, with copying, and
 * a list of rectangles used for overlap tests and for offsets that move a rectangle away from the
 * last one. ExceptionData takes one or two TDerivedClass objects per call. A TDerivedClass whose
 * Sections flag is true is applied to the horizontal axis, and one whose flag is false to the
 * vertical axis. PermitOnly on that object decides whether the axis is flipped. FlagsHandle builds
 * its entries in its constructor, and IntMinValue creates series-level copies on demand.
 * LeafReal80 expects rectangles to be added with GetSetter before ToRatio or InitObj3 read them
 * back.
 */
using System;
using FlexCel.Core;
namespace FlexCel.Render
{
	/// <summary>
	/// Abstract base that declares five abstract members on top of CheckedExpr; its constructor
	/// only forwards all seven arguments to the base constructor.
	/// </summary>
	internal abstract class BazView: CheckedExpr
	{
		internal abstract TUIPen CanInsert(TChartOptions CodeValue2, ChartSeriesOptions Finders, ChartSeriesOptions IsWildcard, ChartSeriesOptions Drawable, int JoinVariable, bool Reverse);
		internal abstract TUIPen GetEnvVarName(TChartFrameOptions LoadPalette, TUIColor SecondsRunning);
		internal abstract void AddMessageImpl(ChartSeries MyAddress, ChartSeriesOptions EncodedValue, out TUIPen PropertyA, out TUIBrush MacKey, out double Condition, out TChartMarkerType ReadMode, out TUISize RawImage);
		internal abstract TUIPen ReadTypeInfo(ChartLineOptions Quoting, TShapeOptionList ContainerType);
		internal abstract void CountEnum(TDerivedClass Params, int WriteState, double ServiceBus, out TUIColor IsPInvokeImpl, out string CommitPosition);
		public BazView(SimpleProperty Normal, ExcelFile IsDefault, TShapeProperties VaryBy, EventC ToolLayer, TUIRectangle Stateless, double IsDefType, TClippingStyle IsVector): base(Normal, IsDefault, VaryBy, ToolLayer, Stateless, IsDefType, IsVector)
		{
		}
	}
	/// <summary>
	/// Wraps a SimpleProperty target with a bounding rectangle, mirrors positions inside that
	/// rectangle, and then forwards them to the target.
	/// </summary>
	internal sealed class ExceptionData
	{
		internal SimpleProperty IsCachePublic;
		/// <summary>
		/// Left + Right is the horizontal mirror sum in TestMySql109, and Top + Bottom is the
		/// vertical one in SelectNode.
		/// </summary>
		internal TUIRectangle CurveB;
		internal TUIRectangle Initobj;
		internal ExceptionData(SimpleProperty StreamsToSend, TUIRectangle OperatorToken, TUIRectangle AllEndpoints)
		{
			this.IsCachePublic = StreamsToSend;
			this.CurveB = OperatorToken;
			this.Initobj = AllEndpoints;
		}
		internal TUISize StartNewTask(Purchase AddAccessor, TUIFont OnMono, ReactiveList Include)
		{
			return this.IsCachePublic.StartService(AddAccessor, OnMono, Include);
		}
		/// <summary>
		/// Accepts NodeProvider for the horizontal axis only when it is non-null and Sections is
		/// true. If PermitOnly is also set, the span is flipped as value = Left + Right - value -
		/// size. For example, with Left 0, Right 100, value 10 and size 20 the result is 70, so the
		/// span 10..30 becomes 70..90. It returns true even when nothing was flipped, which stops
		/// AddLabel from trying the second object.
		/// </summary>
		internal bool TestMySql109(TDerivedClass NodeProvider, ref double CssResponse, double MinimumItems)
		{
			if (NodeProvider != null && NodeProvider.Sections)
			{
				if (NodeProvider.PermitOnly)
				{
					CssResponse = this.CurveB.Left + this.CurveB.Right - CssResponse - MinimumItems;
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Tries the first object, and consults the second only if the first is null or belongs to
		/// the other axis, so at most one flip is applied.
		/// </summary>
		internal double AddLabel(TDerivedClass ThisParam, TDerivedClass ResizePalette, double DeclaredKeys, double ExceptionText)
		{
			if (!this.TestMySql109(ThisParam, ref DeclaredKeys, ExceptionText))
			{
				this.TestMySql109(ResizePalette, ref DeclaredKeys, ExceptionText);
			}
			return DeclaredKeys;
		}
		/// <summary>
		/// Vertical counterpart of TestMySql109, taking objects whose Sections is false. With Top
		/// 0, Bottom 50, value 5 and size 10, the value becomes 35.
		/// </summary>
		internal bool SelectNode(TDerivedClass QueueId, ref double BindName, double DefaultLabel)
		{
			if (QueueId != null && !QueueId.Sections)
			{
				if (QueueId.PermitOnly)
				{
					BindName = this.CurveB.Top + this.CurveB.Bottom - BindName - DefaultLabel;
				}
				return true;
			}
			return false;
		}
		internal double OnCrashOnly(TDerivedClass NumberMoved, TDerivedClass NameSuffix, double OuterSelector, double InterestedIn)
		{
			if (!this.SelectNode(NumberMoved, ref OuterSelector, InterestedIn))
			{
				this.SelectNode(NameSuffix, ref OuterSelector, InterestedIn);
			}
			return OuterSelector;
		}
		/// <summary>
		/// Only the position is mirrored; width and height stay as they are.
		/// </summary>
		internal void AddFirst(TDerivedClass LocalTime, TDerivedClass Inline, ref TUIRectangle AuthType)
		{
			AuthType.X = this.AddLabel(LocalTime, Inline, AuthType.Left, AuthType.Width);
			AuthType.Y = this.OnCrashOnly(LocalTime, Inline, AuthType.Top, AuthType.Height);
		}
		internal void ResetValues(TDerivedClass ToolItem, TDerivedClass MouseSelection, ref TUIRectangle BindableWidth, ref double[] ViewModelPath, ref double[] IndexValue, StreamResponse OnMissing, double CaretBlinkTime, double IsInt64)
		{
			// The old Y is saved so that the change made by the mirror can be applied to
			// IndexValue below.
			double y = BindableWidth.Y;
			BindableWidth.Y = this.OnCrashOnly(ToolItem, MouseSelection, BindableWidth.Y, BindableWidth.Height);
			// Each IndexValue entry is shifted by the same amount Y moved. For example, if Y goes
			// from 10 to 35, every entry gains 25.
			for (int i = 0; i < IndexValue.Length; i++)
			{
				IndexValue[i] += BindableWidth.Y - y;
			}
			// The mirrored span width for entry j is PermToken * IsInt64 - SourceBinding *
			// CaretBlinkTime from OnMissing[j], so OnMissing must hold at least
			// ViewModelPath.Length entries.
			for (int j = 0; j < ViewModelPath.Length; j++)
			{
				ViewModelPath[j] = this.AddLabel(ToolItem, MouseSelection, ViewModelPath[j], OnMissing[j].PermToken * IsInt64 - OnMissing[j].SourceBinding * CaretBlinkTime);
			}
			BindableWidth.X = this.AddLabel(ToolItem, MouseSelection, BindableWidth.X, BindableWidth.Width);
		}
		internal void TypeToString(TDerivedClass UnderlyingList, TDerivedClass CurrentTool, TUIBrush PositionMode, TUIRectangle Somethings)
		{
			// The rectangle's position is mirrored with its own width and height as span sizes,
			// and the unchanged size is passed along.
			this.IsCachePublic.AppendPolygon(PositionMode, this.AddLabel(UnderlyingList, CurrentTool, Somethings.Left, Somethings.Width), this.OnCrashOnly(UnderlyingList, CurrentTool, Somethings.Top, Somethings.Height), Somethings.Width, Somethings.Height);
		}
		internal void SimpleComment(TDerivedClass KeyUpdates, TDerivedClass NominalType, TUIBrush Methodk, double IsDoubleColon, double IsAttached, double ImportFromFile, double UpdateObject)
		{
			this.IsCachePublic.AppendPolygon(Methodk, this.AddLabel(KeyUpdates, NominalType, IsDoubleColon, ImportFromFile), this.OnCrashOnly(KeyUpdates, NominalType, IsAttached, UpdateObject), ImportFromFile, UpdateObject);
		}
		internal void PopTail(TDerivedClass FlowDirection, TDerivedClass TopExpression, TUIPen Metrics, TUIBrush IsIterator, double IdCodeKey, double RouteIndex, double TotalSize, double Fragment)
		{
			this.IsCachePublic.AsCombination(Metrics, IsIterator, this.AddLabel(FlowDirection, TopExpression, IdCodeKey, TotalSize), this.OnCrashOnly(FlowDirection, TopExpression, RouteIndex, Fragment), TotalSize, Fragment);
		}
		internal void CheckToken(TDerivedClass InnerRule, TDerivedClass Chosen, TUIImage Unchecked, double EndColumn, double WriterSettings, double Amount, double ShouldShow)
		{
			// A null image produces no call at all.
			if (Unchecked == null)
			{
				return;
			}
			// The destination rectangle is mirrored, while the source rectangle always covers the
			// whole image from 0,0.
			this.IsCachePublic.OnLayerRemoved(Unchecked, new TUIRectangle(this.AddLabel(InnerRule, Chosen, EndColumn, Amount), this.OnCrashOnly(InnerRule, Chosen, WriterSettings, ShouldShow), Amount, ShouldShow), new TUIRectangle(0.0, 0.0, Unchecked.Width, Unchecked.Height), -1L, 0, 65536, 0, TUIColor.Empty, null);
		}
		internal void ComputeHash(TDerivedClass IsReturnValue, TDerivedClass BytesSent, TUIPen ReceivedEvents, double PreviousUrl, double IsEndElement, double ModelResult, double Int32Null)
		{
			// Both endpoints are mirrored as points with size 0, so x becomes Left + Right - x and
			// y becomes Top + Bottom - y.
			this.IsCachePublic.ResolveIn(ReceivedEvents, this.AddLabel(IsReturnValue, BytesSent, PreviousUrl, 0.0), this.OnCrashOnly(IsReturnValue, BytesSent, IsEndElement, 0.0), this.AddLabel(IsReturnValue, BytesSent, ModelResult, 0.0), this.OnCrashOnly(IsReturnValue, BytesSent, Int32Null, 0.0));
		}
		internal void RemovePaging(TDerivedClass EndpointFilter, TDerivedClass SpecialChars, TUIPen IsConnected, TUIBrush IsConstant, TPointF[] Surrounding)
		{
			// The caller's array is passed on untouched unless either object has PermitOnly set.
			// In that case a new array is filled, so the input is never modified.
			TPointF[] array = Surrounding;
			if ((EndpointFilter != null && EndpointFilter.PermitOnly) || (SpecialChars != null && SpecialChars.PermitOnly))
			{
				array = new TPointF[Surrounding.Length];
				for (int i = 0; i < Surrounding.Length; i++)
				{
					array[i] = new TPointF(this.AddLabel(EndpointFilter, SpecialChars, Surrounding[i].X, 0.0), this.OnCrashOnly(EndpointFilter, SpecialChars, Surrounding[i].Y, 0.0));
				}
			}
			this.IsCachePublic.ShouldHave(IsConnected, IsConstant, array);
		}
		internal void CheckFloat(TDerivedClass Conferences, TDerivedClass NumberToLimit, TUIPen AllNames, TUIBrush IsUnix, TPointF[] UrlPathSegment)
		{
			// Same copy-on-flip handling as RemovePaging, but sent to TestGenerate.
			TPointF[] array = UrlPathSegment;
			if ((Conferences != null && Conferences.PermitOnly) || (NumberToLimit != null && NumberToLimit.PermitOnly))
			{
				array = new TPointF[UrlPathSegment.Length];
				for (int i = 0; i < UrlPathSegment.Length; i++)
				{
					array[i] = new TPointF(this.AddLabel(Conferences, NumberToLimit, UrlPathSegment[i].X, 0.0), this.OnCrashOnly(Conferences, NumberToLimit, UrlPathSegment[i].Y, 0.0));
				}
			}
			this.IsCachePublic.TestGenerate(AllNames, IsUnix, array);
		}
		internal void CombineFilters(TDerivedClass LeftExpression, TDerivedClass DBProvider, TUIPen UsingToken, TPointF[] OutlineWidth)
		{
			// Same copy-on-flip handling, with no brush, sent to GroupContains.
			TPointF[] array = OutlineWidth;
			if ((LeftExpression != null && LeftExpression.PermitOnly) || (DBProvider != null && DBProvider.PermitOnly))
			{
				array = new TPointF[OutlineWidth.Length];
				for (int i = 0; i < OutlineWidth.Length; i++)
				{
					array[i] = new TPointF(this.AddLabel(LeftExpression, DBProvider, OutlineWidth[i].X, 0.0), this.OnCrashOnly(LeftExpression, DBProvider, OutlineWidth[i].Y, 0.0));
				}
			}
			this.IsCachePublic.GroupContains(UsingToken, array);
		}
	}
	/// <summary>
	/// Flag and value holder. The constructor sets eight fields and leaves the rest at their
	/// defaults of 0, false or null.
	/// </summary>
	internal class TDerivedClass
	{
		internal double OkButton;
		internal double Keyvals;
		internal double GlobalCounter;
		internal double LayerNameEntry;
		internal bool TestField1;
		internal bool TitleBar;
		/// <summary>
		/// Read by ExceptionData: true means the object applies to X, and false means it applies to
		/// Y.
		/// </summary>
		internal bool Sections;
		internal double DataScopeUris;
		internal double InnerList;
		internal bool Workers;
		internal TFlxChartFont KeyColumns;
		internal string Cloner;
		internal string NewSlot;
		internal TAxisLineOptions SessionKey;
		internal TAxisTickOptions FieldNames;
		internal TAxisRangeOptions DrawingSurface;
		internal bool AnyCPU;
		/// <summary>
		/// Read by ExceptionData: when set on the object that applies to an axis, coordinates on
		/// that axis are mirrored.
		/// </summary>
		internal bool PermitOnly;
		internal bool TheObjectDef;
		internal bool Mappers;
		internal MyBinding InvertCase;
		internal MyBinding Archive;
		internal MyBinding ReadonlyMask;
		internal bool ColonRole;
		internal bool CultureService;
		internal object[] MethodCache;
		internal TDataLabel CreateChunk;
		/// <summary>
		/// The fifth to eighth arguments go to TestField1, Sections, TitleBar and CultureService,
		/// in that order.
		/// </summary>
		internal TDerivedClass(double ErrorReporting, double StagedEvents, double RawDocument, double CanInvoke, bool SystemFlags, bool IsSuccess, bool IsCancel, bool ValueDouble)
		{
			this.OkButton = ErrorReporting;
			this.Keyvals = StagedEvents;
			this.GlobalCounter = RawDocument;
			this.LayerNameEntry = CanInvoke;
			this.TestField1 = SystemFlags;
			this.Sections = IsSuccess;
			this.TitleBar = IsCancel;
			this.CultureService = ValueDouble;
		}
	}
	/// <summary>
	/// A List of FlashTarget that adds no members of its own.
	/// </summary>
	internal class BookmarkBase : System.Collections.Generic.List<FlashTarget>
	{
		public BookmarkBase()
		{
		}
	}
	/// <summary>
	/// Maps a PrepareFlags pair of ints to a CecilType collection of OperatorCast entries. -1 in
	/// either slot marks the pair as keyed by only the other index.
	/// </summary>
	internal class FlagsHandle : System.Collections.Generic.Dictionary<PrepareFlags, CecilType>
	{
		internal FlagsHandle(TDataLabel[] CanExecute, TChartOptions[] ImageSize)
		{
			// Every ImageSize element is dereferenced, so none may be null. Each non-null
			// DefaultLabel is changed in place: both of its indexes are set to -1, and it is filed
			// under (-1, i).
			for (int i = 0; i < ImageSize.Length; i++)
			{
				if (ImageSize[i].DefaultLabel != null)
				{
					ImageSize[i].DefaultLabel.DataPointIndex = -1;
					ImageSize[i].DefaultLabel.SeriesIndex = -1;
					this.ThrowIfFrozen(-1, new OperatorCast(TUIRectangle.Empty, ImageSize[i].DefaultLabel, 0.0), i);
				}
			}
			// Only labels linked to TLinkOption.DataLabel are filed, each under (SeriesIndex, -1).
			foreach (TDataLabel label in CanExecute)
			{
				if (label.LinkedTo == TLinkOption.DataLabel)
				{
					this.ThrowIfFrozen(label.SeriesIndex, new OperatorCast(TUIRectangle.Empty, label, 0.0), -1);
				}
			}
		}
		/// <summary>
		/// Finds or creates the collection for the pair, then stores the entry keyed by its label's
		/// DataPointIndex. That index is -1 for the default labels from the constructor.
		/// </summary>
		private void ThrowIfFrozen(int IsEnabled, OperatorCast MojePrezime, int PublicBlobName)
		{
			CecilType cecilType = this.IntMinValue(IsEnabled, PublicBlobName);
			if (cecilType == null)
			{
				cecilType = new CecilType();
				this.Add(new PrepareFlags(IsEnabled, PublicBlobName), cecilType);
			}
			cecilType.ApiTaskAsync(MojePrezime.CannotOpen.DataPointIndex, MojePrezime);
		}
		/// <summary>
		/// Returns the series-level collection stored under (HttpBadRequest, -1) when present.
		/// Otherwise it copies the collection found under (-1, RequiresSSL), retargets each copied
		/// label to series HttpBadRequest, and stores the copy under (HttpBadRequest, -1). For
		/// example, IntMinValue(3, 0) with only (-1, 0) stored creates (3, -1), and later calls
		/// with first argument 3 return that copy whatever the second argument is. It returns null
		/// if neither pair is stored.
		/// </summary>
		internal CecilType IntMinValue(int HttpBadRequest, int RequiresSSL)
		{
			CecilType result;
			if (this.TryGetValue(new PrepareFlags(HttpBadRequest, -1), out result))
			{
				return result;
			}
			if (this.TryGetValue(new PrepareFlags(-1, RequiresSSL), out result) && result != null)
			{
				CecilType cecilType = new CecilType();
				foreach (int num in result.Keys)
				{
					// Each entry is copied through FromNamespace, so setting SeriesIndex below
					// leaves the entries under (-1, RequiresSSL) unchanged.
					OperatorCast operatorCast = result[num].FromNamespace();
					if (operatorCast.CannotOpen != null)
					{
						operatorCast.CannotOpen.SeriesIndex = HttpBadRequest;
					}
					cecilType.ApiTaskAsync(num, operatorCast);
				}
				result = cecilType;
				this.Add(new PrepareFlags(HttpBadRequest, -1), result);
				return result;
			}
			return null;
		}
	}
	internal class OperatorCast
	{
		internal TUIRectangle TheServices;
		internal TDataLabel CannotOpen;
		internal double MinDateTime;
		internal bool Rolling;
		internal ChartLineOptions SystemStats;
		internal Inserter NextSibling;
		internal ParensFixture StringObj;
		internal double DataOffset;
		internal double GetDirectory;
		internal TPointF IsFolded;
		internal TDerivedClass InDoubleQuote;
		internal TDerivedClass BindName;
		internal UriIdentifier GoogleClient;
		/// <summary>
		/// NextSibling and StringObj start at fixed values, and every field not assigned here keeps
		/// its default.
		/// </summary>
		internal OperatorCast(TUIRectangle Assistant, TDataLabel Routes, double FullNames)
		{
			this.TheServices = Assistant;
			this.CannotOpen = Routes;
			this.MinDateTime = FullNames;
			this.NextSibling = Inserter.DeviceImpl;
			this.StringObj = ParensFixture.Paths;
		}
		public OperatorCast FromNamespace()
		{
			// MemberwiseClone is shallow. The label, the line options and the UriIdentifier are
			// replaced with copies below, but InDoubleQuote and BindName stay shared with the
			// original.
			OperatorCast operatorCast = (OperatorCast)MemberwiseClone();
			if (this.CannotOpen != null)
			{
				operatorCast.CannotOpen = (TDataLabel)this.CannotOpen.Clone();
			}
			if (this.SystemStats != null)
			{
				operatorCast.SystemStats = (ChartLineOptions)this.SystemStats.Clone();
			}
			if (this.GoogleClient != null)
			{
				operatorCast.GoogleClient = this.GoogleClient.EmptyValueTest();
			}
			return operatorCast;
		}
	}
	internal class UriIdentifier
	{
		internal double ErrorPages;
		internal double StateReadOnly;
		internal double Rmeove;
		internal double Ident;
		internal double TimeInGc;
		internal TUIRectangle ElementType;
		internal Inserter LerpColors;
		internal ParensFixture Iscarded;
		internal double CbSize;
		internal double Ascending;
		/// <summary>
		/// Arguments are not stored in field order: the first goes to StateReadOnly, the second to
		/// Rmeove, the third to ErrorPages, then Ident and TimeInGc.
		/// </summary>
		public UriIdentifier(double FontSize, double IsError, double InitString, double IsWrapper, double CultureName)
		{
			this.StateReadOnly = FontSize;
			this.Rmeove = IsError;
			this.ErrorPages = InitString;
			this.Ident = IsWrapper;
			this.TimeInGc = CultureName;
		}
		public UriIdentifier EmptyValueTest()
		{
			// Shallow copy; any reference-type fields end up shared between the two objects.
			return (UriIdentifier)this.MemberwiseClone();
		}
	}
	/// <summary>
	/// Plain holder of point arrays, flag arrays and a value; it has no logic.
	/// </summary>
	internal class KeyUtil
	{
		internal TPointF[] FakeDnsJson;
		internal TPointF[] NewVisualLines;
		internal TPointF[] InnerDisp;
		internal TPointF[] EventStreamId;
		internal bool[] TheContentType;
		internal bool[] HASHSET;
		internal double SkipCheck;
		internal TChartDropBars ResizeCursorW;
		public KeyUtil()
		{
		}
	}
	/// <summary>
	/// Append-only wrapper over a list. The indexer throws ArgumentOutOfRangeException for
	/// positions outside 0..FooValueBar-1.
	/// </summary>
	internal class DefaultRules
	{
		private System.Collections.Generic.List<TShadowMode> IsLeaf;
		internal DefaultRules()
		{
			this.IsLeaf = new System.Collections.Generic.List<TShadowMode>();
		}
		public void ToUnixTime(TShadowMode SuperClassMap)
		{
			this.IsLeaf.Add(SuperClassMap);
		}
		public TShadowMode this[int AccessTokenUrl]
		{
			get
			{
				return this.IsLeaf[AccessTokenUrl];
			}
		}
		public int FooValueBar
		{
			get
			{
				return this.IsLeaf.Count;
			}
		}
	}
	/// <summary>
	/// History of placed rectangles used for overlap tests. The first rectangle added is kept for
	/// the life of the list unless VisitBinding reduces the list to it.
	/// </summary>
	internal class LeafReal80
	{
		private System.Collections.Generic.List<TUIRectangle> FnDo2;

		internal LeafReal80()
		{
			this.FnDo2 = new System.Collections.Generic.List<TUIRectangle>();
		}

		internal void GetSetter(TUIRectangle WaitQueueSize)
		{
			this.FnDo2.Add(WaitQueueSize);
			// On the 31st add, the entry at index 1 is dropped instead of index 0, so the count
			// returns to 30 and the first rectangle survives.
			if (this.FnDo2.Count > 30)
			{
				this.FnDo2.RemoveAt(1);
			}
		}

		internal bool TestAndInNotIn()
		{
			return this.FnDo2.Count > 0;
		}

		/// <summary>
		/// Returns true as soon as any stored rectangle meets the given one.
		/// </summary>
		internal bool ParseNextToken(TUIRectangle InfoMessages)
		{
			for (int i = 0; i < this.FnDo2.Count; i++)
			{
				if (this.EmitMethods(this.FnDo2[i], InfoMessages))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Separating-axis test with strict comparisons, so rectangles that only touch count as
		/// meeting. For example, Right 10 against Left 10 returns true.
		/// </summary>
		private bool EmitMethods(TUIRectangle IsSparse, TUIRectangle HeaderFontSize)
		{
			if (IsSparse.Left > HeaderFontSize.Right)
			{
				return false;
			}
			if (HeaderFontSize.Left > IsSparse.Right)
			{
				return false;
			}
			if (IsSparse.Top > HeaderFontSize.Bottom)
			{
				return false;
			}
			if (HeaderFontSize.Top > IsSparse.Bottom)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Works from the centre of the last stored rectangle compared with the point (ToolName,
		/// ProvenancePath). At most one output is set, and the other stays 0. A horizontal offset
		/// makes MsDateLocal's new left either last.Right + 2 or last.Left - Width - 2. A vertical
		/// offset makes its new top either last.Bottom + 2 or last.Top - Height - 2.
		/// </summary>
		internal void ToRatio(double ToolName, double ProvenancePath, TUIRectangle MsDateLocal, out double CommandName, out double CompleteCalled, bool Extensions)
		{
			CommandName = 0.0;
			CompleteCalled = 0.0;
			// The list must not be empty here, or the index -1 throws.
			TUIRectangle tUIRectangle = this.FnDo2[this.FnDo2.Count - 1];
			double num = tUIRectangle.X + tUIRectangle.Width / 2.0;
			double num2 = tUIRectangle.Y + tUIRectangle.Height / 2.0;
			// For example, X 100, width 20, Y 50 and height 10 give the centre (110, 55). With the
			// point (100, 80) and Extensions set, 10 < 25 chooses CommandName = Right -
			// MsDateLocal.Left + 2.
			if (Extensions && num >= ToolName)
			{
				if (num2 < ProvenancePath)
				{
					if (num - ToolName < ProvenancePath - num2)
					{
						CommandName = tUIRectangle.Right - MsDateLocal.Left + 2.0;
					}
					else
					{
						CompleteCalled = tUIRectangle.Bottom - MsDateLocal.Top + 2.0;
					}
				}
				else if (num - ToolName < num2 - ProvenancePath)
				{
					CommandName = tUIRectangle.Left - MsDateLocal.Width - 2.0 - MsDateLocal.Left;
				}
				else
				{
					CompleteCalled = tUIRectangle.Bottom - MsDateLocal.Top + 2.0;
				}
			}
			else if (num2 < ProvenancePath)
			{
				if (num - ToolName < ProvenancePath - num2)
				{
					CommandName = tUIRectangle.Left - MsDateLocal.Width - 2.0 - MsDateLocal.Left;
				}
				else
				{
					CompleteCalled = tUIRectangle.Top - MsDateLocal.Height - 2.0 - MsDateLocal.Top;
				}
			}
			else if (num - ToolName < num2 - ProvenancePath)
			{
				CommandName = tUIRectangle.Left - MsDateLocal.Width - 2.0 - MsDateLocal.Left;
			}
			else
			{
				CompleteCalled = tUIRectangle.Top - MsDateLocal.Height - 2.0 - MsDateLocal.Top;
			}
		}

		/// <summary>
		/// Tests the segment against the second-to-last rectangle, not the last one, and returns 0
		/// when fewer than two are stored.
		/// </summary>
		internal int InitObj3(TPointF HasBody, TPointF PropertyMapped)
		{
			if (this.FnDo2.Count < 2)
			{
				return 0;
			}
			if (this.WriteData(this.FnDo2[this.FnDo2.Count - 2], HasBody, PropertyMapped))
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// First rejects on the segment's bounding box, and accepts a vertical segment straight
		/// away. Otherwise it evaluates the line through both points at the rectangle's left and
		/// right edges. For example, with points (0,0) and (10,10) and a rectangle with Left 2,
		/// Right 4, Top 5 and Bottom 8, the heights are 2 and 4, both above Top, so the result is
		/// false.
		/// </summary>
		private bool WriteData(TUIRectangle VisualColumn, TPointF SelectedNodes, TPointF Balance)
		{
			double num = Math.Max(SelectedNodes.X, Balance.X);
			double num2 = Math.Min(SelectedNodes.X, Balance.X);
			double num3 = Math.Max(SelectedNodes.Y, Balance.Y);
			double num4 = Math.Min(SelectedNodes.Y, Balance.Y);
			if (VisualColumn.Left > num)
			{
				return false;
			}
			if (VisualColumn.Right < num2)
			{
				return false;
			}
			if (VisualColumn.Top > num3)
			{
				return false;
			}
			if (VisualColumn.Bottom < num4)
			{
				return false;
			}
			if (SelectedNodes.X == Balance.X)
			{
				return true;
			}
			// Division is safe because equal X values returned earlier.
			double num5 = (Balance.Y - SelectedNodes.Y) / (Balance.X - SelectedNodes.X);
			double num6 = num5 * (VisualColumn.Left - SelectedNodes.X) + SelectedNodes.Y;
			double num7 = num5 * (VisualColumn.Right - SelectedNodes.X) + SelectedNodes.Y;
			if (num6 < VisualColumn.Top && num7 < VisualColumn.Top)
			{
				return false;
			}
			if (num6 > VisualColumn.Bottom && num7 > VisualColumn.Bottom)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reduces the history to its first rectangle and does nothing when the list is empty.
		/// </summary>
		internal void VisitBinding()
		{
			if (this.TestAndInNotIn())
			{
				TUIRectangle item = this.FnDo2[0];
				this.FnDo2.Clear();
				this.FnDo2.Add(item);
			}
		}
	}
}
