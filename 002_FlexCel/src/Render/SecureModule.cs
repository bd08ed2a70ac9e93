using System;
using System.Collections.Generic;
using System.Globalization;
#if (WPF)
using System.Windows.Media;
#elif (WINFORMS)
#elif (SILVERLIGHT)
using System.Windows.Media;
#endif
using FlexCel.Core;

namespace FlexCel.Render
{
	#region SecureModule
	internal partial class SecureModule : SetHandler
	{
		[Borrower]
		protected ExcelFile ItemIndex;
		protected bool GoodbyeMessage;
		protected double WriteDouble;
		protected double EmptyTypeArray;
		protected double JoinSelector;

		protected THidePrintObjects Geometry;

		protected bool UserBinPath;
		protected IFlxGraphics EntryGoto;
		protected double SegmentMatch;
		protected TUIRectangle VersionField;
		protected bool DwFlags;
		protected bool TestModel;
		
		[Borrower]
		protected UdtSym MinDateTime;

		private bool [] AbandonMessage;

		[Borrower]
		protected AfterMapAction MacroRecorder;

		protected TUIColor CompilePathVar;

		protected bool TheArguments;

		private int Fexpr;
		private int OffTarget;
		private int [] BodyExpression;

		[ValueBorrower]
		private TArrayArgKind[] FSharp;
		[ValueBorrower]
		private ScopeFixture[] GetMemberCall;

		private readonly Dictionary<int, NamedNode> TrimToByte = new Dictionary<int, NamedNode>();
		private readonly ActivityEx ClusterSizeCmd = new ActivityEx(8);

		protected TXlsMargins AllCommands;

		internal const double PixDock = 72;

		internal const double EntityTooLarge = 0.72;
		internal const double Tparam = 1.44;

		private bool BacAdjustment;
		private bool UMINUS;

		private const double BindingMode = 0.18;

		private double TestEndMarker;
		private int WriteShort;
		private double CancelDenied;

		public SecureModule()
		{
			SegmentMatch = 1.0;
			MacroRecorder = new AfterMapAction();
		}

		public SecureModule(ExcelFile IgnoreProxy, THidePrintObjects PeopleCustom, bool XapFile, bool NumberOfErrors) : this()
		{
			this.Overview = IgnoreProxy;
			this.PaddingBottom = PeopleCustom;
			this.ItemIdReprompt = XapFile;
			this.TheInt2 = NumberOfErrors;
		}


		public ExcelFile Overview
		{
			get{return ItemIndex;}
			set {ItemIndex = value;}
		}

		public int EndCharacters
		{
			get{return CreateDB();}
		}

		public int Nullreal
		{
			get{return GetInnermost();}
		}

		public void IfPost(IFlxGraphics Exporter)
		{
			EntryGoto = Exporter;
		}

		public THidePrintObjects PaddingBottom
		{
			get
			{
				return Geometry;
			}
			set
			{
				Geometry = value;
			}
		}	

		public bool ItemIdReprompt
		{
			get{return UserBinPath;}
			set{UserBinPath = value;}
		}

		public bool TheInt2
		{
			get { return UMINUS; }
			set { UMINUS = value; }
		}

		public bool WebRootUrl
		{
			get
			{
				return BacAdjustment;
			}
			set
			{
				BacAdjustment = value;
			}
		}

		private double RouteParam
		{
			get
			{
				return EntityTooLarge * SegmentMatch;
			}
		}

		private double PromptText
		{
			get
			{
				return Tparam * SegmentMatch;
			}
		}
		
		protected static void SendAssertion(CodeMappings IsAbsolute, PageRange NoSpellCheck)
		{
			IsAbsolute.TestPassword();
			while (!IsAbsolute.GetFlashPolicy())
			{
				HistoryPad temp = IsAbsolute.XmlInputIs();

                if (HistoryPad.OutputToJson(temp.OutputCount) != ConditionType.Vector && !(temp is ResultValue))
                {
                    MvxRestRequest mvxTempParams = temp as MvxRestRequest;
                    if (mvxTempParams != null && !mvxTempParams.GetMeanColor())
                    {
                        if (mvxTempParams.Mutate(0) != 0 || mvxTempParams.CodeFor(0) != FlxConsts.Max_Rows)
                        {
                            NoSpellCheck.FleurCursor = mvxTempParams.Mutate(0) + 1;
                            NoSpellCheck.Lambda = mvxTempParams.CodeFor(0) + 1;
                        }
                        else if (mvxTempParams.TimerElapsed(0) != 0 || mvxTempParams.TestCGuidEmpty(0) != FlxConsts.Max_Columns)
                        {
                            NoSpellCheck.TargetSize = mvxTempParams.TimerElapsed(0) + 1;
                            NoSpellCheck.SystemClass = mvxTempParams.TestCGuidEmpty(0) + 1;
                        }
                    }
                    else
                        return;
                }
            }
		}

		private PageRange SetWithBuffer(TXlsCellRange Diagnostics)
		{
			if (ItemIndex == null) return new PageRange(2, 1, 2, 1);

			bool Temp = ItemIndex.IgnoreFormulaText;
			try
			{
				Overview.IgnoreFormulaText = true;
				TXlsNamedRange printTitles = ItemIndex.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Titles), -1, ItemIndex.ActiveSheet);
				if (printTitles == (TXlsNamedRange)null) return new PageRange(2, 1, 2, 1);

				CodeMappings rpts = printTitles.StubBundle(Overview, 1);
				PageRange pt = new PageRange(2, 1, 2, 1);
				SendAssertion(rpts, pt);
				return pt;
			}
			finally
			{
				ItemIndex.IgnoreFormulaText = Temp;
			}
		}

		private TUIColor SetConstructor(TExcelColor QueueCount)
		{
			return QueueCount.ToColor((IFlexCelPalette)Overview, Colors.Black);
		}

		private TFlxFormat ShowVars(int Parents, int BindName, bool ElementName, bool Replacement, out TDrawingConditionalFormat FakeEvents)
		{
			return MacroRecorder.ParseFloat(ItemIndex, Parents, BindName, ElementName, Replacement, out FakeEvents);
		}

		private TFlxFormat UpdateState(int IsRoot, int PrivateData, bool IsSecure)
		{
			TDrawingConditionalFormat FakeEvents; 
			return ShowVars(IsRoot, PrivateData, IsSecure, true, out FakeEvents);
		}
		
		private bool BindDouble(int LineEnd, int Jobgroup)
		{
			object myCell = GetProcess(LineEnd, Jobgroup);

			switch (TExcelTypes.ObjectToCellType(myCell))
			{
				case TCellType.String:
					return true;

				case TCellType.Formula:
					TFormula myFormula = myCell as TFormula;
                    if (myFormula != null)
                    {
                        if (GoodbyeMessage) return false;
                        return TExcelTypes.ObjectToCellType(myFormula.Result) == TCellType.String;
                    }
                    break;

				case TCellType.Unknown: return true;
			}

			return false;
		}

		private bool HiWord(int Milestone, int Negotiate)
		{
			if (JoinSelector < 0.9) return false;
			THFlxAlignment hAlign = TheArguments? THFlxAlignment.left:THFlxAlignment.right;
			if (Overview.DeserializeId(Milestone, Negotiate, hAlign)) return false;
			if (!BindDouble(Milestone, Negotiate)) return false;
			if (BadRequest(Milestone, Negotiate)) return false;
			if (BadRequest(Milestone, Negotiate+1)) return false;
			return true;
		}

		private bool SyncDownBase(int HashBitLength, int IsGenericType)
		{
			if (JoinSelector < 0.9) return false;
			THFlxAlignment hAlign = TheArguments? THFlxAlignment.right:THFlxAlignment.left;
			if (Overview.DeserializeId(HashBitLength, IsGenericType, hAlign)) return false;
			if (!BindDouble(HashBitLength, IsGenericType)) return false;
			if (BadRequest(HashBitLength, IsGenericType)) return false;
			if (BadRequest(HashBitLength, IsGenericType-1)) return false;
			return true;
		}


		
		private void TestToArray()
		{
			AbandonMessage = new bool[ItemIndex.FormatCount];
			for (int i = AbandonMessage.Length - 1; i >= 0; i--)
			{
				TFlxFormat fmt = ItemIndex.GetFormat(i);
				AbandonMessage[i] = IsRelativePath(fmt);
			}
		}

		private static bool IsRelativePath(TFlxFormat RealMethodName)
		{
			return RealMethodName.FillPattern.Pattern != TFlxPatternStyle.None
				|| RealMethodName.Borders.Top.Style != TFlxBorderStyle.None
				|| RealMethodName.Borders.Left.Style != TFlxBorderStyle.None
				|| RealMethodName.Borders.Right.Style != TFlxBorderStyle.None
				|| RealMethodName.Borders.Bottom.Style != TFlxBorderStyle.None
				|| RealMethodName.Borders.DiagonalStyle != TFlxDiagonalBorder.None;
		}


		private bool WriteEnd(int TypeUnderTest)
		{
			if (TypeUnderTest < 0 || TypeUnderTest >= AbandonMessage.Length) return false;
			return AbandonMessage[TypeUnderTest];
		}






		private void PreLoad(ref int ServicePoint, ref int WriteConcern)
		{
			TCellMergedState ms = TCellMergedState.Init();
			while (true)
			{
				TXlsCellRange mergCellRange = ItemIndex.CellMergedNext(ref ms);
				if (mergCellRange == (TXlsCellRange)null) break;

				if (WriteConcern < mergCellRange.Right) WriteConcern = mergCellRange.Right;
				if (ServicePoint < mergCellRange.Bottom) ServicePoint = mergCellRange.Bottom;
			}
		}

		private int FormatMessage()
		{
			int MaxCol = 0;

			for (int r = ItemIndex.RowCount; r > 0; r--)
			{
				if (ItemIndex.GetRowHeight(r, true) != 0)
				{
					for (int c = ItemIndex.ColCountInRow(r); c > 0; c--)
					{
						int XF = -1;
						if (ItemIndex.GetCellValueIndexed(r,c, ref XF) != null || WriteEnd(XF))  
						{
							int col = ItemIndex.ColFromIndex(r, c);
							if (!ItemIndex.GetColHidden(col) && col > MaxCol)
							{
								MaxCol = col;
								break;
							}
						}	
					}
				}
			}

			return MaxCol;
		}

		private static void ForAllMembers(List<TClientAnchor> IsWarning, TShapeProperties EventMinute)
		{
			if (EventMinute.Anchor != null)
			{
				IsWarning.Add(EventMinute.Anchor);
				return;
			}

			for (int i = 1; i <= EventMinute.ChildrenCount; i++)
			{
				ForAllMembers(IsWarning, EventMinute.Children(i));
			}
		}

		private int GetInnermost()
		{
			if (ItemIndex.SheetType == TSheetType.Chart) return 1;

			EntryGoto.CreateSFormat();
			try
			{
				double OldZoom = SegmentMatch;
				try
				{
					SegmentMatch = 1.0;


					ReadBytes(new TXlsCellRange(1, 1, 1, FlxConsts.Max_Columns + 1), 0, 1);
					int LastWithData = ArrayInt();

					TUIRectangle InitialClip = EntryGoto.ClipBounds;

					TestToArray();
					int MaxCol = FormatMessage();

					int MaxRow = FlxConsts.Max_Rows;
					PreLoad(ref MaxRow, ref MaxCol);

					OnCollapsing(new TXlsCellRange(1, 1, ItemIndex.RowCount, MaxCol + 1), 0);
					
					if (MaxCol > 0)
					{
						double x1 = 0;
						for (int c = 1; c < MaxCol; c++)
						{
							x1 += ForceAbort(c);
						}
						double x2 = x1 + ForceAbort(MaxCol);

						double y1 = 0;
						double y2 = 0;
						int lastRow = ItemIndex.RowCount;
						if (lastRow > 0)
						{
							y2 = y1 + ItemIndex.GetRowHeight(1, true) / EmptyTypeArray;
							SetRemove boundsRepeat = new SetRemove();
							bool repeatit = false;
							for (int r = 1; r <= lastRow; r++)
							{
								if (!ItemIndex.IsEmptyRow(r) && ItemIndex.GetRowHeight(r, true) != 0)
								{
									do
									{
										TUIRectangle bounds = TUIRectangle.FromLTRB(x1, y1, x2, y2);

										AssertMany(MaxCol, r, MaxCol, r, bounds, InitialClip, boundsRepeat, false, false, OAuthPrincipal.HasCancelled, FormatChunk.BoxedFalse);
										repeatit = true;
										if (MaxCol < LastWithData && boundsRepeat.ContainsKey(EndArgSym.RemoveEffect(r, MaxCol)))
										{
											x1 = x2;

											double ColWidth = 0;
											while (MaxCol < LastWithData && boundsRepeat.ContainsKey(EndArgSym.RemoveEffect(r, MaxCol)))
											{
												MaxCol++;
												x1 = x2 + ColWidth;
												ColWidth += ForceAbort(MaxCol);
											}
											x2 = x2 + ColWidth;
											repeatit = false;
										}
									} while (!repeatit);

									y1 = y2;
									if (r < lastRow)
									{
										y2 = y2 + ItemIndex.GetRowHeight(r + 1, true) / EmptyTypeArray;
									}
								}
							}
						}
					}

					#region Objects
					int objCount = ItemIndex.ObjectCount;
					for (int i = 1; i <= objCount; i++)
					{
						TShapeProperties sp = ItemIndex.GetObjectProperties(i, false);
						if (sp.Print && sp.Visible)
						{
							if (sp.ObjectType != TObjectType.Comment || ItemIndex.PrintComments == TPrintComments.AsDisplayed)
							{
								List<TClientAnchor> anchors = new List<TClientAnchor>();
								ForAllMembers(anchors, sp);
								foreach (TClientAnchor anchor in anchors)
								{
									if (anchor != null && anchor.Col2 > MaxCol)
									{
										MaxCol = anchor.Col2;
									}
								}
							}
						}
					}
					#endregion
					return MaxCol;
				}
				finally
				{
					SegmentMatch = OldZoom;
				}
			}
			finally
			{
				EntryGoto.DestroySFormat();
			}
		}

		private int ArrayInt()
		{
			int Col = FlxConsts.Max_Columns + 1;
			while (Col > 0 && ForceAbort(Col) == 0 ) Col--;
			return Col;
		}

		private bool WpfDoEvents(int AdapterType)
		{
			if (ItemIndex.GetRowHeight(AdapterType, true) == 0) return false;

			if (WriteEnd(ItemIndex.GetRowFormat(AdapterType))) return true;

			for (int c = ItemIndex.ColCountInRow(AdapterType); c > 0; c--)
			{
				int XF = -1;
				if (ItemIndex.GetCellValueIndexed(AdapterType, c, ref XF) != null || WriteEnd(XF))  
				{
					int col = ItemIndex.ColFromIndex(AdapterType, c);
					if (!ItemIndex.GetColHidden(col)) return true;
				}	
			}
			return false;
		}

		private int CreateDB()
		{
			if (ItemIndex.SheetType == TSheetType.Chart) return 1;

			int MaxRow = ItemIndex.RowCount;
			TestToArray();
			while (MaxRow > 0 && !WpfDoEvents(MaxRow)) MaxRow--;

			int MaxCol = FlxConsts.Max_Columns;
			PreLoad(ref MaxRow, ref MaxCol);

			//Check bounds limits due to objectos may be wider or higher than data
			int objCount = ItemIndex.ObjectCount;
			for (int i = 1; i <= objCount; i++)
			{
				TShapeProperties sp = ItemIndex.GetObjectProperties(i, false);
				if (sp.Print && sp.Visible)
				{
					if (sp.ObjectType != TObjectType.Comment || Overview.PrintComments == TPrintComments.AsDisplayed)
					{
						List<TClientAnchor> anchors = new List<TClientAnchor>();
						ForAllMembers(anchors, sp);
						foreach (TClientAnchor anchor in anchors)
						{
							if (anchor != null && anchor.Row2 > MaxRow)
							{
								MaxRow= anchor.Row2;
							}
						}
					}
				}
			}
			
			return MaxRow;
		}

		#region GetCell (1)
		/// <summary>
		/// Gets a cell after any merged cells modification.
		/// </summary>
		/// <returns>The cell value, or null if the cell does not exist.</returns>
		private object GetProcess(int BlobString, int BuiltinType)
		{
			return StructBasic(BlobString, BuiltinType, true);
		}
		#endregion

		#region GetCell (2)
		/// <summary>
		/// Gets a cell after any merged cells modification.
		/// </summary>
		/// <returns>The cell value, or null if the cell does not exist.</returns>
		/// <param name="Version2">The row of the cell to get.</param>
		/// <param name="JoinVariable">The column of the cell to get.</param>
		[return: Alias("TCellValue")]
		private object StructBasic(int Version2, int JoinVariable, bool EventHubName)
		{
			bool Rulers;
			TXlsCellRange mergArea = CreateField(Version2, JoinVariable, EventHubName, out Rulers);
			if (Version2 != mergArea.Top || JoinVariable != mergArea.Left) return null;
			if (ItemIndex.GetColHidden(JoinVariable) || ItemIndex.GetRowHeight(Version2, true) == 0) 
				if (!Rulers) return null;
			return ItemIndex.GetCellValue(Version2, JoinVariable);
		}
		#endregion

		#region IsCell

		private bool MoveToRVA(int IgnoredIfNull, int FloatGlobalId)
		{
			return GetActionName(IgnoredIfNull, FloatGlobalId, true);
		}
		private bool GetActionName(int IsNonUserCode, int IntValue, bool NumericValue)
		{
			if (IsNonUserCode <= 0 || IntValue <= 0 || IsNonUserCode > FlxConsts.Max_Rows + 1 || IntValue > FlxConsts.Max_Columns + 1) return false;

			object value = StructBasic(IsNonUserCode, IntValue, NumericValue);
			return (value == null || (value is string || value is TRichString) && value.ToString().Length == 0);
        }
        #endregion

		private bool ReadUntil(int Venues, int Artist)
		{
			if (ItemIndex.GetRowHeight(Venues, true) <= 0 || ItemIndex.GetColWidth(Artist, true) <= 0) return true;
			return Overview.GetStructInfo(Venues, Artist) == THFlxAlignment.center_across_selection;
		}

		private TXlsCellRange TestIntersect(int NumPages, int NewImageHeight, out bool Rulers)
		{
			return CreateField(NumPages, NewImageHeight, true, out Rulers);
		}
	
		public bool BadRequest(int SourceIds, int ValueOne)
		{
			return FSharp[Fexpr].ContainsKey(EndArgSym.RemoveEffect(SourceIds, ValueOne));
		}

		#region GetMergeArea
		/// <summary>
		/// Returns the range of all cells merged with a given one.
		/// </summary>
		/// <param name="RelSeqPos">Row of the cell.</param>
		/// <param name="SeatInfo">Column of the cell.</param>
		/// <param name="DateTimeValue">A bool indicating if the cell belongs to a merged range.</param>
		/// <returns>the range of all cells merged with the cell at (RelSeqPos,SeatInfo).</returns>
		/// <remarks>
		/// If the cell is not a merged one, the range returned will be a 
		/// range of one cell with RelSeqPos and SeatInfo as left and right bounds.
		/// </remarks>
		public TXlsCellRange CreateField(int RelSeqPos, int SeatInfo, bool Writes, out bool DateTimeValue)
		{
			TXlsCellRange res = null;
			DateTimeValue = false;

			if (RelSeqPos == 0 || SeatInfo == 0) return new TXlsCellRange(RelSeqPos, SeatInfo, RelSeqPos, SeatInfo);

			DateTimeValue = FSharp[Fexpr].TryGetValue(EndArgSym.RemoveEffect(RelSeqPos, SeatInfo), out res);
			if (!DateTimeValue)
			{
				res = new TXlsCellRange(RelSeqPos, SeatInfo, RelSeqPos, SeatInfo);
			}
			else
				res = (TXlsCellRange)res.Clone();
			
			//Excel bug.If the centering is achieved by "center across selection", then when a cell is filled it will use the next cell filling to the right to calculate fill.
			//This means that if a cell with text "centered across selection" is filled, it will fit the next wider cell to the right.

			if (Writes && Overview.GetStructInfo(RelSeqPos, SeatInfo) == THFlxAlignment.center_across_selection && res.Top == RelSeqPos && res.Left == SeatInfo)
			{
				//That is for the case when the same text is broken by several cells.
				if (GetActionName(RelSeqPos, res.Left, false))
				{
					int OldCol = res.Left; 
					bool ok = GetActionName(RelSeqPos, res.Left - 1, false);
					while (res.Left > 1 & ok && UpdateState(RelSeqPos, res.Left - 1, DateTimeValue).HAlignment == THFlxAlignment.center_across_selection)
					{
						res.Left--;
						ok = GetActionName(RelSeqPos, res.Left - 1, false);
					}
					if (ok) 
						res.Left = OldCol;
				}

				//That is for the common use of center across selection on a single cell.
                int ColCount = ItemIndex.ColCountInRow(RelSeqPos); long LastCol = 0;
                if (ColCount > 0) LastCol = ItemIndex.ColFromIndex(RelSeqPos, ColCount);

                while (res.Right <= LastCol &&
                    GetActionName(RelSeqPos, res.Right + 1, false) &&
                    ReadUntil(RelSeqPos, res.Right + 1))
                {
                    res.Right++;
                }
			}
			return res;
		}
		#endregion

		protected double OnErrorMethod()
		{
			double CustomColWidth = 250.0;
			if (Overview.HeadingRowHeight > 0) CustomColWidth = Overview.HeadingRowHeight;
			
			if (Overview.HeadingRowHeight < 0)
			{
				if (CancelDenied > 0)
				{
					return CancelDenied;
				}

				TFlxFont fnt = ItemIndex.GetDefaultFontNormalStyle;
				TUIFont fn = MinDateTime.GetPageDetails(fnt, SegmentMatch);
				
				CancelDenied = fn.GetHeight(PixDock);
				if (CancelDenied == 0)
					FlxMessages.ThrowException(FlxErr.ErrFontInvalid, fn.Name);

				return CancelDenied;
			}

			return CustomColWidth / EmptyTypeArray * SegmentMatch;
		}

		protected double GetFieldsImpl(int ReadBufferFull)
		{
			return ItemIndex.GetRowHeight(ReadBufferFull, true) / EmptyTypeArray * SegmentMatch;
		}

		protected double ToUInt16(int TooltipText, int ConverterType)
		{
			double pos = 0;
			for (int i = TooltipText; i < ConverterType; i++)
			{
				pos += ItemIndex.GetRowHeight(i, true) / EmptyTypeArray * SegmentMatch;
			}
			for (int i = TooltipText - 1; i >= ConverterType; i--)
			{
				pos -= ItemIndex.GetRowHeight(i, true) / EmptyTypeArray * SegmentMatch;
			}
			return pos;
		}

		protected void OnCollapsing(TXlsCellRange RegisterText, int PathAndQuery)
		{
			FSharp[PathAndQuery] = new TArrayArgKind();
			
			TCellMergedState ms = TCellMergedState.Init();
			while (true)
			{
				TXlsCellRange mergCellRange = ItemIndex.CellMergedNext(ref ms);
				if (mergCellRange == (TXlsCellRange)null) break;

				int l = Math.Max(mergCellRange.Left, RegisterText.Left);
				int r = Math.Min(mergCellRange.Right, RegisterText.Right);
				int t = Math.Max(mergCellRange.Top, RegisterText.Top);
				int b = Math.Min(mergCellRange.Bottom, RegisterText.Bottom);

				for (int c = l; c <= r; c++)
				{
					for (int r1 = t; r1 <= b; r1++)
					{
						FSharp[PathAndQuery][EndArgSym.RemoveEffect(r1, c)] = mergCellRange;	
					}
				}
			}
		}

		protected void SaveFile(TXlsCellRange DateProperty)
		{
			int [] OldCellX = BodyExpression;
			int OldColStart = OffTarget;
			if ( DateProperty.Left < OffTarget || DateProperty.Right > OffTarget + BodyExpression.Length)
			{
				OffTarget = Math.Min(OldColStart, DateProperty.Left);
				int OldRight = Math.Max(DateProperty.Right, OldColStart + OldCellX.Length);
				BodyExpression = new int[OldRight - OffTarget + 1];

				for (int c = OffTarget; c < OffTarget + BodyExpression.Length; c++)
				{
					BodyExpression[c - OffTarget] = ItemIndex.GetColWidth(c, true);
				}
			}

		}

		private void ClusterCheckIn(int Indexed, TXlsCellRange SerializeJson, int Sub2ProperName, int StartTag)
		{
			GetMemberCall[Indexed] = new ScopeFixture(Sub2ProperName, StartTag, SerializeJson);
			GetMemberCall[Indexed].Complete1(Overview);
		}

		protected double IsDefinition(int BtmRightPoint)
		{
			double visPages = 920.0;
			if (Overview.HeadingColWidth > 0) visPages = Overview.HeadingColWidth;
			
			if (Overview.HeadingColWidth < 0)
			{
				TFlxFont fnt = ItemIndex.GetDefaultFontNormalStyle;
				TUIFont fn = MinDateTime.GetPageDetails(fnt, SegmentMatch);

				if (TestEndMarker > 0 && WriteShort == BtmRightPoint)
				{
					return TestEndMarker;
				}
				
				TestEndMarker = fn.GetWidth(new string(SetFilePointer(fn), GetQuery(BtmRightPoint) + 1), PixDock, TFlxReadingOrder.LeftToRight);
				if (TestEndMarker == 0)
					FlxMessages.ThrowException(FlxErr.ErrFontInvalid, fn.Name);

				WriteShort = BtmRightPoint;
				return TestEndMarker;			
			}

			return visPages / WriteDouble * SegmentMatch * JoinSelector;
		}

		private char SetFilePointer(TUIFont MessageVersion)
		{
			char retChar =(char)('0'); //Just in case fonts are missing.

			double maxW = 0;
			for (char c = '0'; c <= '9'; c++)
			{
				double w = MessageVersion.GetWidth(c.ToString(), PixDock, TFlxReadingOrder.LeftToRight);
				if (w > maxW)
				{
					retChar = c;
					maxW = w;
				}
			}

			return retChar;
		}

		private int GetQuery(int MsDateUtc)
		{
			return MsDateUtc.ToString().Length;
		}

		protected double ForceAbort(int UseDBLocks)
		{
			if (UseDBLocks < OffTarget || UseDBLocks - OffTarget >= BodyExpression.Length) return ItemIndex.GetColWidth(UseDBLocks, true) / WriteDouble * SegmentMatch;
			return BodyExpression[UseDBLocks - OffTarget] / WriteDouble * SegmentMatch;
		}

		protected double GetSourceRange(int FriendlyName, int PoolCount)
		{
			double pos = 0;
			for (int i = FriendlyName; i < PoolCount; i++)
			{
				pos += ForceAbort(i);
			}
			for (int i = FriendlyName - 1; i >= PoolCount; i--)
			{
				pos -= ForceAbort(i);
			}
			return pos;
		}

		#region GetRectOutsideMerges
		private TUIRectangle GetSecondaries(int WaitingForLock, int DetailTable, ref TUIRectangle UserName, ref TXlsCellRange DBDatabase)
		{
			if (TheArguments)
			{
				double w = ForceAbort(DetailTable);

				return new TUIRectangle(
				UserName.Right - GetSourceRange(DBDatabase.Left, DetailTable) - w,
					UserName.Top + ToUInt16(DBDatabase.Top, WaitingForLock),
					w,
					GetFieldsImpl(WaitingForLock));
			}

			return new TUIRectangle(
				UserName.Left + GetSourceRange(DBDatabase.Left, DetailTable),
				UserName.Top + ToUInt16(DBDatabase.Top, WaitingForLock),
				ForceAbort(DetailTable),
				GetFieldsImpl(WaitingForLock));
		}
		#endregion
		
		#region GetRect
		public TUIRectangle GetLocalized(TXlsCellRange TypeHandle, TUIRectangle AllNames, TClientAnchor IsSharedKey)
		{
			if (TheArguments)
			{
				return TUIRectangle.FromLTRB(
					AllNames.Right - (GetSourceRange(TypeHandle.Left, IsSharedKey.Col2) + IsSharedKey.Dx2 * ForceAbort(IsSharedKey.Col2) / 1024),
					AllNames.Top + ToUInt16(TypeHandle.Top, IsSharedKey.Row1) + IsSharedKey.Dy1 * GetFieldsImpl(IsSharedKey.Row1) / 255,
					AllNames.Right - (GetSourceRange(TypeHandle.Left, IsSharedKey.Col1) + IsSharedKey.Dx1 * ForceAbort(IsSharedKey.Col1) / 1024),
					AllNames.Top + ToUInt16(TypeHandle.Top, IsSharedKey.Row2) + IsSharedKey.Dy2 * GetFieldsImpl(IsSharedKey.Row2) / 255);
			}

			return TUIRectangle.FromLTRB(
				AllNames.Left + GetSourceRange(TypeHandle.Left, IsSharedKey.Col1) + IsSharedKey.Dx1 * ForceAbort(IsSharedKey.Col1) / 1024,
				AllNames.Top + ToUInt16(TypeHandle.Top, IsSharedKey.Row1) + IsSharedKey.Dy1 * GetFieldsImpl(IsSharedKey.Row1) / 255,
				AllNames.Left + GetSourceRange(TypeHandle.Left, IsSharedKey.Col2) + IsSharedKey.Dx2 * ForceAbort(IsSharedKey.Col2) / 1024,
				AllNames.Top + ToUInt16(TypeHandle.Top, IsSharedKey.Row2) + IsSharedKey.Dy2 * GetFieldsImpl(IsSharedKey.Row2) / 255);
		}
		#endregion

		#region GetDisplacement
		public TPointF? TryHandleCut(TXlsCellRange RequestQueue, TUIRectangle RoutePattern, int MyChild, int Updated)
		{
			if (TheArguments)
			{			
				return new TPointF(RoutePattern.Right - GetSourceRange(RequestQueue.Left, Updated + 1), RoutePattern.Top + ToUInt16(RequestQueue.Top, MyChild));
			}

			return new TPointF(RoutePattern.Left + GetSourceRange(RequestQueue.Left, Updated + 1), RoutePattern.Top + ToUInt16(RequestQueue.Top, MyChild));
		}
		#endregion

		static internal double IListAdd(int IsWindows, out bool ReadingMode, bool Underscores)
		{
			ReadingMode = IsWindows == 255;
			double BaseLine = Underscores && IsWindows != 90 && IsWindows != 180 ? -1 : 1;

			if (IsWindows < 0) return 0;
			if (IsWindows <= 90) return BaseLine * IsWindows;
			if (IsWindows <= 180) return BaseLine * (90 - IsWindows);
			return 0;
		}

		#region ConvertToString
		private TRichString UseNLog(int Screen)
		{
			return new TRichString(Overview.OptionsR1C1? Screen.ToString(CultureInfo.CurrentCulture): TCellAddress.EncodeColumn(Screen), ArraySeq.AddDeclarator<TRTFRun>(), ItemIndex);
		}
		#endregion
 
	}	
 

	#endregion

}
