/*
 * Wraps another renderer, whose measurements and display rectangle it reuses. Most drawing calls
 * do nothing. It tracks a 2D affine matrix, which can be saved and restored on a stack, and it
 * grows a bounding box around each measured text run as mapped through that matrix. A push
 * (PathIsRoot or AssertValid) must come before each restore (BeforeSelf or AutoFromLoMdHi),
 * because Stack.Pop throws InvalidOperationException when the stack is empty. Sizes it reports are
 * passed through the matrix without its translation, while the bounds it collects include the
 * translation.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class ThemeManager: CommentBug
	{		
		/// <summary>
		/// The wrapped renderer; text measurement and UserAgent are read from it.
		/// </summary>
		private CommentBug Search;
		#region Variables
		/// <summary>
		/// Bounding box as left, top, right, bottom; -1 while nothing has been measured yet.
		/// </summary>
		private double PRIME1 = -1, UserInitiated = -1, SegmentChunks = -1, TextProperty = -1;
		/// <summary>
		/// Stays false until the first DuplicateToken call, so the first measured box replaces the
		/// -1 values instead of being merged with them.
		/// </summary>
		private bool HasBounds = false;
		/// <summary>
		/// The current matrix as a, b, c, d, e, f: a point (x, y) maps to (a*x + c*y + e, b*x + d*y
		/// + f). It starts as the identity.
		/// </summary>
		private double[] ByteArray = new double[]{1, 0, 0, 1, 0, 0};
		/// <summary>
		/// Saved copies of the matrix, restored in last-in, first-out order.
		/// </summary>
		private Stack<double[]> NullResult = new Stack<double[]>();
		#endregion

		#region Constructors
		public ThemeManager(CommentBug ValuePlusTwo)
            : base()
        {
            Search = ValuePlusTwo;
		}
		#endregion

		#region Properties
		public TUIBrush Repeat
		{
			get{return null;}
		}

		public TUIBrush InMainThread
		{
			get{return null;}
		}
		
		public TUIRectangle UserAgent
		{
			get {return Search.UserAgent;}
		}

		public int Millis
		{
			get {return -1;}
		}

		public TUIPen TopExpression
		{
			get {return null;}
		}

		public bool Deletejob
		{
			get{return false;}
		}
		#endregion

		#region Methods
		
		#region Misc Combinations
		public void MsgtryPkg(double Translate, double JoinConditions, double ShouldReset, double PreviewLink, string DateEntered)
		{
		}

		public void GenerateValue(double RequestedScope, double Easting, double UpdateDelay, double UriElements, string StreamRevision, string AnythingElse)
		{
		}
		
		public void ToHtmlString(double TraceLevel, double OnMono, double CorEval2, double MappedId, int OffsetTable, double ShowSelection, double VisualTop)
		{
		}

		public void ParseAsset()
		{
		}

		public void BinaryFold()
		{
		}
		#endregion
		
		#region Drawing
        public void VerifyMatches(TUIPen TokenPosition, TUIBrush IncludeMdc, TPointF[] PrimaryKeySql)
		{
		}

        public void SyncUp(TUIPen TypeId, TUIBrush InToken, TPointF[] DeleteLayer, TClippingStyle StatusCode)
        {
        }

        public void OperatorPlus(TUIPen ItemChanging, TUIBrush PropertyB, TPointF[][] ActualSize, TClippingStyle CurrentContext)
		{
		}

        public void RangesChanged(TUIPen IsDisposed, TUIBrush Workspace, TPointF[] Postal)
		{
		}
		
        public void HIWORD(TUIPen DisabledMode, TUIBrush TimeReporter, TPointF[] AcceptChanges, TClippingStyle EventParsing)
        {
        }

		public void OpenStreamCore(TUIPen CustomType, TUIBrush IsEverAssigned, double IssuedUtc, double MediaPath, double BindingCreator, double DebuggerCore)
		{
		}

		public void Grouping4(TUIImage IsReturnValue, TUIRectangle NotOrdered, TUIRectangle IsRemoveOn, long MapReduce, int OnlyFor, int MetadataName, int TryToken, TUIColor TestRegister, System.IO.Stream Successor)
		{
		}

		public void TestAsGuid(TUIPen AsRegex, double MaxStackSize, double Variance, double CurrentTool, double SwitchSections)
		{
		}

        public void Replace7(TUIPen WebRootUrl, TPointF[] SemicolonToken)
		{
		}
		#endregion

		#region Measure		
		public void ImportScope(TUIPen FontHeight, double NullByteArray, double HoistedReturn, double IncludeLength, double DeletedSize)
		{
		}

        public void DuplicateToken(ProfilingLevel CommandSuffix, TUIFont PropertyList, TUITextDecoration LogMessages, TUIBrush DateTime1,
            ref double ConsumedData, double StateMachine, Boolean Center, double Binding, SharpTreeView MovementType)
		{
			// The size comes from the wrapped renderer without this matrix. The box rises above
			// the baseline y: at x=10, y=20 with a 30x12 size, the corners are (10,8), (10,20),
			// (40,8) and (40,20).
			TUISize Measured = Search.CloseBrace(CommandSuffix, PropertyList, MovementType);
			TPointF p1 = new TPointF(ConsumedData, StateMachine - Measured.Height);
			TPointF p2 = new TPointF(ConsumedData, StateMachine);
			TPointF p3 = new TPointF(ConsumedData + Measured.Width, StateMachine - Measured.Height);
			TPointF p4 = new TPointF(ConsumedData + Measured.Width, StateMachine);

			// All four corners are mapped because under a rotation any corner can become the
			// leftmost or topmost.
			p1 = ParseBuffer(p1);
			p2 = ParseBuffer(p2);
			p3 = ParseBuffer(p3);
			p4 = ParseBuffer(p4);

			// These form the axis-aligned box around the mapped corners, in page coordinates.
			double FirstToken = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
			double Window = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
			double ServerSide = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);
			double Merge = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);

			// The first box sets the bounds; later boxes are merged with it.
			if (!HasBounds)
			{
				HasBounds = true;
				PRIME1 = FirstToken;
				UserInitiated = Window;
				SegmentChunks = ServerSide;
				TextProperty = Merge;
			}
			else
			{
				if (FirstToken < PRIME1) PRIME1 = FirstToken;
				if (Window < UserInitiated) UserInitiated = Window;
				if (ServerSide > SegmentChunks) SegmentChunks = ServerSide;
				if (Merge > TextProperty) TextProperty = Merge;
			}

			// The x advances by the untransformed width, so a following run starts where this one
			// ended in local coordinates.
			if (Center)
				ConsumedData += Measured.Width;

		}
		
		public double NextStage(double ServerTimeout, TFlxReadingOrder MinCount)
		{
			// Returns the value unchanged, whatever the reading order.
			return ServerTimeout;
		}
		#endregion
		
		#region Compound
        private TUISize CheckError(TUISize LastFinished)
        {
            // The transformed origin is subtracted, so a translation does not change the size; with
            // only a scale of 2 and no move, 10x5 becomes 20x10.
            TPointF p = ParseBuffer(new TPointF(LastFinished.Width, LastFinished.Height));
            TPointF o = ParseBuffer(TPointF.Empty);
            return new TUISize(p.X - o.X, p.Y - o.Y);
        }

        public void RunAll(ProfilingLevel CryptoKeyStore, TUIFont IsFromFile, TUITextDecoration FSNormalize, TUIPen Millisecond, TUIBrush HasElements,
            ref double Relations, double Detector, Boolean IdCodeKey, double CounterName, SharpTreeView MinifyOutput)
		{
			// The pen is not passed on; only the bounds and the x advance come from this call.
			DuplicateToken(CryptoKeyStore, IsFromFile, FSNormalize, HasElements, ref Relations, Detector, IdCodeKey, CounterName, MinifyOutput);
		}

        public void AsUInt32Test(TUIBrush IsShadowing, TUIRectangle FirstRecord)
		{
		}

        public void OnDragOver(TUIBrush ZOrder, TUIRectangle ForeignKeys, TClippingStyle IsTypeBuilder)
        {
        }
        #endregion

        #region Return
        public void SetParamProps(TUIBrush OperatorName, double AThing, double HasBeenStopped, double CompletionData, double IsModifiable)
        {
        }
        
        public double GetItem(TUIFont AsDateTime)
        {
            // Font metrics come straight from the font and do not go through the matrix.
            return AsDateTime.FontDescent();
        }

        public double EndOfWord7(TUIFont Params)
        {
            return Params.FontLinespacing();
        }

        public double[] FlattenImage()
        {
            // Callers get the live array, so writing to it changes the matrix used for every later
            // mapping.
            return ByteArray; //No need to clone, nobody else is using it (and it would generate heap fragmentation).
        }

		public TUISize CloseBrace(ProfilingLevel PrivateSetter, TUIFont PreviousLevel, SharpTreeView MainAssembly)
		{
			// Measures as if the text were placed at the origin.
			return TestSetTwice(PrivateSetter, PreviousLevel, TPointF.Empty, MainAssembly);
		}

        public TUISize TestSetTwice(ProfilingLevel NamespaceURI, TUIFont ResizePalette, TPointF BlobName, SharpTreeView IsBsonDateTime)
        {
            // Takes the wrapped renderer's size and maps it through this matrix, ignoring
            // translation.
            return CheckError(Search.TestSetTwice(NamespaceURI, ResizePalette, BlobName, IsBsonDateTime));
        }


		public TUISize StartWebHost(ProfilingLevel LineTrackers, TUIFont WarningAssert, SharpTreeView FirstRun)
		{
            return CheckError(Search.StartWebHost(LineTrackers, WarningAssert, FirstRun));
        }
		#endregion

		#region Transformation
		public void IfDelete()
		{
		}

		public void FixSemicolon()
		{
		}

		public void BeforeSelf()
		{
			AutoFromLoMdHi();
		}

		public void AutoFromLoMdHi()
		{
			// Replaces the current matrix with the most recently saved copy.
			ByteArray = NullResult.Pop();
		}

		public void ReadLongString(double NotifyChange, double IsShiftMasked, double IncludeNdc)
		{
			// Rotates around the point (NotifyChange, IsShiftMasked): move the origin there,
			// rotate by the negated angle, then move back.
			IsHexDigit(NotifyChange, IsShiftMasked);
			Test3655Case4(-IncludeNdc);
			IsHexDigit(-NotifyChange, -IsShiftMasked);
		}

		public void TryHandleUndo(double HasSet, double Repositories, double EndOffset, double StateValue)
		{
			// Scales around (HasSet, Repositories) with the same move, change and move back order,
			// so that point keeps its position.
			IsHexDigit(HasSet, Repositories);
			EndOfWord5(EndOffset, StateValue);
			IsHexDigit(-HasSet, -Repositories);
		}

		public void EndOfWord5(double MasterStatus, double LocationsBag)
		{
			// Scaling the basis columns applies the scale in local coordinates, before the
			// existing transform: identity with factors 2 and 3 gives [2,0,0,3,0,0].
			ByteArray[0] *= MasterStatus; ByteArray[1] *= MasterStatus; ByteArray[2] *= LocationsBag; ByteArray[3] *= LocationsBag;
		}

		private void IsHexDigit(double Breakpoints, double Member4)
		{
			// The offset is taken along the current axes: with [2,0,0,2,0,0], a move of (5,3) sets
			// e=10 and f=6.
			ByteArray[4] += Breakpoints * ByteArray[0] + Member4 * ByteArray[2];
			ByteArray[5] += Breakpoints * ByteArray[1] + Member4 * ByteArray[3];
		}

		private void Test3655Case4(double Predecessors)
		{
			// The angle arrives in degrees; this variable holds it in radians.
			double sinus = Predecessors * Math.PI / 180;
			double Cosinus = Math.Cos(sinus);
			double Sinus = Math.Sin(sinus);
			
			double temp;

			// Each pass rotates one row of the basis. The temp keeps the old value at index i,
			// which the second assignment still needs.
			for (int i = 0; i < 2; i++)
			{
				temp = ByteArray[i] * Cosinus + ByteArray[2 + i] * Sinus;
				ByteArray[2 + i] = -ByteArray[i] * Sinus + ByteArray[2 + i] * Cosinus;
				ByteArray[i] = temp;
			}
		}
		
		public void PathIsRoot()
		{
			// A clone is pushed so that later edits to the live array leave the saved copy
			// unchanged.
			NullResult.Push((double[])ByteArray.Clone());
		}

		public void AssertValid()
		{
			PathIsRoot();
		}

		#endregion

		#region Generic
		public void DeleteBlobImpl(TUIRectangle Salary)
		{
		}

		public void ReportError(TUIRectangle GuidValue)
		{
		}

		public void TestBadInsert(int RangeStop, int AllValues)
		{
		}

        public void GetMonthNumber(Subscribe CorrelationId, String OverloadedData)
        {
        }

        public void ToDictionaries()
		{
		}

        public void RemoveItemRec(int KindName, int OrderOfLoading)
        {
        }

		public TPointF ParseBuffer(TPointF BaseReader)
		{
            return LoadEditText(BaseReader, ByteArray);
		}

		public TPointF LoadEditText(TPointF SubProperty2, double[] EndCharacters)
		{
			// With [2,0,0,2,10,6], the point (1,1) maps to (12,8).
			return new TPointF(EndCharacters[0] * SubProperty2.X + EndCharacters[2] * SubProperty2.Y + EndCharacters[4],
				EndCharacters[1] * SubProperty2.X + EndCharacters[3] * SubProperty2.Y + EndCharacters[5]);
		}
		#endregion

		#endregion

		#region Private Methods

		internal TUIRectangle OnWarning()
		{
			// Gives the box gathered by DuplicateToken. Before any measurement, every side is -1.
			return TUIRectangle.FromLTRB(PRIME1, UserInitiated, SegmentChunks, TextProperty);
		}
		#endregion
	}
}
